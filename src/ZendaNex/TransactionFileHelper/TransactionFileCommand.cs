/*
 * Describes one download, upload or embedded-service transaction and writes its settings to the
 * log as a single multi-line INFO entry. PrintDownloadParametersLogInformation adds the plain
 * fields first, then the upload parameters and embedded-service details when present. It then
 * calls BuildCommunicationParametersLogInformation for the server parameters and then for the Rds
 * parameters, passing one string variable by ref to both calls. If building either network section
 * fails, a warning is logged, the error is reset and that section is reported as empty, so the
 * rest of the summary is still written.
 */
using System.Text;
using System;
using FenbeRex.ZendaNex;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;

using Log4cplus = FenbeRex.ZendaNex.UnmanagedInterface.Log4cplus;






namespace FenbeRex.ZendaNex.TransactionFileHelper
{
    /// <summary>
    /// Name and version of an embedded service. Because this is a class, copying a
    /// TransactionFileCommand struct copies only the reference, so every copy shares one instance.
    /// </summary>
    public class EmbeddedServiceInformation{

        protected string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        protected string m_EmbeddedServiceVersion;

        public string EmbeddedServiceVersion
        {
            get { return m_EmbeddedServiceVersion; }
            set { m_EmbeddedServiceVersion = value; }
        }

    }



    /// <summary>
    /// this struct holds information about the download/upload transactions
    /// </summary>
    public struct TransactionFileCommand
    {
        /// <summary>
        /// ActionType.ToString() is logged as the transaction type, so renaming a member changes
        /// the log text.
        /// </summary>
        public enum eActionType
        {
            DownloadFile,
            UploadFile,
            eDownloadEmbeddedServices
            
        }

        /// <summary>
        /// Printed only inside the embedded-service line, which is written only when
        /// EmbeddedServiceInformation is non-null.
        /// </summary>
        public enum eEmbeddedServicePlatformType 
        { 
            win32,
            win64
        }

        #region Data Members

        public string FileName;

        public string TargetPath;

        public int DownloadFileRetries;

        public int DownloadFileTimeOut;

        public bool UseFlippingMechanism;

        public eActionType ActionType;

        public AgentConfiguration.NetworkParameters FenbeRexServerNetworkParameters;

        public AgentConfiguration.NetworkParameters FenbeRexRdsNetworkParameters;

        public UploadProgressDelegate ProgressChangedEvent;

        public string UploadUrlParameters;

        public EmbeddedServiceInformation EmbeddedServiceInformation;

        public string m_AccountId;

        public eEmbeddedServicePlatformType EmbeddedServicePlatformType;

        #endregion

        #region Public methods

        /// <summary>
        /// this fucntion outputs to the log information about the variable (for debugging reasons)
        /// </summary>
        public Error.Error PrintDownloadParametersLogInformation()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Error.Error l_Error = new Error.Error();

            StringBuilder l_InformationBuffer = null;

            String l_InformationLine = null,
                l_NetworkParameters = null;

