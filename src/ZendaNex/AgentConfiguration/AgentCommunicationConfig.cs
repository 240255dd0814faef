/*
 * Holds the HTTP communication and agent settings sections that are read from and written to the
 * agent config XML.
 */
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    public class AgentCommunicationConfig
    {
        /// <summary>
        /// XmlSerializer matches this element name exactly, so a file that spells it differently
        /// leaves this field null.
        /// </summary>
        [XmlElement("HttpCommuncation")]
        public AgentHttpConfig m_oAgentHttpConfig;

        [XmlElement("AgentSettings")]
        public AgentSettingsConfig m_oAgentSettingsConfig;

   }
}
