/*
 * Shows the active manual tasks of the selected controller as view models and keeps their running
 * state in step with events from a manual-tasks updater. A refresh picks the selected controllers,
 * hands them to the updater, rebuilds the task list and sends started and completed messages. Each
 * update event then restarts, finishes or leaves each task's stopwatch. Tick advances every task
 * view model, and the updater is also published as App.ManualTasksUpdater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    class TasksDashboardViewModel : DashboardViewModel
    {

        public readonly IApplicationService _applicationService;
        private readonly IAlertHandler _alertHandler;
        private readonly IControllerService _controllerService;
        private readonly IManualTasksUpdater _manualTasksUpdater;

        public TasksDashboardViewModel(IManualTasksUpdater manualTasksUpdater, IApplicationService applicationService = null, ICloudApiClient cloudApiClient = null, IAlertHandler alertHandler = null,
            IControllerService controllerService = null) : base(applicationService, cloudApiClient, alertHandler)
        {
            _applicationService = applicationService;
            _alertHandler = alertHandler;
            _controllerService = controllerService;
            _manualTasksUpdater = manualTasksUpdater;
            // manualTasksUpdater is dereferenced here, so it must not be null, unlike the other
            // constructor arguments.
            _manualTasksUpdater.ManualTasksUpdated += manualTasksUpdater_OnManualTasksUpdated;
            _manualTasksUpdater.ManualTasksUpdateFailed += _manualTasksUpdater_ManualTasksUpdateFailed;
            App.ManualTasksUpdater = _manualTasksUpdater;
        }

        public IManualTasksUpdater ManualTasksUpdater => _manualTasksUpdater;

        internal protected override async void RefreshSelectedContainer()
        {
            // Clearing the list first makes update events and Tick return early while the refresh
            // is awaiting controllers.
            ManualTaskViewModels = null;
            MessagingCenter.Send(this, "EnvironmentRefreshStarted");

            // The updater's current controllers are passed in and the result replaces them; a null
            // result leaves the updater with null Controllers.
            var controllers = await GetSelectedControllers(_manualTasksUpdater.Controllers);
            _manualTasksUpdater.Controllers = controllers?.ToArray();
            ManualTaskViewModels = getManualTaskViewModels();
            SetCustomLogo();

            _applicationService?.SendMessage(this, "EnvironmentRefreshCompleted");
        }

        public void refreshManualTasks()
        {
            ManualTaskViewModels = getManualTaskViewModels();
            _applicationService?.SendMessage(this, "EnvironmentRefreshCompleted");
        }

        /// <summary>
        /// Keeps only tasks that are active and belong to an active rule group. If no controller is
        /// selected, or RuleGroups or ManualTasks is null, the result is an empty array. For
        /// example, with group A active and group B inactive, an active task in B is dropped.
        /// </summary>
        private ICollection<ManualTaskViewModel> getManualTaskViewModels()
        {
            var selectedController = App.ApplicationService.SelectedController;
            if (selectedController == null)
            {
                return new ManualTaskViewModel[0];
            }

            var activeRuleGroupIds = selectedController.RuleGroups?.Where(g => g.IsActive)
                .Select(g => g.Id) ?? new Guid[0];

            var tasks = selectedController.ManualTasks?.Where(t => activeRuleGroupIds.Contains(t.RuleGroupId) && t.IsActive).ToArray() ??
                        new ManualTaskResponse[0];

            return tasks.Select(t => new ManualTaskViewModel(_applicationService, _controllerService, _alertHandler, t)).ToArray();
        }

        private void manualTasksUpdater_OnManualTasksUpdated(object sender, ManualTasksUpdatedEventArgs eventArgs)
        {
            if (ManualTaskViewModels == null)
            {
                return;
            }

            // A task missing from the update is finished if it was started or stopping. A stopping
            // task is finished only once its reported duration is zero. Any other task restarts
            // its stopwatch from the reported duration and counts as started only when that
            // duration is above zero, so a duration of 0s gives IsStarted false.
            foreach (var manualTaskViewModel in ManualTaskViewModels)
            {
                var updatedManualTask = eventArgs.ManualTasks.FirstOrDefault(t => t.Id == manualTaskViewModel.Id);
                if (updatedManualTask == null)
                {
                    if (manualTaskViewModel.IsStarted || manualTaskViewModel.IsStopping)
                    {
                        manualTaskViewModel.FinishManualTask();
                    }
                }
                else if (manualTaskViewModel.IsStopping)
                {
                    if (updatedManualTask.Duration.TotalSeconds == 0.0)
                    {
                        if (manualTaskViewModel.IsStarting)
                        {
                            manualTaskViewModel.IsStarting = false;
                        }
                        manualTaskViewModel.FinishManualTask();
                    }
                }
                else
                {
                    manualTaskViewModel.RestartStopWatch(updatedManualTask.Duration);
                    manualTaskViewModel.IsStarting = false;
                    manualTaskViewModel.IsStarted = updatedManualTask.Duration.TotalSeconds > 0;
                }
            }

            // The completed message carries the ids of the updated tasks as strings.
            _applicationService?.SendMessage(this, "EnvironmentRefreshCompleted",
                eventArgs.ManualTasks.Select(t => t.Id.ToString()));
        }

        private void _manualTasksUpdater_ManualTasksUpdateFailed(object sender, EventArgs e)
        {
            // Reports the failure as a refresh-failed message with a fixed exception.
            _applicationService.SendMessage(this, "EnvironmentRefreshFailed", new Exception("Failed to update the manual tasks"));
        }

        public void Tick()
        {
            // Copying to a local keeps the loop on one collection even if a refresh replaces
            // ManualTaskViewModels meanwhile.
            var taskViewModels = ManualTaskViewModels;
            if (taskViewModels == null)
            {
                return;
            }

            foreach (var manualTaskViewModel in taskViewModels)
            {
                manualTaskViewModel.Tick();
            }
        }

    }
}
