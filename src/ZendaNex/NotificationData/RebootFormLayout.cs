/*
 * Holds the texts and settings of a reboot prompt, read from and written to XML by XmlSerializer:
 * right-to-left mode, layout type, message and header, close, reboot and reminder labels, and a
 * total window duration. Each property maps to an element whose name can differ from the property,
 * as MessageHeaderStr maps to MessageHeader, so the element names fix the XML format. Of the
 * nested enums, only RebootLayout is used by a property here.
 */
using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.NotificationData
{
    [XmlRoot( "RebootFormLayout" )]
    public class RebootFormLayout
    {
        /// <summary>
        /// XmlSerializer writes enum members by name, so the element holds "eNotificationType" or
        /// "eEndUserInterfaceType"; renaming a member stops existing XML from loading.
        /// </summary>
        public enum RebootLayout
        {
            eNotificationType = 0,
            eEndUserInterfaceType = 1
        }

        /// <summary>
        /// Explicit values 0 to 4 fix each choice's number, so a cast from an integer maps to the
        /// same member whatever the declaration order.
        /// </summary>
        public enum eEndUserSelection
        {
            eRebootNow = 0,
            eReminder = 1,
            eRebootIn = 2,
            eDontBotherMe = 3,
            eNotificationMsgBox = 4
        }

        public enum eNotificationRebootMessagesIndex
        {
            eRebootNowString = 0,
            eRemindInString = 1,
            eRemindeMinutesString = 2,
            eRestartAtString = 3,
            eDontBotherString = 4,
            eRemindeHourString = 5,
            eRemindeHoursString = 6,
            eMessageString = 7
        }

        // variables
        protected bool m_bRTLMode = false;
        /// <summary>
        /// These initial values remain when an element is missing from the XML, since XmlSerializer
        /// sets only the properties it finds; strings therefore start as empty, not null.
        /// </summary>
        protected RebootLayout m_eRebootLayoutType = RebootLayout.eNotificationType;
        protected string m_szMessageString = string.Empty;
        protected string m_szMessageHeader = string.Empty;
        protected string m_CloseString = string.Empty;
        protected string m_szRemindeMinutesString = string.Empty;
        protected string m_szRemindeHourString = string.Empty;
        protected string m_szRemindeHoursString = string.Empty;
        protected string m_szRebootNowString = string.Empty;
        protected string m_szRemindInString = string.Empty;
        protected string m_szRestartAtString = string.Empty;
        protected string m_DontBotherString = string.Empty;
        protected int m_iTotalWindowDurationTime = 0;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public RebootFormLayout()
        {
        }

        /// <summary>
        /// Serialized as "true" or "false", the xsd:boolean form XmlSerializer uses.
        /// </summary>
        [XmlElement( "RTL" )]
        public bool RTL
        {
            get { return m_bRTLMode; }
            set { m_bRTLMode = value; }
        }

        [XmlElement( "RebootLayout" )]
        public RebootLayout RebootLayoutType
        {
            get { return m_eRebootLayoutType; }
            set { m_eRebootLayoutType = value; }
        }

        [XmlElement( "Message" )]
        public string MessageString
        {
            get { return m_szMessageString; }
            set { m_szMessageString = value; }
        }

        [XmlElement( "MessageHeader" )]
        public string MessageHeaderStr
        {
            get { return m_szMessageHeader; }
            set { m_szMessageHeader = value; }
        }

        [XmlElement( "Close" )]
        public string CloseString
        {
            get { return m_CloseString; }
            set { m_CloseString = value; }
        }

        [XmlElement( "RemindeMinutes" )]
        public string RemindeMinutesString
        {
            get { return m_szRemindeMinutesString; }
            set { m_szRemindeMinutesString = value; }
        }

        [XmlElement( "RebootNow" )]
        public string RebootNowString
        {
            get { return m_szRebootNowString; }
            set { m_szRebootNowString = value; }
        }

        [XmlElement( "RemindIn" )]
        public string RemindInString
        {
            get { return m_szRemindInString; }
            set { m_szRemindInString = value; }
        }

        [XmlElement( "RestartAt" )]
        public string RestartAtString
        {
            get { return m_szRestartAtString; }
            set { m_szRestartAtString = value; }
        }

        [XmlElement( "DontBother" )]
        public string DontBotherString
        {
            get { return m_DontBotherString; }
            set { m_DontBotherString = value; }
        }

        [XmlElement( "TotalWindowDurationTime" )]
        public int TotalWindowDurationTime
        {
            get { return m_iTotalWindowDurationTime; }
            set { m_iTotalWindowDurationTime = value; }
        }

        /// <summary>
        /// Element names are matched exactly, so this one keeps the "String" suffix that
        /// RemindeMinutes lacks.
        /// </summary>
        [XmlElement( "RemindeHourString" )]
        public string RemindeHourString
        {
            get { return m_szRemindeHourString; }
            set { m_szRemindeHourString = value; }
        }

        [XmlElement( "RemindeHoursString" )]
        public string RemindeHoursString
        {
            get { return m_szRemindeHoursString; }
            set { m_szRemindeHoursString = value; }
        }
    }
}
