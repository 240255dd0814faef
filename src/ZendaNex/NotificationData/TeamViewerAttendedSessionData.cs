/*
 * Carries data for an attended TeamViewer session as XML elements: the TeamViewerQS path,
 * administrator user name and password, request id, and result fields for success, an error
 * description and invalid admin privileges. Like ShowLoadingNotificationData, it is never rendered
 * as a toast, so BuildToastNotificationsXml throws NotSupportedException.
 */
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.NotificationData
{
    [XmlRoot( "TeamViewerAttendedSessionData" )]
    public class TeamViewerAttendedSessionData : BaseNotificationData
    {
        /// <summary>
        /// The string fields have no initializer and start as null; XmlSerializer omits null
        /// strings when writing, so unset values produce no element rather than an empty one.
        /// </summary>
        protected string m_TeamViewerQSPath;
        protected string m_AdminUserName;
        protected string m_AdminPassword;
        /// <summary>
        /// Both flags start false and stay false unless set, or read as true from XML.
        /// </summary>
        protected bool m_TeamViewerQSSucceeded = false;
        protected string m_ErrorDescription;
        protected string m_RequestId;
        protected bool m_AdminPrivilegesInvalid = false;

        [XmlElement( "TeamViewerQSPath" )]
        public string TeamViewerQSPath
        {
            get { return m_TeamViewerQSPath; }
            set { m_TeamViewerQSPath = value; }
        }

        [XmlElement( "AdminUserName" )]
        public string AdminUserName
        {
            get { return m_AdminUserName; }
            set { m_AdminUserName = value; }
        }

        [XmlElement( "AdminPassword" )]
        public string AdminPassword
        {
            get { return m_AdminPassword; }
            set { m_AdminPassword = value; }
        }

        [XmlElement( "TeamViewerQSSucceeded" )]
        public bool TeamViewerQSSucceeded
        {
            get { return m_TeamViewerQSSucceeded; }
            set { m_TeamViewerQSSucceeded = value; }
        }

        [XmlElement( "ErrorDescription" )]
        public string ErrorDescription
        {
            get { return m_ErrorDescription; }
            set { m_ErrorDescription = value; }
        }

        [XmlElement( "RequestId" )]
        public string RequestId
        {
            get { return m_RequestId; }
            set { m_RequestId = value; }
        }

        [XmlElement( "AdminPrivilegesInvalid" )]
        public bool AdminPrivilegesInvalid
        {
            get { return m_AdminPrivilegesInvalid; }
            set { m_AdminPrivilegesInvalid = value; }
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
