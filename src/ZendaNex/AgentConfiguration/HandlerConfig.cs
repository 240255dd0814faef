using System.Collections.Generic;
using System.Xml.Serialization;
namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This object is used for serialization and deserialization.
    /// It is the representation in memory of the hanlder tag described
    /// in the agent config file.
    /// </summary>
    public class HandlerConfig
    {
        /// <summary>
        /// The name that the serialization was done under.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name;
        /// <summary>
        /// Wether the property is enabled.
        /// </summary>
        [XmlAttribute("Enable")]
        public int Enable;
        /// <summary>
        /// List of properties of the handler. The handler will get the
        /// properties.
        /// </summary>
        [XmlElement("property")]
        public List<HandlerProperty> HandlerPropertyList;
        /// <summary>
        /// A missing property list deserializes as null, not empty, so callers must check it.
        /// </summary>
        public HandlerConfig()
        {
            HandlerPropertyList = null;
        }
    }//end of class HandlerConfig
}
