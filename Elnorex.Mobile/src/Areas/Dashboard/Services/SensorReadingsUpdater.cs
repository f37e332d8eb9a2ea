/*
 * Keeps dashboard sensor readings current in two ways: a cancellable loop polls every controller
 * through ISensorsDashboardService, and readings pushed by the SignalR service are also accepted.
 * Setting Controllers cancels any running loop, clears the caches and starts a new loop. Setting
 * ModuleSensorsViewModels chooses which module serials decide whether a poll is due. Both paths
 * pass readings through FilterOutOldReadings, which shares the _lastSensorReading cache, then
 * store them in LastSensorReadings and raise SensorReadingsUpdated. Polls run only while the
 * enabled counter is positive and the app is awake, and they slow down while the user is idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Helpers;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Xamarin.Forms.Device;
using SensorReading = Elnorex.Mobile.Areas.Dashboard.Models.SensorReading;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class SensorReadingsUpdater : ISensorReadingsUpdater
    {
        private readonly ISensorsDashboardService _sensorsDashboardService;
        /// <summary>
        /// When true, the loop is started through Device.InvokeOnMainThreadAsync; otherwise it runs
        /// on a task started with Task.Factory.StartNew.
        /// </summary>
        private readonly bool _useXamarinMainThread;

        /// <summary>
        /// Owns the token of the loop that is currently running; it is replaced on each non-null
        /// Controllers assignment so that the previous loop stops.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Latest ReceivedDateTime seen for each module serial. Polling fills it and
        /// anyModuleNeedsUpdate reads it; it is cleared whenever the controller or module set
        /// changes.
        /// </summary>
        private readonly Dictionary<string, DateTimeOffset> _moduleSNLastUpdated = new Dictionary<string, DateTimeOffset>();
        /// <summary>
        /// Reference counted: each IncrementEnabledCounter should be paired with a
        /// DecrementEnabledCounter, and polling stays on while at least one caller holds it.
        /// </summary>
        public bool Enabled => enabledCounter >= 1;
        /// <summary>
        /// When true, every loop pass polls without the freshness check, and the flag is forwarded
        /// to the service as its bypassDatabase argument.
        /// </summary>
        public bool EnableBypassDatabase { get; set; }
        public IEnumerable<SensorReading> LastSensorReadings { get; private set; }
        private IEnumerable<Container> _controllers;
        /// <summary>
        /// Set and cleared by MessagingCenter messages; while true, polls are skipped but the loop
        /// keeps running.
        /// </summary>
        private bool _appSleeping;
        private int enabledCounter = 0;
        /// <summary>
        /// True only when every controller supports SignalR streaming; the idle poll interval then
        /// stretches from 30 to 120 seconds.
        /// </summary>
        private bool _supportsStreaming;
        /// <summary>
        /// Poll intervals in milliseconds: 30 s when the user is idle, 120 s when idle and all
        /// controllers stream, and 1 s otherwise.
        /// </summary>
        private static readonly int UserIdleRefreshInternal = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private static readonly int UserIdleSupportsStreamingRefreshInternal = (int)TimeSpan.FromSeconds(120).TotalMilliseconds;
        private static readonly int RefreshInternal = (int)TimeSpan.FromSeconds(1).TotalMilliseconds;
        public event SensorReadingsUpdatedHandler SensorReadingsUpdated;
        public event SensorReadingsUpdateFailedHandler SensorReadingsUpdateFailed;

        /// <summary>
        /// Newest reading kept for each GetSensorKey key, used by FilterOutOldReadings to drop
        /// readings older than ones already published.
        /// </summary>
        private readonly Dictionary<string, SensorReading> _lastSensorReading = new Dictionary<string, SensorReading>();


        public IEnumerable<Container> Controllers
        {
            get { return _controllers; }
            set
            {
                _controllers = value;
                // Cancelling first means the previous loop sees cancellation and drops any poll
                // still in flight instead of publishing it after the caches are cleared.
                _cancellationTokenSource?.Cancel();
                _moduleSNLastUpdated.Clear();
                _lastSensorReading.Clear();

                // A null set leaves no loop running, because the old token was just cancelled and
                // no new one is created.
                if (_controllers == null)
                {
                    _supportsStreaming = false;
                    return;
                }

                // All returns true for an empty set, and a null entry counts as not streaming.
                _supportsStreaming = _controllers.All(c => c?.SupportsSignalRStreaming() ?? false);

                // A fresh token for each assignment ties each loop to exactly one controller set.
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;

                if (_useXamarinMainThread)
                    Device.InvokeOnMainThreadAsync(() => runTimer(token));
                else
                    Task.Factory.StartNew(() => runTimer(token), token);
            }
        }

        private HashSet<string> _moduleSerialNumbers;
        private IEnumerable<ModuleSensorsViewModel> _moduleSensorsViewModels;

        public IEnumerable<ModuleSensorsViewModel> ModuleSensorsViewModels
        {
            get { return _moduleSensorsViewModels; }
            set
            {
                _moduleSensorsViewModels = value;
                _moduleSerialNumbers = new HashSet<string>();

                if (_moduleSensorsViewModels != null)
                {
                    foreach (var sn in _moduleSensorsViewModels?.Select(ms => ms.SerialNumber)?.Distinct())
                    {
                        // Only track module sensors with actual serial numbers
                        if (!string.IsNullOrWhiteSpace(sn))
                            _moduleSerialNumbers.Add(sn);
                    }
                }

                // Clearing the timestamps makes anyModuleNeedsUpdate return true on the next pass,
                // so the new modules are polled at once; the running loop itself is not restarted.
                _moduleSNLastUpdated.Clear();
                _lastSensorReading.Clear();
            }
        }

        public SensorReadingsUpdater(ISensorsDashboardService sensorsDashboardService, bool useXamarinMainThread = true)
        {
            _sensorsDashboardService = sensorsDashboardService;
            _useXamarinMainThread = useXamarinMainThread;

            // The lifecycle messages only toggle the flag; they neither stop nor start the loop.
            MessagingCenter.Subscribe<App>(this, "AppSleeping", a => _appSleeping = true);
            MessagingCenter.Subscribe<App>(this, "AppResuming", a => _appSleeping = false);
        }

        /// <summary>
        /// Returns false only when every tracked module serial has a timestamp and the oldest is 0
        /// to 5 seconds old. Example: modules updated 2 s and 7 s ago give an earliest of 7 s, so a
        /// poll is due. A module with no timestamp, an empty or null serial set, or a future
        /// timestamp (negative delta) also forces a poll.
        /// </summary>
        private bool anyModuleNeedsUpdate()
        {
            var updateModuleSensors = true;

            if (_moduleSerialNumbers != null)
            {
                // Get the (earliest) last updated timestamp from all sensors from all modules

                DateTimeOffset? earliestSensotLastUpdatedTimestamp = null;

                foreach (var moduleSn in _moduleSerialNumbers)
                {
                    // If we haven't retrieved a sensor reading for one more more sensors yet
                    // then process the update now
                    if (!_moduleSNLastUpdated.ContainsKey(moduleSn))
                    {
                        // Resetting to null forces the update even if the modules checked before
                        // this one were fresh.
                        earliestSensotLastUpdatedTimestamp = null;
                        break;
                    }

                    // Save off the earliest updated timestamp across all the module sensors
                    var sensorLastUpdatedTimestamp = _moduleSNLastUpdated[moduleSn];

                    if (!earliestSensotLastUpdatedTimestamp.HasValue || sensorLastUpdatedTimestamp < earliestSensotLastUpdatedTimestamp.Value)
                        earliestSensotLastUpdatedTimestamp = sensorLastUpdatedTimestamp;
                }

                // If all module sensors have been updated recently, then don't process the update
                // Only update if the sensor readings last received is outside of a tightly bounded timeframe

                if (earliestSensotLastUpdatedTimestamp != null)
                {
                    var delta = (DateTimeOffset.Now - earliestSensotLastUpdatedTimestamp.Value).TotalSeconds;
                    if (delta >= 0 && delta <= 5)
                        updateModuleSensors = false;
                }
            }

            return updateModuleSensors;
        }

        private async Task<IEnumerable<SensorReading>> getSensorReadings(CancellationToken cancellationToken)
        {
            try
            {
                // Controllers are queried in parallel, and a controller's result is null when the
                // service got no variable data.
                var readings = await Task.WhenAll(_controllers.Select(c => _sensorsDashboardService.GetSensorReadings(c, EnableBypassDatabase, cancellationToken)));

                // Track the last time the module sensors have updated

                foreach (var r in readings)
                {
                    if (r != null)
                    {
                        foreach (var x in r)
                        {
                            // Keeps the newest ReceivedDateTime per module, which is the local
                            // time set by the dashboard service, so freshness reflects when this
                            // app last received data rather than device timestamps.
                            var serialNumber = x.ModuleSerialNumber;

                            if (_moduleSNLastUpdated.ContainsKey(serialNumber))
                            {
                                if (_moduleSNLastUpdated[serialNumber] < x.ReceivedDateTime)
                                    _moduleSNLastUpdated[x.ModuleSerialNumber] = x.ReceivedDateTime;
                            }
                            else
                            {
                                _moduleSNLastUpdated[x.ModuleSerialNumber] = x.ReceivedDateTime;
                            }
                        }
                    }
                }

                // Timestamps from the successful controllers are kept above, but a single null
                // result fails the whole batch with a message-less Exception and nothing is
                // published.
                if (readings.Any(r => r == null))
                {
                    SensorReadingsUpdateFailed?.Invoke(this, new SensorReadingsUpdateFailedEventArgs(new Exception()));
                    return null;
                }

                return readings.SelectMany(r => r.AsEnumerable());
            }
            catch (Exception e)
            {
                // Exceptions that arrive after cancellation are swallowed silently; others are
                // reported through the event, and null is returned in both cases.
                if (!cancellationToken.IsCancellationRequested)
                    SensorReadingsUpdateFailed?.Invoke(this, new SensorReadingsUpdateFailedEventArgs(e));
            }

            return null;
        }

        /// <summary>
        /// Publishes nothing when the app sleeps, polling is disabled, the fetch failed, or the
        /// token was cancelled during the await.
        /// </summary>
        private async Task getSensorReadingsAndInvokeEventHandler(CancellationToken cancellationToken)
        {
            if (_appSleeping || !Enabled)
                return;

            // ToArray materializes the SelectMany once, before filtering and publishing.
            var readings = (await getSensorReadings(cancellationToken))?.ToArray();

            // Checked after the await because Controllers may have been replaced while the fetch
            // was running.
            if (cancellationToken.IsCancellationRequested) return;

            if (readings == null)
                return;

            LastSensorReadings = FilterOutOldReadings(readings);

            SensorReadingsUpdated?.Invoke(this, new SensorReadingsUpdatedEventArgs(LastSensorReadings));
        }

        /// <summary>
        /// Runs until its token is cancelled; the SignalR subscription lasts as long as the loop
        /// and is removed in finally.
        /// </summary>
        private async Task runTimer(CancellationToken cancellationToken)
        {
            try
            {
                if (App.SignalRService != null)
                    App.SignalRService.NewDeviceDataPoints += SignalRService_NewDeviceDataPoints;

                while (true)
                {
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            // These snapshots let the wait below end early when the app resumes or
                            // polling becomes enabled while waiting.
                            var wasAppSleeping = _appSleeping;
                            var wasEnabled = Enabled;

                            if (EnableBypassDatabase || anyModuleNeedsUpdate())
                                await getSensorReadingsAndInvokeEventHandler(cancellationToken);

                            var isIdle = App.UserIdleService?.IsIdle ?? false;

                            var userIdleTimeout = _supportsStreaming ? UserIdleSupportsStreamingRefreshInternal : UserIdleRefreshInternal;
                            // Example: an idle user with streaming gives 120000 ms, so 120
                            // one-second waits; an active user gives 1000 ms and a single wait.
                            var refreshInterval = isIdle ? userIdleTimeout : RefreshInternal;

                            // NOTE: Break down the delay into 1 second, instead of the whole amount, so that we can break out quickly.
                            // NOTE: Use Task.Delay(cancellationToken) instead of Thread.Sleep(ms) in case of cancellation.
                            var iterations = Convert.ToInt32(Math.Round(refreshInterval / 1000d));
                            for (var i = 0; i < iterations; i++)
                            {
                                await Task.Delay(1000, cancellationToken);

                                // The wait ends when the user is no longer idle, the app has
                                // resumed, or polling has become enabled. While the user is
                                // active, this fires after the first second, which matches the 1 s
                                // interval.
                                if (!(App.UserIdleService?.IsIdle ?? false) || (wasAppSleeping && !_appSleeping) || (!wasEnabled && Enabled))
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A cancelled Task.Delay throws here, and the token check at the top
                            // then ends the loop. Other errors are logged and the loop retries
                            // after one second.
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                System.Diagnostics.Debug.WriteLine(ex);
                                await Task.Delay(1000);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            finally
            {
                if (App.SignalRService != null)
                    App.SignalRService.NewDeviceDataPoints -= SignalRService_NewDeviceDataPoints;
            }
        }


        public void IncrementEnabledCounter()
        {
            Interlocked.Increment(ref enabledCounter);
        }

        /// <summary>
        /// Extra decrements are clamped back to zero, so a later single increment enables polling
        /// again.
        /// </summary>
        public void DecrementEnabledCounter()
        {
            Interlocked.Decrement(ref enabledCounter);
            if (enabledCounter < 0)
                enabledCounter = 0;
        }

        /// <summary>
        /// Handles pushed data points: it finds the controller that owns the device id, maps each
        /// point to its module by serial, converts every sensor of that module and publishes the
        /// filtered result.
        /// </summary>
        private void SignalRService_NewDeviceDataPoints(object sender, SignalREventArg<IEnumerable<ParticleDataPoints>> e)
        {
            var controllerId = e.ControllerId;
            var particleDataPoints = e.Value?.ToArray();

            var container = _controllers?.Where(c => c.HasDeviceId(controllerId)).FirstOrDefault();

            if (container == null || controllerId == null || particleDataPoints == null)
                return;

            var moduleResponseBySn = container?.Modules?.GroupBy(m => m.SerialNumber).ToDictionary(m => m.Key, m => m.ToArray());
            if (moduleResponseBySn == null)
                return;

            var readings = new List<SensorReading>();

            foreach (var newPoint in particleDataPoints)
            {
                var pointSn = newPoint?.sn;

                if (string.IsNullOrWhiteSpace(pointSn))
                    continue;

                if (!moduleResponseBySn.ContainsKey(pointSn))
                    continue;

                // A serial shared by several modules yields null, so points for ambiguous modules
                // are skipped.
                var module = moduleResponseBySn[pointSn]?.Length == 1 ? moduleResponseBySn[pointSn][0] : null;

                if (module?.Sensors == null)
                    continue;

                var moduleReadings = module.Sensors.Select(s => _sensorsDashboardService.GetSensorReading(s, newPoint, module.ProductType)).Where(r => r != null);

                if (moduleReadings.Any())
                    readings.AddRange(moduleReadings);
            }

            // An empty push raises no event; polling, by contrast, publishes even when its
            // filtered list is empty.
            if (readings.Any())
            {
                LastSensorReadings = FilterOutOldReadings(readings);
                SensorReadingsUpdated?.Invoke(this, new SensorReadingsUpdatedEventArgs(LastSensorReadings));
            }
        }

        /// <summary>
        /// Keeps a reading when its sensor key is new or its DateTime is not older than the cached
        /// one, and updates the cache as it goes. Example: with 10:00 cached, 09:59 is dropped,
        /// 10:00 passes again and 10:01 replaces the cache. Null input returns null.
        /// </summary>
        private IEnumerable<SensorReading> FilterOutOldReadings(IEnumerable<SensorReading> sensorReadings)
        {
            if (sensorReadings == null)
                return null;

            var filteredReadings = new List<SensorReading>();

            SensorReading lastReading = null;

            foreach (var sensorReading in sensorReadings)
            {
                var key = GetSensorKey(sensorReading);
                if (_lastSensorReading.TryGetValue(key, out lastReading))
                {
                    var lastReadingDateTime = lastReading.DateTime;
                    if (sensorReading.DateTime >= lastReadingDateTime)
                    {
                        filteredReadings.Add(sensorReading);

                        // Update last sensor reading by date / time stamp
                        _lastSensorReading[key] = sensorReading;
                    }
                }
                else
                {
                    filteredReadings.Add(sensorReading);

                    // Update last sensor reading by date / time stamp
                    _lastSensorReading[key] = sensorReading;
                }
            }

            return filteredReadings;
        }

        private static string GetSensorKey(SensorReading reading)
        {
            // Example: module M1, sensor S2 and particle sensor X give "M1__S2__X".
            return $"{reading.ModuleSerialNumber}__{reading.SensorSerialNumber}__{reading.ParticleSensor}";
        }

        public delegate void SensorReadingsUpdateFailedHandler(object sender, SensorReadingsUpdateFailedEventArgs e);

        public delegate void SensorReadingsUpdatedHandler(object sender, SensorReadingsUpdatedEventArgs e);
    }
}
