/*
 * Creates or edits one daily snapshot time for a camera. A null schedule means create mode: save
 * posts a new schedule and appends a response object carrying the server's Id to the selected
 * controller's local schedule list. In edit mode, save puts the edited time to the server and then
 * updates the existing response object in place. Both paths pop the page on success, which keeps
 * the local list in step with the server so the schedules list can rebuild from it without
 * refetching. The inherited delete-confirmed command confirms, deletes on the server, removes the
 * local entry and pops.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Elnorex.Services.NestApi.Models;
using Elnorex.Services.Rules;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.ViewModels
{
    class NestScheduleDetailsViewModel : DeletableView
    {
        private readonly NestCamera _nestCamera;
        private readonly NestCameraScheduleResponse _nestCameraSchedule;
        private readonly IApplicationService _applicationService;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IRuleDescriptionFormatter _ruleDescriptionFormatter;

        /// <summary>
        /// Set from the existing schedule in edit mode. In create mode it stays TimeSpan.Zero,
        /// which is midnight.
        /// </summary>
        private TimeSpan _snapshotTime;
        public TimeSpan SnapshotTime
        {
            get => _snapshotTime;
            set
            {
                if (_snapshotTime == value)
                    return;

                _snapshotTime = value;
                OnPropertyChanged(nameof(SnapshotTime));
                // Description is built from the time, so it is announced as changed too.
                OnPropertyChanged(nameof(Description));
            }
        }
        
        /// <summary>
        /// Guards saveSchedule against running twice from repeated taps.
        /// </summary>
        private bool _isSaving;

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (_isSaving == value)
                    return;
                
                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
                // The toolbar label depends on this flag, so both notifications are raised
                // together.
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        /// <summary>
        /// Reads "Saving..." while a save is in flight and "Save" otherwise.
        /// </summary>
        public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

        public string Description => getDescription();
        
        public AsyncCommand SaveCommand { get; }

        /// <summary>
        /// The optional services default to null, but Description, save and delete call them, so
        /// pages using those members need them passed in.
        /// </summary>
        public NestScheduleDetailsViewModel(NestCamera nestCamera, NestCameraScheduleResponse nestCameraSchedule, IApplicationService applicationService, ICloudApiClient cloudApiClient = null, IRuleDescriptionFormatter ruleDescriptionFormatter = null, INavigation navigation = null, IAlertHandler alertHandler = null)
        {
            _nestCamera = nestCamera;
            _nestCameraSchedule = nestCameraSchedule;
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _ruleDescriptionFormatter = ruleDescriptionFormatter;
            _navigation = navigation;
            _alertHandler = alertHandler;

            SaveCommand = new AsyncCommand(saveSchedule);

            DeleteConfirmedCommand = new AsyncCommand(deleteSchedule);
            
            if(nestCameraSchedule != null)
                _snapshotTime = nestCameraSchedule.SnapshotTime;
        }

        /// <summary>
        /// Mirrors the newly created schedule in the local list with the server-assigned Id. Later
        /// edits and deletes from the list page then address the same record.
        /// </summary>
        private void addScheduleToCurrentContainer(Guid id)
        {
            _applicationService.SelectedController.NestCameraSchedules.Add(
                new NestCameraScheduleResponse
                {
                    Id = id,
                    NestDeviceId = _nestCamera.device_id,
                    SnapshotTime = SnapshotTime,
                });
        }

        /// <summary>
        /// Returns only the Id from the server's result. The local copy is built separately in
        /// addScheduleToCurrentContainer.
        /// </summary>
        private async Task<Guid> createSchedule()
        {
            var newSchedule = new NestCameraSchedule
            {
                ControllerId = _applicationService.SelectedController.Guid,
                NestDeviceId = _nestCamera.device_id,
                SnapshotTime = SnapshotTime
            };

            var pumpScheduleResult = await _cloudApiClient.PostNestCameraSchedule(newSchedule);
            return pumpScheduleResult.Id;
        }

        /// <summary>
        /// Works on the existing schedule's Id, so it applies in edit mode only. On failure it
        /// clears IsProcessing and stays on the page with the local list untouched.
        /// </summary>
        private async Task deleteSchedule()
        {
            if(!await _alertHandler.Confirm(DialogPrompts.ConfirmDelete))
                return;
            
            IsProcessing = true;

            try
            {
                await _cloudApiClient.DeleteNestCameraSchedule(_nestCameraSchedule.Id);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                IsProcessing = false;
                return;
            }
            
            // The local entry is removed only after the server delete succeeds.
            _applicationService.SelectedController.NestCameraSchedules.Remove(_nestCameraSchedule);
            await _navigation.PopAsync();
        }
        
        private string getDescription()
        {
            return _ruleDescriptionFormatter.GetCameraScheduleDescription(_nestCamera.name, _snapshotTime);
        }
        
        /// <summary>
        /// On an exception the alert is shown and the page stays open with the edits. IsSaving is
        /// reset after both success and failure.
        /// </summary>
        private async Task saveSchedule()
        {
            if (_isSaving)
                return;

            IsSaving = true;

            try
            {
                if (_nestCameraSchedule == null)
                {
                    // The page is popped only after both the post and the local add have finished.
                    var newId = await createSchedule();
                    addScheduleToCurrentContainer(newId);
                }
                else
                {
                    var schedule = new NestCameraSchedule
                    {
                        ControllerId = _applicationService.SelectedController.Guid,
                        NestDeviceId = _nestCamera.device_id,
                        SnapshotTime = _snapshotTime
                    };

                    await _cloudApiClient.PutNestCameraSchedule(_nestCameraSchedule.Id, schedule);
                    // Updates the shared response object in place, so the list page shows the new
                    // time when it rebuilds.
                    _nestCameraSchedule.SnapshotTime = _snapshotTime;
                }

                await _navigation.PopAsync();
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
            }

            IsSaving = false;
        }
    }
}
