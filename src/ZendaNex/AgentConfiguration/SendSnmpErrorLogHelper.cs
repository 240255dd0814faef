using System;
using System.Text;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.Communication;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// Reports a feature-pack progress message to the server's log servlet.
    /// </summary>
    public class SendSnmpErrorLogHelper
    {
        /// <summary>
        /// Posts a_szMessage to {ReportURL}/snmperrorlog through the proxy the parameters name.
        /// </summary>
        /// <returns>false when the parameters are missing or the post fails</returns>
        public bool SendLogToServerSnmpServlet(string a_szMessage, ReportProgressParameters a_pReportProgressParameters)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bRetval = false;
            try
            {
                if (a_pReportProgressParameters == null || string.IsNullOrEmpty(a_pReportProgressParameters.ReportURL))
                {
                    Log4cplus.ERROR_LogMessage("Error: No report progress parameters, the log is not sent");
                }
                else
                {
                    NetworkParameters pNetworkParameters = new NetworkParameters();
                    int iProxyPort = 0;
                    pNetworkParameters.URL = a_pReportProgressParameters.ReportURL;
                    pNetworkParameters.ProxyAddress = a_pReportProgressParameters.ProxyAddress;
                    if (int.TryParse(a_pReportProgressParameters.ProxyPort, out iProxyPort))
                    {
                        pNetworkParameters.ProxyPort = iProxyPort;
                    }
                    string szResponse = null;
                    string szUrl = string.Format("{0}/{1}", a_pReportProgressParameters.ReportURL.TrimEnd('/'), ServletListDefinition.SERVER_LOG_SERVLET);
                    Error.Error pError = new HttpGetAndPostMethods().PostToServer(szUrl, pNetworkParameters, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(a_szMessage), ref szResponse);
                    bRetval = pError.Success;
                }
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Failed to send the log to the server, System Description {0}", e.Message));
                bRetval = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bRetval;
        }
    }
}
