/*
 * Polls device states for the selected controllers in a loop of one-second ticks, and raises
 * DeviceStatesUpdated with the combined view models or DeviceStatesUpdateFailed when a fetch
 * fails. Setting Controllers cancels the running loop and starts a new runTimer with a fresh
 * token, either on the Xamarin main thread or through Task.Factory. Each pass picks a wait from
 * user idleness and whether every controller supports SignalR streaming. The wait drops to one
 * second during a 30-second fast-rate window and while the dashboard service reports a started
 * device update. A full fetch is skipped when every module serial number reported within the
 * interval, since SignalR pushes go to the dashboard service in between.
 */
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Helpers;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Elnorex.Models.Particle;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class DeviceStatesUpdater : IDeviceStatesUpdater
    {
        /// <summary>
        /// Intervals are in milliseconds; runTimer turns them into one-second ticks, so 30000
        /// becomes 30 ticks.
        /// </summary>
        private static readonly int UserIdleRefreshInternal = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private static readonly int UserIdleSupportsStreamingRefreshInternal = (int)TimeSpan.FromSeconds(120).TotalMilliseconds;
        private static readonly int StreamingRefreshInternal = (int)TimeSpan.FromSeconds(60).TotalMilliseconds;
        private static readonly int NonStreamingRefreshInternal = (int)TimeSpan.FromSeconds(5).TotalMilliseconds;

        public delegate void DeviceStatesUpdatedHandler(object sender, DeviceStatesUpdatedEventArgs e);
        public event DeviceStatesUpdatedHandler DeviceStatesUpdated;

        public delegate void DeviceStatesUpdateFailedHandler(object sender, DeviceStatesUpdateFailedEventArgs e);
        public event DeviceStatesUpdateFailedHandler DeviceStatesUpdateFailed;

        private readonly IDevicesDashboardService _devicesDashboardService;
        private readonly bool _useXamarinMainThread;

        private CancellationTokenSource _cancellationTokenSource;
        private IEnumerable<Container> _controllers = null;
        private bool _appSleeping = false;
        private bool _supportsStreaming = false;
        private IEnumerable<ModuleDevicesViewModel> _moduleDevicesViewModels;
        private HashSet<string> _moduleSerialNumbers;

        /// <summary>
        /// Start of the fast-rate window: a user who is not idle is polled every second until 30
        /// seconds after this moment. Null means the loop restarts the window on its next pass.
        /// </summary>
        private DateTimeOffset? _timeSwitchedToFastRate;

        /// <summary>
        /// Newest ReceivedDateTime seen per module serial number in polled results, used to decide
        /// whether a full refresh can be skipped. It is cleared on controller or module changes and
        /// on app resume.
        /// </summary>
        private Dictionary<string, DateTimeOffset> _moduleSNLastUpdated = new Dictionary<string, DateTimeOffset>();

        private bool _enabled;
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;

                    // Re-enabling restarts the fast-rate window, so the next 30 seconds are polled
                    // every second.
                    if (_enabled)
                    {
                        _timeSwitchedToFastRate = null;
                    }
                }
            }
        }

        /// <summary>
        /// The setter cancels the previous loop's token before creating a new source, so the old
        /// loop stops at its next delay or check. Null stops polling without starting a new loop.
        /// </summary>
        public IEnumerable<Container> Controllers
        {
            get => _controllers;
            set
            {
                _controllers = value;
                _devicesDashboardService.SelectedControllers = value;
                _cancellationTokenSource?.Cancel();
                _moduleSNLastUpdated.Clear();
                _timeSwitchedToFastRate = null;

                if (_controllers == null)
                {
                    _supportsStreaming = false;
                    return;
                }

                // All returns true for an empty list, so no controllers counts as streaming.
                _supportsStreaming = _controllers.All(c => c?.SupportsSignalRStreaming() ?? false);
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                if (_useXamarinMainThread)
                {
                    // The returned task is not awaited; the loop runs on its own until its token
                    // is cancelled.
                    Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () => await runTimer(token));
                }
                else
                {
                    Task.Factory.StartNew(async () => await runTimer(token), token);
                }
            }
        }

        public IEnumerable<ModuleDevicesViewModel> ModuleDevicesViewModels
        {
            get => _moduleDevicesViewModels;
            set
            {
                _moduleDevicesViewModels = value;
                // The set is rebuilt on every assignment. Null or whitespace serial numbers are
                // dropped, and a null value leaves the set empty, which makes every pass do a full
                // refresh.
                _moduleSerialNumbers = new HashSet<string>();
                if (_moduleDevicesViewModels != null)
                {
                    foreach (var serialNumber in _moduleDevicesViewModels?.Where(md => md.SerialNumbers != null)
                                                                          .SelectMany(md => md.SerialNumbers)
                                                                          .Where(s => s != null)
                                                                          .Distinct())
                    {
                        if (!string.IsNullOrWhiteSpace(serialNumber))
                        {
                            _moduleSerialNumbers.Add(serialNumber);
                        }
                    }
                }
                // With no recorded timestamps, the next pass cannot skip the full fetch.
                _moduleSNLastUpdated.Clear();
            }
        }

        public DeviceStatesUpdater(IDevicesDashboardService devicesDashboardService,
                                   bool useXamarinMainThread = true)
        {
            _devicesDashboardService = devicesDashboardService;
            _useXamarinMainThread = useXamarinMainThread;

            // These flags are read by the loop and by the fetch guard to pause polling while the
            // app sleeps.
            MessagingCenter.Subscribe<App>(this, "AppSleeping", a => _appSleeping = true);
            MessagingCenter.Subscribe<App>(this, "AppResuming", a => _appSleeping = false);
        }

        /// <summary>
        /// Sleeping, disabled, cancelled or failed fetches raise no update event; failure events
        /// are raised inside getDeviceStates.
        /// </summary>
        private async Task getCurrentDataAndInvokeEventHandler(CancellationToken cancellationToken = default)
        {
            if (_appSleeping || !Enabled)
            {
                return;
            }

            var deviceStates = await getDeviceStates(cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (deviceStates == null)
            {
                return;
            }

            DeviceStatesUpdated?.Invoke(this, new DeviceStatesUpdatedEventArgs(deviceStates));
        }


        private async Task<IEnumerable<DeviceStateViewModel>> getDeviceStates(CancellationToken cancellationToken)
        {
            try
            {
                // Starts one request per controller at once; results come back in controller
                // order, with null for a controller that failed.
                var results = await Task.WhenAll(_controllers.Select(c => _devicesDashboardService.GetDeviceStateViewModels(c, cancellationToken)));

                // Timestamps are recorded before the null check, so controllers that did answer
                // still count as fresh even when the poll as a whole fails.
                foreach (var state in results.Where(d => d != null).SelectMany(d => d))
                {
                    if (state != null)
                    {
                        var sn = state.ModuleSerialNumber;
                        // Keeps the later time: with 10:00:05 stored and 10:00:03 received, the
                        // stored value stays.
                        if (_moduleSNLastUpdated.ContainsKey(sn))
                        {
                            if (_moduleSNLastUpdated[sn] < state.ReceivedDateTime)
                            {
                                _moduleSNLastUpdated[sn] = state.ReceivedDateTime;
                            }
                        }
                        else
                        {
                            _moduleSNLastUpdated[sn] = state.ReceivedDateTime;
                        }
                    }
                }

                // One null result fails the whole poll: a message-less Exception is reported and
                // null is returned, so no update event fires.
                if(results.Any(s => s == null))
                {
                    DeviceStatesUpdateFailed?.Invoke(this, new DeviceStatesUpdateFailedEventArgs(new Exception()));
                    return null;
                }

                return results.SelectMany(r => r.AsEnumerable());
            }
            catch (Exception ex)
            {
                // Exceptions from a cancelled token, such as after switching controllers, are not
                // reported as failures.
                if (!cancellationToken.IsCancellationRequested)
                {
                    DeviceStatesUpdateFailed?.Invoke(this, new DeviceStatesUpdateFailedEventArgs(ex));
                }
            }
            return null;
        }

        /// <summary>
        /// Subscribes to SignalR pushes for the life of the loop. Each pass chooses a tick count,
        /// may fetch, then waits tick by tick, breaking early on state changes. The finally block
        /// always detaches the handler.
        /// </summary>
        private async Task runTimer(CancellationToken cancellationToken)
        {
            try
            {
                if (App.SignalRService != null)
                {
                    App.SignalRService.NewDeviceStates += SignalRService_NewDeviceStates;
                }

                // The loop starts in the fast-rate window.
                _timeSwitchedToFastRate = DateTimeOffset.UtcNow;
                
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // Snapshots taken before waiting so that changes during the ticks can be
                        // detected.
                        var wasAppSleeping = _appSleeping;
                        var wasEnabled = Enabled;
                        var wasIdle = App.UserIdleService?.IsIdle ?? false;

                        // Streaming with an active user waits 60 ticks and without streaming 5; an
                        // idle user waits 120 or 30.
                        var userIdleInterval = _supportsStreaming ? UserIdleSupportsStreamingRefreshInternal : UserIdleRefreshInternal;
                        var nonIdleInterval = _supportsStreaming ? StreamingRefreshInternal : NonStreamingRefreshInternal;

                        var timerInterval = wasIdle ? userIdleInterval : nonIdleInterval;
                        var iterations = Convert.ToInt32(Math.Round(timerInterval / 1000d));

                        if (!_timeSwitchedToFastRate.HasValue)
                        {
                            _timeSwitchedToFastRate = DateTimeOffset.UtcNow;
                        }

                        var spanSinceSwitched = DateTimeOffset.UtcNow - _timeSwitchedToFastRate.Value;
                        var totalSecondsSinceSwitched = spanSinceSwitched.TotalSeconds;
                        
                        // Math.Abs keeps the window working if the clock moves backwards.
                        if (!wasIdle && Math.Abs(totalSecondsSinceSwitched) < 30)
                        {
                            iterations = 1;
                        }

                        _devicesDashboardService.CancelAnyLongRunningUpdates();

                        var startedUpdatingDeviceTime = _devicesDashboardService?.StartedUpdatingDeviceTime;

                        // While the service reports a started update and the user is active,
                        // passes run every second. If that update began after the window start,
                        // the window restarts now, so one-second polling lasts 30 seconds past the
                        // update.
                        if (!wasIdle && startedUpdatingDeviceTime.HasValue)
                        {
                            if (_timeSwitchedToFastRate < startedUpdatingDeviceTime.Value)
                            {
                                _timeSwitchedToFastRate = DateTimeOffset.UtcNow;
                            }
                            iterations = 1;
                        }

                        var shouldDoFullRefresh = true;

                        // Finds the oldest last-update time across known modules; any module never
                        // seen forces a full refresh.
                        if (_moduleSerialNumbers != null)
                        {
                            DateTimeOffset? lastUpdatedTimestamp = null;

                            foreach (var sn in _moduleSerialNumbers)
                            {
                                if (_moduleSNLastUpdated.ContainsKey(sn))
                                {
                                    var snLastUpdated = _moduleSNLastUpdated[sn];

                                    if(lastUpdatedTimestamp == null || snLastUpdated < lastUpdatedTimestamp)
                                    {
                                        lastUpdatedTimestamp = snLastUpdated;
                                    }
                                }
                                else
                                {
                                    lastUpdatedTimestamp = null;
                                    break;
                                }
                            }

                            if (lastUpdatedTimestamp != null)
                            {
                                // Example: a 60000 ms interval with the oldest module update 20 s
                                // ago gives 20000, below the interval, so the fetch is skipped. A
                                // negative span, meaning a timestamp in the future, forces a
                                // refresh.
                                var millisecondsSinceLastUpdate = (DateTimeOffset.Now - lastUpdatedTimestamp.Value).TotalMilliseconds;

                                if (millisecondsSinceLastUpdate >= 0 && millisecondsSinceLastUpdate < timerInterval)
                                {
                                    shouldDoFullRefresh = false;
                                }
                            }
                        }

                        if (shouldDoFullRefresh)
                        {
                            await getCurrentDataAndInvokeEventHandler(cancellationToken);
                        }

                        // Idleness after the fetch; a user returning from idle ends the wait
                        // early.
                        var wasIdleUpdate = App.UserIdleService?.IsIdle ?? false;

                        for (int i = 0; i < iterations; i++)
                        {
                            // Cancellation throws here; the inner catch ignores it and the loop
                            // condition ends the loop.
                            await Task.Delay(1000, cancellationToken);

                            startedUpdatingDeviceTime = _devicesDashboardService?.StartedUpdatingDeviceTime;
                            _devicesDashboardService.CancelAnyLongRunningUpdates();
                            var isIdle = App.UserIdleService?.IsIdle ?? false;

                            // Any of these ends the wait so the next pass runs at once. Resuming
                            // also clears timestamps to force a full fetch, and enabling restarts
                            // the fast-rate window.
                            if (wasIdleUpdate && !isIdle)
                            {
                                break;
                            }
                            else if (wasAppSleeping && !_appSleeping)
                            {
                                _timeSwitchedToFastRate = null;
                                _moduleSNLastUpdated.Clear();
                                break;
                            }
                            else if (!wasEnabled && Enabled)
                            {
                                _timeSwitchedToFastRate = null;
                                break;
                            }
                            else if (startedUpdatingDeviceTime != null)
                            {
                                break;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Unexpected errors are logged, with a one-second pause so a repeating
                        // failure does not spin.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            System.Diagnostics.Debug.WriteLine(ex);
                            await Task.Delay(1000);
                        }
                    }
                }
            }
            finally
            {
                if (App.SignalRService != null)
                {
                    App.SignalRService.NewDeviceStates -= SignalRService_NewDeviceStates;
                }
            }
        }

        /// <summary>
        /// Maps the pushing controller's id to a selected container and hands the states to the
        /// dashboard service. Unknown controllers and empty payloads are ignored; the push neither
        /// raises DeviceStatesUpdated nor updates the last-update timestamps.
        /// </summary>
        private void SignalRService_NewDeviceStates(object sender, SignalREventArg<DeviceStates> e)
        {
            var controllerId = e.ControllerId;
            var deviceStates = e.Value;
            var container = _controllers?.Where(c => c.HasDeviceId(controllerId))?.FirstOrDefault();

            if(container == null || deviceStates == null || _devicesDashboardService == null)
            {
                return;
            }

            _devicesDashboardService.UpdateDeviceStateViewModel(container, e.Value);
        }
    }

    /// <summary>
    /// Carries the states of all controllers flattened into one sequence.
    /// </summary>
    public class DeviceStatesUpdatedEventArgs : EventArgs
    {
        public IEnumerable<DeviceStateViewModel> DeviceStates { get; }

        public DeviceStatesUpdatedEventArgs(IEnumerable<DeviceStateViewModel> deviceStates)
        {
            DeviceStates = deviceStates;
        }
    }

    /// <summary>
    /// Exception may be a bare Exception with no message when a controller returned null.
    /// </summary>
    public class DeviceStatesUpdateFailedEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public DeviceStatesUpdateFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
