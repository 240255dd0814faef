/*
 * Subclasses WebClient to apply a fixed timeout to every request it creates. The constructor
 * stores the value, and GetWebRequest, which WebClient calls for each operation such as OpenRead
 * or DownloadFile, copies it onto the new request.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.AgentObjectsManager.Helpers
{
    public class FenbeRexWebClient : WebClient
    {
        /// <summary>
        /// In milliseconds; assigned to WebRequest.Timeout for each request.
        /// </summary>
        protected Int32 m_iTimeOut;

        public FenbeRexWebClient(int a_iTimeOut)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            string l_szLogMsgBuffer = null;
            try
            {
                m_iTimeOut = a_iTimeOut;
            }
            catch(Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

              
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest l_pWebRequest = null;
            string l_szLogMsgBuffer = null;
            string l_szEventBuffer = null;
            Log4cplus.DEBUG_LogMessage("Enter");
            try
            {
                l_pWebRequest = base.GetWebRequest(address);

                if (l_pWebRequest != null)
                {
                    l_szEventBuffer = String.Format("Download File, Info: Setting Download file time out value {0}", m_iTimeOut);
			        Log4cplus.INFO_LogMessage(l_szEventBuffer);
                    // The Timeout setter rejects negative values other than -1; that exception is
                    // caught below and rethrown.
                    l_pWebRequest.Timeout = m_iTimeOut;
                }
                else
                {
                    l_szEventBuffer = String.Format("Download File, Info: Can not setting  Download file time out using system default");
			        Log4cplus.INFO_LogMessage(l_szEventBuffer);
                }

            }
            catch (Exception ex)
            {
                l_szLogMsgBuffer = String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(l_szLogMsgBuffer);
                // Rethrowing makes the WebClient operation that asked for the request fail,
                // instead of continuing without the timeout.
                throw;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pWebRequest;
        }   
    
    }
}
