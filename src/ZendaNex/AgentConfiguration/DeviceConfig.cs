using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This object is used for serialization and deserialization of the 
    /// DeviceConfig object in the agent config file. 
    /// This object is the representation of the xml code that describe a 
    /// device.It contain a list of all the handler that work with this 
    /// device . the attributes are: 
    ///
    /// Name of the device.
    /// Whether the device is enabled (=1) or not (=0).
    /// </summary>
    public class DeviceConfig
    {

        /// <summary>
        /// The name Device of the attribute.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name;
        

        /// <summary>
        /// The status of the attribute that can be 
        /// either Enable (=1) or Disable (=0).
        /// </summary>
        [XmlAttribute("Enable")]
        public int Enable;

        /// <summary>
        /// list of handlers.
        /// </summary>
        [XmlElement("Handler")]
        public List<DeviceHandlerConfig> DeviceHandlerList;
    }
}
