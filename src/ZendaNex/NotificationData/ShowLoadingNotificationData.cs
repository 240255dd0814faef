/*
 * XML-serializable notification data that adds only an unsigned session id to the base fields; it
 * is never shown as a toast, so BuildToastNotificationsXml throws NotSupportedException instead of
 * returning false.
 */
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.NotificationData
{
    [XmlRoot( "ShowLoadingNotificationData" )]
    public class ShowLoadingNotificationData : BaseNotificationData
    {
        protected uint m_SessionID;

        [XmlElement( "SessionID" )]
        public uint SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }

        /// <summary>
        /// Not shown as a toast, like the hot-key event data.
        /// </summary>
        public override bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml)
        {
            throw new System.NotSupportedException();
        }
    }
}
