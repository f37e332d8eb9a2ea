/*
 * Records what the user does in the app (analytics): each event with its properties, the time and
 * the logged-in user, one JSON line per event, in the app's cache folder. Nothing leaves the
 * machine.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// Appends one line per analytics event to a file in the cache folder; Login and Logout only
    /// set or clear the user that later lines carry.
    /// </summary>
    public class MixPanelService : IMixPanelService
    {
        /// <summary>
        /// Static, so every instance shares this one lock and appends to the shared file one at a
        /// time. Lines from concurrent calls therefore never interleave.
        /// </summary>
        private static readonly SemaphoreSlim _fileLock = new SemaphoreSlim(1, 1);

        private Guid? _userId;
        private string _emailAddress;

        /// <summary>
        /// Worked out once per instance, but it resolves to the same file for every instance, which
        /// is why the lock above is static.
        /// </summary>
        private readonly string _filePath = Path.Combine(FileSystem.CacheDirectory, "analytics.jsonl");

        public async Task<bool> Login(Guid userId, string emailAddress)
        {
            // The user is stored before tracking so that the Login line already carries the new id
            // and e-mail address.
            _userId = userId;
            _emailAddress = emailAddress;

            return await TrackAsync("Login");
        }

        public void Logout()
        {
            // No event is written here; lines tracked afterwards carry null UserId and
            // EmailAddress until the next Login.
            _userId = null;
            _emailAddress = null;
        }

        public async Task<bool> TrackAsync(string @event, object properties = null,
                                           CancellationToken cancellationToken = default(CancellationToken))
        {
            // Serialised without indentation, so the JSON has no line breaks and WriteLineAsync
            // ends it as exactly one line. It is built before waiting for the lock, so Time and
            // the user are those of the call, not of the write.
            var line = JsonConvert.SerializeObject(new
            {
                Event = @event,
                Time = DateTime.UtcNow,
                UserId = _userId,
                EmailAddress = _emailAddress,
                Properties = properties
            });

            try
            {
                // If the token is cancelled while waiting, WaitAsync throws
                // OperationCanceledException and the lock is never taken, so the finally below
                // does not release it.
                await _fileLock.WaitAsync(cancellationToken);
                try
                {
                    using (var writer = File.AppendText(_filePath))
                        await writer.WriteLineAsync(line);
                }
                finally
                {
                    // Released in finally so that a failed write cannot leave the lock held and
                    // block every later event.
                    _fileLock.Release();
                }
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is OperationCanceledException)
            {
                // Only IOException and cancellation become false; any other exception propagates
                // to the caller.
                return false;
            }
        }
    }
}
