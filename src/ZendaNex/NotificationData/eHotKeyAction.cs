/*
 * Lists hot-key actions: submit an image, submit a video, or cancel.
 */
namespace FenbeRex.ZendaNex.NotificationData
{
    public enum eHotKeyAction
    { 
        eSubmitImage,
        eSubmitVideo,
        eCancel
    }
}
