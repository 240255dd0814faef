using System.Collections.Generic;
using System.Xml.Serialization;
namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This object is used for serialization and deserialization.
    /// It is the representation in memory of the machine id tag described
    /// in the agent config file.
    /// </summary>
    public class MachineIdConfig
    {


        /// <summary>
        /// The type of the machine id.
        /// </summary>
        [XmlAttribute("type")]
        public string type;

        /// <summary>
        /// Valid MachineID read attempt count
        /// </summary>
        [XmlAttribute("MaxRetry")]
        public int m_MaxRetry;

        /// <summary>
        /// Get the time delay between Retry
        /// </summary>
        [XmlAttribute("RetrySpanTime")]
        public int m_RetrySpanTim;

        /// <summary>
        /// List of properties.
        /// </summary>
        [XmlElement("property")]
        public List<MachineIdMethod> m_oHandlerPropertyList;
        
    }//end of class MachineIdConfig
}
