/*
 * Tracks whether the user has been inactive for IdleDuration (five minutes by default) and raises
 * IsIdleChanged when that state flips. A stopwatch measures the time since the last activity.
 * Enabling the service subscribes to UserInteracted, restarts the stopwatch and starts a
 * one-second polling timer. Each interaction or app resume clears idleness and restarts a running
 * stopwatch, and the timer sets IsIdle once the elapsed time reaches the duration.
 */
using System;
using Elnorex.Products;
using Xamarin.Forms;

namespace Elnorex.Mobile.Services
{
    public class UserIdleService : IUserIdleService
    {
        private bool _isIdle = false;
        private bool _enabled = false;
        private readonly System.Diagnostics.Stopwatch _stopWatch = new System.Diagnostics.Stopwatch();
        private TimeSpan _idleDuration = TimeSpan.FromMinutes(5);

        private IUserInteractionService _userInteractionService;
        
        public UserIdleService(IUserInteractionService userInteractionService)
        {
            _userInteractionService = userInteractionService;
            // Resuming the app counts as activity, so a user returning after a long suspension
            // isn't flagged idle straight away.
            MessagingCenter.Subscribe<App>(this, "AppResuming", (App a) =>
            {
                IsIdle = false;

                if (_stopWatch.IsRunning)
                {
                    _stopWatch.Restart();
                }
            });
        }

        public bool IsIdle
        {
            get { return _isIdle; }
            set
            {
                // The event fires only on a real change, so the timer's repeated true assignments
                // raise IsIdleChanged once.
                if (_isIdle != value)
                {
                    _isIdle = value;
                    OnIsIdleChanged();
                }
            }
        }

        public event EventHandler IsIdleChanged;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;

                    if (_enabled)
                    {
                        _userInteractionService.UserInteracted += UserInteracted;

                        // The stopwatch is stopped while disabled, so enabling resets the idle
                        // clock to zero.
                        if (!_stopWatch.IsRunning)
                        {
                            _stopWatch.Restart();
                        }

                        // The timer keeps polling while Enabled is true and stops at the first
                        // tick after it turns false.
                        StartTimer();
                    }
                    else
                    {
                        _userInteractionService.UserInteracted -= UserInteracted;
                        // Stopping freezes the elapsed time, so the timer can't flag idleness
                        // while the service is disabled.
                        _stopWatch.Stop();
                    }
                }
            }
        }

        public TimeSpan IdleDuration
        {
            get { return _idleDuration; }
            set
            {
                if (_idleDuration != value)
                {
                    _idleDuration = value;
                }
            }
        }

        private void StartTimer()
        {
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Example: with a five-minute duration, the tick about 300 seconds after the last
                // interaction sets IsIdle; later ticks assign true again, which the setter
                // ignores.
                if(_stopWatch.IsRunning && _stopWatch.Elapsed >= IdleDuration)
                {
                    // Setting IsIdle on the main thread means IsIdleChanged handlers run there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsIdle = true;
                    });
                }

                return Enabled;
            });
        }

        private void UserInteracted(object sender, EventArgs e)
        {
            if(IsIdle)
            {
                IsIdle = false;
            }

            if (_stopWatch.IsRunning)
            {
                _stopWatch.Restart();
            }
        }

        protected virtual void OnIsIdleChanged()
        {
            IsIdleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
