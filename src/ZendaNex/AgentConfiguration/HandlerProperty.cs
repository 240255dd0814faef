using System.Xml.Serialization;
using System.ComponentModel;
namespace FenbeRex.ZendaNex.AgentConfiguration
{
    public class HandlerProperty
    {
        /// <summary>
        /// The name of the attribute that is used for serialization and deserialization.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name;
        /// <summary>
        /// The value of the attribute that is used for serialization and deserialization.
        /// </summary>
        [XmlAttribute("value")]
        public string value;
        /// <summary>
        /// Whether the property is enabled(=1) or disabled (=0).
        /// </summary>
        [XmlAttribute("Enable")]
        public int Enable;
        /// <summary>
        /// Since the deserialize create that object and call its default constructor .
        /// the default constructor call the parent constructor if there is any .
        /// it mean that for cases where the adding this property is optional we give it a default value 
        /// of 1. this will affect only nested objects when they get deserialize . we should think more and
        /// more about this issue.
        /// </summary>
        [XmlAttribute("override")]
        [DefaultValue("1")]
        public string Override = "1";
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; the field initializer has
        /// already set Override to "1" by the time it runs.
        /// </summary>
        public HandlerProperty()
        {

        }
    }//end of class HandlerProperty
} // end of namespace AgentConfiguration
