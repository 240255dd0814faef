/*
 * Plain data class filled by XmlSerializer. Enable and Status come from attributes and the other
 * fields from child elements, and the AccountID element maps onto the Account field.
 */
using System;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    public class AgentGUIConfig
    {
        /// <summary>
        /// An integer rather than a Boolean, so the XML attribute must hold a number.
        /// </summary>
        [XmlAttribute("Enable")]
        public Int32 Enable;

        [XmlAttribute("Status")]
        public String Status;

        [XmlElement("PollingTime")]
        public Int64 PollingTime;

        [XmlElement("AccountID")]
        public string Account;

        [XmlElement("ServerUrl")]
        public String ServerUrl;

        [XmlElement("SubmitUrl")]
        public string SubmitUrl;

        [XmlElement("MsgURL")]
        public string MsgURL;

        [XmlElement("Serial")]
        public String Serial;

        [XmlElement("HttpTimeOut")]
        public int HttpTimeOut;
        
        [XmlElement("FenbeRexServerURL")]
        public String FenbeRexServerURL;

        [XmlElement("FenbeRexRdsURL")]
        public String FenbeRexRdsURL;

        [XmlElement("FenbeRexRdsName")]
        public String FenbeRexRdsName;

        [XmlElement("FenbeRexServerProxyURL")]
        public String FenbeRexServerProxyURL;
        
        /// <summary>
        /// When an element is absent after deserialization, value-type fields keep 0 and string
        /// fields stay null.
        /// </summary>
        [XmlElement("FenbeRexServerProxyPort")]
        public int FenbeRexServerProxyPort;

        [XmlElement("FenbeRexRdsProxyURL")]
        public String FenbeRexRdsProxyURL;

        [XmlElement("FenbeRexRdsProxyPort")]
        public int FenbeRexRdsProxyPort;
    }
}
