/*
 * Downloads one named file over HTTP into a local target path, trying an RDS URL when one is set
 * and otherwise the FenbeRex server URL. DownloadFileManager logs the command held in
 * DowLoadFileCommand, then calls FlippingDownloadFile once per retry until an attempt succeeds.
 * Each attempt waits a random delay that the stop event can cut short, and may flip from the RDS
 * parameters to the server parameters. DowadLoadFile does the HTTP work through FenbeRexWebClient:
 * it reads Content-Length first and then checks the saved file's size against it. Further helpers
 * fetch a server-side .MD5 text file and hash a local file with MD5.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Threading;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.AgentConfiguration;
using System.Text;

namespace FenbeRex.AgentObjectsManager.Helpers
{
    /// <summary>
    /// Value type holding everything one download needs. It is passed by value, so each method
    /// works on its own copy, and the MD5 helper builds a fresh command instead of editing the
    /// caller's.
    /// </summary>
    public struct DowLoadFileCommand
    {
       /// <summary>
       /// Used both as the escaped URL path segment and, in the MD5 helper, as the base of the
       /// local .MD5 file name.
       /// </summary>
       public String DownloadFileName;
       /// <summary>
       /// Full local path that DownloadFile writes to; on a size mismatch the file at this path is
       /// deleted.
       /// </summary>
       public String TargetPath;
       /// <summary>
       /// Number of FlippingDownloadFile attempts; DownloadFileManager replaces zero or negative
       /// values with 1.
       /// </summary>
       public Int32 DownloadFileRetries;
       /// <summary>
       /// In seconds; DowadLoadFile multiplies it by 1000 and passes it to FenbeRexWebClient as a
       /// per-request timeout.
       /// </summary>
       public Int32 DownloadFileTimeOut;
       /// <summary>
       /// Only matters when the RDS URL is set: it allows one more attempt against the server
       /// parameters after an RDS failure.
       /// </summary>
       public Boolean UseFlippingMechanism;
       /// <summary>
       /// Used directly when no RDS URL is set, and as the fallback target when flipping.
       /// </summary>
       public NetworkParameters FenbeRexServerNetworkParameters;
       /// <summary>
       /// A null or empty URL here means there is no RDS, so FlippingDownloadFile goes straight to
       /// the server parameters.
       /// </summary>
       public NetworkParameters FenbeRexRdsNetworkParameters;

       /// <summary>
       /// Print download File command parameters information for debug purpose.
       /// </summary>
       /// <returns></returns>
       public bool PrintDownloadParametersLogInformation()
       {
           Log4cplus.DEBUG_LogMessage("Enter");
	       bool l_bRetVal = true;
           string l_szLogMsgBuffer = null;
           string l_szEventBuffer = null;
           StringBuilder l_pInformationBuffer = null;
           string l_szInformationBufferTemp = null;
           string l_szCommunicationInformation = null;
        
           try
	       {

               // Collects every section into one buffer so the whole command is logged as a single
               // multi-line INFO message.
               l_pInformationBuffer = new StringBuilder();

               l_pInformationBuffer.AppendLine("Info: Download parameters:");

               l_szInformationBufferTemp = String.Format("\tDownload File Name: {0}", DownloadFileName);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_szInformationBufferTemp = String.Format("\tTarget path: {0}", TargetPath);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_szInformationBufferTemp = String.Format("\tTotal retries: {0}", DownloadFileRetries);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_szInformationBufferTemp = String.Format("\tDownload time out: {0}", DownloadFileTimeOut);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_szInformationBufferTemp = String.Format("\tUse Flipping mechanism: {0}", UseFlippingMechanism);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               // The helper returns an empty string when the URL is empty, so both an empty URL
               // and a failed build end in the "No ... parameters" line below.
               l_bRetVal = BuildCommunicationParametersLogInformation(FenbeRexServerNetworkParameters, ref l_szCommunicationInformation);
               if (!l_bRetVal)
               {
                   l_szEventBuffer = String.Format("Warning: Failed to build FenbeRex server communication parameters log information");
                   Log4cplus.WARN_LogMessage(l_szEventBuffer);
                   // Clearing it makes a failed build print the "No server communication
                   // parameters" line instead of partial text.
                   l_szCommunicationInformation = String.Empty;
               }
               
               l_bRetVal = true;
               l_szInformationBufferTemp = String.Format("\tFenbeRex server communication parameters:");
               l_bRetVal = String.IsNullOrEmpty(l_szCommunicationInformation);
               if (l_bRetVal)
               {
                   l_szInformationBufferTemp += String.Format(" No FenbeRex server communication parameters");
                   l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               }
               else
               {
                   // The helper ends each of its lines with AppendLine, so plain Append here still
                   // leaves the buffer ending in a newline.
                   l_szInformationBufferTemp = l_szInformationBufferTemp + "\n" + l_szCommunicationInformation;
                   l_pInformationBuffer.Append(l_szInformationBufferTemp);
                   l_bRetVal = true;
               }

               // The same ref variable is reused: the call overwrites it, or the failure branch
               // below clears it, so server text cannot appear in the RDS section.
               l_bRetVal = BuildCommunicationParametersLogInformation(FenbeRexRdsNetworkParameters, ref l_szCommunicationInformation);
               if (!l_bRetVal)
               {
                   l_szEventBuffer = String.Format("Warning: Failed to build FenbeRex Rds communication parameters log information");
                   Log4cplus.WARN_LogMessage(l_szEventBuffer);
                   l_szCommunicationInformation = String.Empty;
               }



               l_szInformationBufferTemp = String.Format("\tFenbeRex Rds communication parameters:");
               l_bRetVal = String.IsNullOrEmpty(l_szCommunicationInformation);
               if (l_bRetVal)
               {
                   l_szInformationBufferTemp += String.Format(" No FenbeRex Rds communication parameters");
                   l_pInformationBuffer.Append(l_szInformationBufferTemp);

               }
               else
               {
                   l_szInformationBufferTemp = l_szInformationBufferTemp + "\n" + l_szCommunicationInformation;
                   l_pInformationBuffer.Append(l_szInformationBufferTemp);
                   l_bRetVal = true;
               }


               // The return value is false only when an exception is caught, because every earlier
               // false result is reset to true.
               Log4cplus.INFO_LogMessage(l_pInformationBuffer.ToString());
		
           }
	       catch(Exception ex)
	       {	
		         l_szLogMsgBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}", 
			         Marshal.GetLastWin32Error(),ex.Message) ;
		         Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
		         l_bRetVal = false;
	       }
           Log4cplus.DEBUG_LogMessage("Leave");
	       return l_bRetVal;
       }
       /// <summary>
       /// Builds indented lines for one NetworkParameters value and stops at the first missing
       /// part. No URL gives an empty string. A URL with no proxy address, or with port 0, gives
       /// only the URL line. A proxy without a user name leaves out the user line. Example: URL
       /// set, proxy "p" on port 8080 and no user name give three lines. Returns true on every
       /// early exit and false only when an exception is caught.
       /// </summary>
       public bool BuildCommunicationParametersLogInformation(NetworkParameters a_pNetworkParameters, ref string a_szInformationBuffer)
       {
           Log4cplus.DEBUG_LogMessage("Enter");
           bool l_bRetVal = true;
           string l_szLogMsgBuffer = null;
           StringBuilder l_pInformationBuffer = null;
           string l_szInformationBufferTemp = null;
           try
           {
               l_pInformationBuffer = new StringBuilder();

               l_bRetVal = String.IsNullOrEmpty(a_pNetworkParameters.URL);
               if (l_bRetVal)
               {
                   l_bRetVal = true;
                   goto Leave_Function;
               }
               l_bRetVal = true;
               l_szInformationBufferTemp = String.Format("\t\tURL: {0}", a_pNetworkParameters.URL);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_bRetVal = (String.IsNullOrEmpty(a_pNetworkParameters.ProxyAddress) || (a_pNetworkParameters.ProxyPort == 0));
               if (l_bRetVal)
               {
                   l_bRetVal = true;
                   goto Leave_Function;
               }
               l_bRetVal = true;
               l_szInformationBufferTemp = String.Format("\t\tProxy address: {0}", a_pNetworkParameters.ProxyAddress);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_szInformationBufferTemp = String.Format("\t\tProxy prot: {0}", a_pNetworkParameters.ProxyPort);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

               l_bRetVal = String.IsNullOrEmpty(a_pNetworkParameters.ProxyUserName);
               if (l_bRetVal)
               {
                   l_bRetVal = true;
                   goto Leave_Function;
               }
               l_bRetVal = true;
               l_szInformationBufferTemp = String.Format("\t\tProxy user name: {0}", a_pNetworkParameters.ProxyUserName);
               l_pInformationBuffer.AppendLine(l_szInformationBufferTemp);

           // Every early exit jumps here, so the ref string is assigned on every path that does
           // not throw, even when it is empty.
           Leave_Function:

               a_szInformationBuffer = l_pInformationBuffer.ToString();
    

           }
           catch (Exception ex)
           {
               l_szLogMsgBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}",
                   Marshal.GetLastWin32Error(), ex.Message);
               Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
               l_bRetVal = false;
           }
           Log4cplus.DEBUG_LogMessage("Leave");
           return l_bRetVal;
       }
   }
    /// <summary>
    /// Holds no fields, so each call works only from the DowLoadFileCommand and stop event it is
    /// given.
    /// </summary>
    public class DownloadFileHelper
    {


        /// <summary>
        /// Download file manager wrapper the flipping function,check how many retries to download file do,
        ///and check if download fail (could not downloaded or the file was corrupted)
        /// </summary>
        /// <param name="a_StopEvent">Specifies the stop/close service event when received signal will stop to download file and return.</param>
        /// <param name="a_pDowLoadFileCommand">Parameters are used for the download file</param>
        /// <returns></returns>
        public bool DownloadFileManager(AutoResetEvent a_StopEvent,DowLoadFileCommand a_pDowLoadFileCommand)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            string l_szLogMsgBuffer = null;
            string l_szEventBuffer = null;
            const Int32 c_DefaultRetries = 1;
            Int32 l_iRetries = c_DefaultRetries;
            string l_szFileMD5 = String.Empty;
            string l_szServerFileMD5 = String.Empty;
        
            try
            {
                // A logging failure only produces a warning; it does not stop the download.
                l_bRetVal = a_pDowLoadFileCommand.PrintDownloadParametersLogInformation();
                if (!l_bRetVal)
                {
                    l_szLogMsgBuffer = String.Format("Warning: Failed to print download parameters information in the log");
                    Log4cplus.WARN_LogMessage(l_szLogMsgBuffer);
                    l_bRetVal = true;
                }
                

                // Example: 0 or -2 becomes 1; 3 allows up to three attempts.
                l_iRetries = a_pDowLoadFileCommand.DownloadFileRetries;
                if (l_iRetries <= 0)
                {
                    l_szLogMsgBuffer = String.Format("Warning: Download file retries value is not valid {0} use default {1}", l_iRetries,c_DefaultRetries);
                    Log4cplus.WARN_LogMessage(l_szLogMsgBuffer);
                    l_iRetries = c_DefaultRetries;
                
                }

                // The loop ends at the first success, and the method returns the last attempt's
                // result. It is false only when every attempt failed or an exception escaped. A
                // stop signal does not break the loop, but because the event is set again, each
                // remaining attempt returns false right away.
                for (Int32 Count = 0; Count < l_iRetries; Count++)
                {
//*******************************************************Download******************************************************
                    l_szEventBuffer = String.Format("Info: Starting to download file {0} retry {1} of {2}", a_pDowLoadFileCommand.DownloadFileName,(Count + 1),l_iRetries);
                    Log4cplus.INFO_LogMessage(l_szEventBuffer);
                
                    l_bRetVal = FlippingDownloadFile(a_StopEvent, a_pDowLoadFileCommand);
                    if (!l_bRetVal)
                    {
                        l_szEventBuffer = String.Format("Error: Failed to download file {0} retry {1} of {2}", a_pDowLoadFileCommand.DownloadFileName, (Count + 1), l_iRetries);
                        Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                        continue;
                    }

                    l_szEventBuffer = String.Format("Info: The file {0} was successfully download  after {1} retry", a_pDowLoadFileCommand.DownloadFileName, (Count + 1));
                    Log4cplus.INFO_LogMessage(l_szEventBuffer);
                    break;
                
                
                }

//*******************************************************Download Done*************************************************
     


            }
            catch (Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                l_bRetVal = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;
        }


        /// <summary>
        /// Download file by checking if the Agent has RDS server. if Agent has RDS server, the Agent will try to
        /// download file from RDS server, if download fail, and the Flipping flag was turned on, the Agent will 
        /// try download file from FenbeRex server.
        /// if Agent doesn't have RDS server the Agent will download file from FenbeRex Server.
        /// </summary>
        /// <param name="a_StopEvent">Specifies the stop/close service event when received signal will stop to download file and return.</param>
        /// <param name="a_pDowLoadFileCommand">Parameters are used for the download file</param>
        /// <returns></returns>
        protected bool FlippingDownloadFile(AutoResetEvent a_StopEvent, DowLoadFileCommand a_pDowLoadFileCommand)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = false;
            string l_szDownloadURL = null;

            bool l_bWaitForStopEvent = true;
            Boolean l_bHasRDS = false;
            Random l_pRandom = new Random();
            TimeSpan l_pRandomTimeToWait;
            Int32 l_iRandomOffset = 0;
            NetworkParameters l_pCommunicationParameters;
            
            string l_szLogMsgBuffer = null;
            string l_szEventBuffer = null;
            string l_szEscapedName = null;


          

            try
            {
                
                // Next(60) returns 0 to 59, so every attempt first waits between 0 and 59 seconds.
                l_iRandomOffset = l_pRandom.Next(60);
                l_pRandomTimeToWait = TimeSpan.FromSeconds(l_iRandomOffset);

                l_szEventBuffer = String.Format ("Download File, Info: Agent wait for {0} seconds before start to download file", l_pRandomTimeToWait);
		        Log4cplus.INFO_LogMessage(l_szEventBuffer);

                // WaitOne returns true as soon as the stop event is signaled within the delay, and
                // false when the full delay passes. On an AutoResetEvent a true result also resets
                // the event.
                l_bWaitForStopEvent = a_StopEvent.WaitOne(l_pRandomTimeToWait);
		        if (l_bWaitForStopEvent)
		        {
			        l_szEventBuffer = String.Format ("Download File, Info: Stop event occurred");
			        Log4cplus.INFO_LogMessage(l_szEventBuffer);	
			        l_bRetVal = false;
			        // Keep the stop signaled, so the next retries and the caller see it too
			        a_StopEvent.Set();
			        goto Leave_Function;
		        }
                // The result from here on comes from DowadLoadFile, or is forced to false on the
                // failure paths below.
                l_bRetVal = true;
                //check if Agent has RDS server
                if (!String.IsNullOrEmpty(a_pDowLoadFileCommand.FenbeRexRdsNetworkParameters.URL))
                {
                    l_pCommunicationParameters = a_pDowLoadFileCommand.FenbeRexRdsNetworkParameters;
                    //Agent has FenbeRex Rds server
                    l_bHasRDS = true;
                }
                else
                {
                    //Agent does not have FenbeRex RDS server
                    l_pCommunicationParameters = a_pDowLoadFileCommand.FenbeRexServerNetworkParameters;
                    l_bHasRDS = false;
                }
                
                l_szEscapedName = Uri.EscapeDataString(a_pDowLoadFileCommand.DownloadFileName);
                l_szDownloadURL = String.Format("{0}/download/{1}", l_pCommunicationParameters.URL, l_szEscapedName);
                l_bRetVal = DowadLoadFile(a_pDowLoadFileCommand, l_szDownloadURL, l_pCommunicationParameters);
                // With no RDS there is nothing to flip to. With RDS, flipping must be enabled
                // before the server is tried once.
                if(!l_bRetVal)
                {
                    if (!l_bHasRDS)
                    {
                        l_szEventBuffer = String.Format("Error: Download File, Failed to to download file {0} from {1},", a_pDowLoadFileCommand.DownloadFileName, l_szDownloadURL);
                        Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                        l_bRetVal = false;
                        goto Leave_Function;
                    }
                    
                    if (!a_pDowLoadFileCommand.UseFlippingMechanism)
                    {
                        l_szEventBuffer = String.Format("Error: Download File: Failed to download file {0} from {1}, Can't use flipping mechanism for downloading from FenbeRex server", a_pDowLoadFileCommand.DownloadFileName, l_szDownloadURL);
                        Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                        l_bRetVal = false;
                        goto Leave_Function;
                    

                    }
                    


//*******************************************************Start Flipping download (from server with RDS in to Server without RDS)
                    l_szEventBuffer = String.Format("Info: Download File, download file from RDS failed, flipping to fenberex server");
                    Log4cplus.Persistent_LogMessage(l_szEventBuffer);
                    
                    // The server attempt reuses the same command, so the timeout and target path
                    // stay the same, and there is no second random wait.
                    l_pCommunicationParameters = a_pDowLoadFileCommand.FenbeRexServerNetworkParameters;
                    l_bHasRDS = false;
                    
                    l_szEscapedName = Uri.EscapeDataString(a_pDowLoadFileCommand.DownloadFileName);
                    l_szDownloadURL = String.Format("{0}/download/{1}", l_pCommunicationParameters.URL, l_szEscapedName);
                    l_bRetVal = DowadLoadFile(a_pDowLoadFileCommand, l_szDownloadURL, l_pCommunicationParameters);
                    if(!l_bRetVal)
                    {
                        l_szEventBuffer = String.Format("Download File, Error when try to download file {0} from {1}", a_pDowLoadFileCommand.DownloadFileName, l_szDownloadURL);
                        Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                        l_bRetVal = false;
                        goto Leave_Function;
                    }

                }
                
                
 

           

            }
            catch (Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                l_bRetVal = false;
            }
            // Reached from every goto and by falling through after the try or catch, so the Leave
            // log and return run on every path.
            Leave_Function:
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;
        }
        /// <summary>
        /// Download file.
        /// </summary>
        /// <param name="a_pDowLoadFileCommand"></param>
        /// <param name="a_pDowLoadFileCommand.DownloadFileName">Must be a file name without any full or partial path</param>
        /// <param name="a_szDownLoadURL"></param>
        /// <param name="a_pCommunicationParameters"></param>
        /// <returns></returns>
        protected bool DowadLoadFile(DowLoadFileCommand a_pDowLoadFileCommand, String a_szDownLoadURL, NetworkParameters a_pCommunicationParameters)
        {
            

            bool l_bRetVal = true;
            Log4cplus.DEBUG_LogMessage("Enter");
            FenbeRexWebClient l_pFenbeRexWebClient = null;
            IWebProxy l_pWebProxy = null;
            String l_szContentLength = null;
            Int64 l_lContentLength = 0L;
            double l_dMB = 0.0d;
            string l_szLogMsgBuffer = null;
            string l_szEventBuffer = null;
            FileInfo l_pDowLoadFileInfo = null;
            DateTime l_pStartTime = DateTime.MinValue;
            DateTime l_pStopTime = DateTime.MinValue;
            TimeSpan l_pElaspedTime = TimeSpan.MinValue;
            Int32 l_iTimeOutConvertedValueMilliSeconds = 0;
            ExamineProxyAvailabilityHelper l_pExamineProxyAvailabilityHelper = null;
            try
            {
                // Converts seconds to milliseconds, e.g. 30 becomes 30000. In the default
                // unchecked context the Int32 product overflows above 2,147,483 seconds.
                l_iTimeOutConvertedValueMilliSeconds = a_pDowLoadFileCommand.DownloadFileTimeOut * 1000;

                l_szEventBuffer = String.Format("Download File, Info: Download file, File URL: {0}, Download time out: {1}", a_szDownLoadURL, l_iTimeOutConvertedValueMilliSeconds);
 
                Log4cplus.INFO_LogMessage(l_szEventBuffer);

                // The using block disposes the client even when a goto leaves the block early.
                using (l_pFenbeRexWebClient = new FenbeRexWebClient(l_iTimeOutConvertedValueMilliSeconds))
                {
                    l_pExamineProxyAvailabilityHelper = new ExamineProxyAvailabilityHelper();
                    // Only the Success flag of the result is checked; the built proxy comes back
                    // through the ref argument.
                    l_bRetVal = l_pExamineProxyAvailabilityHelper.BuildProxyObjectHelper(a_pCommunicationParameters, ref l_pWebProxy).Success;
                    if (!l_bRetVal)
                    {
                        l_szLogMsgBuffer = String.Format("Error: Failed to build proxy object");
                        Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                        l_bRetVal = false;
                        goto Leave_Function;

                    }
                    
                    l_pFenbeRexWebClient.Proxy = l_pWebProxy;

                    l_szEventBuffer = String.Format("Download File , Info: Prepares to download file, Getting The file Size before starting to download the file from {0}", a_szDownLoadURL);
                    Log4cplus.INFO_LogMessage(l_szEventBuffer);
                    // This first request only fetches headers. The returned stream is disposed
                    // without reading the body, and ResponseHeaders then holds this response's
                    // headers.
                    using (l_pFenbeRexWebClient.OpenRead(a_szDownLoadURL))
                    {

                        l_szContentLength = l_pFenbeRexWebClient.ResponseHeaders["Content-Length"];
                    }

                    // A response without Content-Length, such as a chunked one, fails the download
                    // because the size check below needs it.
                    l_bRetVal = String.IsNullOrEmpty(l_szContentLength);
                    if(l_bRetVal)
                    {
                        l_szLogMsgBuffer = String.Format("Download File, Errro: Failed to get Content-Length of the File {0}", a_szDownLoadURL);
                        Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                        l_bRetVal = false; 
                        goto Leave_Function;

                    }
                    l_bRetVal = true;
                    l_bRetVal = Int64.TryParse(l_szContentLength, out l_lContentLength);
                    if (!l_bRetVal)
                    {
                        l_szLogMsgBuffer = String.Format("Download File , Error: Failed to convert Content-Length buffer into int type: {0}", l_szContentLength);
                        Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                        l_bRetVal = false;
                        goto Leave_Function;
                    }

                    // The return value is ignored; the MB figure is used only in log text.
                    ConvertBytesToMegabytes(l_lContentLength, ref l_dMB);
			
                    // The "00" format rounds to a whole number with at least two digits, e.g. 2.3
                    // MB prints as 02 and 12.7 MB as 13.
                    l_szEventBuffer = String.Format("Download File ,==========> Download File {0}, File Size {1:00} MB <==========", a_szDownLoadURL, l_dMB);
                    Log4cplus.INFO_LogMessage(l_szEventBuffer);

                    l_pStartTime = DateTime.Now;
                    // A second request fetches the body; like the header request, it gets its
                    // timeout in FenbeRexWebClient.GetWebRequest.
                    l_pFenbeRexWebClient.DownloadFile(a_szDownLoadURL, a_pDowLoadFileCommand.TargetPath);
                    l_pStopTime = DateTime.Now;

                    l_pElaspedTime = l_pStopTime - l_pStartTime;

                    l_pDowLoadFileInfo = new FileInfo(a_pDowLoadFileCommand.TargetPath);
                    // The expected size comes from the earlier header request. On a mismatch the
                    // saved file is deleted, so no file of the wrong size stays at TargetPath.
                    if (l_pDowLoadFileInfo.Length != l_lContentLength)
                    {
                        l_szEventBuffer = String.Format("Download File , Error: ==========> Failed to Download file {0}, files size are not match : Will not save corrupted files, Expected size {1}, Existing download file size {2}, Total download time {3:00}:{4:00}:{5:00}:{6:000} <==========",
                a_szDownLoadURL,l_lContentLength, l_pDowLoadFileInfo.Length, l_pElaspedTime.Hours, l_pElaspedTime.Minutes, l_pElaspedTime.Seconds, l_pElaspedTime.Milliseconds);
                    Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                        File.Delete(a_pDowLoadFileCommand.TargetPath);

                        l_bRetVal = false;
                        goto Leave_Function;
                    }
                }
                // Sits outside the using block, so it runs only after the client is disposed and
                // only when no goto fired.
                l_szEventBuffer = String.Format("Download File ,Info:  ==========> The File downloaded successfully  {0}  ,File Size {1:00} MB ,Total download time {2:00}:{3:00}:{4:00}:{5:000} <==========",
    a_szDownLoadURL, l_dMB, l_pElaspedTime.Hours, l_pElaspedTime.Minutes, l_pElaspedTime.Seconds, l_pElaspedTime.Milliseconds);
                Log4cplus.INFO_LogMessage(l_szEventBuffer);





            }
            catch (Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Dowadload File , Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                l_bRetVal = false;
            }
            // Exceptions from OpenRead or DownloadFile, such as a WebException on a timeout or
            // HTTP error status, end in the catch and give false.
            Leave_Function:
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;
        
        
        }
        /// <summary>
        /// Divides by 1024 twice in float arithmetic, e.g. 5,242,880 bytes gives 5.0. Float keeps
        /// about seven significant digits. Returns true unless an exception is caught.
        /// </summary>
        protected bool ConvertBytesToMegabytes(Int64 a_Btes, ref double a_MB)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            string l_szLogMsgBuffer = null;
            bool l_bRetVal = true;

            try
            {
                a_MB = ((a_Btes / 1024f) / 1024f); 

            }
            catch (Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Download File , Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                l_bRetVal = false;

            
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;    
        
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature and accepts a certificate only
        /// when the SSL policy check reported no errors.
        /// </summary>
        protected bool ValidateRemoteCertificate(object sender,X509Certificate cert,X509Chain chain,SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        } 


        /// <summary>
        /// Fetches the server's "&lt;name&gt;.MD5" text file through FlippingDownloadFile, so it
        /// gets the same random wait, stop-event check and RDS-to-server fallback. It returns the
        /// trimmed contents through the ref argument and deletes the local copy; on failure the ref
        /// value is left unchanged.
        /// </summary>
        protected bool DownloadFileSignatureMD5(AutoResetEvent a_StopEvent, DowLoadFileCommand a_pDowLoadFileCommand,ref string a_MD5eSignature)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;
            string l_szEventBuffer = null;
            

            try
            {
                // Every field is assigned below before use, which the compiler requires for an
                // uninitialized local struct.
                DowLoadFileCommand l_pDowLoadFileCommand;
                string l_DownloadFileName = a_pDowLoadFileCommand.DownloadFileName;
                l_DownloadFileName += ".MD5";

                l_pDowLoadFileCommand.DownloadFileName = l_DownloadFileName;
                // The file is saved beside the target under the download name, e.g. name pkg.zip
                // and target C:\d\out.bin give C:\d\pkg.zip.MD5.
                l_pDowLoadFileCommand.TargetPath = Path.Combine(Path.GetDirectoryName(a_pDowLoadFileCommand.TargetPath), l_DownloadFileName);
                // Neither FlippingDownloadFile nor DowadLoadFile reads this field, so the
                // signature file gets a single flipping attempt either way.
                l_pDowLoadFileCommand.DownloadFileRetries = 1;
                l_pDowLoadFileCommand.DownloadFileTimeOut = a_pDowLoadFileCommand.DownloadFileTimeOut;
                l_pDowLoadFileCommand.FenbeRexRdsNetworkParameters = a_pDowLoadFileCommand.FenbeRexRdsNetworkParameters;
                l_pDowLoadFileCommand.FenbeRexServerNetworkParameters = a_pDowLoadFileCommand.FenbeRexServerNetworkParameters;
                l_pDowLoadFileCommand.UseFlippingMechanism = a_pDowLoadFileCommand.UseFlippingMechanism;


                Log4cplus.INFO_LogMessage(String.Format("Download File, Info: Starting to download file {0}", l_pDowLoadFileCommand.DownloadFileName));

                l_bRetVal = FlippingDownloadFile(a_StopEvent, l_pDowLoadFileCommand);
                if (!l_bRetVal)
                {
                    Log4cplus.ERROR_LogMessage(String.Format("Error: Failed to download file {0}", l_pDowLoadFileCommand.DownloadFileName));
                }
                else
                {

                    Log4cplus.INFO_LogMessage(String.Format("Download File, Info: The file {0} was successfully", l_pDowLoadFileCommand.DownloadFileName));


                    // Trim drops surrounding whitespace and line endings, so only the text in the
                    // file is returned.
                    a_MD5eSignature = File.ReadAllText(l_pDowLoadFileCommand.TargetPath);
                    a_MD5eSignature = a_MD5eSignature.Trim();
                    File.Delete(l_pDowLoadFileCommand.TargetPath);

                    Log4cplus.INFO_LogMessage(String.Format("File {0} MD5 Signature From Server is {1}", a_pDowLoadFileCommand.DownloadFileName, a_MD5eSignature));
                }

            }
            catch (Exception ex)
            {
                l_szEventBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                l_bRetVal = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;
        }


        /// <summary>
        /// Streams the file through MD5 and returns 32 lowercase hex characters with no separators:
        /// BitConverter output in the "AB-CD-EF" style becomes "abcdef". If the file is missing or
        /// cannot be opened, the exception is caught and the ref value is left unchanged.
        /// </summary>
        protected bool GenerateFileSignatureMD5(String a_FilePath, ref String a_MD5eSignatur)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool l_bRetVal = true;


            string l_szEventBuffer = null;
            MD5 l_pMD5 = null;
            FileStream l_pFilestream = null;
            Byte[] l_HashData = null;

            try
            {
                using (l_pMD5 = MD5.Create())
                using (l_pFilestream = new FileStream(a_FilePath, FileMode.Open, FileAccess.Read))
                {
                    l_HashData = l_pMD5.ComputeHash(l_pFilestream);
                }
                a_MD5eSignatur = BitConverter.ToString(l_HashData);
                a_MD5eSignatur = a_MD5eSignatur.Replace("-", "").ToLower();
            }
            catch (Exception ex)
            {
                l_szEventBuffer = String.Format("Download File, Exception: Occurred errCode {0},System Description {1}",
                    Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szEventBuffer);
                l_bRetVal = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_bRetVal;
        }

      

    }
}
