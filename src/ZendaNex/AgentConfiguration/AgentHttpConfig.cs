using System;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// 2020-07-30 New Version This class will hold all the http configuration that the agent 
    /// need ,as of now: 
    /// 1) Enable – whether or not the http communicator shold be loaded. 
    /// 2) Status – In Use \ Stopped \ Error – will be written anytime something happens with the communicator. 
    ///             This can be writen by either the agent ot the communicator (if it opens error log) or by a human 
    ///             technician. a. In use – the communicator had managed to connect to the server successfully and 
    ///             download server updates. 
    ///             b. Stopped – (can be done only by human scripter) – if the communicator stopped for any reason (i.e. 
    ///             busy agent, or any other reason that will lead us to want to stop the communication), then the 
    ///             scripter can mark it as “stopped” .no logging will be fulfill. 
    ///             c. Error – If the communicator couldn’t establish a connection with the server, or generally had any type of problem which caused it 
    ///             to stop, it will mark itself as "Error” and write log file (http.log) in which it write the reason .
    /// 
    /// 3)PollingTime – the polling time in seconds defines the amount of seconds the communicator should wait before it 
    /// send data from the queue files and prompt the server \ rds for data. 
    /// 4) Account – the account name that the agent belong to 
    /// 5) Serial – The serial number that the agent want to recieved data from.
    /// 
    /// Obsolete Properties: 
    /// Username , Password, URL, Port, Relative Path, Proxy URL , Proxy port. 
    /// </summary>
    public class AgentHttpConfig
    {
        #region Variable
        /// <summary>
        /// Whether this device is enabled(=1) or disabled (=0).
        /// </summary>
        protected int m_iEnable;

        /// <summary>
        /// In Use \ Stopped \ Error \
        /// this value can be change by the user or the http commuincator
        /// </summary>
        protected String m_szStatus = null;

        /// <summary>
        /// polling time in seconds from the server
        /// </summary>
        protected long m_lPollingTime;

        /// <summary>
        /// the account name that the agent belong to
        /// </summary>
        protected String m_szAccount = null;

        /// <summary>
        /// the serial number that the agent need to recieved data from
        /// </summary>
        protected String m_szSerial = null;

        /// <summary>
        /// Th htp time out for the communication, (for download)
        /// </summary>
        protected int m_iHttpTimeOut;

        /// <summary>
        /// Th htp time out for the communication of server_rds,
        /// </summary>
        protected int m_iFenberexServerRdsHttpTimeOut;

        /// <summary>
        /// Whether the http communication get the header EXPECT: 100 CONTINU=1 or not= 0 
        /// </summary>
        protected int m_iDisableExpect100Continue;

        /// <summary>
        /// The time time out per file dowanload over http. in sec. 
        /// </summary>
        protected int m_DownloadFileTimeOut;

        /// <summary>
        /// The number of time the agent have to try to Do the dowanlod
        /// </summary>
        protected int m_DownloadFileRetries;
        #endregion

        #region FenbeRexServerSettings

        /// <summary>
        /// Display name for the rds; its public property maps it to the FenbeRexRdsName element.
        /// </summary>
        protected String m_FenbeRexRdsName;

        /// <summary>
        /// Url of the FenbeRex Server instance that user Agent communicate with
        /// </summary>
        protected String m_FenbeRexServerURL;

        /// <summary>
        /// RDS Proxy URL for the agent connection to FenbeRex Server
        /// </summary>
        protected String m_FenbeRexServerProxyURL;

        /// <summary>
        /// Proxy port for FenbeRex Server Proxy
        /// </summary>
        protected int m_FenbeRexServerProxyPort;

        /// <summary>
        /// Proxy user name for FenbeRex Server Proxy
        /// </summary>
        protected String m_FenbeRexServerProxyUserName;

        /// <summary>
        /// Proxy Password for FenbeRex Server Proxy
        /// Encrypted with a defined key  )
        /// </summary>
        protected String m_FenbeRexServerProxyPassword;

        /// <summary>
        /// Force the use of System Proxy Settings for Server Proxy (=1) or not (=0)
        /// </summary>
        protected int m_FenbeRexServerUseSystemProxySetting;

        #endregion

        #region FenbeRexRdsSettings

        /// <summary>
        /// Url of the rds instance that user Agent communicate with
        /// </summary>
        protected String m_FenbeRexRdsURL;

        /// <summary>
        /// RDS Proxy URL for the agent connection to rds server
        /// </summary>
        protected String m_FenbeRexRdsProxyURL;

        /// <summary>
        /// Proxy port for RDS server Proxy
        /// </summary>
        protected int m_FenbeRexRdsProxyPort;

        /// <summary>
        /// Proxy user name for RDS server Proxy
        /// </summary>
        protected String m_FenbeRexRdsProxyUserName;

        /// <summary>
        /// Proxy Password for RDS server Proxy
        /// Encrypted with a defined key  )
        /// </summary>
        protected String m_FenbeRexRdsProxyPassword;

        /// <summary>
        /// Force the use of System Proxy Settings for RDS Proxy (=1) or not (=0)
        /// </summary>
        protected int m_FenbeRexRdsUseSystemProxySetting;

        #endregion

        /// <summary>
        /// Getter and Setter for Enable
        /// </summary>
        [XmlAttribute("Enable")]
        public int Enable
        {
            // Serialized as an attribute; 1 means enabled, 0 means disabled.
            get
            {
                // return
                return m_iEnable;
            }
            set
            {
                m_iEnable = value;
            }

        }

        /// <summary>
        /// Getter and Setter for the Status
        /// </summary>
        [XmlAttribute("Status")]
        public String Status
        {
            // Null and empty both read back as an empty string, so a missing attribute is written
            // back as an empty attribute.
            get
            {
                // if empty
                if (m_szStatus == null || m_szStatus.Length == 0)
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_szStatus;
            }
            set
            {
                m_szStatus = value;
            }
        }

        /// <summary>
        /// Getter and Setter for the polling time
        /// </summary>
        [XmlElement("PollingTime")]
        public long PollingTime
        {
            // Value in seconds; an absent element leaves 0.
            get { return m_lPollingTime; }
            set { m_lPollingTime = value; }
        }

        /// <summary>
        /// Getter and Setter for the Account Name
        /// </summary>
        [XmlElement("AccountID")]
        public String Account
        {
            // As with the other string getters, null is normalized to an empty string, so callers
            // never see null.
            get
            {
                // if empty
                if (m_szAccount == null || m_szAccount.Length == 0)
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_szAccount;
            }
            set
            {
                m_szAccount = value;
            }
        }

        /// <summary>
        /// Getter and Setter for the Serial Number
        /// </summary>
        [XmlElement("Serial")]
        public String Serial
        {
            get
            {
                // if empty
                if (m_szSerial == null || m_szSerial.Length == 0)
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_szSerial;
            }
            set
            {
                m_szSerial = value;
            }
        }



        /// <summary>
        /// Getter and Setter for the http time out
        /// </summary>
        [XmlElement("HttpTimeOut")]
        public int HttpTimeOut
        {
            // An absent element leaves 0, since an int field has no null state.
            get
            {
                return m_iHttpTimeOut;
            }
            set { m_iHttpTimeOut = value; }
        }

        /// <summary>
        /// Getter and Setter for the fenberex rds http timeout
        /// </summary>
        [XmlElement("FenberexServerRdsHttpTimeOut")]
        public int FenberexServerRdsHttpTimeOut
        {
            get
            {
                return m_iFenberexServerRdsHttpTimeOut;
            }
            set
            {
                m_iFenberexServerRdsHttpTimeOut = value;
            }
        }

        /// <summary>
        /// Getter and Setter for the DisableExpect100Continue
        /// </summary>
        [XmlElement("IgnoreExpect100Continue")]
        public int DisableExpect100Continue
        {
            // The XML element is named IgnoreExpect100Continue while the property is
            // DisableExpect100Continue; the file must use the element name.
            get
            {
                // return
                return m_iDisableExpect100Continue;
            }
            set
            {
                m_iDisableExpect100Continue = value;
            }
        }


        /// <summary>
        /// Fenberex Instance URL
        /// </summary>
        [XmlElement("FenbeRexServerURL")]
        public String FenbeRexServerURL
        {
            get
            {
                // if empty
                if ((m_FenbeRexServerURL == null) || (m_FenbeRexServerURL.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_FenbeRexServerURL;
            }
            set
            {
                m_FenbeRexServerURL = value;
            }
        }

        /// <summary>
        /// RDS Instance URL
        /// </summary>
        [XmlElement("FenbeRexRdsURL")]
        public String FenbeRexRdsURL
        {
            get
            {
                // if empty
                if ((m_FenbeRexRdsURL == null) || (m_FenbeRexRdsURL.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_FenbeRexRdsURL;
            }
            set
            {
                m_FenbeRexRdsURL = value;
            }
        }

        /// <summary>
        /// Name to display in UI
        /// </summary>
        [XmlElement("FenbeRexRdsName")]
        public String FenbeRexRdsName
        {
            get
            {
                // if empty
                if ((m_FenbeRexRdsName == null) || (m_FenbeRexRdsName.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_FenbeRexRdsName;
            }
            set
            {
                m_FenbeRexRdsName = value;
            }
        }




        /// <summary>
        /// The fenberex server proxy url in case the fenberex server instance that the
        /// agent communicate with needs a proxy to get through
        /// </summary>
        [XmlElement("FenbeRexServerProxyURL")]
        public String FenbeRexServerProxyURL
        {
            get
            {
                // if empty
                if ((m_FenbeRexServerProxyURL == null) || (m_FenbeRexServerProxyURL.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_FenbeRexServerProxyURL;
            }
            set
            {
                m_FenbeRexServerProxyURL = value;
            }
        }

        /// <summary>
        /// The server proxy port in case the server instance that the
        /// agent commuincate with needs a proxy to get through
        /// </summary>
        [XmlElement("FenbeRexServerProxyPort")]
        public int FenbeRexServerProxyPort
        {
            get
            {
                return m_FenbeRexServerProxyPort;
            }
            set { m_FenbeRexServerProxyPort = value; }
        }

        /// <summary>
        /// The rds proxy url in case the rds server instance that the
        /// agent communicate with needs a proxy to get through
        /// </summary>
        [XmlElement("FenbeRexRdsProxyURL")]
        public String FenbeRexRdsProxyURL
        {
            get
            {
                // if empty
                if ((m_FenbeRexRdsProxyURL == null) || (m_FenbeRexRdsProxyURL.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return m_FenbeRexRdsProxyURL;
            }
            set
            {
                m_FenbeRexRdsProxyURL = value;
            }
        }

        /// <summary>
        /// The rds proxy port in case the rds instance that the
        /// agent commuincate with needs a proxy to get through
        /// </summary>
        [XmlElement("FenbeRexRdsProxyPort")]
        public int FenbeRexRdsProxyPort
        {
            get
            {
                return m_FenbeRexRdsProxyPort;
            }
            set { m_FenbeRexRdsProxyPort = value; }
        }

        /// <summary>
        /// Getter and Setter for the DownloadFileTimeOut
        /// </summary>
        [XmlElement("DownloadFileTimeOut")]
        public int DownloadFileTimeOut
        {
            get
            {
                return m_DownloadFileTimeOut;
            }
            set
            {
                m_DownloadFileTimeOut = value;
            }
        }

        /// <summary>
        /// The number of download attempts; an absent element leaves 0.
        /// </summary>
        [XmlElement("DownloadFileRetries")]
        public int DownloadFileRetries
        {
            get
            {
                return m_DownloadFileRetries;
            }
            set { m_DownloadFileRetries = value; }
        }

        #region FenberexServerProxySettings

        /// <summary>
        /// Proxy user name for FenbeRex Server Proxy
        /// </summary>
        [XmlElement("FenbeRexServerProxyUserName")]
        public String FenbeRexServerProxyUserName
        {
            get
            {
                // if not empty
                if ((m_FenbeRexServerProxyUserName == null) || (m_FenbeRexServerProxyUserName.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_FenbeRexServerProxyUserName);
            }
            set { m_FenbeRexServerProxyUserName = value; }
        }

        /// <summary>
        /// Stored and returned exactly as found in the file, with no decoding in this class.
        /// </summary>
        [XmlElement("FenbeRexServerProxyPassword")]
        public String FenbeRexServerProxyPassword
        {
            get
            {
                // if not empty
                if ((m_FenbeRexServerProxyPassword == null) || (m_FenbeRexServerProxyPassword.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_FenbeRexServerProxyPassword);
            }
            set { m_FenbeRexServerProxyPassword = value; }
        }

        /// <summary>
        /// Force the use of System Proxy Settings (=1) or not (=0)
        /// </summary>
        [XmlElement("FenbeRexServerUseSystemProxySetting")]
        public int FenbeRexServerUseSystemProxySetting
        {
            get { return m_FenbeRexServerUseSystemProxySetting; }
            set { m_FenbeRexServerUseSystemProxySetting = value; }
        }
        #endregion

        #region FenbeRexRdsSettings

        /// <summary>
        /// Proxy user name for rds server Proxy
        /// </summary>
        [XmlElement("FenbeRexRdsProxyUserName")]
        public String FenbeRexRdsProxyUserName
        {
            get
            {
                // if not empty
                if ((m_FenbeRexRdsProxyUserName == null) || (m_FenbeRexRdsProxyUserName.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_FenbeRexRdsProxyUserName);
            }
            set { m_FenbeRexRdsProxyUserName = value; }
        }

        [XmlElement("FenbeRexRdsProxyPassword")]
        public String FenbeRexRdsProxyPassword
        {
            get
            {
                // if not empty
                if ((m_FenbeRexRdsProxyPassword == null) || (m_FenbeRexRdsProxyPassword.Length == 0))
                {
                    // return an empty string
                    return String.Empty;
                }

                // return
                return (m_FenbeRexRdsProxyPassword);
            }
            set { m_FenbeRexRdsProxyPassword = value; }
        }

        /// <summary>
        /// 1 forces the system proxy settings, 0 does not.
        /// </summary>
        [XmlElement("FenbeRexRdsUseSystemProxySetting")]
        public int FenbeRexRdsUseSystemProxySetting
        {
            get { return m_FenbeRexRdsUseSystemProxySetting; }
            set { m_FenbeRexRdsUseSystemProxySetting = value; }
        }
        #endregion

        /// <summary>
        /// Getter and Setter for the FenbeRex Server Network Parameters
        /// </summary>
        [XmlIgnore]
        public NetworkParameters FenbeRexServerNetworkParameters
        {
            // Builds a fresh snapshot each call, so changing the returned object does not change
            // this config.
            get
            {
                // build
                NetworkParameters oNetworkParameters = new NetworkParameters();
                // A fixed name identifies which endpoint the parameters belong to.
                oNetworkParameters.Name = "FenbeRexServer";

                // assign value
                oNetworkParameters.URL = m_FenbeRexServerURL;
                // Raw fields are passed on; NetworkParameters getters turn null into an empty
                // string.
                oNetworkParameters.ProxyAddress = m_FenbeRexServerProxyURL;
                oNetworkParameters.ProxyPort = m_FenbeRexServerProxyPort;
                oNetworkParameters.ProxyUserName = m_FenbeRexServerProxyUserName;
                oNetworkParameters.ProxyPassword = m_FenbeRexServerProxyPassword;
                oNetworkParameters.UseSystemProxySetting = m_FenbeRexServerUseSystemProxySetting;


                // return
                return oNetworkParameters;
            }
            // A null value throws NullReferenceException; all six fields are replaced together.
            set
            {
                // get
                NetworkParameters oNetworkParameters = value;

                // assign value
                m_FenbeRexServerURL = oNetworkParameters.URL;
                m_FenbeRexServerProxyURL = oNetworkParameters.ProxyAddress;
                m_FenbeRexServerProxyPort = oNetworkParameters.ProxyPort;
                m_FenbeRexServerProxyUserName = oNetworkParameters.ProxyUserName;
                m_FenbeRexServerProxyPassword = oNetworkParameters.ProxyPassword;
                m_FenbeRexServerUseSystemProxySetting = oNetworkParameters.UseSystemProxySetting;
            }
        }

        /// <summary>
        /// Getter and Setter for the FenbeRex Rds Network Parameters
        /// </summary>
        [XmlIgnore]
        public NetworkParameters FenbeRexRdsNetworkParameters
        {
            // Same snapshot pattern as the server parameters, built from the rds fields.
            get
            {
                // build
                NetworkParameters oNetworkParameters = new NetworkParameters();
                oNetworkParameters.Name = "FenbeRexRds";

                // assign value
                oNetworkParameters.URL = m_FenbeRexRdsURL;
                oNetworkParameters.ProxyAddress = m_FenbeRexRdsProxyURL;
                oNetworkParameters.ProxyPort = m_FenbeRexRdsProxyPort;
                oNetworkParameters.ProxyUserName = m_FenbeRexRdsProxyUserName;
                oNetworkParameters.ProxyPassword = m_FenbeRexRdsProxyPassword;
                oNetworkParameters.UseSystemProxySetting = m_FenbeRexRdsUseSystemProxySetting;


                // return
                return oNetworkParameters;
            }
            // A null value throws; the rds fields are overwritten all at once.
            set
            {
                // get
                NetworkParameters oNetworkParameters = value;

                // assign value
                m_FenbeRexRdsURL = oNetworkParameters.URL;
                m_FenbeRexRdsProxyURL = oNetworkParameters.ProxyAddress;
                m_FenbeRexRdsProxyPort = oNetworkParameters.ProxyPort;
                m_FenbeRexRdsProxyUserName = oNetworkParameters.ProxyUserName;
                m_FenbeRexRdsProxyPassword = oNetworkParameters.ProxyPassword;
                m_FenbeRexRdsUseSystemProxySetting = oNetworkParameters.UseSystemProxySetting;
            }
        }
    }
}
