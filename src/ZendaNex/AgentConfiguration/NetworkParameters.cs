using System;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This is a network parameters object which is used in various network communications
    /// on the Server side
    /// </summary>
    public class NetworkParameters : ICloneable
    {
        /// <summary>
        /// Name to display in Agent UI
        /// </summary>
        protected String m_Name;

        /// <summary>
        /// URL represent the network instance to connect. Can be a DNS or IP address and a port.
        /// <example>”http://www.helpdesk.example” or “http://203.0.113.3:91”</example>
        /// </summary>
        protected String m_URL;

        /// <summary>
        ///  The address of the proxy to be used in case the network instance is not open to the
        ///  open world. IP address or DNS. Example: "http://192.168.1.1”" or "http://172.16.200.1:8181”"
        /// </summary>
        protected String m_ProxyAddress;

        /// <summary>
        ///  Proxy port access
        /// </summary>
        protected int m_ProxyPort;

        /// <summary>
        ///  Proxy user name access
        /// </summary>
        protected String m_ProxyUserName;

        /// <summary>
        ///  Proxy user password encrypted with a defined strong key
        /// </summary>
        protected String m_ProxyPassword;

        /// <summary>
        ///  Force the use of System Proxy Settings (=1) or not (=0)
        /// </summary>
        protected int m_UseSystemProxySetting;

        /// <summary>
        /// Every string starts as empty and every int as 0, so a new object never carries null.
        /// </summary>
        public NetworkParameters()
        {
            m_Name = String.Empty;
            m_URL = String.Empty;
            m_ProxyAddress = String.Empty;
            m_ProxyPort = 0;
            m_ProxyUserName = String.Empty;
            m_ProxyPassword = String.Empty;
            m_UseSystemProxySetting = 0;
        }

        /// <summary>
        /// Support for ICloneable interface - Create a clone of this object
        /// </summary>
        /// <returns>Clone of object</returns>
        public object Clone()
        {
            // build
            NetworkParameters oNetworkParameters = new NetworkParameters();

            // assign values
            oNetworkParameters.m_Name = m_Name;
            // A shallow copy is enough because strings are immutable and the other fields are
            // ints.
            oNetworkParameters.m_URL = m_URL;
            oNetworkParameters.m_ProxyAddress = m_ProxyAddress;
            oNetworkParameters.m_ProxyPort = m_ProxyPort;
            oNetworkParameters.m_ProxyUserName = m_ProxyUserName;
            oNetworkParameters.m_ProxyPassword = m_ProxyPassword;
            oNetworkParameters.m_UseSystemProxySetting = m_UseSystemProxySetting;

            // Returned as object because of ICloneable, so callers must cast it.
            return oNetworkParameters;
        }

        /// <summary>
        /// Getter and Setter for Name
        /// </summary>
        public String Name
        {
            // Null and empty both read as an empty string, since the setter accepts null.
            get
            {
                // if not empty
                if ((m_Name == null) || (m_Name.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_Name);
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Getter and Setter for URL
        /// </summary>
        public String URL
        {
            get
            {
                // if not empty
                if ((m_URL == null) || (m_URL.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_URL);
            }
            set
            {
                m_URL = value;
            }
        }

        /// <summary>
        /// Getter and Setter for Proxy Address
        /// </summary>
        public String ProxyAddress
        {
            get
            {
                // if not empty
                if ((m_ProxyAddress == null) || (m_ProxyAddress.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_ProxyAddress);
            }
            set { m_ProxyAddress = value; }
        }

        /// <summary>
        /// Getter and Setter for Proxy Port
        /// </summary>
        public int ProxyPort
        {
            get
            {
                // 0 is the default when no port is set.
                return m_ProxyPort;
            }
            set { m_ProxyPort = value; }
        }

        /// <summary>
        /// Getter and Setter for Proxy User Name
        /// </summary>
        public String ProxyUserName
        {
            get
            {
                // if not empty
                if ((m_ProxyUserName == null) || (m_ProxyUserName.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_ProxyUserName);
            }
            set { m_ProxyUserName = value; }
        }

        /// <summary>
        /// Getter and Setter for Proxy Password
        /// </summary>
        public String ProxyPassword
        {
            // Returned exactly as stored, with no decoding here.
            get
            {
                // if not empty
                if ((m_ProxyPassword == null) || (m_ProxyPassword.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_ProxyPassword);
            }
            set { m_ProxyPassword = value; }
        }

        /// <summary>
        ///  Force the use of System Proxy Settings (=1) or not (=0)
        /// </summary>
        public int UseSystemProxySetting
        {
            // 1 forces the system proxy settings, 0 does not.
            get { return m_UseSystemProxySetting; }
            set { m_UseSystemProxySetting = value; }
        }
    }
}
