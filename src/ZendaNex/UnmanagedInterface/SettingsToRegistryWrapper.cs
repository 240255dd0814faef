/*
 * Loads AgentConfigFileConvetor.dll from the folder of the executing assembly and binds two
 * exports that each take a file path as a UTF-16 string and return an int, with 1 meaning success.
 * Init must succeed before either conversion call; until then both return an error without calling
 * native code. Dispose frees the library and clears the initialized flag so a later Init loads it
 * again, and the finalizer calls Dispose. Each method reports failure through the returned Error
 * instead of throwing.
 */
using System;
using FenbeRex.ZendaNex.Error;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FenbeRex.ZendaNex.UnmanagedInterface
    {
    public class SettingsToRegistryWrapper : IDisposable
        {

        public SettingsToRegistryWrapper()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// Dispose only acts when the library handle is non-zero, so this does nothing after an
        /// explicit Dispose.
        /// </summary>
        ~SettingsToRegistryWrapper()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Dispose();
            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// Both exports use this one signature: a pointer to a null-terminated UTF-16 path goes in,
        /// and an int status comes back.
        /// </summary>
        protected delegate int AgentConfigFileToRegistryDelegate(IntPtr a_AgentConfigFilePath);

        /// <summary>
        /// A second call after success only logs and returns the newly built Error. The flag is set
        /// only when InitUnmangedUtilities reports success, so a failed Init can be retried.
        /// </summary>
        public Error.Error Init()
            {
            Error.Error l_Error = new Error.Error();

            Log4cplus.DEBUG_LogMessage("Enter");
            try
                {
                if (m_bIsBeenInitialize == true)
                    {
                    Log4cplus.DEBUG_LogMessage("The object already initialize");
                    }
                else
                    {
                    l_Error = InitUnmangedUtilities();
                    if (l_Error.Success == false)
                        {
                        Log4cplus.ERROR_LogMessage("Failed to prepare settings to registry unmanaged component");
                        }
                    else
                        {
                        m_bIsBeenInitialize = true;
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// Loads the library and binds both exports. A non-zero handle means the library is already
        /// loaded, and the method then returns without binding again. A load failure stores the
        /// code from GetLastError in the Error.
        /// </summary>
        protected Error.Error InitUnmangedUtilities()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
             Error.Error l_Error = new Error.Error();
            String l_Path = null;
            IntPtr l_ProcAddress = IntPtr.Zero;

            try
                {
                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    Log4cplus.DEBUG_LogMessage("Unmanaged utilities library was already initialized");
                    }
                else
                    {
                    l_Path = GetConvertorPath();
                    m_pUnmangedUtilitiesInstance = ExternCalls.LoadLibrary(l_Path);
                    if (m_pUnmangedUtilitiesInstance == IntPtr.Zero)
                        {
                        // The error code is read right after the failed load, before any logging
                        // runs.
                        l_Error.SetError((int)ExternCalls.GetLastError(), String.Format("Failed to load {0} library", l_Path));
                        Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                        }
                    else
                        {
                        // A missing export returns a zero pointer, and
                        // GetDelegateForFunctionPointer throws on it. The error is reported and the
                        // library is freed, so a retry loads it again.
                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "AgentConfigFileToRegistry");
                        m_AgentConfigFileToRegistryProc = (AgentConfigFileToRegistryDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(AgentConfigFileToRegistryDelegate));
                        l_ProcAddress = ExternCalls.GetProcAddress(m_pUnmangedUtilitiesInstance, "RegistryToAgentConfigFile");
                        // The reverse export uses the same delegate type because it has the same
                        // signature.
                        m_RegistryToConfigFileProc = (AgentConfigFileToRegistryDelegate)Marshal.GetDelegateForFunctionPointer(l_ProcAddress, typeof(AgentConfigFileToRegistryDelegate));
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    ExternCalls.FreeLibrary(m_pUnmangedUtilitiesInstance);
                    m_pUnmangedUtilitiesInstance = IntPtr.Zero;
                    }
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// When the object is not initialized nothing is copied and the returned Error says so.
        /// </summary>
        public Error.Error AgentSettingFronConfigToRegistry(String a_AgentConfigFilePath)
            {
            Error.Error l_Error = new Error.Error();

            Log4cplus.DEBUG_LogMessage("Enter");
            IntPtr l_AgentConfigFilePath = IntPtr.Zero;

            try
                {
                if (m_bIsBeenInitialize == false)
                    {
                    l_Error.SetError(0, "The object not initialize");
                    Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                    }
                else
                    {
                    // The path is copied to COM task memory as null-terminated UTF-16 and freed in
                    // finally even if the native call throws, so the native side cannot use the
                    // pointer after it returns.
                    l_AgentConfigFilePath = Marshal.StringToCoTaskMemUni(a_AgentConfigFilePath);

                    // Any result other than 1, such as 0, becomes an error with code 0; the native
                    // result itself is not kept.
                    if (m_AgentConfigFileToRegistryProc(l_AgentConfigFilePath) != 1)
                        {
                        l_Error.SetError(0, "Failed to set agent setting form config file to registry");
                        Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }
            finally
                {
                if (l_AgentConfigFilePath != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(l_AgentConfigFilePath);
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// Mirrors AgentSettingFronConfigToRegistry but calls the RegistryToAgentConfigFile export.
        /// An uninitialized object gets an error and no native call is made.
        /// </summary>
        public Error.Error RegistryToAgentConfigFile(String a_AgentConfigFilePath)
            {
            Error.Error l_Error = new Error.Error();

            Log4cplus.DEBUG_LogMessage("Enter");
            IntPtr l_AgentConfigFilePath = IntPtr.Zero;
            try
                {
                if (m_bIsBeenInitialize == false)
                    {
                    l_Error.SetError(0, "The object not initialize");
                    Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                    }
                else
                    {
                    l_AgentConfigFilePath = Marshal.StringToCoTaskMemUni(a_AgentConfigFilePath);

                    if (m_RegistryToConfigFileProc(l_AgentConfigFilePath) != 1)
                        {
                        l_Error.SetError(0, "Failed to set agent setting form config file to registry");
                        Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                        }
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }
            finally
                {
                if (l_AgentConfigFilePath != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(l_AgentConfigFilePath);
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            return (l_Error);
            }

        /// <summary>
        /// Frees the library only when it is loaded and clears the flag, so the conversion methods
        /// stop calling the delegates, which stay assigned. A second Dispose does nothing.
        /// </summary>
        public void Dispose()
            {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_Error = new Error.Error();

            try
                {
                if (m_pUnmangedUtilitiesInstance != IntPtr.Zero)
                    {
                    ExternCalls.FreeLibrary(m_pUnmangedUtilitiesInstance);
                    m_pUnmangedUtilitiesInstance = IntPtr.Zero;
                    m_bIsBeenInitialize = false;
                    }
                }
            catch (Exception e)
                {
                l_Error.SetError(e);
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
                }

            Log4cplus.DEBUG_LogMessage("Leave");
            }

        /// <summary>
        /// The DLL is looked for beside the assembly that contains this class, not in the current
        /// directory.
        /// </summary>
        protected String GetConvertorPath()
            {
            Assembly     l_ExecutingAssembly = Assembly.GetExecutingAssembly();
            return (Path.Combine(Path.GetDirectoryName(l_ExecutingAssembly.Location),  
                                "AgentConfigFileConvetor.dll"));
            }

        /// <summary>
        /// Set by InitUnmangedUtilities and usable only while the library handle below is non-zero.
        /// </summary>
        protected AgentConfigFileToRegistryDelegate m_AgentConfigFileToRegistryProc;
        protected AgentConfigFileToRegistryDelegate m_RegistryToConfigFileProc;


        /// <summary>
        /// Module handle from LoadLibrary. IntPtr.Zero means not loaded, and this handle guards
        /// both loading and freeing.
        /// </summary>
        protected IntPtr m_pUnmangedUtilitiesInstance = IntPtr.Zero;
        /// <summary>
        /// Set by Init after a successful load and cleared by Dispose; the conversion methods check
        /// only this flag.
        /// </summary>
        protected bool m_bIsBeenInitialize;
        }
    }
