using System;
using System.Net;
using System.Runtime.InteropServices;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.AgentObjectsManager.Helpers
{
    public class FenbeRexWebClient : WebClient
    {
        protected Int32 m_iTimeOut;

        public FenbeRexWebClient(int a_iTimeOut)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            string m_szlogMsgBuffer = null;
            try
            {
                m_iTimeOut = a_iTimeOut;
            }
            catch(Exception ex)
            {
                m_szlogMsgBuffer = String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(m_szlogMsgBuffer);
            }

            Log4cplus.DEBUG_LogMessage("Leave");
        }

              
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest l_pWebRequest = null;
            string m_szlogMsgBuffer = null;
            string m_szEvenBuffer = null;
            Log4cplus.DEBUG_LogMessage("Enter");
            try
            {
                l_pWebRequest = base.GetWebRequest(address);

                if (l_pWebRequest != null)
                {
                    m_szEvenBuffer = String.Format("Download File, Info: Setting Download file time out value {0}", m_iTimeOut);
			        Log4cplus.INFO_LogMessage(m_szEvenBuffer);
                    l_pWebRequest.Timeout = m_iTimeOut;
                }
                else
                {
                    m_szEvenBuffer = String.Format("Download File, Info: Can not setting  Download file time out using system default");
			        Log4cplus.INFO_LogMessage(m_szEvenBuffer);
                }

            }
            catch (Exception ex)
            {
                m_szlogMsgBuffer = String.Format("Exception: Occurred errCode {0}, System Description {1}", Marshal.GetLastWin32Error(), ex.Message);
                Log4cplus.ERROR_LogMessage(m_szlogMsgBuffer);
                throw;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return l_pWebRequest;
        }   
    
    }
}
