using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// This object is used for serialization and deserialization.
    /// It is the representation in memory of the hanlder that work with
    /// this device.
    /// </summary>
    public class DeviceHandlerConfig
    {
        /// <summary>
        /// The name that the serialization was done under.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name;
        /// <summary>
        /// The time in sec of the internal between call to the handler to check if it is time to run.
        /// </summary>
        [XmlAttribute("ScheduleTimeInterval")]
        public string ScheduleTimeInterval;

        /// <summary>
        /// The name of the handler Config The name of the handler to run. 
        /// </summary>
        [XmlAttribute("HandlerReference")]
        public string HandlerReference;

        /// <summary>
        ///  wheter this device handler is enabled.
        /// </summary>
        [XmlAttribute("Enable")]
        public int Enable;

        
    }
}
