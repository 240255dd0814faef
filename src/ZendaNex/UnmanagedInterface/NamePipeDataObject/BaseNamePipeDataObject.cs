/*
 * Base for objects sent over the named pipe as XML: it holds only a status string, serialized as
 * the CurrentStatus element, which every derived message inherits alongside its own
 * XmlElement-tagged properties.
 */
using System.Xml;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.UnmanagedInterface.NamePipeDataObject
{
    public abstract class BaseNamePipeDataObject
    {
        protected string m_CurrentStatus;

        public BaseNamePipeDataObject()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        ~BaseNamePipeDataObject()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }

        [XmlElement("CurrentStatus")]
        public string CurrentStatus
        {
            set { m_CurrentStatus = value; }
            get { return m_CurrentStatus; }
        }

    } // class BaseNamePipeDataObject
} // namespace