            try
            {


                l_InformationBuffer = new StringBuilder();

                l_InformationBuffer.AppendLine("Info: Transaction parameters:");

                // Each line is built in l_InformationLine and appended.
                l_InformationLine = String.Format("\tTransaction type {0}", ActionType.ToString());

                l_InformationBuffer.AppendLine(l_InformationLine);

                l_InformationLine = String.Format("\tFile Name: {0}", FileName);

                l_InformationBuffer.AppendLine(l_InformationLine);

                l_InformationLine = String.Format("\tTarget path: {0}", TargetPath);

                l_InformationBuffer.AppendLine(l_InformationLine);

                l_InformationLine = String.Format("\tTotal retries: {0}", DownloadFileRetries);

                l_InformationBuffer.AppendLine(l_InformationLine);

                l_InformationLine = String.Format("\tTime out: {0}", DownloadFileTimeOut);

                l_InformationBuffer.AppendLine(l_InformationLine);

                l_InformationLine = String.Format("\tUse Flipping mechanism: {0}", UseFlippingMechanism);

                l_InformationBuffer.AppendLine(l_InformationLine);

                // The upload line is left out when UploadUrlParameters is null or empty.
                if (string.IsNullOrEmpty(UploadUrlParameters) == false)
                {

                    l_InformationLine = String.Format("\tupload url parameters: {0}", UploadUrlParameters);

                    l_InformationBuffer.AppendLine(l_InformationLine);

                }

                // This line depends only on the reference being set, not on ActionType. Name and
                // version may be null and then format as empty text.
                if (EmbeddedServiceInformation != null)
                {
                    l_InformationLine = String.Format("\tDownload Embedded Service {0} version {1}, Platform Type {2}"
                                                   , EmbeddedServiceInformation.Name
                                                   , EmbeddedServiceInformation.EmbeddedServiceVersion
                                                   , EmbeddedServicePlatformType.ToString());


                    l_InformationBuffer.AppendLine(l_InformationLine);
                }
               

                //print the fenberex server communication parameters
                l_Error = BuildCommunicationParametersLogInformation(FenbeRexServerNetworkParameters, ref l_NetworkParameters);

                if (l_Error.Success == false)
                {

                    Log4cplus.WARN_LogMessage(String.Format("Warning: Failed to build FenbeRex server communication parameters log information"));

                    // Clearing the value is needed because a failed build may not have assigned
                    // it. Without this, a failed Rds build would print the server text a second
                    // time.
                    l_NetworkParameters = string.Empty;
                    
                    l_Error.Reset();
                    
                   
                }

                l_InformationLine = String.Format("\tFenbeRex server communication parameters:");

                // The text is empty either after a failure or when the parameters have no URL,
                // because the builder then appends nothing.
                if (string.IsNullOrEmpty(l_NetworkParameters) == true)
                {

                    l_InformationLine = l_InformationLine + String.Format(" No FenbeRex server communication parameters");

                    l_InformationBuffer.AppendLine(l_InformationLine);

                }
                else
                {
                    // Append, not AppendLine, is used here because the builder's text already ends
                    // with a newline from its last AppendLine.
                    l_InformationLine = l_InformationLine + "\n" + l_NetworkParameters;

                    l_InformationBuffer.Append(l_InformationLine);
                }





                //print the fenberex rds communication parameters

                l_Error = BuildCommunicationParametersLogInformation(FenbeRexRdsNetworkParameters, ref l_NetworkParameters);

                // Same handling as for the server section: warn, clear the text, reset the error
                // and keep going.
                if (l_Error.Success == false)
                {

                    Log4cplus.WARN_LogMessage(String.Format("Warning: Failed to build FenbeRex Rds communication parameters log information"));

                    l_NetworkParameters = string.Empty;
                    
                    l_Error.Reset();
                    

                }

                l_InformationLine = String.Format("\tFenbeRex Rds communication parameters:");

                if (string.IsNullOrEmpty(l_NetworkParameters) == true)
                {

                    l_InformationLine = l_InformationLine + String.Format(" No FenbeRex Rds communication parameters");

                    // The Rds line is the last one in the entry, so Append leaves no trailing
                    // newline.
                    l_InformationBuffer.Append(l_InformationLine);

                }
                else
                {
                    l_InformationLine = l_InformationLine + "\n" + l_NetworkParameters;

                    l_InformationBuffer.Append(l_InformationLine);
                }




                // The whole summary goes out as one INFO call so its lines stay together in the
                // log.
                Log4cplus.INFO_LogMessage(l_InformationBuffer.ToString());

            }
            catch (Exception e)
            {
                //set the error
                l_Error.SetError(e);


                // On an exception, the partly built summary is discarded and only the error report
                // is logged. The returned Error carries the exception.
                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            // After the two resets, a failure in either network build does not show in this return
            // value; only an exception in this method does.
            return l_Error;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// this function outputs to log information about communication parameters
        /// </summary>
        /// <param name="a_pNetworkParameters">FenbeRexRds or the FenbeRexServer communciation parameters</param>
        /// <param name="a_szInformationBuffer">output buffer</param>
        public Error.Error BuildCommunicationParametersLogInformation(AgentConfiguration.NetworkParameters a_pNetworkParameters, ref String a_szInformationBuffer)
        {

            Log4cplus.DEBUG_LogMessage("Enter");

            //create Error object
            Error.Error l_Error = new Error.Error();

            StringBuilder l_NetworkParametersStringBuilder = null;

            String l_InformationLine = null;
          
            try
            {
               
                 // When URL is null or empty, nothing is appended and the output is an empty
                 // string. The caller reports that case as having no communication parameters.
                 l_NetworkParametersStringBuilder = new StringBuilder();


                //start prepering information about the communication parameters
                if (!String.IsNullOrEmpty(a_pNetworkParameters.URL))
                {
                    l_InformationLine = String.Format("\t\tURL: {0}", a_pNetworkParameters.URL);

                    l_NetworkParametersStringBuilder.AppendLine(l_InformationLine);


                    // Proxy lines need both a non-empty address and a non-zero port. For example,
                    // an address with port 0 yields only the URL line.
                    if (!String.IsNullOrEmpty(a_pNetworkParameters.ProxyAddress) && 
                        a_pNetworkParameters.ProxyPort != 0 )
                    {
                        
                        l_InformationLine = String.Format("\t\tProxy address: {0}", a_pNetworkParameters.ProxyAddress);

                        l_NetworkParametersStringBuilder.AppendLine(l_InformationLine);


                        l_InformationLine = String.Format("\t\tProxy prot: {0}", a_pNetworkParameters.ProxyPort);

                        l_NetworkParametersStringBuilder.AppendLine(l_InformationLine);

                        // The user name line is nested inside the proxy block, so it never appears
                        // without a proxy address and port.
                        if (!String.IsNullOrEmpty(a_pNetworkParameters.ProxyUserName))
                        {
                            l_InformationLine = String.Format("\t\tProxy user name: {0}", a_pNetworkParameters.ProxyUserName);

                            l_NetworkParametersStringBuilder.AppendLine(l_InformationLine);
                        }


                    }

                }

                // The ref output is assigned only here, at the end. An exception above leaves the
                // caller's string unchanged, which is why the caller clears it on failure.
                a_szInformationBuffer = l_NetworkParametersStringBuilder.ToString();


            }
            catch (Exception e)
            {
                //set the error
                l_Error.SetError(e);


                Log4cplus.ERROR_LogMessage(l_Error.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");

            // The returned Error is set only by an exception. An empty output string is still a
            // success.
            return l_Error;

        }

        #endregion

    }
}
