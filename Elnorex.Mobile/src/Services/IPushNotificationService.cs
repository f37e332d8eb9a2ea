using Elnorex.Models.Api;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// A service to register for push notifications and return notifications.
    /// </summary>
    public interface IPushNotificationService
    {
        void Register();
        void SetUserTags(CustomerResponse customer);
    }
}
