/*
 * Downloads or uploads one file over HTTP for a TransactionFileCommand, with retries, an optional
 * switch from the RDS endpoint to the server endpoint, and an MD5 check on plain downloads.
 * TransactionFileManager runs the retry loop. Each attempt goes through FlippingFileTransaction,
 * which picks the endpoint and builds the URL with BuildURL. InvokeFileTransaction then dispatches
 * on the action type to DownloadFileAndCheck, UploadFile or DownloadFile. DownloadFileAndCheck
 * chains DownloadFile, DownloadFileSignatureMD5 and GenerateFileSignatureMD5. The class holds no
 * fields: state travels in the command, the stop event and the returned Error objects, and most
 * methods catch their own exceptions and report them through Error.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.Error;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex.TransactionFileHelper
{
    /// <summary>
    /// Responsible to Download/Upload files
    /// </summary>
    internal class TransactionFileHelper : ITransactionFileInterface
    {

        #region Method

        /// <summary>
        /// Constructor
        /// </summary>
        private TransactionFileHelper() { }
        /// <summary>
        /// Manager for Download/Upload files
        /// </summary>
        /// <param name="a_StopEvent">Stop thread event</param>
        /// <param name="a_TransactionFileCommand">Contain Information about Download/Upload file</param>
        /// <returns>
        /// Return object type of Error
        /// </returns>
        public Error.Error TransactionFileManager(AutoResetEvent a_StopEvent, TransactionFileCommand a_TransactionFileCommand)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            // Number of retries to download file
            int l_RetriesDownloadFile = 1;
            string l_AccountId = string.Empty;
            string l_RequestId = string.Empty;
            try
            {
                l_pError = a_TransactionFileCommand.PrintDownloadParametersLogInformation();
                if (!l_pError.Success)
                {
                    //If Print failed, write to the log, and continue to the next step
                    Log4cplus.WARN_LogMessage("Failed to print download parameters information in the log");
                    // Reset clears the print failure, so a run whose transfer succeeds does not
                    // return it as the overall result.
                    l_pError.Reset();
                }
                // DownloadFileRetries is the total number of attempts, and uploads use it too;
                // zero or a negative value falls back to a single attempt, so -2 becomes 1.
                l_RetriesDownloadFile = a_TransactionFileCommand.DownloadFileRetries;
                if (l_RetriesDownloadFile <= 0)
                {
                    // Log Warning message and use default value
                    Log4cplus.WARN_LogMessage(string.Format("Warning: Download file retries value is not valid {0} use default {1}", l_RetriesDownloadFile, 1));
                    l_RetriesDownloadFile = 1;
                }

                // Each pass resets the Error and replaces it with that attempt's result, so after
                // the loop it holds the outcome of the last attempt made. With three attempts
                // where the first fails and the second succeeds, the loop breaks after two and
                // logs success after 2.
                for (int i = 0; i < l_RetriesDownloadFile; ++i)
                {
                    l_pError.Reset();
                    Log4cplus.INFO_LogMessage(string.Format("Info: Starting to {0} file {1} retry {2} of {3}", a_TransactionFileCommand.ActionType.ToString(), a_TransactionFileCommand.FileName, i + 1, l_RetriesDownloadFile));
                    // FlippingFileTransaction catches its own exceptions, so a failed attempt
                    // normally arrives here as an unsuccessful Error rather than an exception, and
                    // the loop moves on to the next try.
                    l_pError = FlippingFileTransaction(a_StopEvent, a_TransactionFileCommand);
                    if (!l_pError.Success) 
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to {0} file {1} retry {2} of {3}", a_TransactionFileCommand.ActionType.ToString(), a_TransactionFileCommand.FileName, i + 1, l_RetriesDownloadFile));
                    }
                    else
                    {
                        Log4cplus.INFO_LogMessage(string.Format("The file {0} was successfully {1} after {2} retry", a_TransactionFileCommand.FileName, a_TransactionFileCommand.ActionType.ToString(), i + 1));
                        break; // No need to continue to the next retry.
                    }
                } // for (int i = 0; i < l_RetriesDownloadFile; ++i)
            }
            catch (Exception l_pExp)
            {
                // An exception that escapes the loop ends the retries at once, and its error is
                // returned in place of any attempt's result.
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }

        /// <summary>
        /// Download/Upload file, flipping from RDS to the server when the RDS transaction fails
        /// </summary>
        /// <param name="a_StopEvent">Stop thread event</param>
        /// <param name="a_TransactionFileCommand">Contain Information about Download/Upload file</param>
        /// <returns>Return object type of Error</returns>
        protected Error.Error FlippingFileTransaction(AutoResetEvent a_StopEvent, TransactionFileCommand a_TransactionFileCommand)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            bool l_UseRDS = false;
            string l_szUrl = null;
            Random l_Random = new Random();

            try
            {
                // Delay a little to prevent overload on a small servers
                if (TransactionFileCommand.eActionType.DownloadFile == a_TransactionFileCommand.ActionType)
                {
                    // Random.Next(60) returns 0 to 59, so a plain download waits between 0 and 59
                    // whole seconds before each attempt; uploads and embedded-service downloads
                    // start at once.
                    TimeSpan l_WaitTime = System.TimeSpan.FromSeconds(l_Random.Next(60));
                    Log4cplus.INFO_LogMessage(string.Format("Agent wait for {0} seconds before start to download file", l_WaitTime));
                    // WaitOne returns true only when the stop event is signalled during the wait,
                    // which ends this attempt before any network call is made.
                    if (a_StopEvent.WaitOne(l_WaitTime))
                    {
                        Log4cplus.INFO_LogMessage(string.Format("Download File, Info: Stop event occurred"));
                        // An AutoResetEvent clears itself when it releases a WaitOne, so without
                        // the Set that follows, the stop would be consumed here and lost to later
                        // waits.
                        l_pError.SetError(0, string.Format("Download of file {0} stopped before it started", a_TransactionFileCommand.FileName));
                        // Keep the stop signaled, so the next retries and the caller see it too
                        a_StopEvent.Set();
                        Log4cplus.DEBUG_LogMessage("Leave");
                        return l_pError;
                    }

                }

                NetworkParameters l_pNetworkParameters;

                //Use RDS only if flipping is configured and RDS URL exists
                if (a_TransactionFileCommand.UseFlippingMechanism && !String.IsNullOrEmpty(a_TransactionFileCommand.FenbeRexRdsNetworkParameters.URL))
                {
                    // RDS is used only when the command asks for flipping and carries a non-empty
                    // RDS URL; otherwise the server parameters are used and no second endpoint is
                    // tried in this call.
                    l_pNetworkParameters = a_TransactionFileCommand.FenbeRexRdsNetworkParameters;
                    l_UseRDS = true;
                }
                else
                {
                    l_pNetworkParameters = a_TransactionFileCommand.FenbeRexServerNetworkParameters;
                    l_UseRDS = false;
                }
                // The same parameters object goes to both BuildURL and InvokeFileTransaction, so
                // the URL host and the proxy settings always come from one endpoint.
                l_szUrl = BuildURL(a_TransactionFileCommand, l_pNetworkParameters, l_UseRDS);

                l_pError = InvokeFileTransaction(a_TransactionFileCommand, l_szUrl, l_pNetworkParameters, a_StopEvent);
                // A failure against the server endpoint is only logged and returned; a failure
                // against RDS falls into the branch below and is tried once more against the
                // server.
                if (!l_pError.Success && !l_UseRDS)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("{0} File failed: {1} from {2},", a_TransactionFileCommand.ActionType.ToString(), a_TransactionFileCommand.FileName, l_szUrl));
                }
                else if (!l_pError.Success)
                {
                    if (!a_TransactionFileCommand.UseFlippingMechanism)
                    {
                        Log4cplus.ERROR_LogMessage(string.Format("Failed to {0} file {1} from {2}, Can't use flipping mechanism for downloading from FenbeRex server", a_TransactionFileCommand.ActionType.ToString(), a_TransactionFileCommand.FileName, l_szUrl));
                    }
                    else
                    {  // Persistent to save log if retry failed
                        Log4cplus.Persistent_LogMessage(string.Format("{0} file from RDS failed, flipping to fenberex server", a_TransactionFileCommand.ActionType.ToString()));
                        // The second try rebuilds both the parameters and the URL for the server
                        // with the RDS flag false, so an embedded-service URL drops its rds
                        // prefix. Its result replaces the RDS failure in the returned Error.
                        l_pNetworkParameters = a_TransactionFileCommand.FenbeRexServerNetworkParameters;
                        l_UseRDS = false;
                        l_szUrl = BuildURL(a_TransactionFileCommand, l_pNetworkParameters, false);
                        l_pError = InvokeFileTransaction(a_TransactionFileCommand, l_szUrl, l_pNetworkParameters, a_StopEvent);
                        if (!l_pError.Success)
                        {
                            Log4cplus.ERROR_LogMessage(string.Format("{0} File failed: {1} from {2},", a_TransactionFileCommand.ActionType.ToString(), a_TransactionFileCommand.FileName, l_szUrl));
                        }
                    } // Flipping retry failed
                } // Download file file from RDS
            }
            catch (Exception l_pExp)
            {
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }


        /// <summary>
        /// Runs one transfer by action type and logs how long it took. A plain download goes
        /// through the MD5 check, an upload streams the file up, and an embedded-service download
        /// uses DownloadFile alone with no signature check. Any other action type leaves the fresh
        /// Error untouched.
        /// </summary>
        protected Error.Error InvokeFileTransaction(TransactionFileCommand a_TransactionFileCommand, string a_szURL, NetworkParameters a_pCommunicationParameters, AutoResetEvent a_StopEvent)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            DateTime l_StartTime = DateTime.MinValue;
            DateTime l_EndTime = DateTime.MinValue;
            TimeSpan l_TotalTime = TimeSpan.MinValue;

            try
            {
                // The elapsed time is logged through its Hours, Minutes, Seconds and Milliseconds
                // parts, so 65.25 seconds prints as 00:01:05:250 and whole days are not shown.
                l_StartTime = DateTime.Now;
                switch (a_TransactionFileCommand.ActionType)
                {
                    case TransactionFileCommand.eActionType.DownloadFile:
                        l_pError = DownloadFileAndCheck(a_TransactionFileCommand, a_szURL, a_pCommunicationParameters, a_StopEvent);
                        break;
                    case TransactionFileCommand.eActionType.UploadFile:
                        l_pError = UploadFile(a_TransactionFileCommand, a_szURL, a_pCommunicationParameters, a_StopEvent);
                        break;
                    case TransactionFileCommand.eActionType.eDownloadEmbeddedServices:
                        l_pError = DownloadFile(a_TransactionFileCommand, a_szURL, a_pCommunicationParameters);
                        break;
                    default:
                        break;
                }
                l_TotalTime = DateTime.Now - l_StartTime;
                Log4cplus.INFO_LogMessage(string.Format("The File {0} successfully {1} ,Total time {2:00}:{3:00}:{4:00}:{5:000}",
                                             a_TransactionFileCommand.ActionType.ToString(), a_szURL, 
                                             l_TotalTime.Hours, l_TotalTime.Minutes, l_TotalTime.Seconds, l_TotalTime.Milliseconds));

            }
            catch (Exception l_pExp)
            {
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }


        /// <summary>
        /// Download file from server and verify with md5 signature
        /// </summary>
        /// <param name="a_TransactionFileCommand">Contain Information about the file</param>
        /// <param name="a_URL">File URL</param>
        /// <param name="a_CommunicationParameters">Network parameters</param>
        /// <param name="a_StopEvent">Stop thread event</param>
        /// <returns>Return object type of Error</returns>
        private Error.Error DownloadFileAndCheck(TransactionFileCommand a_TransactionFileCommand, string a_URL, NetworkParameters a_CommunicationParameters, AutoResetEvent a_StopEvent)
        {
            string l_DownloadMD5eSignature = string.Empty;
            string l_FileRealMD5eSignature = string.Empty;
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            try
            {
                // Order matters here. The signature is fetched only after the file itself has
                // arrived and passed the size check, and the hash is computed only when the
                // signature download succeeded. The Error of the first failing step is what
                // returns.
                l_pError = DownloadFile(a_TransactionFileCommand, a_URL, a_CommunicationParameters);
                if (l_pError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Failed to download file name {0} from {1}", a_TransactionFileCommand.FileName, a_URL));
                }
                else
                {
                    // The signature is fetched with the same network parameters as the file, so it
                    // comes from the same endpoint, RDS or server.
                    l_pError = DownloadFileSignatureMD5(a_StopEvent, a_TransactionFileCommand, a_CommunicationParameters, ref l_DownloadMD5eSignature);
                    if (l_pError.Success)
                    {
                        //Calculate MD5 of file
                        l_pError = GenerateFileSignatureMD5(a_TransactionFileCommand.TargetPath, ref l_FileRealMD5eSignature);
                        if (l_pError.Success)
                        {
                            //Compare MD5 file signature
                            if (l_DownloadMD5eSignature != l_FileRealMD5eSignature)
                            {
                                // The comparison is an exact, case-sensitive string match, so the
                                // server's signature must be lowercase hex with no separators:
                                // ab01 matches, but AB01 or AB-01 does not. On a mismatch the
                                // downloaded file is removed, so no unverified copy stays at the
                                // target path.
                                l_pError.SetError(eSAEnumerationsError.SAHW_ERR_MD5, string.Format("Failed to compare between download MD5 to generatr MD5"));
                                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
                                //Delete file
                                File.Delete(a_TransactionFileCommand.TargetPath);
                                Log4cplus.INFO_LogMessage(string.Format("Deleted file {0} because the compare failed", a_TransactionFileCommand.FileName));
                            }
                            else
                            {
                                Log4cplus.INFO_LogMessage(string.Format("Success to compare between download MD5 to generatr MD5"));
                            }//MD5 compare 

                        }// Generate MD5 from file
                    }//Download file MD5

                }
            }
            catch (Exception l_pExp)
            {
                // This catch only logs, so the returned Error is the one from the last step that
                // finished before the exception.
                Log4cplus.ERROR_LogMessage(string.Format("Error: Exception occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), l_pExp.Message));
            }

            return l_pError;
        }

        /// <summary>
        /// Download file from server
        /// </summary>
        /// <param name="a_TransactionFileCommand">Contain Information about the file</param>
        /// <param name="a_DownLoadURL">File URL</param>
        /// <param name="a_CommunicationParameters">Network parameters</param>
        /// <returns>Return object type of Error</returns>
        protected Error.Error DownloadFile(TransactionFileCommand a_TransactionFileCommand, string a_DownLoadURL, NetworkParameters a_CommunicationParameters)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            HttpWebRequest l_pHttpWebRequest = null;
            HttpWebResponse l_pHttpWebResponse = null;
            IWebProxy l_pHttpWebProxy = null;
            Stream l_pHttpResponseStream = null;
            FileStream l_pFileStream = null;
            string l_ServerContentLength = null;
            long l_FileSizeFromServerHttpHeader = 0;
            FileInfo l_pDownloadFileInfo = null;
            int l_DownloadFileTimeOut = 0;
            byte[] l_Buffer = null;
            int l_BufferBytesRead = 0;
            int l_TotalBytesRecived = 0;

            try
            {
                // DownloadFileTimeOut is in seconds and is multiplied by 1000 below, because
                // HttpWebRequest.Timeout takes milliseconds; 30 becomes 30000.
                l_DownloadFileTimeOut = a_TransactionFileCommand.DownloadFileTimeOut;

                l_pHttpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(a_DownLoadURL);

                // Set network info
                ExamineProxyAvailabilityHelper l_pExamineProxyAvailabilityHelper = new ExamineProxyAvailabilityHelper();
                // The proxy comes from the helper for these network parameters. If it cannot be
                // built, no request is sent, the target file is not touched, and the helper's
                // Error is returned.
                l_pError = l_pExamineProxyAvailabilityHelper.BuildProxyObjectHelper(a_CommunicationParameters, ref l_pHttpWebProxy);
                if (l_pError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage("Failed to build proxy object");
                }
                else
                {
                    l_pHttpWebRequest.Proxy = l_pHttpWebProxy;

                    // Each request goes out with the process's default credentials, a new
                    // connection (KeepAlive off) and a plain GET.
                    l_pHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                    l_pHttpWebRequest.KeepAlive = false;
                    l_pHttpWebRequest.Method = "GET";
                    l_pHttpWebRequest.Timeout = l_DownloadFileTimeOut * 1000;

                    Log4cplus.INFO_LogMessage(string.Format("Download EmbeddedServices,  URL: {0}, Download time out: {1}", a_DownLoadURL, l_DownloadFileTimeOut));

                    // The body is copied through a 512 KB buffer, at most 524288 bytes per read.
                    l_Buffer = new byte[512 * 1024];

                    // Any earlier copy at the target path is removed before the new file is
                    // created, so from here on the old copy is gone whatever the transfer's
                    // outcome.
                    if (File.Exists(a_TransactionFileCommand.TargetPath))
                    {
                        File.Delete(a_TransactionFileCommand.TargetPath);
                    }
                    // The nested using blocks close the response stream, the response and then the
                    // file before the size on disk is read below, so FileInfo sees every written
                    // byte.
                    using (l_pFileStream = new FileStream(a_TransactionFileCommand.TargetPath, FileMode.Create, FileAccess.Write))
                    {
                        using (l_pHttpWebResponse = (HttpWebResponse)l_pHttpWebRequest.GetResponse())
                        {
                            using (l_pHttpResponseStream = l_pHttpWebResponse.GetResponseStream())
                            {
                                // Content-Length is the size the server announces. It is parsed as
                                // a long, so sizes beyond the int range fit.
                                l_ServerContentLength = l_pHttpWebResponse.GetResponseHeader("Content-Length");
                                // When the header is missing or not a number, TryParse sets the
                                // size to 0 and no body is read. The file then stays empty, the
                                // size check below finds 0 equal to 0, and the parse error is what
                                // returns.
                                if (!long.TryParse(l_ServerContentLength, out l_FileSizeFromServerHttpHeader))
                                {
                                    l_pError.SetError(0, string.Format("Failed to convert Content-Length buffer into int type: {0}", l_ServerContentLength));
                                    Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
                                }
                                else
                                {
                                    // Read returns 0 only at the end of the body, which ends the
                                    // loop; each chunk is written and flushed as it arrives, and
                                    // the running total is kept alongside.
                                    do
                                    {
                                        l_BufferBytesRead = l_pHttpResponseStream.Read(l_Buffer, 0, l_Buffer.Length);
                                        if (l_BufferBytesRead > 0)
                                        {
                                            l_pFileStream.Write(l_Buffer, 0, l_BufferBytesRead);
                                            l_pFileStream.Flush();
                                            l_TotalBytesRecived += l_BufferBytesRead;
                                        }
                                    } while (l_BufferBytesRead > 0); // Until the stream receive the last bytes
                                    l_pHttpResponseStream.Close();
                                }//Parse int of Content-Length
                            }// Get Response stream
                        }// HttpWebRequest
                    }// File stream

                    // The size on disk is checked against the header. With a header of 1048576 and
                    // only 524288 bytes written, the sizes differ, the error is set and the
                    // partial file is deleted.
                    l_pDownloadFileInfo = new FileInfo(a_TransactionFileCommand.TargetPath);

                    if (l_pDownloadFileInfo.Length != l_FileSizeFromServerHttpHeader)
                    {
                        // Failed to download the file, download file size found from server http headers is not match the file have downloaded
                        // Will not save corrupted files
                        l_pError.SetError(0, string.Format("Failed to Download file {0}, files size are not match : Will not save corrupted files, Expected size {1}, Existing download file size {2}", a_DownLoadURL, l_FileSizeFromServerHttpHeader, l_pDownloadFileInfo.Length));
                        Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
                        File.Delete(a_TransactionFileCommand.TargetPath);
                    }
                }// Proxy check
            }//try
            catch (Exception l_pExp)
            {
                // Any exception, such as one from GetResponse or from writing the file, is wrapped
                // together with the URL, so the log shows which endpoint failed.
                l_pError.SetError(0, string.Format("Failed to Download file {0}", a_DownLoadURL), l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }

        /// <summary>
        /// Convert Btes into MB
        /// </summary>
        /// <param name="a_Btes">Size in Btes</param>
        /// <param name="a_MB">Size in MB</param>
        /// <returns>Return Boolean value</returns>
        protected bool ConvertBytesToMegabytes(long a_Btes, ref double a_MB)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_Success = true;
            try
            {
                // Dividing twice by 1024 converts bytes to megabytes, so 1572864 bytes gives 1.5.
                // The float divisors make this float arithmetic before the result widens to
                // double.
                a_MB = (a_Btes / 1024f) / 1024f;
            }
            catch (Exception l_pExp)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Download File , Exception: Occurred errCode {0},System Description {1}", Marshal.GetLastWin32Error(), l_pExp.Message));
                l_Success = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_Success;
        }

        /// <summary>
        /// Validate ssl certificate
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="cert">Certificate object</param>
        /// <param name="chain">Chain certificate object</param>
        /// <param name="policyErrors">Errors</param>
        /// <returns>Return true when the certificate has no policy errors</returns>
        protected bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            // Accepts the server certificate only when SslPolicyErrors is None. Any name mismatch,
            // missing certificate or chain error flag rejects it. The signature matches
            // RemoteCertificateValidationCallback.
            return policyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Download file signature from server
        /// </summary>
        /// <param name="a_StopEvent">Stop event handler</param>
        /// <param name="a_DownloadFileCommand">Contain Information about the downloaded file</param>
        /// <param name="a_CommunicationParameters">Network parameters</param>
        /// <param name="a_MD5eSignature">File Signature received</param>
        /// <returns>Return object of Error type</returns>
        protected Error.Error DownloadFileSignatureMD5(AutoResetEvent a_StopEvent, TransactionFileCommand a_DownloadFileCommand, NetworkParameters a_CommunicationParameters, ref string a_MD5eSignature)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            TransactionFileCommand l_pMD5TransactionFileCommand;
            string l_MD5FileName;
            string l_szURL = null;
            try
            {
                // The signature is looked up under the file name with .MD5 appended, so setup.zip
                // becomes setup.zip.MD5, and it is saved in the target file's directory.
                l_MD5FileName = a_DownloadFileCommand.FileName;
                l_MD5FileName += ".MD5";

                // A separate command value is filled in field by field, so the caller's command
                // keeps its own name and target path. Only the name, target path, timeout and
                // action type matter to BuildURL and DownloadFile here; the other fields are
                // copied or cleared.
                l_pMD5TransactionFileCommand.FileName = l_MD5FileName;
                l_pMD5TransactionFileCommand.TargetPath = Path.Combine(Path.GetDirectoryName(a_DownloadFileCommand.TargetPath), l_MD5FileName);
                l_pMD5TransactionFileCommand.DownloadFileRetries = 1;
                l_pMD5TransactionFileCommand.DownloadFileTimeOut = a_DownloadFileCommand.DownloadFileTimeOut;

                l_pMD5TransactionFileCommand.FenbeRexRdsNetworkParameters = a_DownloadFileCommand.FenbeRexRdsNetworkParameters;
                l_pMD5TransactionFileCommand.FenbeRexServerNetworkParameters = a_DownloadFileCommand.FenbeRexServerNetworkParameters;
                l_pMD5TransactionFileCommand.UseFlippingMechanism = a_DownloadFileCommand.UseFlippingMechanism;
                // ActionType is set to DownloadFile so that BuildURL produces the /download/ form
                // for the .MD5 name.
                l_pMD5TransactionFileCommand.ActionType = TransactionFileCommand.eActionType.DownloadFile;
                l_pMD5TransactionFileCommand.ProgressChangedEvent = null;
                l_pMD5TransactionFileCommand.UploadUrlParameters = null;
                l_pMD5TransactionFileCommand.m_AccountId = null;
                l_pMD5TransactionFileCommand.EmbeddedServiceInformation = null;
                l_pMD5TransactionFileCommand.EmbeddedServicePlatformType = TransactionFileCommand.eEmbeddedServicePlatformType.win32;

                Log4cplus.INFO_LogMessage(string.Format("Download File, Info: Starting to download file {0}", l_pMD5TransactionFileCommand.FileName));

                // The RDS flag is false, but the host comes from the network parameters passed in,
                // so the signature is fetched from whichever endpoint served the file.
                l_szURL = BuildURL(l_pMD5TransactionFileCommand, a_CommunicationParameters, false); 
                // DownloadFile also checks this small file against its own Content-Length and
                // deletes it on a mismatch, in which case no signature is read.
                l_pError = DownloadFile(l_pMD5TransactionFileCommand, l_szURL, a_CommunicationParameters);
                if (l_pError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage(string.Format("Error: Failed to download file {0}", l_pMD5TransactionFileCommand.FileName));
                }
                else
                {
                    Log4cplus.INFO_LogMessage(string.Format("Download File, Info: The file {0} was successfully", l_pMD5TransactionFileCommand.FileName));
                    // The whole text of the file, trimmed of surrounding whitespace and line
                    // breaks, is the signature. The file is deleted right after reading, so only
                    // the data file remains beside the target.
                    a_MD5eSignature = File.ReadAllText(l_pMD5TransactionFileCommand.TargetPath);
                    a_MD5eSignature = a_MD5eSignature.Trim();
                    File.Delete(l_pMD5TransactionFileCommand.TargetPath);
                    Log4cplus.INFO_LogMessage(string.Format("File {0} MD5 Signature From Server is {1}", a_DownloadFileCommand.FileName, a_MD5eSignature));
                }
            }// try
            catch (Exception l_pExp)
            {
                string lszExpDesc;
                lszExpDesc = string.Format("Download File, Exception: Occurred errCode {0},System Description {1}", Marshal.GetLastWin32Error(), l_pExp.Message);

                Log4cplus.ERROR_LogMessage(lszExpDesc);

                l_pError.SetError(eSAEnumerationsError.SAHW_ERR_INTERNAL, lszExpDesc, l_pExp);
            }// catch

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }

        /// <summary>
        /// Builds the file signature MD5.
        /// </summary>
        /// <param name="a_FilePath">Path of the file.</param>
        /// <param name="a_MD5eSignatur">The file signature as lowercase hex string.</param>
        /// <returns></returns>
        protected Error.Error GenerateFileSignatureMD5(string a_FilePath, ref string a_MD5eSignatur)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            MD5 l_pMd5 = null;
            FileStream l_pFileStream = null;
            byte[] l_bFileSignature = null;
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();

            try
            {
                // The hash is computed over the file read as a stream, so a large file is not
                // loaded into memory all at once.
                l_pMd5 = MD5.Create();

                using (l_pFileStream = new FileStream(a_FilePath, FileMode.Open, FileAccess.Read))
                {
                    l_bFileSignature = l_pMd5.ComputeHash(l_pFileStream);
                    // BitConverter gives uppercase hex pairs joined by dashes. Removing the dashes
                    // and lowercasing gives the form compared in DownloadFileAndCheck, so AB-01
                    // becomes ab01.
                    a_MD5eSignatur = BitConverter.ToString(l_bFileSignature);
                    a_MD5eSignatur = a_MD5eSignatur.Replace("-", "").ToLower();
                }//using file
            }//try
            catch (Exception l_pExp)
            {
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }

        /// <summary>
        /// Build URL
        /// </summary>
        /// <param name="a_TransactionFileCommand">Contain Parameters for Download process</param>
        /// <param name="a_pCommunicationParameters">Network parameters</param>
        /// <param name="a_UseRDS">Build the URL for RDS</param>
        /// <returns></returns>
        protected string BuildURL(TransactionFileCommand a_TransactionFileCommand,NetworkParameters a_pCommunicationParameters, bool a_UseRDS)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            string l_EscapedUrlPart = null;
            string l_URL = null;
            // The URL shape depends on the action type; any action type outside the three cases
            // leaves the result null.
            switch (a_TransactionFileCommand.ActionType)
            {
                case TransactionFileCommand.eActionType.DownloadFile:
                    // Only the file name is escaped, so a name like a b.zip becomes a%20b.zip
                    // under {URL}/download/.
                    l_EscapedUrlPart = Uri.EscapeDataString(a_TransactionFileCommand.FileName);
                    l_URL = string.Format("{0}/download/{1}", a_pCommunicationParameters.URL, l_EscapedUrlPart);
                    break;
                case TransactionFileCommand.eActionType.UploadFile:
                    // Upload URLs append UploadUrlParameters exactly as given, without escaping,
                    // so the caller has to supply an already valid path and query.
                    l_URL = string.Format("{0}/{1}", a_pCommunicationParameters.URL, a_TransactionFileCommand.UploadUrlParameters);
                    break;
                case TransactionFileCommand.eActionType.eDownloadEmbeddedServices:
                    // The RDS form differs only in the rds prefix on the method name. Every query
                    // value is escaped, and the platform enum's name, such as win32, becomes the
                    // embeddedServiceOs value.
                    if (a_UseRDS)
                    {//rdsgetEmbeddedServicesInstallation?accountId={AccountId}&embeddedServiceType={EmbeddedServiceType}&embeddedServiceVersion={EmbeddedServiceVersion}&embeddedServiceOs={EmbeddedServiceOs}
                        l_EscapedUrlPart = string.Format("rdsgetEmbeddedServicesInstallation?accountId={0}&embeddedServiceType={1}&embeddedServiceVersion={2}&embeddedServiceOs={3}", Uri.EscapeDataString(a_TransactionFileCommand.m_AccountId), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServiceInformation.Name), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServiceInformation.EmbeddedServiceVersion), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServicePlatformType.ToString()));
                    }
                    else 
                    {
                        l_EscapedUrlPart = string.Format("getEmbeddedServicesInstallation?accountId={0}&embeddedServiceType={1}&embeddedServiceVersion={2}&embeddedServiceOs={3}", Uri.EscapeDataString(a_TransactionFileCommand.m_AccountId), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServiceInformation.Name), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServiceInformation.EmbeddedServiceVersion), Uri.EscapeDataString(a_TransactionFileCommand.EmbeddedServicePlatformType.ToString()));
                    }
                    // The base URL from the network parameters is joined to the escaped method and
                    // query with a single slash.
                    l_URL = string.Format("{0}/{1}", a_pCommunicationParameters.URL, l_EscapedUrlPart);
                    break;
                default:
                    break;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_URL;
        }

        /// <summary>
        /// Upload file using HttpWebRequest, sending the file content as the POST body.
        /// </summary>
        /// <param name="a_TransactionFileCommand">Contain TransactionFileCommand task</param>
        /// <param name="a_szUploadURL">URL to upload</param>
        /// <param name="a_pCommunicationParameters">Network parameters</param>
        /// <param name="a_StopEvent">Stop thread event</param>
        /// <returns>Return object type of Error</returns>
        protected Error.Error UploadFile(TransactionFileCommand a_TransactionFileCommand, string a_szUploadURL, NetworkParameters a_pCommunicationParameters, AutoResetEvent a_StopEvent)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            HttpWebRequest l_pHttpWebRequest = null;
            HttpWebResponse l_pHttpWebResponse = null;
            IWebProxy l_pHttpWebProxy = null;
            Stream l_pHttpRequestStream = null;
            FileStream l_pFileStream = null;
            StreamReader l_pStreamReader = null;
            int l_UploadFileTimeOut = 0;
            byte[] l_Buffer = null;
            int l_BufferBytesRead = 0;
            int l_NumberOfbytesSend = 0;
            double l_ProgressPercent = 0;

            try
            {
                // The upload uses DownloadFileTimeOut, in seconds, as its request timeout too.
                l_UploadFileTimeOut = a_TransactionFileCommand.DownloadFileTimeOut;
                l_pHttpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(a_szUploadURL);

                // Set network info
                ExamineProxyAvailabilityHelper l_pExamineProxyAvailabilityHelper = new ExamineProxyAvailabilityHelper();
                l_pError = l_pExamineProxyAvailabilityHelper.BuildProxyObjectHelper(a_pCommunicationParameters, ref l_pHttpWebProxy);
                if (l_pError.Success == false)
                {
                    Log4cplus.ERROR_LogMessage("Failed to build proxy object");
                }
                else
                {
                    l_pHttpWebRequest.Proxy = l_pHttpWebProxy;

                    l_pHttpWebRequest.Credentials = CredentialCache.DefaultCredentials;
                    l_pHttpWebRequest.KeepAlive = false;
                    // ContentLength is set from the file size before the request stream is opened.
                    // It is also the divisor for the progress figure below.
                    l_pHttpWebRequest.ContentLength = new FileInfo(a_TransactionFileCommand.TargetPath).Length;
                    l_pHttpWebRequest.Method = "POST";
                    l_pHttpWebRequest.Timeout = l_UploadFileTimeOut * 1000;
                    Log4cplus.Persistent_LogMessage(string.Format("Upload file, URL: {0}, File Path: {1} file size {2} ,Time out: {3}",
                         a_szUploadURL, a_TransactionFileCommand.TargetPath, l_pHttpWebRequest.ContentLength, l_UploadFileTimeOut));
                    l_Buffer = new byte[512 * 1024];

                    // read the file and send it
                    using (l_pFileStream = new FileStream(a_TransactionFileCommand.TargetPath, FileMode.Open, FileAccess.Read))
                    {
                        // GetRequestStream opens the connection and sends the headers; the file
                        // then goes up in chunks of at most 524288 bytes, each flushed as it is
                        // written.
                        using (l_pHttpRequestStream = l_pHttpWebRequest.GetRequestStream())
                        {
                            do
                            {
                                l_BufferBytesRead = l_pFileStream.Read(l_Buffer, 0, l_Buffer.Length);
                                if (l_BufferBytesRead > 0)
                                {
                                    l_pHttpRequestStream.Write(l_Buffer, 0, l_BufferBytesRead);
                                    l_pHttpRequestStream.Flush();
                                    l_NumberOfbytesSend += l_BufferBytesRead;

                                    // Show progress
                                    l_ProgressPercent = 0;
                                    // Progress is the bytes sent divided by ContentLength, times
                                    // 100, so after 524288 of 1048576 bytes it is 50. An empty
                                    // file sends no chunk, so no progress is reported for it.
                                    l_ProgressPercent = ((double)l_NumberOfbytesSend / (double)l_pHttpWebRequest.ContentLength);
                                    l_ProgressPercent *= 100f;
                                    Log4cplus.INFO_LogMessage(string.Format("Upload {0} out of {1} {2}%", l_NumberOfbytesSend, l_pHttpWebRequest.ContentLength, l_ProgressPercent));
                                    // ProgressChangedEvent is optional and runs on this thread
                                    // after each chunk, so a slow handler holds up the next write.
                                    if (a_TransactionFileCommand.ProgressChangedEvent != null)
                                    {
                                        a_TransactionFileCommand.ProgressChangedEvent(l_ProgressPercent);
                                    }
                                }
                            } while (l_BufferBytesRead > 0); // Until the stream receive the last bytes
                            {
                                l_pHttpRequestStream.Close();
                            }
                        }
                    }
                    // Get server answer
                    using (l_pHttpWebResponse = (HttpWebResponse)l_pHttpWebRequest.GetResponse())
                    {
                        using (l_pHttpRequestStream = l_pHttpWebResponse.GetResponseStream())
                        {
                            using (l_pStreamReader = new StreamReader(l_pHttpRequestStream))
                            {
                                Log4cplus.Persistent_LogMessage(string.Format("Upload completed,Server response: {0}", l_pStreamReader.ReadToEnd()));
                            }
                        }
                    }
                }//Proxy check
            }// try
            catch (Exception l_pExp)
            {
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }//catch

            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pError;
        }

        /// <summary>
        /// Occur when upload file is completed successfully
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Arguments see UploadFileCompletedEventArgs</param>
        private void l_pWebClient_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            Error.Error l_pError = new FenbeRex.ZendaNex.Error.Error();
            try
            {
                // UserState has to be an object array with an AutoResetEvent at index 0 and a slot
                // for the result at index 1. The signature matches
                // UploadFileCompletedEventHandler.
                object[] l_pObject = (object[])e.UserState;

                if (e.Error != null)
                {
                    l_pError.SetError(e.Error);
                    Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
                }

                // The result is stored before the event is set, so a thread woken by it reads the
                // finished Error; when the upload reported no error, the fresh Error is stored.
                l_pObject[1] = l_pError;

                // Sync thread
                ((AutoResetEvent)(l_pObject[0])).Set();
            }
            catch (Exception l_pExp)
            {
                // If UserState does not have that shape, the cast throws, the event is not set and
                // the error is only logged.
                l_pError.SetError(l_pExp);
                Log4cplus.ERROR_LogMessage(l_pError.BuildErrorReport());
            }
            Log4cplus.DEBUG_LogMessage("Leave");
        }

        #endregion
    }// TransactionFileHelper class
}// FenbeRex.ZendaNex.TransactionFileHelper 
