/*
 * Lists the selected controller's snapshot schedules for one camera, built from the locally held
 * schedule list rather than a server call. Each row view gets its own select command and its own
 * confirmed-delete command. Selecting a row goes through SelectedSchedule, which pushes the
 * details page. A confirmed delete removes the schedule on the server, removes the local entry and
 * rebuilds the list. The add command opens the details page with a null schedule, which puts it in
 * create mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Elnorex.Services.NestApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.ViewModels
{
    class NestSchedulesViewModel : BaseViewModel
    {
        private readonly NestCamera _nestCamera;
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        private IEnumerable<NestScheduleView> _schedules;
        private NestScheduleView _selectedSchedule;
        
        public IEnumerable<NestScheduleView> Schedules
        {
            get => _schedules;
            set
            {
                // No equality check, so every RefreshSchedules raises a change even when the
                // contents are the same.
                _schedules = value;
                OnPropertyChanged(nameof(Schedules));
            }
        }
        
        public NestScheduleView SelectedSchedule
        {
            get => _selectedSchedule;
            set
            {
                // Choosing the row that is already selected is ignored, because the selection is
                // not cleared after navigating.
                if (_selectedSchedule == value)
                    return;

                _selectedSchedule = value;
                
                if (value != null)
                {
                    _selectedSchedule.IsSelected = true;
                    _navigation.PushAsync(new NestScheduleDetailsPage(_nestCamera, value.NestCameraSchedule));
                }
                
                OnPropertyChanged(nameof(SelectedSchedule));
            }
        }
        
        public ICommand AddScheduleCommand { get; }

        public NestSchedulesViewModel(NestCamera nestCamera, IApplicationService applicationService, ICloudApiClient cloudApiClient, INavigation navigation, IAlertHandler alertHandler)
        {
            _nestCamera = nestCamera;
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _navigation = navigation;
            _alertHandler = alertHandler;
            
            AddScheduleCommand = new Command(
                async () => await _navigation.PushAsync(new NestScheduleDetailsPage(_nestCamera, null)));
            
            // Called from the constructor, so SelectedController must already be set when the view
            // model is built.
            RefreshSchedules();
        }
        
        public void RefreshSchedules()
        {
            // Schedules is a deferred LINQ query. Each time a binding enumerates it, the query
            // filters the controller's list again and builds new row objects with new commands.
            Schedules = _applicationService.SelectedController.NestCameraSchedules.Where(s => s.NestDeviceId == _nestCamera.device_id)
                .Select(s => getNewNestScheduleView(s, _nestCamera));
        }
        
        /// <summary>
        /// Marks the row as busy while the delete runs. On failure it shows the error, clears the
        /// busy mark and keeps the row. On success the list is rebuilt from the updated local
        /// collection.
        /// </summary>
        private async Task deleteNestSchedule(NestScheduleView nestScheduleView)
        {
            nestScheduleView.IsProcessing = true;

            try
            {
                await _cloudApiClient.DeleteNestCameraSchedule(nestScheduleView.NestCameraSchedule.Id);
                _applicationService.SelectedController.NestCameraSchedules
                    .Remove(nestScheduleView.NestCameraSchedule);
            }
            catch (Exception e)
            {
                await _alertHandler.DisplayAlert(e);
                nestScheduleView.IsProcessing = false;
                return;
            }
                        
            RefreshSchedules();
        }
        
        private NestScheduleView getNewNestScheduleView(NestCameraScheduleResponse cameraScheduleResponse, NestCamera nestCamera)
        {
            // Adds the time of day to today's date and formats it with the current culture's short
            // time pattern. For example, 07:30 gives "7:30 AM" under en-US.
            var snapshotTime = DateTime.Today.Add(cameraScheduleResponse.SnapshotTime).ToString("t");

            var nestScheduleView = new NestScheduleView
            {
                NestCameraSchedule = cameraScheduleResponse,
                Name = nestCamera.name ?? "",
                FormattedSchedule = snapshotTime ?? "",
            };

            // Setting SelectedSchedule runs its setter, which marks the row and navigates to the
            // details page.
            nestScheduleView.SelectCommand = new Command(() => SelectedSchedule = nestScheduleView);

            nestScheduleView.DeleteConfirmedCommand =
                new AsyncCommand(async () => await deleteNestSchedule(nestScheduleView));

            return nestScheduleView;
        }
    }
}
