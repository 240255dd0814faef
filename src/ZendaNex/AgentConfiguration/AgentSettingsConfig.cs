using System;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This object is used for serialization and deserialization.
    /// It is the representation in memory of the agent settings tag described
    /// in the agent config file.
    /// </summary>
    public class AgentSettingsConfig
    {
        #region Variables

        //!Indicating if it's a first time on the agent!
        protected String m_FirstTime;

        //!Indicating if agent is running (value = disable)!
        protected String m_DisableAgent;

        /// <summary>
        /// Serialized by the LogLevel property below; an absent element leaves 0.
        /// </summary>
        protected int m_iLogLevel;

        /// <summary>
        /// Free text, stored exactly as read.
        /// </summary>
        protected String m_szAgentVersion;

        /// <summary>
        /// Worker Recovery interval in Seconds
        /// </summary>
        protected int m_iIntervalForWorkerRecoverySec;

        /// <summary>
        /// Folder to store agent backup files
        /// </summary>
        protected string m_szAgentLogBackupFolder;

        /// <summary>
        /// Machine ID used to enable the agents based on serial number
        /// </summary>
        [XmlElement("MachineID")]
        public MachineIdConfig m_oMachineIdConfig;

        /// <summary>
        /// Kept as a string even though its values are 1 or 0, so it is never normalized.
        /// </summary>
        protected String m_EnableActionCenterNotification;
        #endregion

        /// <summary>
        /// Indicates if it's a first time on the server - set to “Y”
        /// </summary>
        [XmlElement("FirstTime")]
        public String FirstTime
        {

            // Returns null when the element was absent, since the setter never runs in that case.
            get {
                return m_FirstTime;
            }
            set
            {
                // A null value throws NullReferenceException, and XmlSerializer passes an empty
                // element as an empty string, not null.
                value = value.ToUpper();

                // Y, 1 and YES in any case become Y; everything else, including an empty string,
                // becomes N.
                if ((value == "Y") || (value == "1") || (value == "YES"))
                {
                    m_FirstTime = "Y";
                }
                else
                {
                    m_FirstTime = "N";
                }
            }
        }

        /// <summary>
        /// Indicates if agent is running (value = disable)
        /// </summary>
        [XmlElement("DisableAgent")]
        public String DisableAgent
        {
            // Null when the element is absent; otherwise always Y or N.
            get { return m_DisableAgent; }
            set
            {
                // ToUpper uses the current culture, so the comparison depends on the machine's
                // locale.
                value = value.ToUpper();

                // Accepts Y, 1 and YES; anything else stores N, so the agent is treated as
                // enabled.
                if ((value == "Y") || (value == "1") || (value == "YES"))
                {
                    m_DisableAgent = "Y";
                }
                else
                {
                    m_DisableAgent = "N";
                }
            }
        }

        /// <summary>
        /// Agent log level
        /// </summary>
        [XmlElement("LogLevel")]
        public int LogLevel 
        {
            get { return m_iLogLevel; }
            set { m_iLogLevel = value; }
        }

        /// <summary>
        /// Agent Version
        /// </summary>
        [XmlElement("AgentVersion")]
        public String AgentVersion
        {
            get { return m_szAgentVersion; }
            set { m_szAgentVersion = value; }
        }

        /// <summary>
        /// Worker Recovery interval in Seconds
        /// </summary>
        [XmlElement("WorkerReLaunchIntervalSec")]
        public int IntervalForWorkerRecoverySec
        {
            get { return m_iIntervalForWorkerRecoverySec; }
            set { m_iIntervalForWorkerRecoverySec = value; }
        }

        
        /// <summary>
        /// Gets or sets the agent log backup folder.
        /// </summary>
        /// <value>The agent log backup folder.</value>
        [XmlElement("AgentLogBackupFolder")]
        public String AgentLogBackupFolder
        {
            get
            {
                return m_szAgentLogBackupFolder;
            }
            set
            {
                m_szAgentLogBackupFolder = value;
            }
        }

        /// <summary>
        /// Used to enable or disable the modern action center notifications
        /// The value hold 1 for true and 0 for false
        /// </summary>
        [XmlElement("EnableActionCenterNotification")]
        public string EnableActionCenterNotification
        {
            get
            {
                return m_EnableActionCenterNotification;
            }
            set
            {
                m_EnableActionCenterNotification = value;
            }
        }
    }//end of class AgentSettingsConfig
}
