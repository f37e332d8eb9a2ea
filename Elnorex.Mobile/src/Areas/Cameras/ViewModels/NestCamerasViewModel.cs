/*
 * Runs the camera list screen and the account-authorization flow through a set of visibility
 * flags. Loading the list ends in one of three states: the camera list, the request-access panel
 * (on no result or a 401 error), or the no-cameras message. Requesting access opens the
 * authorization URL externally and shows PIN entry; submitting the PIN posts it and reloads the
 * list. A camera selection is caught through the view model's own PropertyChanged event, which
 * pushes the camera page and then clears the selection. Removing access asks for confirmation,
 * deletes the token and returns to the request-access panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi;
using Elnorex.Services.NestApi.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Cameras.ViewModels
{
    class NestCamerasViewModel : BaseViewModel
    {
        private readonly ICloudApiClient _cloudApiClient;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        /// <summary>
        /// Replaced as a whole on each successful load, never edited in place.
        /// </summary>
        private IList<NestCamera> _nestCameras;
        private NestCamera _selectedNestCamera;
        private bool _requestAccessVisible;
        private bool _isLoading;
        private bool _noCamerasFoundVisible;
        private bool _selectCameraVisible;
        private bool _submitAuthorizationPinVisible;
        /// <summary>
        /// Bound to the PIN entry and sent unchanged by submitAuthorizationPin.
        /// </summary>
        private string _authorizationPin;

        public bool RequestAccessVisible
        {
            get => _requestAccessVisible;
            set
            {
                if (value == _requestAccessVisible) return;

                _requestAccessVisible = value;
                OnPropertyChanged(nameof(RequestAccessVisible));
            }
        }
        
        public bool SubmitAuthorizationPinVisible
        {
            get => _submitAuthorizationPinVisible;
            set
            {
                if (value == _submitAuthorizationPinVisible) return;

                _submitAuthorizationPinVisible = value;
                OnPropertyChanged(nameof(SubmitAuthorizationPinVisible));
            }
        }

        public string AuthorizationPin
        {
            get => _authorizationPin;
            set
            {
                if (value == _authorizationPin) return;

                _authorizationPin = value;
                OnPropertyChanged(nameof(AuthorizationPin));
            }
        }
        
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading) return;

                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        
        public bool NoCamerasFoundVisible
        {
            get => _noCamerasFoundVisible;
            set
            {
                if (value == _noCamerasFoundVisible) return;

                _noCamerasFoundVisible = value;
                OnPropertyChanged(nameof(NoCamerasFoundVisible));
            }
        }
        
        public bool SelectCameraVisible
        {
            get => _selectCameraVisible;
            set
            {
                if (value == _selectCameraVisible) return;

                _selectCameraVisible = value;
                OnPropertyChanged(nameof(SelectCameraVisible));
            }
        }

        /// <summary>
        /// Equals on two lists compares references, so each load's new list always raises a change.
        /// </summary>
        public IList<NestCamera> NestCameras
        {
            get => _nestCameras;
            set
            {
                if (Equals(value, _nestCameras)) return;

                _nestCameras = value;
                OnPropertyChanged(nameof(NestCameras));
            }
        }

        public NestCamera SelectedNestCamera
        {
            get => _selectedNestCamera;
            set
            {
                if (Equals(value, _selectedNestCamera)) return;

                _selectedNestCamera = value;
                OnPropertyChanged(nameof(SelectedNestCamera));
            }
        }

        public AsyncCommand RequestAccessCommand { get; }
        public AsyncCommand SubmitAuthorizationPinCommand { get; }
        /// <summary>
        /// Unlike the other commands it has a setter, but only the constructor assigns it.
        /// </summary>
        public ICommand CancelRequestAccessCommand { get; set; }
        public AsyncCommand RefreshNestCamerasCommand { get; }
        public AsyncCommand RemoveNestAccessCommand { get; }

        public NestCamerasViewModel(ICloudApiClient cloudApiClient, INavigation navigation, IAlertHandler alertHandler)
        {
            _cloudApiClient = cloudApiClient;
            _navigation = navigation;
            _alertHandler = alertHandler;
            RequestAccessCommand = new AsyncCommand(requestAccess);
            SubmitAuthorizationPinCommand = new AsyncCommand(submitAuthorizationPin);
            CancelRequestAccessCommand = new Command(cancelRequestAccess);
            RefreshNestCamerasCommand = new AsyncCommand(loadNestCameras);
            RemoveNestAccessCommand = new AsyncCommand(removeNestAccess);
            // Selecting a camera is handled by listening to this object's own change notifications
            // rather than inside the SelectedNestCamera setter.
            PropertyChanged += onPropertyChanged;
        }
        
        /// <summary>
        /// The constructor does not load anything, so the page must await Init to fill the list.
        /// </summary>
        public async Task Init()
        {
            await loadNestCameras();
        }
        
        /// <summary>
        /// Returns from PIN entry to the request-access panel without any server call.
        /// </summary>
        private void cancelRequestAccess()
        {
            SubmitAuthorizationPinVisible = false;
            RequestAccessVisible = true;
        }

        /// <summary>
        /// Clears only the no-cameras flag at the start; every other flag is only turned on here. A
        /// panel shown earlier, such as the camera list, stays visible unless another method hides
        /// it.
        /// </summary>
        private async Task loadNestCameras()
        {
            NoCamerasFoundVisible = false;
            IsLoading = true;

            try
            {
                var camerasResult = await _cloudApiClient.GetNestCameras();
                
                // A null result is treated as having no stored authorization, so the user is
                // offered access.
                if (camerasResult is null)
                {
                    RequestAccessVisible = true;
                }
                else if (!camerasResult.IsSuccess)
                {
                    // Authorization failure is detected by looking for "401" in the error text.
                    // For example, an error message containing "401" shows the authorization alert
                    // and the access panel, while any other error shows its text and the
                    // no-cameras message.
                    if (camerasResult.ErrorMessage.Contains("401"))
                    {
                        await _alertHandler.DisplayAlert(ErrorMessages.NestAuthorizationFailed);
                        RequestAccessVisible = true;
                    }
                    else
                    {
                        await _alertHandler.DisplayAlert(camerasResult.ErrorMessage);
                        NoCamerasFoundVisible = true;
                    }
                }
                else
                {
                    // ToList copies the cameras into a new list, so the setter always sees a new
                    // reference and notifies the view.
                    NestCameras = camerasResult.Cameras.ToList();
                    SelectCameraVisible = true;
                }
            }
            catch (HttpRequestException e)
            {
                await _alertHandler.DisplayAlert(e);
                NoCamerasFoundVisible = true;
            }
            catch (TaskCanceledException)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.NestCameraRetrievalFailed);
                NoCamerasFoundVisible = true;
            }

            // Reached after success or after either handled exception type, so the spinner clears
            // in those cases.
            IsLoading = false;
        }

        /// <summary>
        /// Setting SelectedNestCamera back to null at the end raises this handler again. That call
        /// stops at the null check, so it does not navigate a second time. Clearing it lets the
        /// same camera be chosen again later.
        /// </summary>
        private async void onPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SelectedNestCamera))
                return;

            if (_selectedNestCamera == null)
                return;
            
            await _navigation.PushAsync(new NestCameraPage(_selectedNestCamera));
            SelectedNestCamera = null;
        }

        /// <summary>
        /// Declining the confirmation leaves every flag unchanged. On failure the camera list is
        /// shown again, because it was hidden before the delete.
        /// </summary>
        private async Task removeNestAccess()
        {
            if (!await _alertHandler.Confirm(Resources.DialogPrompts.ConfirmRemoveNestAccess))
            {
                return;
            }
            
            SelectCameraVisible = false;
            IsLoading = true;

            try
            {
                await _cloudApiClient.DeleteNestAccessToken();
                RequestAccessVisible = true;
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.NestRemoveNestAccessFailed);
                SelectCameraVisible = true;
            }
            
            IsLoading = false;
        }
        
        /// <summary>
        /// The flags switch to PIN entry before the URL is fetched, so the PIN panel is already
        /// visible when the external page opens.
        /// </summary>
        private async Task requestAccess()
        {
            RequestAccessVisible = false;
            SubmitAuthorizationPinVisible = true;
            await Launcher.TryOpenAsync(await _cloudApiClient.GetNestAuthorizationUrl());
        }
        
        /// <summary>
        /// The PIN panel is hidden only after the code is accepted. Any exception, including one
        /// from the reload, shows the same authorization-code message and leaves the panel in place
        /// for another try.
        /// </summary>
        private async Task submitAuthorizationPin()
        {
            try
            {
                await _cloudApiClient.PostNestAuthorizationCode(AuthorizationPin);
                SubmitAuthorizationPinVisible = false;
                await loadNestCameras();
            }
            catch (Exception)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.NestAuthorizationCodeError);
            }
        }
    }
}
