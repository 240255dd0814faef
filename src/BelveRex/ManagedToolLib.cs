/*
 * Collects small helpers used by the agent: reading its own version, describing the calling
 * process for logs, classifying a string as a MAC address, locating the patch management MSI,
 * turning objects into XML bytes or strings and back, splitting text on line markers, restricting
 * TLS protocols and reading the disable flag. Most methods log on entry and exit, catch
 * exceptions, log them and report failure through an Error object, a false return, a default value
 * or a reset out-parameter instead of throwing. The only shared state they touch is process-wide:
 * the entry assembly, ServicePointManager and the AgentConfig singleton. The byte-array serializer
 * and deserializer are meant to be used as a pair over the same type.
 */
using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.UnmanagedInterface;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Management;
using System.Net;

namespace FenbeRex.BelveRex
{
    /// <summary>
    /// Has no fields, so instance methods work on any new instance, and the static and instance
    /// members share no state of their own.
    /// </summary>
    public class ManagedToolLib
    {
        #region Agent Locate Files
        /// <summary>
        /// Returns the entry assembly's product version string. If that is null or empty, it
        /// returns the assembly version instead, and if both reads fail it returns null.
        /// </summary>
        public static String GetAgentVersion()
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            String l_szAgentVer = null;
            try
            {                
                FileVersionInfo l_FileInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                l_szAgentVer = l_FileInfo.ProductVersion;

            }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Error: Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                l_szAgentVer = null;
            }
            finally
            {
                // The fallback sits in finally so it also runs after the first read threw and set
                // the version to null. Its own try keeps a second failure from escaping finally.
                try
                {
                    if (String.IsNullOrEmpty(l_szAgentVer))
                    {
                        Log4cplus.INFO_LogMessage(String.Format("Info: Failed to get agent product version, try to get the agent version as fullback"));
                        l_szAgentVer = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    }
                }
                catch (Exception l_Exception)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Error: Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                }
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_szAgentVer;
        }

        #endregion

        /// <summary>
        /// Writes a one-line description of the current process name, user name and session id into
        /// the ref string. It does not log that text itself, so the caller decides where it goes.
        /// On failure the string becomes empty.
        /// </summary>
        public void BuildLogInInformationforLog(ref String a_szLogInInformation)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Process l_Process = null;
            try
            {
                l_Process = Process.GetCurrentProcess();
                a_szLogInInformation = String.Format("Info: **********> Operation was initiated from Process Name: {0}, User name {1}, Session ID {2}", l_Process.ProcessName, System.Environment.UserName, l_Process.SessionId);
            }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                a_szLogInInformation = String.Empty;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// The return value says only whether the check ran; the answer is in
        /// a_bIsMacAddressString. A null buffer throws inside the try, so the method returns false
        /// and leaves the flag as passed in.
        /// </summary>
        public bool VerifyStringAsMacAddress(String a_szAddressBuffer, String a_SeparatesChar, ref bool a_bIsMacAddressString)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool l_bRet = true;
            String[] l_szSeparators = null;
            try
            {
                l_szSeparators = new String[1];
                l_szSeparators[0] = a_SeparatesChar;
                // This counts pieces after splitting, not separators. "AA-BB-CC-DD-EE-FF" split on
                // "-" gives 6 pieces, which are compared with
                // ApplicationDefinitions.MIN_SEPARATES_FOR_MAC_ADDRESS. Empty pieces are kept, so
                // "A--B" gives 3.
                if (a_szAddressBuffer.Split(l_szSeparators, StringSplitOptions.None).Length < ApplicationDefinitions.MIN_SEPARATES_FOR_MAC_ADDRESS)//Format XX-XX-XX-XX-XX-XX
                {           
                    Log4cplus.INFO_LogMessage(String.Format("The Value of the Bios Manufacturer is not mac address: {0}", a_szAddressBuffer));
                    l_bRet = true;
                    a_bIsMacAddressString = false;
                }
                else
                {
                    Log4cplus.INFO_LogMessage(String.Format("Info: The Value of the Bios Manufacturer is mac address, redefine the type of the machine id into mac address {0}", a_szAddressBuffer));
                    a_bIsMacAddressString = true;
                }
             }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Error: Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                l_bRet = false;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRet;
        }

        /// <summary>
        /// Probes two folders under the install path in order. If neither holds the file, it sets
        /// the out value to a product GUID string instead, so callers get either a file path or a
        /// GUID in the same parameter. The returned Error reports only exceptions; a missing file
        /// is not treated as an error.
        /// </summary>
        public Error GetPatchManagementAgentMsiPath(String a_szAgentInstallPath, ref String a_szPatchManagementMsiPath)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error l_Error = new Error();

            try
            {
                // With install path "C:\Agent" the first probe is
                // "C:\Agent\PatchManagementUtility\FenbeRexPmComponent.msi"; the second probe
                // differs only in the folder name.
                a_szPatchManagementMsiPath = System.IO.Path.Combine(a_szAgentInstallPath, "PatchManagementUtility\\FenbeRexPmComponent.msi");
                if (System.IO.File.Exists(a_szPatchManagementMsiPath))
                {
                    Log4cplus.INFO_LogMessage(String.Format("The Patch Management Agent Msi Path: {0}", a_szPatchManagementMsiPath));
                }
                else
                {
                    a_szPatchManagementMsiPath = System.IO.Path.Combine(a_szAgentInstallPath, "PatchManagement\\FenbeRexPmComponent.msi");
                    if (System.IO.File.Exists(a_szPatchManagementMsiPath))
                    {
                        Log4cplus.INFO_LogMessage(String.Format("The Patch Management Agent Msi Path: {0}", a_szPatchManagementMsiPath));
                    }
                    else
                    {
                        a_szPatchManagementMsiPath = "{A0707C59-4B32-48B8-94ED-73BB68E1C569}";
                        Log4cplus.INFO_LogMessage(String.Format("The Patch Management Agent product guid: {0}", a_szPatchManagementMsiPath));
                    }
                }
            }
            catch (Exception l_Exception)
            {
                l_Error.SetError(l_Exception);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_Error;
        }

        #region Serialize object

        /// <summary>
        /// Builds the XmlSerializer from a_pPipeDataObjectType rather than typeof(T), so the passed
        /// type must match the object's runtime type or be one the serializer can write it as. The
        /// output is indented XML without a declaration. On failure the byte array is set to null
        /// and the exception goes into the returned Error.
        /// </summary>
        public static Error SerializeObjectToByteArray<T>(ref byte[] a_szXmlBufferAsByteArray, T a_BaseNamePipeDataObject, Type a_pPipeDataObjectType)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error l_Error = new Error();
            XmlSerializer l_pXmlReaderWriter = null;
            XmlWriter l_pXmlWriter = null;
            MemoryStream l_pMemoryStream = null;
            XmlWriterSettings l_pXmlWriterSettings = null;

            try
            {
                Log4cplus.INFO_LogMessage(String.Format("Info: Serialize object {0} into Byte array", a_pPipeDataObjectType));
                //Serialize input object into byte array

                // create XmlWriterSettings
                l_pXmlWriterSettings = new XmlWriterSettings();
                // Encoding.Unicode makes the bytes UTF-16, so the reader must accept UTF-16 XML.
                // DeSerializeByteArrayToObject lets XmlReader work out the encoding from the
                // bytes.
                l_pXmlWriterSettings.Encoding = Encoding.Unicode;
                l_pXmlWriterSettings.OmitXmlDeclaration = true;
                l_pXmlWriterSettings.Indent = true;

                l_pXmlReaderWriter = new XmlSerializer(a_pPipeDataObjectType);
                using (l_pMemoryStream = new MemoryStream())
                {
                    using (l_pXmlWriter = XmlWriter.Create(l_pMemoryStream, l_pXmlWriterSettings))
                    {
                        l_pXmlReaderWriter.Serialize(l_pXmlWriter, a_BaseNamePipeDataObject);
                        a_szXmlBufferAsByteArray = l_pMemoryStream.ToArray();
                    }
                }

                Log4cplus.INFO_LogMessage(String.Format("Complete to Serialize object {0} into Byte array size {1}", a_pPipeDataObjectType, a_szXmlBufferAsByteArray.Length));
            }
            catch (Exception l_Exception)
            {
                l_Error.SetError(l_Exception);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                a_szXmlBufferAsByteArray = null;
            }

            Log4cplus.DEBUG_LogMessage("Exit");
            return l_Error;
        }

        /// <summary>
        /// Reverses SerializeObjectToByteArray, using a serializer for a_pPipeDataObjectType and
        /// casting the result to T, so T must be that type or a base of it. On any failure,
        /// including a null array or a failed cast, the ref object keeps its prior value and the
        /// error is in the returned Error.
        /// </summary>
        public static Error DeSerializeByteArrayToObject<T>(byte[] a_szXmlMessage, Type a_pPipeDataObjectType, ref T a_BaseNamePipeDataObject)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error l_Error = new Error();
            XmlSerializer l_pXmlReaderWriter = null;
            XmlReader l_pXmlReader = null;
            MemoryStream l_pMemoryStream = null;

            try
            {
                Log4cplus.INFO_LogMessage(String.Format("DeSerialize buffer size {0} into object {1}", a_szXmlMessage.Length, a_pPipeDataObjectType));
                l_pXmlReaderWriter = new XmlSerializer(a_pPipeDataObjectType);
                using (l_pMemoryStream = new MemoryStream(a_szXmlMessage))
                {
                    using (l_pXmlReader = XmlReader.Create(l_pMemoryStream))
                    {
                        a_BaseNamePipeDataObject = (T)l_pXmlReaderWriter.Deserialize(l_pXmlReader);
                    }
                }
            }
            catch (Exception l_Exception)
            {
                l_Error.SetError(l_Exception);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Exit");
            return l_Error;
        }

        #endregion

        #region Utility
        /// <summary>
        /// Splits text on the literal two-character sequence backslash-n and on "&lt;br/&gt;" and
        /// "&lt;br&gt;". Each piece is trimmed, and pieces are joined with Environment.NewLine
        /// through AppendLine. On an exception, such as a null input, the ref string receives the
        /// original text unchanged.
        /// </summary>
        public static void BreakLinesInString(String a_OriginalString, ref String a_StringWithLines)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            String l_Buffer = a_OriginalString;
            StringBuilder l_FormatedString = new StringBuilder();
            int l_Index = -1;
            int l_Length = 0;
            String[] stringSeparators = new String[] { "\\n", "<br/>", "<br>" };

            try
            {
                //Line breaks
                do
                {
                    // Each pass finds the earliest separator of any kind. When two separators
                    // start at the same position, the one listed first wins because the test uses
                    // strict less-than.
                    l_Index = -1;
                    for (int i = 0; i < stringSeparators.Length; i++)
                    {
                        int l_Found = l_Buffer.IndexOf(stringSeparators[i]);
                        if (l_Found != -1 && (l_Index == -1 || l_Found < l_Index))
                        {
                            l_Index = l_Found;
                            l_Length = stringSeparators[i].Length;
                        }
                    }

                    if (l_Index != -1)
                    {
                        l_FormatedString.AppendLine(l_Buffer.Substring(0, l_Index).Trim());
                        // Example: "a <br> b\nc" (with a literal backslash-n) first emits "a" and
                        // leaves "b\nc". It then emits "b" and leaves "c", where no separator
                        // remains.
                        l_Buffer = l_Buffer.Substring(l_Index + l_Length).Trim();
                    }
                }
                while (l_Index != -1);

                // When at least one break was found, the last piece also ends with a newline, so
                // the example yields "a", "b" and "c" each followed by a newline. With no break,
                // the trimmed text is returned with no newline added.
                if (l_FormatedString.Length > 0)
                {
                    l_FormatedString.AppendLine(l_Buffer.Trim());
                }
                else
                {
                    l_FormatedString.Append(l_Buffer.Trim());
                }

                a_StringWithLines = l_FormatedString.ToString();
            }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Error:  Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                a_StringWithLines = a_OriginalString;
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Set Secure Networking Protocol Type
        /// </summary>
        public static void SetSecurityProtocol()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            // The mask starts at zero and collects only enum values numerically at or above Tls12,
            // so SystemDefault (0) and older protocols are left out.
            uint l_EnabledProtocols = 0;
            StringBuilder l_szOutBuffer = null;

            try
            {
                var l_ProtocolTypeValues = System.Enum.GetValues(typeof(System.Net.SecurityProtocolType));
                l_szOutBuffer = new StringBuilder();
                foreach (System.Net.SecurityProtocolType l_pProtocolType in l_ProtocolTypeValues)
                {
                    // The comparison is by numeric value. With Tls12 = 3072 and Tls13 = 12288 both
                    // defined, the mask becomes 15360; on a runtime whose enum stops at Tls12 it
                    // is 3072.
                    if (l_pProtocolType >= System.Net.SecurityProtocolType.Tls12)
                    {
                        l_EnabledProtocols |= (uint)l_pProtocolType;
                    }
                    // The log lists every protocol name the runtime defines, including those left
                    // out of the mask.
                    l_szOutBuffer.Append(String.Format("{0}, ", System.Enum.GetName(typeof(System.Net.SecurityProtocolType), l_pProtocolType)));
                }
                Log4cplus.INFO_LogMessage(String.Format("The .Net framework {0} Supports encryption Protocols: {1}", System.Environment.Version, l_szOutBuffer.ToString()));
                // Sets the process-wide ServicePointManager default, which affects connections
                // created after this call rather than ones already open.
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)l_EnabledProtocols;                

            }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Error: Exception Occurred, System error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        /// <summary>
        /// Uses typeof(T) for the serializer, unlike the byte-array pair. It returns default(T),
        /// which is null for reference types, when the string is null, malformed or has a different
        /// root element.
        /// </summary>
        public static T DeSerializeStringToObject<T>(string a_InputXmlString)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            T l_pInstanceInformationData;
            l_pInstanceInformationData = default(T);
            XmlSerializer l_SerializerInformation = null;
            TextReader l_ReaderInformation = null;

            try
            {
                l_SerializerInformation = new XmlSerializer(typeof(T));
                l_ReaderInformation = new StringReader(a_InputXmlString);
                using (l_ReaderInformation)
                {
                    l_pInstanceInformationData = (T)l_SerializerInformation.Deserialize(l_ReaderInformation);
                }
            }
            catch (Exception l_Exception)
            {
                Log4cplus.ERROR_LogMessage(String.Format("Exception Occurred, System Error {0}, System Description {1}", System.Runtime.InteropServices.Marshal.GetLastWin32Error(), l_Exception.Message));
                l_pInstanceInformationData = default(T);
            }

            Log4cplus.DEBUG_LogMessage("Exit");
            return l_pInstanceInformationData;
        }

        /// <summary>
        /// Verify if the agent is disabled
        /// </summary>
        public static Boolean IsAgentDisabled()
        {
            // There is no try block here. If the configuration singleton, its nested members or
            // DisableAgent are null, the exception goes to the caller.
            Log4cplus.DEBUG_LogMessage("Enter");

            String l_szDisableAgent = null;
            l_szDisableAgent = CSingleton<AgentConfig>.CreateInstance().m_AgentCommunication.m_oAgentSettingsConfig.DisableAgent.ToUpper();

            // The value is compared after upper-casing, so "y", "Yes" and "1" all disable the
            // agent. Any other value, including "N", empty or "TRUE", does not.
            Boolean l_bDisabled = (l_szDisableAgent == "Y" || l_szDisableAgent == "1" || l_szDisableAgent == "YES");

            Log4cplus.DEBUG_LogMessage("Leave");

            return l_bDisabled;
        }

        #endregion
    }
}
