/*
 * Holds the dashboard's shared selection state and turns it into loaded controller containers for
 * subclasses. Changing the selected container id or the controller group calls the abstract
 * RefreshSelectedContainer. The devices dashboard implements that call with
 * GetSelectedControllers, which fetches containers from the cloud client and stores the chosen one
 * back on the application service. Init seeds the selection once from the application service's
 * controller list. SetCustomLogo picks a branding logo from the account that owns the selected
 * controller.
 */
using Elnorex.Mobile.Areas.Devices.RulesDetail.ViewModels.Devices;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Elnorex.Mobile.Services;
using Elnorex.Services;
using Elnorex.Models.Api;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public abstract class DashboardViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;

        private IEnumerable<ModuleSensorsViewModel> _moduleSensorsViewModels;
        private IEnumerable<ModuleDevicesViewModel> _moduleDevicesViewModels;
        private ICollection<ManualTaskViewModel> _manualTaskViewModels;

        /// <summary>
        /// Assign this through the property, not the field, because only the property setter
        /// triggers a refresh. Null means no controller is chosen.
        /// </summary>
        private Guid? _selectedContainerGuid;
        private bool _isInitialized;
        private bool _customLogoIsVisible;
        private string _customLogoFilename;
        private string _selectedControllerGroup;

        public event EventHandler ManualTaskViewModelsChanged;

        protected internal abstract void RefreshSelectedContainer();

        public IAlertHandler AlertHandler => _alertHandler;

        public Guid? SelectedContainerGuid
        {
            get => _selectedContainerGuid;
            set
            {
                // Equal values return early, so reassigning the same id never reloads containers.
                if (_selectedContainerGuid == value)
                    return;

                _selectedContainerGuid = value;

                OnPropertyChanged(nameof(SelectedContainerGuid));
                RefreshSelectedContainer();
            }
        }

        public string SelectedControllerGroup
        {
            get => _selectedControllerGroup;
            set
            {
                if (_selectedControllerGroup == value)
                    return;

                _selectedControllerGroup = value;
                // A changed group reloads containers, but GetSelectedControllers reads the group
                // from the application service, not from this field.
                RefreshSelectedContainer();
            }
        }

        public IEnumerable<ModuleSensorsViewModel> ModuleSensorsViewModels
        {
            get => _moduleSensorsViewModels;
            set
            {
                _moduleSensorsViewModels = value;
                OnPropertyChanged(nameof(ModuleSensorsViewModels));
            }
        }

        public IEnumerable<ModuleDevicesViewModel> ModuleDevicesViewModels
        {
            get => _moduleDevicesViewModels;
            set
            {
                _moduleDevicesViewModels = value;
                OnPropertyChanged(nameof(ModuleDevicesViewModels));
            }
        }

        public ICollection<ManualTaskViewModel> ManualTaskViewModels
        {
            get => _manualTaskViewModels;
            set
            {
                // There is no equality check, so every assignment notifies bindings and raises
                // ManualTaskViewModelsChanged, even when the same collection is assigned again.
                _manualTaskViewModels = value;
                OnPropertyChanged(nameof(ManualTaskViewModels));
                OnManualTaskViewModelsChanged();
            }
        }

        private void OnManualTaskViewModelsChanged()
        {
            ManualTaskViewModelsChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CustomLogoIsVisible
        {
            get => _customLogoIsVisible;
            set
            {
                if (_customLogoIsVisible == value)
                    return;
                _customLogoIsVisible = value;
                OnPropertyChanged(nameof(CustomLogoIsVisible));
            }
        }

        public string CustomLogoFilename
        {
            get => _customLogoFilename;
            set
            {
                if (_customLogoFilename == value)
                    return;
                _customLogoFilename = value;
                OnPropertyChanged(nameof(CustomLogoFilename));
            }
        }

        protected DashboardViewModel(IApplicationService applicationService, ICloudApiClient cloudApiClient, IAlertHandler alertHandler)
        {
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
        }

        /// <summary>
        /// The selection logic runs at most once per instance. An HttpRequestException leaves
        /// _isInitialized false, so a later call tries again.
        /// </summary>
        public void Init()
        {
            if (_isInitialized)
                return;

            try
            {
                var controllers = _applicationService.Controllers;

                if (controllers.Any())
                {
                    _applicationService.SendMessage(this, "EnvironmentRefreshStarted");

                    if (_applicationService.SelectedController != null)
                    {
                        // The stored selected controller's guid is used only if that controller is
                        // in the current list. Otherwise FirstOrDefault yields null,
                        // Contains(null) is false and the selection becomes null.
                        var controllerForGuid = controllers.FirstOrDefault(c => c.Id == _applicationService.SelectedController.Guid);
                        this.SelectedContainerGuid = controllers.Contains(controllerForGuid) ? controllerForGuid?.Id : default;
                    }
                    else
                    {
                        // With no stored selection the first controller wins. Assigning the id
                        // triggers RefreshSelectedContainer.
                        this.SelectedContainerGuid = controllers.FirstOrDefault()?.Id;
                    }
                }

                _isInitialized = true;
            }
            catch (System.Net.Http.HttpRequestException)
            {
            }
        }

        /// <summary>
        /// Returns every controller in the selected group when no single container is selected and
        /// a group is set. Otherwise it returns a one-element sequence for the selected id, fetched
        /// only when needed.
        /// </summary>
        protected async Task<IEnumerable<Container>> GetSelectedControllers(IEnumerable<Container> currentControllers)
        {
            ControllerResponse selectedController = null;

            if (SelectedContainerGuid != null)
            {
                selectedController = _applicationService.Controllers.FirstOrDefault(c => c.Id == SelectedContainerGuid.Value);
            }

            var selectedContainer = _applicationService.SelectedController;
            IList<Container> selectedContainers = null;

            try
            {
                if (selectedContainer == null && _applicationService.SelectedControllerGroup != null)
                {
                    var controllersToRefresh = _applicationService.Controllers.Where(c => c.GroupName == _applicationService.SelectedControllerGroup).Select(c => c.Id);

                    selectedContainers = new List<Container>();
                    foreach (var container in controllersToRefresh)
                    {
                        // Containers are fetched one at a time in group order. If one fails, the
                        // alert is shown and the containers already added are still returned.
                        selectedContainers.Add(await _cloudApiClient.GetContainer(container, true));
                    }
                }
                else
                {
                    // This fetches only when the caller's current container guids differ from the
                    // single selected id. Example: current [A] with A selected matches, so the
                    // application service's existing container is reused. A null current becomes
                    // an empty sequence, which never equals a one-element sequence, so A is
                    // fetched. With no selection the target is [Guid.Empty], and the result is
                    // null.
                    if (!(currentControllers?.Select(c => c.Guid) ?? new Guid[0]).SequenceEqual(new [] { selectedController?.Id ?? Guid.Empty}))
                    {
                        selectedContainer = selectedController != null ? await _cloudApiClient.GetContainer(selectedController.Id, true) : default;
                    }

                    selectedContainers = new [] {selectedContainer};
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user instead of being thrown. After a failure in the
                // single-container branch the list stays null and the method returns null.
                await _alertHandler.DisplayAlert(e);
            }

            // This is written even after a failure, in which case it keeps the value read at the
            // start. In the group branch it is always null.
            _applicationService.SelectedController = selectedContainer;

            // Null entries, such as an absent selection, are dropped.
            return selectedContainers?.Where(c => c != null);
        }

        protected void SetCustomLogo()
        {
            // Reads the static App.ApplicationService, not the injected instance.
            if (App.ApplicationService?.SelectedController == null)
            {
                CustomLogoIsVisible = false;
                CustomLogoFilename = null;
                return;
            }

            // Controller ids are gathered per fixed account user name from the full controller
            // list. The first account whose ids include the selected guid sets its logo file;
            // otherwise the logo is hidden.
            var alviTiaControllers = App.ApplicationService.Controllers.Where(c => c.UserName == "info@alvitia.example").Select(c => c.Id);
            var galnoVikControllers = App.ApplicationService.Controllers.Where(c => c.UserName == "info@galnovik.example").Select(c => c.Id);
            if (alviTiaControllers.ToList().Contains(App.ApplicationService.SelectedController.Guid))
            {
                CustomLogoIsVisible = true;
                CustomLogoFilename = "alvitia.png";
            }
            else if (galnoVikControllers.ToList().Contains(App.ApplicationService.SelectedController.Guid))
            {
                CustomLogoIsVisible = true;
                CustomLogoFilename = "galnovik.png";
            }
            else
            {
                CustomLogoIsVisible = false;
                CustomLogoFilename = null;
            }
        }
    }
}
