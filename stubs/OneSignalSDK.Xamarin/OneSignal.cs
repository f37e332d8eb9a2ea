// Stands in for OneSignalSDK.Xamarin.OneSignal: the phone's side of the push service. It keeps the app id it was
// started with, the user it was told of, the tags it was sent and whether the user allowed notifications; a call
// before Initialize is not carried (false), as the service knows no app yet.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OneSignalSDK.Xamarin
{
    public static class OneSignal
    {
        public static OneSignalInstance Default { get; } = new OneSignalInstance();
    }

    public enum NotificationPermission
    {
        NotDetermined,
        Authorized
    }

    public class OneSignalInstance
    {
        readonly object _lock = new object();
        readonly Dictionary<string, object> _tags = new Dictionary<string, object>();
        string _appId;
        string _externalUserId;
        NotificationPermission _permission;

        public void Initialize(string appId)
        {
            if (string.IsNullOrWhiteSpace(appId))
            {
                throw new ArgumentNullException(nameof(appId));
            }
            lock (_lock)
            {
                _appId = appId;
            }
        }

        public Task<bool> SetExternalUserId(string externalId, string authHashToken = null)
        {
            lock (_lock)
            {
                if (_appId == null)
                {
                    return Task.FromResult(false);
                }
                _externalUserId = externalId;
                return Task.FromResult(true);
            }
        }

        public Task<bool> SendTags(Dictionary<string, object> tags)
        {
            lock (_lock)
            {
                if (_appId == null)
                {
                    return Task.FromResult(false);
                }
                foreach (var tag in tags)
                {
                    _tags[tag.Key] = tag.Value;
                }
                return Task.FromResult(true);
            }
        }

        // The user is asked once and allows notifications; later prompts answer what was chosen.
        public Task<NotificationPermission> PromptForPushNotificationsWithUserResponse(bool fallbackToSettings)
        {
            lock (_lock)
            {
                if (_appId != null && _permission == NotificationPermission.NotDetermined)
                {
                    _permission = NotificationPermission.Authorized;
                }
                return Task.FromResult(_permission);
            }
        }
    }
}
