/*
 * Shows one manual task on the dashboard, lets the user start or stop it on the controller, and
 * then shows a live countdown. StartCommand and StopCommand both pass the lock checks and then
 * call sendStartCommand, which posts a "startTask" function call with "ruleId,seconds"; stopping
 * is the same call with zero seconds. After a send, remaining time arrives through
 * RestartStopWatch. A caller-driven Tick then sets Duration to that last reported value minus the
 * stopwatch's elapsed time. Nothing here sets IsStarted to true; that comes through its public
 * setter, and FinishManualTask clears it and restores the configured duration once time runs out.
 */
using Elnorex.Models.Api;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Particle;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public class ManualTaskViewModel : Mobile.ViewModels.BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IControllerService _controllerService;
        private readonly IAlertHandler _alertHandler;
        /// <summary>
        /// Supplies Id, the configured Duration, the database ids and the per-device metadata used
        /// when sending commands.
        /// </summary>
        private readonly ManualTaskResponse _manualTask;
        /// <summary>
        /// Measures the time since _lastReceivedDuration was accepted, so remaining time can be
        /// estimated between reports.
        /// </summary>
        private readonly Stopwatch _stopWatch;

        /// <summary>
        /// True from the moment a command is sent until it fails, the user declines the recipe
        /// warning, or FinishManualTask runs; a successful send leaves it true.
        /// </summary>
        private bool _isStarting;
        private bool _isStarted;
        private TimeSpan _duration;
        /// <summary>
        /// Remaining time most recently accepted by RestartStopWatch. Null means nothing has been
        /// reported since the last send or finish, and in that state Tick does nothing.
        /// </summary>
        private TimeSpan? _lastReceivedDuration;

        public Guid Id => _manualTask.Id;
        public string DisplayName { get; }
        public string DosingRecipeName { get; }
        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                // Values are ignored while a start or stop is in flight, so countdown ticks cannot
                // overwrite the duration being sent.
                if (_duration == value || _isStarting)
                {
                    return;
                }

                _duration = value;

                OnPropertyChanged(nameof(Duration));
            }
        }

        public bool IsStarting
        {
            get { return _isStarting; }
            set
            {
                if (_isStarting == value)
                {
                    return;
                }

                _isStarting = value;

                OnPropertyChanged(nameof(IsStarting));

                // Icon notifications are raised only when starting ends, because the icons depend
                // on IsStarted rather than on IsStarting.
                if (_isStarting)
                {
                    return;
                }

                OnPropertyChanged(nameof(StartIconImageSource));
                OnPropertyChanged(nameof(StopIconImageSource));
            }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                if (_isStarted == value)
                {
                    return;
                }

                _isStarted = value;

                OnPropertyChanged(nameof(IsStarted));
                OnPropertyChanged(nameof(StartIconImageSource));
                OnPropertyChanged(nameof(StopIconImageSource));
            }
        }

        public bool IsStopping { get; private set; }

        /// <summary>
        /// Accepts a remaining-time report and restarts the stopwatch so Tick counts down from it.
        /// A report larger than the time expected to remain is dropped. For example, with 60 s last
        /// reported and 5 s elapsed, 55 s is expected, so 57 s is ignored and 54 s is accepted.
        /// </summary>
        public void RestartStopWatch(TimeSpan duration)
        {
            // The first positive report after a reset is taken as it is. A zero report in that
            // state skips both branches and is stored at the end, so the next Tick ends the task.
            if (!_lastReceivedDuration.HasValue && duration.TotalSeconds > 0)
            {
                _lastReceivedDuration = duration;
                _stopWatch.Restart();
            }

            // Right after the branch above, elapsed time is near zero, so that new value is kept
            // whichever way this comparison goes.
            if (_lastReceivedDuration.HasValue && _stopWatch.IsRunning)
            {
                var durationThreshold = _lastReceivedDuration.Value.Subtract(_stopWatch.Elapsed);

                if (durationThreshold < duration)
                {
                    // sometimes there is a delay in the ticks from the electron app so drop
                    // any updates that are less than the current time left in case the last update
                    // arrived late
                    return;
                }
            }

            _lastReceivedDuration = duration;
            _stopWatch.Restart();
        }

        public FileImageSource StartIconImageSource => getStartIconImageSource();

        public FileImageSource StopIconImageSource => getStopIconImageSource();

        public AsyncCommand StartCommand { get; }
        public AsyncCommand StopCommand { get; }

        public ManualTaskViewModel(IApplicationService applicationService,
            IControllerService controllerService,
            IAlertHandler alertHandler,
            ManualTaskResponse manualTask)
        {
            _applicationService = applicationService;
            _controllerService = controllerService;
            _alertHandler = alertHandler;
            _manualTask = manualTask;
            _lastReceivedDuration = null;
            _stopWatch = new Stopwatch();
            DisplayName = RuleNameService.GetRuleName(_manualTask, _applicationService?.SelectedController, true);
            DosingRecipeName = getDosingRecipeName();

            // Goes through the setter, which raises the change; _isStarting is still false here,
            // so the value is taken.
            Duration = _manualTask.Duration;

            StartCommand = new AsyncCommand(start);
            StopCommand = new AsyncCommand(stop);
        }

        /// <summary>
        /// Returns the view model to idle: no reported time, a stopped stopwatch, the configured
        /// duration shown, and IsStarted false. IsStarting is cleared first; otherwise the Duration
        /// setter would ignore the restore.
        /// </summary>
        public void FinishManualTask()
        {
            IsStarting = false;
            Duration = _manualTask.Duration;
            _lastReceivedDuration = null;
            _stopWatch.Stop();
            _stopWatch.Reset();
            IsStarted = false;
        }

        /// <summary>
        /// Meant to be called repeatedly; it returns early until the task is started, a remaining
        /// time has been reported and the stopwatch runs.
        /// </summary>
        public async void Tick()
        {
            if (!_isStarted || !_lastReceivedDuration.HasValue || !_stopWatch.IsRunning)
            {
                return;
            }

            // For example, 120 s reported and 30.4 s elapsed gives 89.6 s, which is shown as 90 s.
            var duration = _lastReceivedDuration.Value - _stopWatch.Elapsed;
            if (duration.TotalSeconds > 0)
            {
                Duration = TimeSpan.FromSeconds(Math.Round(duration.TotalSeconds));
                return;
            }

            // last grace period if the spark somehow drops the manual task end variable
            await Task.Delay(2500);

            FinishManualTask();
        }

        /// <summary>
        /// Returns true, after showing the reason, when the user may not operate the task. A
        /// read-only controller blocks unless manual task triggering is allowed, and the dashboard
        /// lock blocks in every case. The read-only check runs first, so its message wins when both
        /// apply.
        /// </summary>
        private async Task<bool> checkIfDeviceControlsLocked()
        {
            if (_applicationService.SelectedControllerIsReadOnly &&
                !_applicationService.AllowManualTaskTrigger)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.OverrideDevicesDenied);

                return true;
            }

            if (_applicationService.LockDashboardDeviceControls)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.DeviceControlsLocked);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the task's recipe by Id across the controller's own and shared recipes, with
        /// Union dropping duplicates; returns null when nothing matches.
        /// </summary>
        private string getDosingRecipeName()
        {
            var container = _applicationService.SelectedController;

            var dosingRecipe = container.DosingRecipes
                .Union(container.SharedDosingRecipes)
                .FirstOrDefault(r => r.Id == _manualTask.DosingRecipeId);

            return dosingRecipe?.Name;
        }

        /// <summary>
        /// The start icon is active only while IsStarted is true and the stop icon only while it is
        /// false, so exactly one of them shows as active.
        /// </summary>
        private FileImageSource getStartIconImageSource()
        {
            if (_isStarted)
            {
                return ImageSource.FromFile("startactive.png") as FileImageSource;
            }

            return ImageSource.FromFile("startinactive.png") as FileImageSource;
        }

        private FileImageSource getStopIconImageSource()
        {
            if (!_isStarted)
            {
                return ImageSource.FromFile("stopactive.png") as FileImageSource;
            }

            return ImageSource.FromFile("stopinactive.png") as FileImageSource;
        }

        /// <summary>
        /// Sends the start call to each device listed in the task's metadata, or to the selected
        /// controller when there is none. duration is in seconds and 0 means stop, which also sets
        /// IsStopping. Any failure resets IsStarting and is shown as an alert.
        /// </summary>
        private async Task sendStartCommand(int duration)
        {
            try
            {
                IsStarting = true;
                IsStopping = duration == 0;

                var controller = _applicationService.SelectedController;

                // Errors from the recipe check are swallowed so the send still happens. Only a
                // declined confirmation ends the method here, and that return also skips the
                // stopwatch reset at the end.
                try
                {
                    var dosingRecipesWarning = await validateActiveDosingRecipes(duration, controller);

                    if (dosingRecipesWarning)
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // most likely the controller did not support dosing recipes
                    // or failed to connect, just ignore and let the user continue on
                }
                
                // Each metadata entry targets its own device with its own database rule id, for
                // example "17,300" for rule 17 and 300 s. Entries without a device id are skipped.
                if (_manualTask?.ControllerMetadata?.Any() == true)
                {
                    Exception exception = null;
                    // All calls are started first and then awaited together, so no device waits on
                    // another.
                    var tasks = new System.Collections.Generic.List<Task>();

                    foreach (var m in _manualTask.ControllerMetadata)
                    {
                        var deviceId = m?.ControllerDeviceId;

                        if (string.IsNullOrWhiteSpace(deviceId))
                        {
                            continue;
                        }

                        try
                        {
                            var parameter = $"{m.DatabaseRuleId},{duration}";
                            var task = _controllerService.PostFunctionCall(deviceId, "startTask", parameter);

                            tasks.Add(task);
                        }
                        catch (Exception ex)
                        {
                            // Records a call that throws before returning a task; when several do,
                            // the last one is kept.
                            exception = ex;
                        }
                    }

                    try
                    {
                        await Task.WhenAll(tasks);
                    }
                    catch (Exception ex)
                    {
                        // An error caught above takes precedence over one from the awaited calls.
                        // Awaiting WhenAll surfaces only the first inner exception.
                        exception ??= ex;
                    }

                    if (exception != null)
                    {
                        // Rethrown so the outer catch resets IsStarting and shows a single alert.
                        throw exception;
                    }
                }
                else
                {
                    // Without metadata, the task's own database id goes to the selected
                    // controller.
                    var deviceId = controller?.DeviceId;
                    var parameter = $"{_manualTask.DatabaseId},{duration}";

                    await _controllerService.PostFunctionCall(deviceId, "startTask", parameter);
                }
            }
            catch (Exception ex)
            {
                IsStarting = false;
                await _alertHandler.DisplayAlert(ex);
            }

            // Runs after a success or after a failure has been shown. Clearing the last report
            // makes the next positive RestartStopWatch value the new starting point.
            _lastReceivedDuration = null;
            _stopWatch.Restart();

            OnPropertyChanged(nameof(StartIconImageSource));
            OnPropertyChanged(nameof(StopIconImageSource));
        }

        /// <summary>
        /// Returns true only when the user declines to continue; stops, tasks without a matching
        /// recipe, and an empty reply all return false. It reads the "dosingRecipes" variable from
        /// the recipe's device, takes the first active entry whose id differs from this task's
        /// recipe, and asks for confirmation naming that recipe.
        /// </summary>
        private async Task<bool> validateActiveDosingRecipes(int duration, Container controller)
        {
            if (duration == 0)
            {
                return false;
            }

            var dosingRecipes = controller.SharedDosingRecipes.Union(controller.DosingRecipes).ToArray();

            var dosingRecipeForTask = dosingRecipes.FirstOrDefault(r => r.Id == _manualTask.DosingRecipeId);
            if (dosingRecipeForTask == null)
            {
                return false;
            }

            var actualDosingResponse = await _controllerService.GetVariable<ActiveDosingRecipesResponse>(dosingRecipeForTask.ControllerDeviceId, "dosingRecipes");
            if (actualDosingResponse == null)
            {
                return false;
            }

            var activeDosingRecipeId = actualDosingResponse.r.FirstOrDefault(r => r.id != dosingRecipeForTask.DatabaseId)?.id;

            var activeDosingRecipe = dosingRecipes.FirstOrDefault(r => r.DatabaseId == activeDosingRecipeId);
            if (activeDosingRecipe == null)
            {
                return false;
            }

            var message = string.Format(
                DialogPrompts.ManualTaskActiveRecipeWarning,
                activeDosingRecipe.Name);

            if (!await _alertHandler.Confirm(message))
            {
                // Declining clears IsStarting here because sendStartCommand then returns without
                // reaching its catch.
                IsStarting = false;

                return true;
            }

            return false;
        }
            
        /// <summary>
        /// Ignored while the task is running. The cast truncates to whole seconds, so 90.7 s is
        /// sent as 90.
        /// </summary>
        private async Task start()
        {
            if (_isStarted)
            {
                return;
            }

            if (await checkIfDeviceControlsLocked())
            {
                return;
            }

            await sendStartCommand((int)Duration.TotalSeconds);
        }

        /// <summary>
        /// Ignored when the task is not running. Stopping sends the same call with a zero duration.
        /// </summary>
        private async Task stop()
        {
            if (!_isStarted)
            {
                return;
            }

            if (await checkIfDeviceControlsLocked())
            {
                return;
            }

            await sendStartCommand(0);
        }
    }
}
