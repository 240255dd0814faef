using System.Xml.Serialization;
using FenbeRex.BelveRex;
using System.ServiceProcess;
using System.Management;

namespace FenbeRex.ZendaNex.NotificationData
{
    /// <summary>
    /// Contract shared by every notification. The callbacks are excluded from XML serialization, so
    /// they must be set again after a notification is deserialized.
    /// </summary>
    public interface INotification
    {
        // Holds the logic to execute if the notificarion is succesfull
        [XmlIgnore]
        OnFinish SuccessCallback { get; set; }

        // Holds the logic to execute if the notificarion is fails
        [XmlIgnore]
        OnFinish FailureCallBack { get; set; }

        int NotificationID { get; set; }

        eNotificationTypes NotificationType { get; set; }

        bool EnableToastNotifications { get; set; }
    }

    /// <summary>
    /// Receives the notification that finished, so one handler can serve several notifications.
    /// </summary>
    public delegate void OnFinish(INotification a_INotification);
}
