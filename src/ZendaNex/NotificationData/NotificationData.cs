/*
 * Defines the XML-serializable payload classes carried in a NotificationImp envelope and builds
 * Windows toast XML from some of them. The broadcast, chat and reboot builders each fill a toast
 * object with a launch string, a reminder scenario and a ToastGeneric binding. The binding's text
 * lines are a header followed by the body split at Environment.NewLine; broadcast and chat toasts
 * also get background action buttons. ManagedToolLib serializes the toast to bytes, any leading
 * UTF-16 little-endian byte order mark is dropped, and the rest is decoded as a UTF-16 string for
 * the caller. Those builders log and return false on failure instead of throwing, while the
 * hot-key payload rejects the call.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using FenbeRex.ZendaNex.UnmanagedInterface;
using System.Runtime.InteropServices;
using FenbeRex.BelveRex;
using System.Text;

namespace FenbeRex.ZendaNex.NotificationData
{
    /// <summary>
    /// Broadcast payload. It uses the same XML root name as the base class, and NotificationImp
    /// stores it in the field m_NonInteractiveNotificationData.
    /// </summary>
    [Serializable]
    [XmlRootAttribute("NonInteractiveNotificationData", IsNullable = false)]
    public class BroadcastNotificationData : BaseNotificationData 
    {
        protected string m_buttonValue = String.Empty;
        protected string m_BroadcastType = string.Empty;
        /// <summary>
        /// Boolean here, while ChatNotificationData serializes a string under the same
        /// UserResponded element name.
        /// </summary>
        protected bool m_UserResponded;
      

        public BroadcastNotificationData()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            Log4cplus.DEBUG_LogMessage("Leave");
        }
        /// <summary>
        /// Builds a toast with at most one button, the show-more action. On an exception it returns
        /// false and leaves a_ToastNotificationsXml unchanged.
        /// </summary>
        public override bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            // Starts true and is cleared on the no-lines branch or by any exception; the XML
            // itself goes out only through the ref parameter.
            bool bReturnValue = true;
            toast pToastData = null;
            string[] pTostBodyMessages = null;
            byte[] buffer = null;
            string[] pMessageLines = null;
            List<toastActionsAction> pToastActionsList = null;
            try
            {
                pToastData = new toast();
                // The launch string joins the ID and a fixed suffix, so a_ID "7" gives
                // "7_app-defined-string".
                pToastData.launch = string.Format("{0}_{1}", a_ID, "app-defined-string");
                pToastData.scenario = "reminder";
                pToastData.visual = new toastVisual();
                pToastData.visual.binding = new toastVisualBinding();
                pToastData.visual.binding.template = "ToastGeneric";
                // StringSplitOptions.None keeps empty lines: with a "\r\n" newline, a body of
                // "A\r\n\r\nB" gives "A", "", "B", and an empty body still gives one empty line. A
                // null MessageBody throws here and ends in the catch block with false.
                pMessageLines = MessageBody.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (null == pMessageLines || pMessageLines.Length == 0)
                {
                    Log4cplus.ERROR_LogMessage("The toast notifications have no data to show");
                    bReturnValue = false;
                }
                else
                {
                    // One extra slot puts the header first, so two body lines give the three
                    // entries [header, line1, line2].
                    pTostBodyMessages = new string[pMessageLines.Length + 1];

                    pTostBodyMessages[0] = MessageHeader;

                    // The copy length Length - 1 equals pMessageLines.Length, so every body line
                    // is copied, starting at index 1 so slot 0 keeps the header.
                    Array.Copy(pMessageLines, 0, pTostBodyMessages, 1, pTostBodyMessages.Length - 1);
                    pToastData.visual.binding.text = pTostBodyMessages;
                    // An actions element is attached even when no button is added, in which case
                    // its action array has zero entries.
                    pToastData.actions = new toastActions();
                    pToastActionsList = new List<toastActionsAction>();
                    if (!String.IsNullOrEmpty(ShowMoreButtonValue))
                    {
                        toastActionsAction pToastAction = new toastActionsAction();
                        pToastAction.activationType = "background";
                        pToastAction.content = ShowMoreButtonValue;
                        // Arguments pair the ID with the button label, e.g. "7_More" for a_ID "7"
                        // and label "More", so a background activation names both the notification
                        // and the button.
                        pToastAction.arguments = string.Format("{0}_{1}", a_ID, ShowMoreButtonValue);
                        pToastActionsList.Add(pToastAction);
                    }               
                    pToastData.actions.action = pToastActionsList.ToArray();                
                    // Fills buffer with the serialized toast; the bytes are then read with
                    // Encoding.Unicode, which expects UTF-16 little-endian.
                    ManagedToolLib.SerializeObjectToByteArray<toast>(ref buffer, pToastData, typeof(toast));
                    // FF FE is the UTF-16 little-endian byte order mark, and skipping it keeps a
                    // U+FEFF character off the front of the returned string. A buffer shorter than
                    // two bytes throws here and the method returns false.
                    if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                    {
                        a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer, 2, buffer.Length - 2);
                    }
                    else
                    {
                        a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer);
                    }
                }
            }
            catch (Exception pException)
            {
                // Logs the thread's last Win32 error code alongside the exception message.
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), pException.Message));
                bReturnValue = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");
            return bReturnValue;
        }

        [XmlElement("ButtonValue")]
        public string ButtonValue
        {
            get { return m_buttonValue; }
            set { m_buttonValue = value; }
        }

        [XmlElement("BroadcastType")]
        public string BroadcastType
        {
            get { return m_BroadcastType; }
            set { m_BroadcastType = value; }
        }
        [XmlElement("UserResponded")]
        public bool UserResponded
        {
            get { return m_UserResponded; }
            set { m_UserResponded = value; }
        }
    } // End class BroadcastNotificationData

	/// <summary>
	/// Chat payload. Unlike the broadcast payload it can offer accept and deny buttons, and its
	/// UserResponded is a string.
	/// </summary>
	[Serializable]
	[XmlRootAttribute("ChatNotificationData", IsNullable=false)]
	 public class ChatNotificationData:BaseNotificationData
	 {
		 protected string m_ChatURL = String.Empty;
		 protected string m_UserResponded=String.Empty;
		 protected string m_DenyString=String.Empty;
         protected string m_AcceptString = String.Empty;

		 [XmlElement("UserResponded")]
		 public string UserResponded
		 {
			 get{return m_UserResponded;}
			 set{m_UserResponded = value;}
		 }
        
		 [XmlElement("AcceptString")]
		 public string AcceptString
		 {
             get { return m_AcceptString; }
             set { m_AcceptString = value; }
		 }
        
		 [XmlElement("DenyString")]
		 public string DenyString
		 {
			 get{return m_DenyString;}
			 set{m_DenyString = value;}
		 }

		 [XmlElement("ChatURL")]
		 public string ChatURL
		 {
			 get{return m_ChatURL;}
			 set{m_ChatURL = value;}
		 }
		
         /// <summary>
         /// Follows the same steps as the broadcast builder but adds up to three background
         /// actions, in the fixed order show-more, accept, deny, each only when its label is
         /// non-empty.
         /// </summary>
         public override bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml)
         {
             Log4cplus.DEBUG_LogMessage("Enter");

             bool bReturnValue = true;
             toast pToastData = null;
             string[] pTostBodyMessages = null;
             byte[] buffer = null;
             string[] pMessageLines = null;
             List<toastActionsAction> pToastActionsList = null;
             try
             {
                 pToastData = new toast();
                 pToastData.launch = string.Format("{0}_{1}", a_ID, "app-defined-string");
                 pToastData.scenario = "reminder";
                 pToastData.visual = new toastVisual();
                 pToastData.visual.binding = new toastVisualBinding();
                 pToastData.visual.binding.template = "ToastGeneric";
                 // A null MessageBody throws here, and the catch block turns that into a false
                 // result.
                 pMessageLines = MessageBody.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                 if (null == pMessageLines || pMessageLines.Length == 0)
                 {
                     Log4cplus.ERROR_LogMessage("The toast notifications have no data to show");
                     bReturnValue = false;
                 }
                 else
                 {
                     pTostBodyMessages = new string[pMessageLines.Length+1];

                     pTostBodyMessages[0] = MessageHeader;
                
                     Array.Copy(pMessageLines, 0, pTostBodyMessages,1, pTostBodyMessages.Length-1);                        
                     pToastData.visual.binding.text = pTostBodyMessages;
                     pToastData.actions = new toastActions();
                     pToastActionsList = new List<toastActionsAction>();
                     if (!String.IsNullOrEmpty(ShowMoreButtonValue))
                     {
                         toastActionsAction pToastAction = new toastActionsAction();
                         pToastAction.activationType = "background";
                         pToastAction.content = ShowMoreButtonValue;
                         // The label is joined to a_ID with an underscore, so two buttons with the
                         // same label both get arguments such as "7_OK".
                         pToastAction.arguments = string.Format("{0}_{1}", a_ID, ShowMoreButtonValue);
                         pToastActionsList.Add(pToastAction);
                     }
                     if (!String.IsNullOrEmpty(AcceptString))
                     {
                         toastActionsAction pToastAction = new toastActionsAction();
                         pToastAction.activationType = "background";
                         pToastAction.content = AcceptString;
                         pToastAction.arguments = string.Format("{0}_{1}", a_ID, AcceptString);
                         pToastActionsList.Add(pToastAction);
                     }
                     if (!String.IsNullOrEmpty(DenyString))
                     {
                         toastActionsAction pToastAction = new toastActionsAction();
                         pToastAction.activationType = "background";
                         pToastAction.content = DenyString;
                         pToastAction.arguments = string.Format("{0}_{1}", a_ID, DenyString);
                         pToastActionsList.Add(pToastAction);
                     }
                     // Buttons appear in the toast XML in the order of this array.
                     pToastData.actions.action = pToastActionsList.ToArray();
                     ManagedToolLib.SerializeObjectToByteArray<toast>(ref buffer, pToastData, typeof(toast));
                     // Same byte-order-mark handling as the broadcast builder.
                     if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                     {
                         a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer, 2, buffer.Length - 2);
                     }
                     else
                     {
                         a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer);
                     }
                 }
             }
             catch (Exception pException)
             {
                 Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), pException.Message));             
                 bReturnValue = false;
             }
             Log4cplus.DEBUG_LogMessage("Leave");

             return bReturnValue;
             
         }
    }

	/// <summary>
	/// Request to close a notification by its ID. It does not derive from BaseNotificationData, so
	/// it has no message fields and no toast builder.
	/// </summary>
	[Serializable]
	[XmlRootAttribute("CloseNotificationData", IsNullable=false)]
	 public class CloseNotificationData
     {
         protected int m_NotificationIDToClose;
		 [XmlElement("NotificationIDToClose")]
		 public int NotificationIDToClose
		 {
			 get{return m_NotificationIDToClose;}
			 set{m_NotificationIDToClose = value;}
		 }
    }

    /// <summary>
    /// Hot-key payload carrying session, recording and display-string data. It inherits the base
    /// message fields but cannot build toast XML.
    /// </summary>
    [Serializable]
    [XmlRootAttribute("HotKeyEventNotificationData", IsNullable = false)]
    public class HotKeyEventNotificationData : BaseNotificationData
    {
        protected UInt32 m_SessionID;
        protected string m_EncodedName;
        protected string m_Bitrate;
        protected int m_MaxLength;
        protected string m_VideoFileName;
        protected DisplyStrings m_DisplyStrings;
        protected eHotKeyAction m_eHotKeyAction;
        protected string m_ServerSessionID;
        protected Byte[] m_ImageBuffer;
        protected int m_VideoLength;
        protected bool m_OperationCompleted;
        protected string m_MD5Sgnature;

        [XmlElement("SessionID")]
        public UInt32 SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }

        [XmlElement("EncodedName")]
        public string EncodedName
        {
            get { return m_EncodedName; }
            set { m_EncodedName = value; }
        }

        [XmlElement("Bitrate")]
        public string Bitrate
        {
            get { return m_Bitrate; }
            set { m_Bitrate = value; }
        }

        [XmlElement("MaxLength")]
        public int MaxLength
        {
            get { return m_MaxLength; }
            set { m_MaxLength = value; }
        }

        
        [XmlElement("VideoFileName")]
        public string VideoFileName
        {
            get { return m_VideoFileName; }
            set { m_VideoFileName = value; }
        }

        /// <summary>
        /// The element is written as StringsToDisply, not under the DisplyStrings root name of its
        /// type.
        /// </summary>
        [XmlElement("StringsToDisply")]
        public DisplyStrings StringsToDisply
        {
            get { return m_DisplyStrings; }
            set { m_DisplyStrings = value; }
        }

        [XmlElement("HotKeyAction")]
        public eHotKeyAction HotKeyAction
        {
            get { return m_eHotKeyAction; }
            set { m_eHotKeyAction = value; }
        }

        [XmlElement("ServerSessionID")]
        public string ServerSessionID
        {
            get { return m_ServerSessionID; }
            set { m_ServerSessionID = value; }
        }

        [XmlElement("VideoLength")]
        public int VideoLength
        {
            get { return m_VideoLength; }
            set { m_VideoLength = value; }
        }

        [XmlElement("OperationCompleted")]
        public bool OperationCompleted
        {
            get { return m_OperationCompleted; }
            set { m_OperationCompleted = value; }
        }

        [XmlElement("MD5Sgnature")]
        public string MD5Sgnature
        {
            get { return m_MD5Sgnature; }
            set { m_MD5Sgnature = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the image bytes out of the serialized XML, so they exist only on the
        /// in-process object.
        /// </summary>
        [XmlIgnore]
        public byte[] ImageBuffer
        {
            get { return m_ImageBuffer; }
            set { m_ImageBuffer = value; }
        }


        /// <summary>
        /// Always throws NotSupportedException, so callers must not ask a hot-key payload for toast
        /// XML. Unlike the other builders, it neither logs nor returns false.
        /// </summary>
        public override bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Display texts, all serialized as string elements. RTL and VideoLength are strings here,
    /// unlike the bool RTL and int VideoLength elsewhere, and every field starts null.
    /// </summary>
    [Serializable]
    [XmlRootAttribute("DisplyStrings", IsNullable = false)]
    public class DisplyStrings
    {
        protected string m_RTL;
        protected string m_MainScreenTitle;
        protected string m_ReportIncident;
        protected string m_ReportVideoIncident;
        protected string m_RecordingDescription;
        protected string m_StartRecordin;
        protected string m_RecordinCountdownPrefix;
        protected string m_RecordinCountdownSuffix;
        protected string m_Retake;
        protected string m_Upload;
        protected string m_VideoLength;
        protected string m_StopRecording;
        protected string m_RecordingCompleted;
        protected string m_FileCorruptedError;

        [XmlElement("RTL")]
        public string RTL
        {
            get { return m_RTL; }
            set { m_RTL = value; }
        }

        [XmlElement("MainScreenTitle")]
        public string MainScreenTitle
        {
            get { return m_MainScreenTitle; }
            set { m_MainScreenTitle = value; }
        }

        [XmlElement("ReportIncident")]
        public string ReportIncident
        {
            get { return m_ReportIncident; }
            set { m_ReportIncident = value; }
        }

        [XmlElement("ReportVideoIncident")]
        public string ReportVideoIncident
        {
            get { return m_ReportVideoIncident; }
            set { m_ReportVideoIncident = value; }
        }

        [XmlElement("RecordingDescription")]
        public string RecordingDescription
        {
            get { return m_RecordingDescription; }
            set { m_RecordingDescription = value; }
        }
        [XmlElement("StartRecordin")]
        public string StartRecordin
        {
            get { return m_StartRecordin; }
            set { m_StartRecordin = value; }
        }

        [XmlElement("RecordinCountdownPrefix")]
        public string RecordinCountdownPrefix
        {
            get { return m_RecordinCountdownPrefix; }
            set { m_RecordinCountdownPrefix = value; }
        }

        [XmlElement("RecordinCountdownSuffix")]
        public string RecordinCountdownSuffix
        {
            get { return m_RecordinCountdownSuffix; }
            set { m_RecordinCountdownSuffix = value; }
        }

        [XmlElement("Retake")]
        public string Retake
        {
            get { return m_Retake; }
            set { m_Retake = value; }
        }

        [XmlElement("Upload")]
        public string Upload
        {
            get { return m_Upload; }
            set { m_Upload = value; }
        }

        [XmlElement("VideoLength")]
        public string VideoLength
        {
            get { return m_VideoLength; }
            set { m_VideoLength = value; }
        }


        [XmlElement("StopRecording")]
        public string StopRecording
        {
            get { return m_StopRecording; }
            set { m_StopRecording = value; }
        }

        [XmlElement("RecordingCompleted")]
        public string RecordingCompleted
        {
            get { return m_RecordingCompleted; }
            set { m_RecordingCompleted = value; }
        }

        [XmlElement("FileCorruptedError")]
        public string FileCorruptedError
        {
            get { return m_FileCorruptedError; }
            set { m_FileCorruptedError = value; }
        }

    }
    
	/// <summary>
	/// Serializable envelope holding an ID, a type and one property for each payload kind.
	/// NotificationType starts as eBroadcastNotification. The two callbacks are XmlIgnore, so they
	/// live only on the in-process object and are lost in a serialization round trip.
	/// </summary>
	[Serializable]
	[XmlRootAttribute("NotificationData", IsNullable=false)]
	public class NotificationImp: INotification
	{
		protected int m_NotificationID;
		protected eNotificationTypes m_eNotificationTypes = eNotificationTypes.eBroadcastNotification;
		protected BroadcastNotificationData m_NonInteractiveNotificationData;
		protected ChatNotificationData m_ChatNotificationData;
		protected RemoteControlNotificationData m_RemoteControlNotificationData;
		protected RebootSettingNotificationData m_RebootSettingNotificationData;
		protected CloseNotificationData m_CloseNotificationData;
        protected HotKeyEventNotificationData m_HotKeyEventData;
        protected ShowLoadingNotificationData m_ShowLoadingNotificationData;
        protected TeamViewerAttendedSessionData m_TeamViewerAttendedSessionData;
        protected OnFinish m_SuccessCallback;
        protected OnFinish m_FailureCallback;
        /// <summary>
        /// Defaults to false, so a deserialized envelope without this element reads as false.
        /// </summary>
        protected bool m_EnableToastNotifications;

        public NotificationImp()
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            // The ID is random rather than sequential, so two notifications can collide; a
            // deserialized value overwrites it. The seed comes from a new Guid, so notifications
            // made within the same clock tick still get different IDs.
            m_NotificationID = new Random(Guid.NewGuid().GetHashCode()).Next();
         
            Log4cplus.DEBUG_LogMessage("Leave");
        }

        [XmlIgnore]
        public OnFinish SuccessCallback
        {
            get { return m_SuccessCallback; }
            set { m_SuccessCallback = value; }
        }

        [XmlIgnore]
        public OnFinish FailureCallBack
        {
            get { return m_FailureCallback; }
            set { m_FailureCallback = value; }
        }

        [XmlElement("NotificationID")]
		 public int NotificationID
		 {
			 get{return m_NotificationID;}
			 set{m_NotificationID = value;}
		 }
		
		[XmlElement("NotificationType")]
		 public eNotificationTypes NotificationType
		 {
			 get{return m_eNotificationTypes;}
			 set{m_eNotificationTypes = value;}
		 }

		/// <summary>
		/// Serialized under the element name BroadcastNotification; inside this envelope that name,
		/// not the payload's root name, is what gets written.
		/// </summary>
		[XmlElement("BroadcastNotification")]
		public BroadcastNotificationData BroadcastNotification
		{
			 get{return m_NonInteractiveNotificationData;}
			 set{m_NonInteractiveNotificationData = value;}
		}

		[XmlElement("ChatNotification")]
		public ChatNotificationData ChatNotification
		{
			get{return m_ChatNotificationData;}
			set{m_ChatNotificationData = value;}
		}
         
		[XmlElement("RemoteControlNotification")]
		public RemoteControlNotificationData RemoteControlNotification
		{
			get{return m_RemoteControlNotificationData;}
			set{m_RemoteControlNotificationData = value;}
		}
		
		[XmlElement("RebootSettingNotification")]
		public RebootSettingNotificationData RebootSettingNotification
		{
			get{return m_RebootSettingNotificationData;}
			set{m_RebootSettingNotificationData = value;}
		}
		   
		[XmlElement("CloseNotification")]
		public CloseNotificationData CloseNotification
		{
			get{return m_CloseNotificationData;}
			set{m_CloseNotificationData = value;}
		}

        [XmlElement("EnableToastNotifications")]
        public bool EnableToastNotifications
        {
            get { return m_EnableToastNotifications; }
            set { m_EnableToastNotifications = value; }
        }

        [XmlElement("HotKeyEventNotificationData")]
        public HotKeyEventNotificationData HotKeyEventData
        {
            get { return m_HotKeyEventData; }
            set { m_HotKeyEventData = value; }
        }

        [XmlElement("ShowLoadingNotificationData")]
        public ShowLoadingNotificationData ShowLoadingNotificationData
        {
            get { return m_ShowLoadingNotificationData; }
            set { m_ShowLoadingNotificationData = value; }
        }

        [XmlElement("AttendedSessionData")]
        public TeamViewerAttendedSessionData AttendedSessionData
        {
            get { return m_TeamViewerAttendedSessionData; }
            set { m_TeamViewerAttendedSessionData = value; }
        }

	} // End class NotificationImp

	/// <summary>
	/// Reboot payload whose toast text comes from RebootFormVaues rather than the inherited
	/// MessageBody and MessageHeader.
	/// </summary>
	[Serializable]
	[XmlRootAttribute("RebootSettingNotificationData", IsNullable=false)]
	public class RebootSettingNotificationData:BaseNotificationData
	{
		protected RebootFormLayout m_RebootFormLayout;
		protected string m_ClientResponse = string.Empty;

		[XmlElement("RebootFormVaues")]
		public RebootFormLayout RebootFormVaues
		{
			get {return m_RebootFormLayout;}
			set{m_RebootFormLayout = value;}
		}
		
		[XmlElement("ClientResponse")]
		public string ClientResponse
		{
			get{return m_ClientResponse;} 
			set{m_ClientResponse = value;}
		}

        /// <summary>
        /// Builds a toast with no buttons: the actions element is created but its action array is
        /// never set. A null RebootFormVaues or MessageString throws inside the try block and
        /// yields false.
        /// </summary>
        public override bool BuildToastNotificationsXml(string a_ID, ref string a_ToastNotificationsXml)
        {
            Log4cplus.DEBUG_LogMessage("Enter");

            bool bReturnValue = true;
            toast pToastData = null;
            string[] pTostBodyMessages = null;
            byte[] buffer = null;
            string[] pMessageLines = null;
            try
            {
                pToastData = new toast();
                pToastData.launch = string.Format("{0}_{1}", a_ID, "app-defined-string");
                pToastData.scenario = "reminder";
                pToastData.visual = new toastVisual();
                pToastData.visual.binding = new toastVisualBinding();
                pToastData.visual.binding.template = "ToastGeneric";
                pMessageLines = RebootFormVaues.MessageString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                if (null == pMessageLines || pMessageLines.Length == 0)
                {
                    Log4cplus.ERROR_LogMessage("The toast notifications have no data to show");
                    bReturnValue = false;
                }
                else
                {
                    pTostBodyMessages = new string[pMessageLines.Length + 1];

                    // The first line is MessageHeaderStr from the form layout, not the inherited
                    // MessageHeader.
                    pTostBodyMessages[0] = RebootFormVaues.MessageHeaderStr;

                    Array.Copy(pMessageLines, 0, pTostBodyMessages, 1, pTostBodyMessages.Length - 1);
                    pToastData.visual.binding.text = pTostBodyMessages;
                    pToastData.actions = new toastActions();
                    ManagedToolLib.SerializeObjectToByteArray<toast>(ref buffer, pToastData, typeof(toast));
                    if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                    {
                        a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer, 2, buffer.Length - 2);
                    }
                    else
                    {
                        a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString(buffer);
                    }
                }
            }
            catch (Exception pException)
            {
                Log4cplus.ERROR_LogMessage(string.Format("Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), pException.Message));
                bReturnValue = false;
            }
            Log4cplus.DEBUG_LogMessage("Leave");

            return bReturnValue;

        }

	}

} //namespace NotificationData
