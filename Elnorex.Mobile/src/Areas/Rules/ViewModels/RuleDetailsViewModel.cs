/*
 * Abstract base for rule detail screens. It builds the candidate device lists from the selected
 * controller: either every device on its modules and shared modules, or only the inline-dosing
 * devices on its own modules. It also offers the dosing recipes, with a "(None)" entry first.
 * SelectedDevices holds the user's choice, ordered, and its first entry with a Device is the
 * rule's primary device. The protected helpers load a rule into the selection, prune hidden
 * devices and copy the selection back into rule objects. In those rule objects the remaining
 * devices go into index-aligned Additional* lists. Changes to SelectedDevices refresh recipe
 * visibility and the Descriptions properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Sensors;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Rules;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    abstract class RuleDetailsViewModel : DeletableView
    {
        /// <summary>
        /// Nullable; when it holds a value whose HasSetpoint is true, IsReadOnly becomes true and
        /// the constructor shows the read-only warning.
        /// </summary>
        private readonly SetpointVariables? _setpointOption;
        private readonly IApplicationService _applicationService;
        /// <summary>
        /// Candidate devices shown for selection, built in the constructor.
        /// InitializeSelectedDevices looks up a loaded rule's devices only in this list.
        /// </summary>
        protected IList<DeviceWithThrottle> _devices;
        protected IList<DeviceWithThrottle> _overrideDevices;
        /// <summary>
        /// Read once in the constructor and passed to every DeviceWithThrottle built afterwards.
        /// </summary>
        private readonly bool _hasNutrientModule;
        private IList<DosingRecipeViewModel> _dosingRecipes;
        private DosingRecipeViewModel _selectedDosingRecipe;
        protected string _displayName;
        private bool _isSaving;
        private bool _dosingRecipeIsVisible;

        public bool DosingRecipeIsVisible
        {
            get { return _dosingRecipeIsVisible; }
            set
            {
                _dosingRecipeIsVisible = value;
                OnPropertyChanged();
            }
        }

        public IList<DosingRecipeViewModel> DosingRecipes
        {
            get { return _dosingRecipes; }
            set
            {
                _dosingRecipes = value;
                OnPropertyChanged();
            }
        }

        public DosingRecipeViewModel SelectedDosingRecipe
        {
            get { return _selectedDosingRecipe; }
            set
            {
                _selectedDosingRecipe = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selected recipe's id is Guid.Empty, such as the
        /// "(None)" entry. Otherwise it is that recipe's id.
        /// </summary>
        public Guid? SelectedDosingRecipeId => _selectedDosingRecipe?.DosingRecipe.Id == Guid.Empty
            ? (Guid?) null
            : _selectedDosingRecipe?.DosingRecipe.Id;

        public IList<DeviceWithThrottle> Devices => _devices;

        public IList<DeviceWithThrottle> OverrideDevices => _overrideDevices;

        public ObservableCollection<DeviceWithThrottle> SelectedDevices { get; } =
            new ObservableCollection<DeviceWithThrottle>();

        /// <summary>
        /// Unlike the rule-writing helpers below, this reads SelectedDevices unfiltered, so entries
        /// without a Device also contribute a value here.
        /// </summary>
        public IEnumerable<byte?> SelectedDeviceThrottles => SelectedDevices
            .Select(d => d.Throttle.HasValue ? (byte?) d.Throttle.Value : (byte?) null);
        
        protected IRulesEvaluator RulesEvaluator { get; }

        protected IRulesUpdateService RulesUpdateService { get; }

        protected IAlertHandler AlertHandler { get; }

        /// <summary>
        /// Null-conditional access lets the view model work without an application service.
        /// SelectedRuleGroupId then falls back to Guid.Empty.
        /// </summary>
        protected Container SelectedController => _applicationService?.SelectedController;

        protected Guid SelectedRuleGroupId => _applicationService?.SelectedRuleGroup?.Id ?? Guid.Empty;

        /// <summary>
        /// The primary device is the first selected entry that has a Device; entries with a null
        /// Device are skipped.
        /// </summary>
        protected DeviceResponse SelectedDevice => getSelectedDevices().FirstOrDefault()?.Device;

        /// <summary>
        /// False when the service, controller or module list is missing; otherwise true if any
        /// controller module has a legacy product type.
        /// </summary>
        public bool IsLegacyController => _applicationService?
            .SelectedController?.ControllerModules?.Any(cm => cm.ProductType.IsLegacyController()) ?? false;

        public abstract IEnumerable<string> Descriptions { get; }
        
        public abstract IEnumerable<string> OtherRuleDescriptions { get; }

        /// <summary>
        /// Read-only if the controller itself is read-only or the setpoint option marks this rule
        /// as setpoint-driven.
        /// </summary>
        public virtual bool IsReadOnly => (_applicationService?.SelectedControllerIsReadOnly ?? false) ||
                                          isReadOnlyForSetpoint();

        public bool IsActive
        {
            get => _isActive;

            set
            {
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The change notification and the OnDisplayNameChanged hook run only when the value
        /// actually differs.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value)
                {
                    return;
                }

                _displayName = value;
                OnPropertyChanged();
                OnDisplayNameChanged();
            }
        }

        /// <summary>
        /// Empty hook that runs after each real DisplayName change.
        /// </summary>
        protected virtual void OnDisplayNameChanged()
        {
        }

        /// <summary>
        /// SaveToolbarItemText is computed from this flag, so it gets its own change notification
        /// here.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;

            set
            {
                if (_isSaving == value)
                {
                    return;
                }

                _isSaving = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

        public AsyncCommand SaveCommand { get; protected set; }

        /// <summary>
        /// New rules start active unless a derived class sets otherwise.
        /// </summary>
        protected bool _isActive = true;

        /// <summary>
        /// Order matters here. _applicationService must be set before setDosingRecipes and the
        /// device lists, because both read SelectedController. AlertHandler must be set before the
        /// device lists, because each DeviceWithThrottle receives it. With inlineDosingDevices,
        /// Devices holds only inline-dosing devices and OverrideDevices stays empty. The warning's
        /// task is not awaited.
        /// </summary>
        protected RuleDetailsViewModel(
            SetpointVariables? setpointOption,
            IApplicationService applicationService,
            IRulesEvaluator rulesEvaluator,
            IRulesUpdateService rulesUpdateService,
            IAlertHandler alertHandler,
            bool inlineDosingDevices = false)
        {
            _setpointOption = setpointOption;
            _applicationService = applicationService;
            _hasNutrientModule = SelectedController?.HasNutrientModule ?? false;
            setDosingRecipes();

            RulesEvaluator = rulesEvaluator;
            RulesUpdateService = rulesUpdateService;
            AlertHandler = alertHandler;

            _devices = inlineDosingDevices ? getInlineDosingPumps() : getDeviceWithThrottles(false);
            _overrideDevices = inlineDosingDevices ? new List<DeviceWithThrottle>() : getDeviceWithThrottles(true);

            SelectedDevices.CollectionChanged += selectedDevices_OnCollectionChanged;
            
            if (isReadOnlyForSetpoint() && alertHandler != null)
            {
                alertHandler.DisplayAlert(ErrorMessages.ReadOnlyDynamicRuleWarning);
            }
        }

        /// <summary>
        /// Requires a non-null AlertHandler; unlike DisplayRuleSavedAlert, this and the next two
        /// helpers do not check for null.
        /// </summary>
        protected async Task<bool> Confirm(string message)
        {
            return await AlertHandler.Confirm(message);
        }

        protected async Task DisplayAlert(Exception exception)
        {
            await AlertHandler.DisplayAlert(exception);
        }

        protected async Task DisplayNoDeviceSelectedAlert()
        {
            await AlertHandler.DisplayAlert(ErrorMessages.NoRuleDeviceSelected);
        }

        /// <summary>
        /// Does nothing when no alert handler was supplied.
        /// </summary>
        protected async Task DisplayRuleSavedAlert()
        {
            if (AlertHandler == null)
            {
                return;
            }

            await AlertHandler.DisplayAlert(ErrorMessages.RuleSaved);
        }

        /// <summary>
        /// For a null rule, only the hidden-device pruning runs. A rule without a recipe id is
        /// matched through Guid.Empty, so it picks the "(None)" entry when that entry's id is
        /// empty; if no recipe matches, the selection becomes null. Pruning comes after selection
        /// because RemoveHiddenDevices keeps any device that is already selected.
        /// </summary>
        protected void InitializeSelectedDevices(IRuleResponse rule)
        {
            if (rule != null)
            {
                initializeSelectedDevices(rule);

                SelectedDosingRecipe = DosingRecipes.FirstOrDefault(r => r.DosingRecipe.Id == (rule.DosingRecipeId ?? Guid.Empty));
            }

            RemoveHiddenDevices(_devices);
            RemoveHiddenDevices(_overrideDevices);
        }

        /// <summary>
        /// The first selected device becomes the primary DeviceId, Throttle and BacnetValue. The
        /// rest fill the Additional* lists in the same order, so index i in each list refers to the
        /// same device.
        /// </summary>
        protected void SetRuleFields(IRule rule)
        {
            rule.RuleGroupId = SelectedRuleGroupId;
            rule.DisplayName = _displayName;
            rule.DeviceId = SelectedDevice?.Guid;
            rule.DosingRecipeId = SelectedDosingRecipeId;
            rule.Throttle = getPrimaryThrottle();
            rule.BacnetValue = getPrimaryBacnetValue();
            rule.AdditionalDeviceIds = getAdditionalDeviceIds().ToList();
            rule.AdditionalThrottles = getAdditionalThrottles().ToList();
            rule.AdditionalBacnetValues = getAdditionalBacnetValues().ToList();
            rule.IsActive = _isActive;
        }

        /// <summary>
        /// Same mapping as SetRuleFields, but the response type takes arrays instead of lists.
        /// </summary>
        protected void SetRuleResponseFields(IRuleResponse ruleResponse)
        {
            ruleResponse.RuleGroupId = SelectedRuleGroupId;
            ruleResponse.DisplayName = _displayName;
            ruleResponse.DeviceId = SelectedDevice?.Guid;
            ruleResponse.DosingRecipeId = SelectedDosingRecipeId;
            ruleResponse.Throttle = getPrimaryThrottle();
            ruleResponse.BacnetValue = getPrimaryBacnetValue();
            ruleResponse.AdditionalDeviceIds = getAdditionalDeviceIds().ToArray();
            ruleResponse.AdditionalThrottles = getAdditionalThrottles().ToArray();
            ruleResponse.AdditionalBacnetValues = getAdditionalBacnetValues().ToArray();
            ruleResponse.IsActive = _isActive;
        }

        /// <summary>
        /// Skipped when the rule was inactive and stays inactive, or when the selected rule group
        /// is missing or inactive. The recipe's controller device is appended once. For example,
        /// ids ["a","b"] with recipe device "c" become ["a","b","c"], while recipe device "a"
        /// leaves the ids unchanged.
        /// </summary>
        protected async Task UpdateControllerIfNeeded(bool startIsActive, bool newIsActive)
        {
            if (!startIsActive && !newIsActive)
            {
                return;
            }

            if (!(_applicationService.SelectedRuleGroup?.IsActive ?? false))
            {
                return;
            }

            var deviceIds = SelectedController.GetDeviceIds().ToList();
            var dosingDeviceId = SelectedDosingRecipe?.DosingRecipe?.ControllerDeviceId;

            if (!string.IsNullOrWhiteSpace(dosingDeviceId) && !deviceIds.Contains(dosingDeviceId))
            {
                deviceIds.Add(dosingDeviceId);
            }

            await RulesUpdateService.UpdateControllerConfig(deviceIds.ToArray());
        }

        /// <summary>
        /// Skip(1) drops the primary device so these lists line up with AdditionalDeviceIds.
        /// </summary>
        private IEnumerable<string> getAdditionalBacnetValues() => getSelectedDevices().Skip(1).Select(d => d.BacnetValue);

        private IEnumerable<Guid> getAdditionalDeviceIds() => getSelectedDevices().Skip(1).Select(d => d.Device.Guid);

        private IEnumerable<byte?> getAdditionalThrottles() => getSelectedDevices().Skip(1)
            .Select(d => d.Throttle.HasValue ? (byte?) d.Throttle.Value : (byte?) null);

        /// <summary>
        /// Every primary and additional value is taken from this filtered sequence, keeping the
        /// three Additional* lists the same length.
        /// </summary>
        private IEnumerable<DeviceWithThrottle> getSelectedDevices() => SelectedDevices.Where(d => d.Device != null);

        /// <summary>
        /// Combines the controller's own modules and shared modules into one list. ToList copies
        /// Modules, so AddRange does not alter the controller's collection. For the override list,
        /// devices whose CanBeOverride is false are dropped. Returns an empty list when no
        /// controller is selected.
        /// </summary>
        private IList<DeviceWithThrottle> getDeviceWithThrottles(bool isOverride)
        {
            var deviceWithThrottles = new List<DeviceWithThrottle>();

            var controller = SelectedController;

            if (controller == null)
            {
                return deviceWithThrottles;
            }

            var modules = controller.Modules?.ToList() ?? new List<ModuleResponse>();

            if (controller.SharedModules != null)
            {
                modules.AddRange(controller.SharedModules);
            }

            foreach (var module in modules)
            {
                if (module.Devices == null)
                {
                    continue;
                }

                foreach (var device in module.Devices)
                {
                    var deviceWithThrottle = new DeviceWithThrottle(
                        _hasNutrientModule,
                        false,
                        AlertHandler,
                        controller.FirmwareOptions.MotorControlPositioning,
                        isOverride)
                    {
                        Device = device,
                        ProductType = module.ProductType,
                        VendorProductName = module.VendorProductName,
                        BacnetValueSuffix = device.BacnetValueSuffix
                    };

                    if (isOverride && !deviceWithThrottle.CanBeOverride)
                    {
                        continue;
                    }

                    if (module.ProductType.IsDosingPump())
                    {
                        // Every device of a dosing-pump module takes the dosing ratio of that
                        // module's first device.
                        deviceWithThrottle.DosingRatio = module.Devices.FirstOrDefault()?.DosingRatio;
                    }

                    deviceWithThrottles.Add(deviceWithThrottle);
                }
            }

            return deviceWithThrottles;
        }

        private static DosingRecipeViewModel getDosingRecipeViewModel(DosingRecipeResponse dosingRecipe) =>
            new DosingRecipeViewModel
            {
                DosingRecipe = dosingRecipe
            };

        /// <summary>
        /// Scans only the controller's own modules, not shared ones, and keeps devices of type
        /// InlineDosing. These entries are built with the second flag true and never as override
        /// candidates.
        /// </summary>
        private IList<DeviceWithThrottle> getInlineDosingPumps()
        {
            var deviceWithThrottles = new List<DeviceWithThrottle>();

            if (SelectedController is null)
            {
                return deviceWithThrottles;
            }

            var modules = SelectedController.Modules ?? Array.Empty<ModuleResponse>();

            foreach (var module in modules)
            {
                if(module.Devices is null)
                    continue;

                foreach (var device in module.Devices)
                {
                    if (device.DeviceType != DeviceType.InlineDosing)
                        continue;

                    var deviceWithThrottle = new DeviceWithThrottle(
                        _hasNutrientModule,
                        true,
                        AlertHandler,
                        SelectedController.FirmwareOptions.MotorControlPositioning,
                        false)
                    {
                        Device = device,
                        ProductType = module.ProductType,
                        VendorProductName = module.VendorProductName,
                        MillilitersPerGallon = default(decimal)
                    };

                    deviceWithThrottles.Add(deviceWithThrottle);
                }
            }

            return deviceWithThrottles;
        }

        /// <summary>
        /// Falls back to the dosing ratio of the first device in the module that contains deviceId,
        /// searching only the controller's own modules. For example, a null throttle in a module
        /// whose first device has ratio 40 gives 40. A non-null throttle is returned unchanged.
        /// </summary>
        private byte? getThrottleWithDefault(byte? primaryThrottle, Guid deviceId)
        {
            var dosingDeviceModule =
                SelectedController.Modules?.FirstOrDefault(m => m.Devices?.Any(d => d.Guid == deviceId) == true);

            var dosingRatio = dosingDeviceModule?.Devices?.FirstOrDefault()?.DosingRatio;

            return primaryThrottle ?? dosingRatio;
        }

        private string getPrimaryBacnetValue() => getSelectedDevices().FirstOrDefault()?.BacnetValue;

        /// <summary>
        /// The primary device's throttle converted to byte, or null when there is no primary device
        /// or no throttle.
        /// </summary>
        private byte? getPrimaryThrottle()
        {
            var throttle = getSelectedDevices().FirstOrDefault()?.Throttle;

            return throttle.HasValue ? (byte?) throttle.Value : null;
        }

        /// <summary>
        /// Builds three parallel arrays with the primary value at index 0. For example, DeviceId A,
        /// additional [B, C] and additional throttles [50] give throttles [A's, 50]; C finds no
        /// throttle and falls back to its module's dosing ratio. Ids not found in Devices are
        /// skipped, so later arrays keep their indices but the selection has fewer entries.
        /// </summary>
        private void initializeSelectedDevices(IRuleResponse rule)
        {
            if (!rule.DeviceId.HasValue)
            {
                return;
            }

            var devices = new[] {rule.DeviceId.Value}.Concat(rule.AdditionalDeviceIds ?? new Guid[0]).ToArray();

            var primaryThrottle = getThrottleWithDefault(rule.Throttle, rule.DeviceId.Value);

            var throttles = new Byte?[] {primaryThrottle}.Concat(rule.AdditionalThrottles ?? new byte?[0]).ToArray();

            var bacnetValues = new[] {rule.BacnetValue}.Concat(rule.AdditionalBacnetValues ?? new string[0]).ToArray();

            for (var i = 0; i < devices.Length; i++)
            {
                var deviceWithThrottle = Devices.FirstOrDefault(d => d.Device?.Guid == devices[i]);

                if (deviceWithThrottle != null)
                {
                    // Shorter throttle arrays yield null here, which getThrottleWithDefault turns
                    // into the module's dosing ratio.
                    deviceWithThrottle.Throttle = (short?) getThrottleWithDefault(i < throttles.Length ? throttles[i] : null, devices[i]);

                    if (i < bacnetValues.Length)
                    {
                        deviceWithThrottle.BacnetValue = bacnetValues[i];
                    }

                    SelectedDevices.Add(deviceWithThrottle);
                }
            }
        }

        /// <summary>
        /// True only when a setpoint option was supplied and it reports a setpoint.
        /// </summary>
        private bool isReadOnlyForSetpoint() => _setpointOption.HasValue && _setpointOption.HasSetpoint();

        /// <summary>
        /// Collects three kinds of hidden device: thermometers or devices with a source sensor, the
        /// open or close devices of any motor control, and devices listed in shared modules with
        /// IsShared false. A collected device is removed only if no selected entry holds the same
        /// Device. A device can be collected more than once; later removals of it find nothing to
        /// remove.
        /// </summary>
        protected void RemoveHiddenDevices(IList<DeviceWithThrottle> deviceWithThrottles)
        {
            if (deviceWithThrottles == null)
            {
                return;
            }

            var temperatureSensorsAreNotAllowedAsThrottleDevices = deviceWithThrottles
                .Where(d => d.Device?.DeviceType == DeviceType.Thermometer ||
                            d.Device?.SourceSensorId != null)
                .ToList();

            var motorControls = _applicationService?.SelectedController?.MotorControls;

            var sharedDevices = _applicationService?.SelectedController?.SharedModules?
                .Where(m => m.Devices != null).SelectMany(m => m.Devices);

            if (motorControls != null)
            {
                temperatureSensorsAreNotAllowedAsThrottleDevices.AddRange(deviceWithThrottles
                    .Where(d => motorControls.Any(c => c.OpenDeviceId == d.Device.Guid
                                                       || c.CloseDeviceId == d.Device.Guid)));
            }

            if (sharedDevices != null)
            {
                temperatureSensorsAreNotAllowedAsThrottleDevices.AddRange(deviceWithThrottles
                    .Where(d => sharedDevices.Any(d2 => d2.Guid == d.Device.Guid && !d2.IsShared)));
            }

            foreach (var deviceWithThrottle in temperatureSensorsAreNotAllowedAsThrottleDevices)
            {
                if (SelectedDevices.All(d => d.Device != deviceWithThrottle.Device))
                {
                    deviceWithThrottles.Remove(deviceWithThrottle);
                }
            }
        }

        /// <summary>
        /// Runs on every add, remove or reset of SelectedDevices. It refreshes recipe visibility
        /// and tells the view to re-read both description lists.
        /// </summary>
        private void selectedDevices_OnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            setDosingRecipeIsVisible();
            OnPropertyChanged(nameof(Descriptions));
            OnPropertyChanged(nameof(OtherRuleDescriptions));
        }

        /// <summary>
        /// Shows the recipe picker only if the controller can dose inline and a selected device
        /// allows a recipe. The controller can dose inline when it enables inline dosing or has at
        /// least one shared recipe.
        /// </summary>
        private void setDosingRecipeIsVisible()
        {
            var canInlineDoseAny = (SelectedController?.EnableInlineDosing ?? false) || SelectedController?.SharedDosingRecipes?.Any() == true;
            var deviceThrottleAvailable = SelectedDevices.Any(d => d.Device.DeviceType.AllowsRuleDosingRecipe());

            DosingRecipeIsVisible = canInlineDoseAny && deviceThrottleAvailable;
        }

        /// <summary>
        /// The list holds "(None)" first, then the controller's recipes, then its shared recipes.
        /// "(None)" is the default selection until InitializeSelectedDevices picks the rule's
        /// recipe.
        /// </summary>
        private void setDosingRecipes()
        {
            var noDosingRecipe = getDosingRecipeViewModel(new DosingRecipeResponse
            {
                Name = "(None)",
                Parts = new List<DosingRecipePartResponse>()
            });

            var dosingRecipes = SelectedController?.DosingRecipes?
                .ToList()
                ?? new List<DosingRecipeResponse>();

            if (SelectedController?.SharedDosingRecipes != null)
            {
                dosingRecipes.AddRange(SelectedController.SharedDosingRecipes);
            }

            DosingRecipes = new[] {noDosingRecipe}
                .Union(dosingRecipes.Select(getDosingRecipeViewModel))
                .ToList();

            SelectedDosingRecipe = noDosingRecipe;
        }
    }
}
