/*
 * Checks that each notification data type builds its toast XML, that a build without its text
 * fails, and that notifications survive a round trip through the byte-array XML serializer.
 * ToastSummary parses the built toast and flattens it into a single pipe-separated string, so each
 * case is checked with one string comparison. The serialization tests write UTF-16 text and assert
 * on its element names before reading it back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using FenbeRex.BelveRex;
using FenbeRex.ZendaNex.NotificationData;
using FenbeRex.ZendaNex.UnmanagedInterface;
using Xunit;
using RebootFormLayout = FenbeRex.ZendaNex.NotificationData.RebootFormLayout;

namespace ZendaNex.Tests
{
    public class NotificationXmlTests
    {
        /// <summary>
        /// Bodies are built with the platform newline so that each line of a body becomes its own
        /// text element in the toast.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        // launch|scenario|template|text/text/..|content:arguments:activationType,..
        private static string ToastSummary(BaseNotificationData a_Data)
        {
            // The output starts as null and is filled only when the build returns true. The id "7"
            // reappears as the "7_" prefix of the launch attribute and of every action argument.
            string xml = null;
            Assert.True(a_Data.BuildToastNotificationsXml("7", ref xml));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement toast = doc.DocumentElement;
            Assert.Equal("toast", toast.Name);
            List<string> texts = new List<string>(), actions = new List<string>();
            foreach (XmlNode text in toast.SelectNodes("visual/binding/text"))
            {
                texts.Add(text.InnerText);
            }
            foreach (XmlElement action in toast.SelectNodes("actions/action"))
            {
                // Each action is flattened to content:arguments:activationType; for example, the
                // button "More" gives "More:7_More:background".
                actions.Add(string.Join(":", action.GetAttribute("content"), action.GetAttribute("arguments"), action.GetAttribute("activationType")));
            }
            // The actions element must be present even when it holds no action; the reboot toast
            // then leaves the last field of the summary empty.
            Assert.NotNull(toast.SelectSingleNode("actions"));
            // The result has five fields: launch, scenario, the binding template, the texts joined
            // by "/", and the actions joined by ",".
            return string.Join("|", toast.GetAttribute("launch"), toast.GetAttribute("scenario"),
                ((XmlElement)toast.SelectSingleNode("visual/binding")).GetAttribute("template"), string.Join("/", texts), string.Join(",", actions));
        }

        [Fact]
        public void NotificationsBuildTheirToastXml()
        {
            // The header and the two lines of the body give three text elements, and
            // ShowMoreButtonValue gives the only action.
            BroadcastNotificationData broadcast = new BroadcastNotificationData { MessageHeader = "Update", MessageBody = "Line 1" + NL + "Line 2", ShowMoreButtonValue = "More" };
            Assert.Equal("7_app-defined-string|reminder|ToastGeneric|Update/Line 1/Line 2|More:7_More:background", ToastSummary(broadcast));

            ChatNotificationData chat = new ChatNotificationData { MessageHeader = "Chat", MessageBody = "Join?", AcceptString = "Yes", DenyString = "No" };
            // The accept button is expected before the deny button.
            Assert.Equal("7_app-defined-string|reminder|ToastGeneric|Chat/Join?|Yes:7_Yes:background,No:7_No:background", ToastSummary(chat));

            RemoteControlNotificationData remote = new RemoteControlNotificationData { MessageHeader = "Remote", MessageBody = "Allow?", ShowMoreButtonValue = "More", AcceptString = "Allow", DenyString = "Deny" };
            // The expected order is the show-more button, then accept, then deny.
            Assert.Equal("7_app-defined-string|reminder|ToastGeneric|Remote/Allow?|More:7_More:background,Allow:7_Allow:background,Deny:7_Deny:background", ToastSummary(remote));

            // MessageBody is set but does not appear in the expected summary; the header and the
            // text come from RebootFormVaues, and no actions are expected.
            RebootSettingNotificationData reboot = new RebootSettingNotificationData { MessageBody = "ignored" };
            reboot.RebootFormVaues = new RebootFormLayout { MessageHeaderStr = "Restart", MessageString = "Save" + NL + "your work" };
            Assert.Equal("7_app-defined-string|reminder|ToastGeneric|Restart/Save/your work|", ToastSummary(reboot));
        }

        [Fact]
        public void ToastWithoutItsTextFailsAndLeavesTheOutput()
        {
            // This sentinel shows that a failed build leaves the ref argument untouched.
            string xml = "unchanged";
            Assert.False(new BroadcastNotificationData { MessageBody = null }.BuildToastNotificationsXml("1", ref xml));
            // This reboot notification has no RebootFormVaues, so it has no text to build from.
            Assert.False(new RebootSettingNotificationData().BuildToastNotificationsXml("1", ref xml));
            Assert.Equal("unchanged", xml);
        }

        [Fact]
        public void NotificationIsWrittenAndReadBackAsXml()
        {
            NotificationImp notification = new NotificationImp { NotificationID = 42, NotificationType = eNotificationTypes.eRebootSettingsNotification, EnableToastNotifications = true };
            // A delegate is assigned so the test can show that SuccessCallback is not serialized:
            // it reads back as null.
            notification.SuccessCallback = delegate { };
            notification.RebootSettingNotification = new RebootSettingNotificationData { ClientResponse = "later" };
            notification.RebootSettingNotification.RebootFormVaues = new RebootFormLayout { MessageString = "Save", RebootLayoutType = RebootFormLayout.RebootLayout.eEndUserInterfaceType, TotalWindowDurationTime = 30 };
            notification.ChatNotification = new ChatNotificationData { ChatURL = "http://127.0.0.1/chat", RTL = true };

            byte[] buffer = null;
            Assert.True(ManagedToolLib.SerializeObjectToByteArray(ref buffer, notification, typeof(NotificationImp)).Success);
            // The serializer's bytes are decoded as UTF-16, which is the encoding the later
            // hand-made buffers also use.
            string xml = Encoding.Unicode.GetString(buffer);
            // The enum is written by its member name, not by its number.
            Assert.Contains("<NotificationType>eRebootSettingsNotification</NotificationType>", xml);
            Assert.Contains("<RebootFormVaues>", xml);

            NotificationImp read = null;
            Assert.True(ManagedToolLib.DeSerializeByteArrayToObject(buffer, typeof(NotificationImp), ref read).Success);
            Assert.Equal(42, read.NotificationID);
            Assert.Equal(eNotificationTypes.eRebootSettingsNotification, read.NotificationType);
            Assert.True(read.EnableToastNotifications);
            Assert.Null(read.SuccessCallback);
            // BroadcastNotification was never set, so it stays null after the round trip.
            Assert.Null(read.BroadcastNotification);
            Assert.Equal("later", read.RebootSettingNotification.ClientResponse);
            Assert.Equal(RebootFormLayout.RebootLayout.eEndUserInterfaceType, read.RebootSettingNotification.RebootFormVaues.RebootLayoutType);
            Assert.Equal(30, read.RebootSettingNotification.RebootFormVaues.TotalWindowDurationTime);
            Assert.Equal("http://127.0.0.1/chat", read.ChatNotification.ChatURL);
            Assert.True(read.ChatNotification.RTL);
            // A document that only opens its root element fails to deserialize.
            Assert.False(ManagedToolLib.DeSerializeByteArrayToObject(Encoding.Unicode.GetBytes("<NotificationData>"), typeof(NotificationImp), ref read).Success);

            // A minimal document with just one nested value also deserializes, which shows that
            // the root element is NotificationData and that missing members are allowed.
            buffer = Encoding.Unicode.GetBytes("<NotificationData><RemoteControlNotification><VncServerPort>40000</VncServerPort></RemoteControlNotification></NotificationData>");
            Assert.True(ManagedToolLib.DeSerializeByteArrayToObject(buffer, typeof(NotificationImp), ref read).Success);
            Assert.Equal(40000, read.RemoteControlNotification.VncServerPort);
        }

        [Fact]
        public void RebootPopupCarriesTheNotificationLayout()
        {
            // The popup shares the same RebootFormLayout instance. In the serialized output,
            // MessageHeaderStr appears under the element name MessageHeader.
            RebootSettingNotificationData notification = new RebootSettingNotificationData();
            notification.RebootFormVaues = new RebootFormLayout { MessageHeaderStr = "Restart", RemindeHourString = "1 hour" };
            LaunchRebootPopupUtility popup = new LaunchRebootPopupUtility();
            popup.RebootFormVaues = notification.RebootFormVaues;

            byte[] buffer = null;
            Assert.True(ManagedToolLib.SerializeObjectToByteArray(ref buffer, popup, typeof(LaunchRebootPopupUtility)).Success);
            Assert.Contains("<MessageHeader>Restart</MessageHeader>", Encoding.Unicode.GetString(buffer));
        }
    }
}
