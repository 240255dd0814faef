using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.AgentConfiguration
{
    /// <summary>
    /// Machine id settings
    /// </summary>
    public class MachineIdMethod
    {
        /// <summary>
        /// The name of the attribute that is used for serialization and deserialization.
        /// </summary>
        [XmlAttribute("Name")]
        public string name;
        /// <summary>
        /// The value of the attribute that is used for serialization and deserialization.
        /// </summary>
        [XmlAttribute("value")]
        public string value;

    }//end of class MachineIdMethod
}
