using System;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// Reads the server and relay addresses from the loaded agent configuration.
    /// </summary>
    public class ServerRDSUrlConfig
    {
        /// <summary>
        /// The direct server route, filled by ReadFenbeRexServerConfiguration.
        /// </summary>
        public CurrentServerRDSConf m_CurrentServerRDSConf = new CurrentServerRDSConf();

        /// <summary>
        /// Fills m_CurrentServerRDSConf with the server's network parameters; a_bRds tells
        /// whether a relay URL is configured.
        /// </summary>
        /// <returns>false when the configuration has no communication section</returns>
        public bool ReadFenbeRexServerConfiguration(ref bool a_bRds)
        {
            Log4cplus.DEBUG_LogMessage("Enter");
            bool bSucceeded = true;
            try
            {
                AgentHttpConfig pHttpConfig = CSingleton<AgentConfig>.CreateInstance().m_AgentCommunication.m_oAgentHttpConfig;
                m_CurrentServerRDSConf.m_UseRds = false;
                m_CurrentServerRDSConf.CurrentParameters = pHttpConfig.FenbeRexServerNetworkParameters;
                a_bRds = !string.IsNullOrEmpty(pHttpConfig.FenbeRexRdsURL);
                m_CurrentServerRDSConf.Print();
            }
            catch (Exception e)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception: Failed to read the server configuration, System Description {0}", e.Message));
                bSucceeded = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bSucceeded;
        }
    }
}
