/*
 * Polls manual tasks for the selected controllers and raises ManualTasksUpdated, or
 * ManualTasksUpdateFailed when a fetch yields nothing. Setting Controllers cancels the previous
 * loop and starts runTimer on the Xamarin main thread. Each pass fetches first, then waits 10
 * seconds for an active user, or 30 or 120 seconds when idle depending on streaming support, in
 * one-second ticks. The wait ends early when the user returns, the app resumes or the updater is
 * enabled. Unlike the device updater, there is no fast-rate window and no freshness check.
 */
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Helpers;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Elnorex.Mobile.Areas.Dashboard.Services.IManualTasksUpdater;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class ManualTasksUpdater : IManualTasksUpdater
    {
        /// <summary>
        /// Milliseconds; 10000 becomes 10 one-second ticks.
        /// </summary>
        private static readonly int UserIdleRefreshInternal = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private static readonly int UserIdleSupportsStreamingRefreshInternal = (int)TimeSpan.FromSeconds(120).TotalMilliseconds;
        private static readonly int RefreshInternal = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;

        public delegate void ManualTasksUpdatedHandler(object sender, ManualTasksUpdatedEventArgs e);
        public event ManualTasksUpdatedHandler ManualTasksUpdated;

        public delegate void ManualTasksUpdateFailedHandler(object sender, EventArgs e);
        public event ManualTasksUpdateFailedHandler ManualTasksUpdateFailed;

        private readonly IDevicesDashboardService _devicesDashboardService;

        private CancellationTokenSource _cancellationTokenSource;
        private IEnumerable<Container> _controllers = null;
        private bool _appSleeping = false;
        private bool _supportsStreaming = false;

        /// <summary>
        /// Plain property; turning it on ends the current wait at the next tick.
        /// </summary>
        public bool Enabled { get; set; }
       
        public IEnumerable<Container> Controllers
        {
            get => _controllers;
            set
            {
                _controllers = value;
                _devicesDashboardService.SelectedControllers = value;
                // Null stops polling; otherwise a new token source and loop replace the cancelled
                // ones.
                _cancellationTokenSource?.Cancel();
                
                if(_controllers == null)
                {
                    _supportsStreaming = false;
                    return;
                }

                _supportsStreaming = _controllers.All(c => c?.SupportsSignalRStreaming() ?? false);
                _cancellationTokenSource = new CancellationTokenSource();
                var token = _cancellationTokenSource.Token;
                Device.InvokeOnMainThreadAsync(async () => await runTimer(token));
            }
        }

        public ManualTasksUpdater(IDevicesDashboardService devicesDashboardService)
        {
            _devicesDashboardService = devicesDashboardService;

            MessagingCenter.Subscribe<App>(this, "AppSleeping", a => _appSleeping = true);
            MessagingCenter.Subscribe<App>(this, "AppResuming", a => _appSleeping = false);
        }

        /// <summary>
        /// Sleeping or disabled raises neither event; a cancelled fetch is also silent, so only a
        /// real failure raises ManualTasksUpdateFailed.
        /// </summary>
        private async Task getCurrentDataAndInvokeEventHandler(CancellationToken cancellationToken = default)
        {
            if (_appSleeping || !Enabled)
            {
                return;
            }

            var manualTasks = await getManualTasks(cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if(manualTasks == null)
            {
                ManualTasksUpdateFailed?.Invoke(this, new EventArgs());
                return;
            }

            ManualTasksUpdated?.Invoke(this, new ManualTasksUpdatedEventArgs(manualTasks));
        }

        private async Task<IEnumerable<ManualTaskViewModel>> getManualTasks(CancellationToken cancellationToken)
        {
            try
            {
                // A null result from any controller fails the whole fetch. Any exception,
                // including cancellation, is swallowed and becomes null, which the caller tells
                // apart by checking the token.
                var results = await Task.WhenAll(_controllers.Select(c => _devicesDashboardService.GetManualTaskViewModels(c, cancellationToken)));

                if (results.Any(s => s == null))
                {
                    return null;
                }

                return results.SelectMany(r => r.AsEnumerable());
            }
            catch (Exception)
            {
            }
            return null;
        }

        private async Task runTimer(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Snapshots taken before waiting, compared at each tick to spot resume or
                    // enabling.
                    var wasAppSleeping = _appSleeping;
                    var wasEnabled = Enabled;

                    await getCurrentDataAndInvokeEventHandler(cancellationToken);

                    // Idleness is read after the fetch and picks the length of this wait.
                    var isIdle = App.UserIdleService?.IsIdle ?? false;

                    var userIdleInterval = _supportsStreaming ? UserIdleSupportsStreamingRefreshInternal : UserIdleRefreshInternal;

                    var timerInterval = isIdle ? userIdleInterval : RefreshInternal;
                    var iterations = Convert.ToInt32(Math.Round(timerInterval / 1000d));

                    for (int i = 0; i < iterations; i++)
                    {
                        await Task.Delay(1000, cancellationToken);

                        // Breaking out starts the next pass, which fetches immediately.
                        if ((isIdle && !(App.UserIdleService?.IsIdle ?? false)) 
                            || (wasAppSleeping && !_appSleeping)
                            || (!wasEnabled && Enabled))
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Cancellation during Task.Delay lands here silently and the loop condition
                    // then exits; other errors are logged with a one-second pause.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                        await Task.Delay(1000);
                    }
                }
            }
        }
    }
}
