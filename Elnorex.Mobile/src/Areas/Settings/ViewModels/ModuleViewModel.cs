/*
 * Turns one module and its optional status into a list item with a display name, error and
 * disconnected flags, and commands that show status alerts, select the item or delete the module.
 * Selecting hands this item to the owning modules list, whose SelectedModule setter handles
 * navigation. Deleting calls the modules service and then broadcasts "RefreshModules" and
 * "CurrentControllerUpdated" so that subscribers such as the list rebuild themselves.
 */
using Elnorex.Models.Operational;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using IModulesService = Elnorex.Mobile.Areas.Settings.Services.IModulesService;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    public class ModuleViewModel : DeletableView, IModuleViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IModulesViewModel _modulesViewModel;
        private readonly IModulesService _modulesService;
        private readonly IAlertHandler _alertHandler;

        public ModuleResponse Module { get; }

        public ModuleStatus ModuleStatus { get; }

        public string Name { get; }

        /// <summary>
        /// Both flags read false when no status was found for this module, so a missing status
        /// looks healthy and connected.
        /// </summary>
        public bool HasError => ModuleStatus?.HasError ?? false;

        public bool IsDisconnected => ModuleStatus?.IsDisconnected ?? false;

        /// <summary>
        /// A new Command instance is created on every read of this property.
        /// </summary>
        public ICommand SelectCommand => new Command(selectModule);

        public AsyncCommand DisplayDisconnectedModuleCommand { get; }

        public AsyncCommand DisplayModuleStatusCommand { get; }

        public ModuleViewModel(ModuleResponse module, ModuleStatus moduleStatus, IApplicationService applicationService, IModulesViewModel modulesViewModel, IModulesService modulesService, IAlertHandler alertHandler)
        {
            Module = module;
            ModuleStatus = moduleStatus;
            // The null-coalescing operator binds tighter than the conditional, so the test is
            // (IsSingleDevice ?? false). For a single-device product the first device's name is
            // shown, falling back to the module name when there are no devices or the first has a
            // null name. Every other product, and a null module, uses Module?.Name.
            Name = Module?.ProductType.IsSingleDevice() ?? false
                ? Module?.Devices?.FirstOrDefault()?.Name ?? Module?.Name
                : Module?.Name;

            _applicationService = applicationService;
            _modulesViewModel = modulesViewModel;
            _modulesService = modulesService;
            _alertHandler = alertHandler;

            DisplayDisconnectedModuleCommand = new AsyncCommand(displayDisconnectedModule);
            DisplayModuleStatusCommand = new AsyncCommand(displayModuleStatus);
            DeleteConfirmedCommand = new AsyncCommand(deleteModule);
        }

        private async Task deleteModule()
        {
            // IsProcessing is cleared after the try block whether the delete succeeded or was
            // caught and shown as an alert.
            IsProcessing = true;

            try
            {
                await _modulesService.DeleteModule(Module);
                // The messages are sent only after DeleteModule completes without throwing, so a
                // failed delete leaves the list as it is.
                _applicationService.SendMessage(this, "RefreshModules");
                _applicationService.SendMessage(this, "CurrentControllerUpdated");
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
            }

            IsProcessing = false;
        }

        /// <summary>
        /// A null timestamp interpolates as an empty string, so the alert then ends after "Last
        /// seen at".
        /// </summary>
        private async Task displayDisconnectedModule()
            => await _alertHandler.DisplayAlert($"Last seen at {ModuleStatus.LastSeenTimestamp?.ToLocalTime()}");

        private async Task displayModuleStatus()
            => await _alertHandler.DisplayAlert($"{ModuleStatus.ErrorFlags} @ {ModuleStatus.Timestamp?.ToLocalTime()}");

        private void selectModule()
        {
            // An item whose module has an empty Guid is never selected through this command.
            if (Module.Guid == Guid.Empty) return;

            // Assigning the owner's SelectedModule is what triggers navigation to the module's
            // details page.
            _modulesViewModel.SelectedModule = this;
            IsSelected = true;
        }
    }
}
