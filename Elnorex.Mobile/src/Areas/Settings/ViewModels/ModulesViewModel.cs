/*
 * Builds the settings list for the selected controller: one ModuleViewModel per visible module,
 * ordered by name and paired with its status by module id. RefreshModules rebuilds the list. It
 * runs on demand, after RefreshController, and whenever one of several MessagingCenter messages
 * arrives from module, details or creation view models or from the application service. Selection
 * flows back from the items. Assigning a non-null SelectedModule navigates to its details page, or
 * to module registration when its Guid is empty. The statuses and the nutrient-expansion flag are
 * captured once in the constructor and are not re-read on refresh.
 */
using Elnorex.Models.Operational;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.CloudApi.Models.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    public class ModulesViewModel : BaseViewModel, IModulesViewModel
    {
        /// <summary>
        /// Read once from the controller selected at construction and passed to every details page
        /// opened from this list.
        /// </summary>
        private readonly bool _hasNutrientControllerExpansion;
        /// <summary>
        /// May be null, in which case every item gets a null status.
        /// </summary>
        private readonly IEnumerable<ModuleStatus> _moduleStatuses;
        private readonly Services.IModulesService _modulesService;
        private readonly IApplicationService _applicationService;
        private readonly IAlertHandler _alertHandler;
        private readonly IPageFactory _pageFactory;
        private readonly IHapticFeedbackService _hapticFeedbackService;
        private IEnumerable<ModuleViewModel> _modules;
        private IModuleViewModel _selectedModule;

        public IEnumerable<ModuleViewModel> Modules
        {
            get => _modules;
            set
            {
                _modules = value;
                OnPropertyChanged(nameof(Modules));
            }
        }

        public IModuleViewModel SelectedModule
        {
            get => _selectedModule;
            set
            {
                // Re-assigning the item that is already selected does nothing, so no second
                // navigation happens. Assigning null clears the selection without navigating.
                if (_selectedModule == value) return;

                _selectedModule = value;
                OnPropertyChanged(nameof(SelectedModule));

                if (value == null) return;

                navigateToSelectedModule(value);
            }
        }

        /// <summary>
        /// Read fresh from the application service on each get, so it follows controller changes.
        /// </summary>
        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public ModulesViewModel(IEnumerable<ModuleStatus> moduleStatuses, Services.IModulesService modulesService, IApplicationService applicationService, IAlertHandler alertHandler, IPageFactory pageFactory, IHapticFeedbackService hapticFeedbackService)
        {
            _hasNutrientControllerExpansion = applicationService.SelectedController?.HasNutrientModule ?? false;
            _moduleStatuses = moduleStatuses;
            _modulesService = modulesService;
            _applicationService = applicationService;
            _alertHandler = alertHandler;
            _pageFactory = pageFactory;
            _hapticFeedbackService = hapticFeedbackService;

            // MessagingCenter delivers a message only when the sender's type matches the
            // subscribed type. Each of these sender and message pairs therefore needs its own
            // subscription, and all of them lead to a full rebuild.
            MessagingCenter.Subscribe<ModuleViewModel>(this, "RefreshModules", m => RefreshModules());
            MessagingCenter.Subscribe<Views.ModuleDetailsPage>(this, "RefreshModules", m => RefreshModules());
            MessagingCenter.Subscribe<ModuleDetailsViewModel>(this, "CurrentControllerUpdated", m => RefreshModules());
            MessagingCenter.Subscribe<CreateAggregateModuleViewModel>(this, "CurrentControllerUpdated", m => RefreshModules());
            MessagingCenter.Subscribe<ApplicationService>(this, "CurrentControllerUpdated", m => RefreshModules());
        }

        public async Task AddModule()
        {
            // Without a page factory, adding a module does nothing.
            if (_pageFactory == null) return;
            await _pageFactory.PushRegisterModulesPage(this, _hapticFeedbackService);
        }

        public void ClearSelection()
        {
            // Clears only the items' flags; SelectedModule keeps its value, so selecting that same
            // item again is ignored by the setter.
            foreach (var module in Modules)
                module.IsSelected = false;
        }

        public async Task RefreshController()
        {
            try
            {
                // The controller is refreshed before the list is rebuilt from it. If the refresh
                // throws, the alert is shown and the current list stays.
                await _applicationService.RefreshController();
                RefreshModules();
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
            }
        }

        public void RefreshModules()
        {
            // The rebuilt list holds new item instances, so the old selected item is deselected
            // here but still remains in SelectedModule.
            if (SelectedModule != null)
                SelectedModule.IsSelected = false;

            Modules = getModules();
        }

        private IEnumerable<ModuleViewModel> getModules()
        {
            var controller = _applicationService.SelectedController;

            // With no selected controller or no modules, the list becomes empty rather than null.
            if (controller?.Modules == null)
                return Array.Empty<ModuleViewModel>();

            // ToList materializes the items once, so later enumerations of Modules reuse the same
            // view models instead of creating new ones.
            return controller.Modules
                .Where(m => moduleIsVisible(m, controller))
                .OrderBy(r => r.Name)
                .Select(getModuleViewModel)
                .ToList();
        }

        /// <summary>
        /// A nutrient peristaltic pump is hidden when another module points at it. For example, a
        /// pump with ContainerGuid X disappears if any module has StandaloneContainerGuid X. Other
        /// product types are hidden only by their own flag.
        /// </summary>
        private static bool moduleIsVisible(ModuleResponse module, Container controller)
        {
            if (module.IsHiddenFromConfigureModulesList)
                return false;

            if (module.ProductType != ProductType.NutrientPeristalticPump)
                return true;

            return controller.Modules.All(m => m.StandaloneContainerGuid != module.ContainerGuid);
        }

        private ModuleViewModel getModuleViewModel(ModuleResponse module)
        {
            // Uses the first status whose ModuleId equals the module's Guid, or null if there is
            // none.
            var moduleStatus = _moduleStatuses?.FirstOrDefault(s => s.ModuleId == module.Guid);
            return new ModuleViewModel(module, moduleStatus, _applicationService, this, _modulesService, _alertHandler);
        }

        /// <summary>
        /// Async void lets the property setter start navigation; the setter returns before the page
        /// push finishes.
        /// </summary>
        private async void navigateToSelectedModule(IModuleViewModel moduleViewModel)
        {
            // Drops this list's subscription to "ControllerUpdateFailed" from the modules service
            // before leaving the page.
            MessagingCenter.Unsubscribe<Services.IModulesService>(this, "ControllerUpdateFailed");

            if (moduleViewModel.Module.Guid != Guid.Empty)
                await _pageFactory.PushModuleDetailsPage(moduleViewModel.Module, _hasNutrientControllerExpansion);
            else
                await AddModule();
        }
    }
}
