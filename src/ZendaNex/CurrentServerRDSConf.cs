using FenbeRex.ZendaNex.AgentConfiguration;
using FenbeRex.ZendaNex.UnmanagedInterface;

namespace FenbeRex.ZendaNex
{
    /// <summary>
    /// The route messages take: straight to the server, or through a relay (RDS).
    /// </summary>
    public class CurrentServerRDSConf
    {
        /// <summary>
        /// true sends the messages that allow it through the relay.
        /// </summary>
        public bool m_UseRds = false;

        /// <summary>
        /// The relay's display name, sent as RdsName.
        /// </summary>
        public string m_CurrentRdsName = string.Empty;

        /// <summary>
        /// URL and proxy of the server or relay in use.
        /// </summary>
        public NetworkParameters CurrentParameters = new NetworkParameters();

        /// <summary>
        /// A copy of these settings; the network parameters are shared, as nothing changes them.
        /// </summary>
        public CurrentServerRDSConf Copy()
        {
            return (CurrentServerRDSConf)MemberwiseClone();
        }

        /// <summary>
        /// Logs the settings.
        /// </summary>
        public void Print()
        {
            Log4cplus.INFO_LogMessage(string.Format("Info: Use RDS = {0}, RDS name = {1}, Name = {2}, URL = {3}, Proxy = {4}:{5}, Use system proxy = {6}",
                m_UseRds, m_CurrentRdsName, CurrentParameters.Name, CurrentParameters.URL, CurrentParameters.ProxyAddress, CurrentParameters.ProxyPort, CurrentParameters.UseSystemProxySetting));
        }
    }
}
