/*
 * Abstract base for notification payloads that are serialized to XML. It holds the text shared by
 * every payload: body, header, right-to-left flag, user name and the show-more button label. Each
 * subclass must turn its data into toast XML through BuildToastNotificationsXml, which returns a
 * success flag and passes the XML back through a ref string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.NotificationData
{
    [Serializable]
    [XmlRootAttribute("NonInteractiveNotificationData", IsNullable = false)]
    public abstract class BaseNotificationData
    {
        /// <summary>
        /// String fields start as String.Empty rather than null, so derived builders can call Split
        /// on MessageBody unless null is assigned through a setter.
        /// </summary>
        protected string m_szMessageBody = String.Empty;
        protected string m_szMessageHeader = String.Empty;
        protected bool m_bRTL;
        protected string m_UserName = string.Empty;
        protected string m_ShowMoreButtonValue = String.Empty;
        public BaseNotificationData()
        {
            FenbeRex.ZendaNex.UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Enter");
            FenbeRex.ZendaNex.UnmanagedInterface.Log4cplus.DEBUG_LogMessage("Leave");
        }

        # region Public Properties
        [XmlElement("MessageBody")]
		public string MessageBody
		{
			 get{return m_szMessageBody;}
			 set{m_szMessageBody = value;}
		}

        [XmlElement("MessageHeader")]
		public string MessageHeader
		{
			 get{return m_szMessageHeader;}
			 set{m_szMessageHeader = value;}
		}
		
		[XmlElement("RTL")]
		public bool RTL
		{
			 get{return m_bRTL;}
			 set{m_bRTL = value;}
		}
         
        [XmlElement("UserName")]
		public string UserName
		{
			 get{return m_UserName;}
			 set{m_UserName = value;}
		}

        [XmlElement("ShowMoreButtonValue")]
        public string ShowMoreButtonValue
        {
            get { return m_ShowMoreButtonValue; }
            set { m_ShowMoreButtonValue = value; }
        }
        # endregion
        /// <summary>
        /// The shown implementations return true only after filling a_ToastNotificationsXml and
        /// return false otherwise; a_ID becomes the prefix of the launch and action argument
        /// strings.
        /// </summary>
        public abstract bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml);
	} // End class BaseNotificationData
} //namespace NotificationData
