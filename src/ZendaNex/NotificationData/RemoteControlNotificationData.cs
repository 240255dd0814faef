/*
 * Carries a remote-control request for the end user, including VNC server address, port and
 * repeater session guid, an SSL flag, client and domain names, a session id, the user's response
 * and the Accept and Deny labels, all mapped to XML elements. BuildToastNotificationsXml renders
 * it as Windows toast XML: the inherited MessageHeader is the first text line, the lines of
 * MessageBody follow, and show-more, Accept and Deny buttons are added in that order for each
 * non-empty label. Each button's arguments join the id and the label with an underscore.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using FenbeRex.ZendaNex.UnmanagedInterface;
using FenbeRex.BelveRex;

namespace FenbeRex.ZendaNex.NotificationData
{
    [XmlRoot( "RemoteControlNotificationData" )]
    public class RemoteControlNotificationData : BaseNotificationData
    {
        /// <summary>
        /// Fields start empty or zero, which stays their value when an element is absent from the
        /// XML.
        /// </summary>
        protected string m_UserResponded = string.Empty;
        protected string m_DenyString = string.Empty;
        protected string m_AcceptString = string.Empty;
        protected string m_VncServerAddress = string.Empty;
        protected string m_VncRepeaterSessionGuid = string.Empty;
        protected int m_VncServerPort = 0;
        protected bool m_EnableSSL = false;
        protected string m_ClientName = string.Empty;
        protected string m_DomainName = string.Empty;
        protected int m_SessionID = 0;

        #region Ctor
        public RemoteControlNotificationData()
        {
        }
        #endregion

        #region Properties

        [XmlElement( "UserResponded" )]
        public string UserResponded
        {
            get { return m_UserResponded; }
            set { m_UserResponded = value; }
        }

        [XmlElement( "AcceptString" )]
        public string AcceptString
        {
            get { return m_AcceptString; }
            set { m_AcceptString = value; }
        }

        [XmlElement( "DenyString" )]
        public string DenyString
        {
            get { return m_DenyString; }
            set { m_DenyString = value; }
        }

        [XmlElement( "VncServerAddress" )]
        public string VncServerAddress
        {
            get { return m_VncServerAddress; }
            set { m_VncServerAddress = value; }
        }

        [XmlElement( "VncServerPort" )]
        public int VncServerPort
        {
            get { return m_VncServerPort; }
            set { m_VncServerPort = value; }
        }

        [XmlElement( "VncRepeaterSessionGuid" )]
        public string VncRepeaterSessionGuid
        {
            get { return m_VncRepeaterSessionGuid; }
            set { m_VncRepeaterSessionGuid = value; }
        }

        [XmlElement( "EnableSSL" )]
        public bool EnableSSL
        {
            get { return m_EnableSSL; }
            set { m_EnableSSL = value; }
        }

        [XmlElement( "ClientName" )]
        public string ClientName
        {
            get { return m_ClientName; }
            set { m_ClientName = value; }
        }

        [XmlElement( "DomainName" )]
        public string DomainName
        {
            get { return m_DomainName; }
            set { m_DomainName = value; }
        }

        [XmlElement( "SessionID" )]
        public int SessionID
        {
            get { return m_SessionID; }
            set { m_SessionID = value; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns true with the XML in a_ToastNotificationsXml; on any exception it returns false
        /// and leaves a_ToastNotificationsXml as it was, since it is assigned only after
        /// serialization and decoding succeed.
        /// </summary>
        public override bool BuildToastNotificationsXml( string a_ID, ref string a_ToastNotificationsXml )
        {
            Log4cplus.DEBUG_LogMessage( "Enter" );

            bool AddToToastNotificationsSuccess = true;

            toast ToastData = null;
            string[] ToastText = null;
            byte[] ToastNotificationsByteBuffer = null;
            string[] DescriptionArray = null;
            List<toastActionsAction> lToastActions = null;

            try
            {
                ToastData = new toast();

                // For id "7" the launch value is "7_app-defined-string".
                ToastData.launch = string.Format( "{0}_{1}", a_ID, "app-defined-string" );

                // In the Windows toast schema the reminder scenario keeps the toast on screen
                // until the user acts on it.
                ToastData.scenario = "reminder";

                ToastData.visual = new toastVisual();

                ToastData.visual.binding = new toastVisualBinding();

                ToastData.visual.binding.template = "ToastGeneric";

                // get each line on the string array.
                DescriptionArray = MessageBody.Split( new string[] { System.Environment.NewLine }, StringSplitOptions.None );

                // Splitting on Environment.NewLine, "\r\n" on Windows, leaves a body using bare
                // "\n" as one line; a null MessageBody throws before this point and the catch
                // returns false.
                if ( null == DescriptionArray || 0 == DescriptionArray.Length )
                {
                    Log4cplus.ERROR_LogMessage( "The toast notifications have no data to show" );

                    AddToToastNotificationsSuccess = false;
                }
                else
                {
                    // the text of the toast is Message Header + description strings
                    ToastText = new string[DescriptionArray.Length + 1];

                    // Example: header "Support" and body "Line one\r\nLine two" give the text
                    // lines "Support", "Line one", "Line two"; an empty body still adds one empty
                    // line after the header.
                    ToastText[0] = MessageHeader;

                    // Copies all DescriptionArray.Length lines into positions 1 onward, leaving
                    // slot 0 for the header.
                    Array.Copy( DescriptionArray, 0, ToastText, 1, ToastText.Length - 1 );

                    ToastData.visual.binding.text = ToastText;

                    ToastData.actions = new toastActions();

                    lToastActions = new List<toastActionsAction>();

                    if ( false == string.IsNullOrEmpty( ShowMoreButtonValue ) )
                    {
                        toastActionsAction ToastActionShowMoreButton = new toastActionsAction();
                        ToastActionShowMoreButton.activationType = "background";
                        ToastActionShowMoreButton.content = ShowMoreButtonValue;
                        // For id "7" and label "More", the arguments are "7_More"; background
                        // activation hands them to the app without bringing it to the foreground.
                        ToastActionShowMoreButton.arguments = string.Format( "{0}_{1}", a_ID, ShowMoreButtonValue );

                        lToastActions.Add( ToastActionShowMoreButton );
                    }

                    // This part is the Accept button
                    if ( false == string.IsNullOrEmpty( AcceptString ) )
                    {
                        toastActionsAction ToastActionAcceptButton = new toastActionsAction();
                        ToastActionAcceptButton.activationType = "background";
                        ToastActionAcceptButton.content = AcceptString;
                        // Because arguments carry the label text, two buttons with the same label
                        // would send identical arguments.
                        ToastActionAcceptButton.arguments = string.Format( "{0}_{1}", a_ID, AcceptString );

                        lToastActions.Add( ToastActionAcceptButton );
                    }

                    if ( false == string.IsNullOrEmpty( DenyString ) )
                    {
                        toastActionsAction ToastActionDenyButton = new toastActionsAction();
                        ToastActionDenyButton.activationType = "background";
                        ToastActionDenyButton.content = DenyString;
                        ToastActionDenyButton.arguments = string.Format( "{0}_{1}", a_ID, DenyString );

                        lToastActions.Add( ToastActionDenyButton );
                    }

                    // With all three labels empty the toast gets an empty action array.
                    ToastData.actions.action = lToastActions.ToArray();

                    ManagedToolLib.SerializeObjectToByteArray<toast>( ref ToastNotificationsByteBuffer, ToastData, typeof( toast ) );

                    // Bytes 0xFF 0xFE are the UTF-16 little-endian byte order mark; skipping them
                    // keeps U+FEFF out of the returned XML. A buffer shorter than two bytes makes
                    // the index throw, so the method returns false.
                    if ( 0xFF == ToastNotificationsByteBuffer[0] && 0xFE == ToastNotificationsByteBuffer[1] )
                    {
                        a_ToastNotificationsXml = System.Text.Encoding.Unicode.GetString( ToastNotificationsByteBuffer, 2, ToastNotificationsByteBuffer.Length - 2 );
                    }
                    else
                    {
                        // Without a mark, the whole buffer is decoded as UTF-16 little-endian.
                        a_ToastNotificationsXml = Encoding.Unicode.GetString( ToastNotificationsByteBuffer );
                    }
                }
            }
            catch ( System.Exception e )
            {
                Log4cplus.ERROR_LogMessage( string.Format( "Exception Occurred, System Error {0}, System Description {1}", Marshal.GetLastWin32Error(), e.Message ) );

                AddToToastNotificationsSuccess = false;
            }

            Log4cplus.DEBUG_LogMessage( "Leave" );

            return ( AddToToastNotificationsSuccess );
        }

        #endregion

    }

}
