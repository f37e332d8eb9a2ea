/*
 * Names of the messages the app sends through IApplicationService.SendMessage (MessagingCenter).
 */
namespace Elnorex.Mobile.Models
{
    public static class MessageKeys
    {
        public const string CurrentContainerChanging = "CurrentContainerChanging";
        public const string CurrentContainerChanged = "CurrentContainerChanged";
    }
}
