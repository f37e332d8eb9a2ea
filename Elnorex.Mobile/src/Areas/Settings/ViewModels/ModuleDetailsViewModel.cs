/*
 * Backs the module details screen. It copies a ModuleResponse into editable fields, lets the user
 * save or delete the module, and lists sensors, devices, linked modules and candidate aggregate
 * parent modules. For a single-device module, saving writes the first device's name, type, max
 * flow and shared flag through the rules update service. For other modules, saving writes the
 * name, substrate settings and aggregate parent through the modules service. Every save first runs
 * the base class's SaveSubstrateConfig and stops if that fails. Messages from other view models
 * keep the screen current: "CurrentControllerUpdated" reloads the module from the selected
 * controller, and the linked-module messages either set the busy flag or rebuild LinkedModules.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Modules.Models;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using static Elnorex.Models.Operational.ProductTypeExtensions;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
	[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated by Ioc Container")]
	internal class ModuleDetailsViewModel : SubstrateConfigViewModel
	{
		/// <summary>
		/// refreshModule replaces this with the selected controller's module that has the same
		/// serial number. saveModule writes the edited values back into it.
		/// </summary>
		private ModuleResponse _module;
		private readonly IModulesService _modulesService;
		private readonly IRulesUpdateService _rulesUpdateService;
		private readonly IApplicationService _applicationService;
		private readonly IPageFactory _pageFactory;
		private readonly IAlertHandler _alertHandler;
		/// <summary>
		/// Read once from the selected controller in the constructor; it stays false when no
		/// controller is selected.
		/// </summary>
		private readonly bool _inlineDosingEnabled;
		private string _name;
		/// <summary>
		/// Position in the sorted DeviceTypes list; getSelectedDeviceType maps -1 or an
		/// out-of-range value to DeviceType.Standard.
		/// </summary>
		private int _selectedDeviceTypeIndex;
		private SensorView _selectedSensor;
		private DeviceView _selectedDevice;
		/// <summary>
		/// Kept as the entered text and parsed as a decimal only when saving.
		/// </summary>
		private string _maxGallonsPerHour;
		private IList<ModuleResponse> _aggregateModules;
		private ModuleResponse _selectedAggregateModule;
		private bool _isSaving;
		private IEnumerable<LinkedModuleViewModel> _linkedModules;
		private bool _linkedModulesUpdating;

		/// <summary>
		/// Each read wraps every sensor in a new SensorView, so RefreshSensors only needs to raise
		/// the change for bindings to read fresh views.
		/// </summary>
		public IEnumerable<SensorView> Sensors => _module.Sensors.Select(getSensorView);

		public IEnumerable<DeviceView> Devices => _module.Devices.Select(getDeviceView);

		public IEnumerable<LinkedModuleViewModel> LinkedModules
		{
			get => _linkedModules;
			set
			{
				_linkedModules = value;
				OnPropertyChanged(nameof(LinkedModules));
			}
		}

		public bool SupportsLinking => _module.ProductType.SupportsLinking();
		public ProductType ProductType => _module.ProductType;
		public string ProductTypeDescription => ProductType.ToDescription(_module.IsAggregate, _module.VendorProductName);
		public string SerialNumber => _module.SerialNumber;

		public string Name
		{
			get => _name;
			set
			{
				if (_name == value) return;
				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public IList<string> DeviceTypes { get; }
		/// <summary>
		/// The picker is shown only for single-device modules whose product type does not fix the
		/// device type.
		/// </summary>
		public bool DeviceTypeListPickerIsVisible => IsSingleDeviceModule && !IsFixedDeviceModule;
		public bool IsSingleDeviceModule => _module.ProductType.IsSingleDevice();
		/// <summary>
		/// Uses the first device's ParticleDevice, or the default value when Devices is null or
		/// empty.
		/// </summary>
		public bool IsFixedDeviceModule => _module.ProductType.IsFixedDevice(_inlineDosingEnabled, _module.Devices?.FirstOrDefault()?.ParticleDevice ?? default);
		/// <summary>
		/// Depends on the picker index, which is why the SelectedDeviceTypeIndex setter also raises
		/// this property.
		/// </summary>
		public bool IsDosingPumpInlineModule => SelectedDeviceType == DeviceType.DosingPumpInline;

		public int SelectedDeviceTypeIndex
		{
			get => _selectedDeviceTypeIndex;
			set
			{
				if (_selectedDeviceTypeIndex == value) return;
				_selectedDeviceTypeIndex = value;
				OnPropertyChanged(nameof(SelectedDeviceTypeIndex));
				OnPropertyChanged(nameof(IsDosingPumpInlineModule));
			}
		}

		private DeviceType SelectedDeviceType => getSelectedDeviceType();
		public string SelectedDeviceTypeDescription => SelectedDeviceType.ToDescription();

		public string MaxGallonsPerHour
		{
			get => _maxGallonsPerHour;
			set
			{
				if (_maxGallonsPerHour == value) return;
				_maxGallonsPerHour = value;
				OnPropertyChanged(nameof(MaxGallonsPerHour));
			}
		}

		public bool IsShared { get; set; }
		public bool IsSharedIsVisible { get; }

		/// <summary>
		/// Works as a navigation trigger: a non-null selection pushes the sensor details page, then
		/// resets the selection to null so the list shows nothing selected.
		/// </summary>
		public SensorView SelectedSensor
		{
			get => _selectedSensor;
			set
			{
				if (_selectedSensor == value) return;
				_selectedSensor = value;
				OnPropertyChanged(nameof(SelectedSensor));
				if (value == null) return;
				_pageFactory.PushSensorDetailsPage(_module, value.Sensor);
				// This nested set with null stops at the null check, so navigation happens only
				// once per tap.
				SelectedSensor = null;
			}
		}

		public DeviceView SelectedDevice
		{
			get => _selectedDevice;
			set
			{
				if (_selectedDevice == value) return;
				_selectedDevice = value;
				OnPropertyChanged(nameof(SelectedDevice));
				if (value == null) return;
				// Same pattern as SelectedSensor: push the device page, then clear the selection.
				_pageFactory.PushDeviceDetailsPage(_module, value.Device);
				SelectedDevice = null;
			}
		}

		public bool AggregateModuleIsVisible => _module.ProductType.AllowsAggregation(_module.VendorProductName);
		public bool IsHidden { get; set; }
		public bool EnableOfflineAlerts { get; set; }

		public bool EnableOfflineAlertsIsVisible { get; set; }

		public IList<ModuleResponse> AggregateModules
		{
			get => _aggregateModules;
			private set
			{
				if (_aggregateModules == value) return;
				_aggregateModules = value;
				OnPropertyChanged(nameof(AggregateModules));
			}
		}

		public ModuleResponse SelectedAggregateModule
		{
			get => _selectedAggregateModule;
			set
			{
				if (_selectedAggregateModule == value) return;
				_selectedAggregateModule = value;
				OnPropertyChanged(nameof(SelectedAggregateModule));
			}
		}

		public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

		public bool IsSaving
		{
			get => _isSaving;
			set
			{
				if (value == _isSaving) return;
				_isSaving = value;
				OnPropertyChanged(nameof(IsSaving));
				OnPropertyChanged(nameof(SaveToolbarItemText));
			}
		}

		/// <summary>
		/// The IsSaving setter also raises this property, so the toolbar label reads "Saving..."
		/// while a save is running.
		/// </summary>
		public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

		public bool LinkedModulesUpdating
		{
			get => _linkedModulesUpdating;
			set
			{
				if (_linkedModulesUpdating == value) return;
				_linkedModulesUpdating = value;
				OnPropertyChanged(nameof(LinkedModulesUpdating));
			}
		}

		public AsyncCommand SaveCommand { get; }
		public AsyncCommand CreateAggregateModuleCommand { get; }
		public AsyncCommand LinkModuleCommand { get; }

		public ModuleDetailsViewModel(ModuleResponse module, IModulesService modulesService, IRulesUpdateService rulesUpdateService, IApplicationService applicationService,
			ICloudApiClient cloudApiClient, IPageFactory pageFactory, IAlertHandler alertHandler) : base(module, applicationService, cloudApiClient, alertHandler)
		{
			_pageFactory = pageFactory;
			_alertHandler = alertHandler;
			_module = module;
			_modulesService = modulesService;
			_rulesUpdateService = rulesUpdateService;
			_applicationService = applicationService;
			// With no selected controller, AggregateModules stays null and inline dosing stays
			// off.
			var controller = _applicationService?.SelectedController;
			if (controller != null)
			{
				_inlineDosingEnabled = controller.EnableInlineDosing;
				refreshAggregateModules(_module.AggregateModuleId);
			}

			// The descriptions are sorted alphabetically, so SelectedDeviceTypeIndex refers to
			// this sorted order, not to the enum's order.
			var deviceTypes = module.GetAvailableDeviceTypes().Select(t => t.ToDescription()).OrderBy(description => description).ToList();
			DeviceTypes = deviceTypes;

			if (module.ProductType.IsSingleDevice())
			{
				// A single-device module is expected to have at least one device; its first device
				// supplies the name, type, max flow and shared flag.
				var singleDevice = _module.Devices.First();
				var description = singleDevice.DeviceType.ToDescription();
				// Adding the current type when it is not offered keeps IndexOf from returning -1,
				// so the picker can still show it.
				if (!DeviceTypes.Contains(description)) DeviceTypes.Add(description);
				_name = singleDevice.Name;
				_selectedDeviceTypeIndex = DeviceTypes.IndexOf(description);
				// A missing max flow is shown as "0.0".
				_maxGallonsPerHour = singleDevice.MaxGallonsPerHour?.ToString() ?? "0.0";
				IsShared = singleDevice.IsShared;
				IsSharedIsVisible = controller?.IsSharedController ?? false;
			}
			else _name = _module.Name;

			// Builds the initial list from _module.LinkedModules and clears the busy flag.
			refreshLinkedModules(false);

			IsHidden = module.IsHidden;
			EnableOfflineAlerts = module.EnableOfflineAlerts;
			EnableOfflineAlertsIsVisible = module.SupportsOfflineAlerts;

			SaveCommand = new AsyncCommand(saveModule);
			DeleteConfirmedCommand = new AsyncCommand(deleteModule);
			CreateAggregateModuleCommand = new AsyncCommand(() => _pageFactory.PushCreateAggregateModulePage(module.Guid, module.ContainerGuid, module.ProductType, module.VendorProductName));
			LinkModuleCommand = new AsyncCommand(linkModule);

			// Messages are handled only from these sender types. For "LinkedModulesUpdating", the
			// bool payload chooses between setting the busy flag (true) and rebuilding the list
			// (false).
			_applicationService?.Subscribe<CreateAggregateModuleViewModel>(this, "CurrentControllerUpdated", m => refreshModule());
			_applicationService?.Subscribe<RegisterModulesViewModel>(this, "LinkedModulesUpdated", m => refreshLinkedModules(false));
			_applicationService?.Subscribe<LinkedModuleViewModel, bool>(this, "LinkedModulesUpdating", (m, b) => refreshLinkedModules(b));
		}

		private LinkedModuleViewModel getLinkedModuleViewModel(string serialNumber)
		{
			return new LinkedModuleViewModel(_module, serialNumber, _applicationService, _modulesService, _alertHandler);
		}

		/// <summary>
		/// A failed firmware check stops the scan page from opening.
		/// </summary>
		private async Task linkModule()
		{
			var isFirmwareCheckFailure = await FirmwareCheckFailed(FirmwareRequirement.LinkedModules);
			if (isFirmwareCheckFailure) return;
			await _pageFactory.PushScanRegisterModulePage(_module, null, App.HapticFeedbackService);
		}

		/// <summary>
		/// True only raises the busy flag and keeps the current list. False builds one
		/// LinkedModuleViewModel per linked serial number and clears the flag.
		/// </summary>
		private void refreshLinkedModules(bool isUpdating)
		{
			if (isUpdating)
			{
				LinkedModulesUpdating = true;
				return;
			}

			// The Select result is not materialized, so every enumeration calls
			// getLinkedModuleViewModel again.
			LinkedModules = _module?.LinkedModules == null ? Array.Empty<LinkedModuleViewModel>() : _module.LinkedModules?.Select(getLinkedModuleViewModel);
			LinkedModulesUpdating = false;
		}

		private void refreshModule()
		{
			// If the selected controller has no module with this serial number, the old copy is
			// kept.
			var module = _applicationService.SelectedController?.Modules.FirstOrDefault(m => m.SerialNumber == _module.SerialNumber);
			if (module == null) return;
			_module = module;
			// Called without an id, so the newly appeared parent, if any, becomes the selection.
			refreshAggregateModules();
		}

		/// <summary>
		/// Example: the old list is (None) and A, and after an aggregate B is created the new list
		/// is (None), A, B. The first entry whose Guid was not in the old list, B, is selected.
		/// When an id is given, that module is selected, falling back to the first entry.
		/// </summary>
		private void refreshAggregateModules(Guid? aggregateModuleId = null)
		{
			// Captured before AggregateModules is replaced, so the ids compared against are the
			// previous list's ids.
			var existingAggregateModuleIds = AggregateModules?.Select(m => m.Guid) ?? Array.Empty<Guid>();
			AggregateModules = getAggregateModules(_applicationService?.SelectedController?.Modules, _module);
			if (aggregateModuleId != null)
			{
				SelectedAggregateModule = AggregateModules.FirstOrDefault(m => m.Guid == aggregateModuleId) ?? AggregateModules.FirstOrDefault();
				return;
			}

			SelectedAggregateModule = AggregateModules.FirstOrDefault(m => !existingAggregateModuleIds.Contains(m.Guid)) ?? AggregateModules.FirstOrDefault();
		}

		private static List<ModuleResponse> getAggregateModules(IList<ModuleResponse> modules, ModuleResponse currentModule)
		{
			// The list always starts with a "(None)" placeholder whose Guid is left at its
			// default, Guid.Empty; saving turns that into no parent.
			var aggregateModules = new List<ModuleResponse>
			{
				new ModuleResponse
				{
					Name = "(None)"
				}
			};

			// Without controller modules or a current module, only the placeholder is offered.
			if (modules == null || currentModule == null) return aggregateModules;

			var availableAggregateParentModules = currentModule.AvailableAggregateParentModules ?? Array.Empty<Guid>();
			aggregateModules.AddRange(modules.Where(m => availableAggregateParentModules.Contains(m.Guid)));

			// include the current aggregate parent module even if it is no longer available
			var currentAggregateModuleId = currentModule.AggregateModuleId ?? Guid.Empty;
			if (!availableAggregateParentModules.Contains(currentAggregateModuleId))
			{
				aggregateModules.AddRange(modules.Where(m => m.Guid == currentAggregateModuleId));
			}

			return aggregateModules;
		}

		public void RefreshSensors()
		{
			OnPropertyChanged(nameof(Sensors));
		}

		public void RefreshDevices()
		{
			OnPropertyChanged(nameof(Devices));
		}

		private async Task deleteModule()
		{
			// The controller prompt is used when the serial number maps to a controller id or the
			// module has a standalone container; otherwise the plain delete prompt is used.
			var confirmMessage = _applicationService.SelectedController.GetControllerId(_module.SerialNumber) == null && _module.StandaloneContainerGuid == null
				? DialogPrompts.ConfirmDelete
				: DialogPrompts.ConfirmDeleteController;
			var modulesServiceWarning = _modulesService.GetDeleteModuleWarning(_module);
			// A second prompt appears only when the modules service returns a warning. Declining
			// either prompt deletes nothing.
			if (await _alertHandler.Confirm(confirmMessage) && (string.IsNullOrEmpty(modulesServiceWarning) || await _alertHandler.Confirm(modulesServiceWarning)))
			{
				IsProcessing = true;
				try
				{
					await _modulesService.DeleteModule(_module);
				}
				catch (Exception ex)
				{
					// On failure the error is shown, processing is cleared and the page stays
					// open.
					await _alertHandler.DisplayAlert(ex);
					IsProcessing = false;
					return;
				}

				// After a successful delete, subscribers are told the controller changed before
				// the page is closed.
				_applicationService.SendMessage(this, "CurrentControllerUpdated");
				await _pageFactory.PopNavigation();
			}
		}

		private DeviceView getDeviceView(DeviceResponse deviceResponse)
		{
			var device = new DeviceView
			{
				Device    = deviceResponse,
				Name      = deviceResponse.Name ?? "",
			};

			// Selecting the view routes through SelectedDevice, which performs the navigation.
			device.SelectCommand = new Command(() =>
			{
				SelectedDevice = device;
			});
			return device;
		}

		private DeviceType getSelectedDeviceType()
		{
			// An index of -1, or one past the end of DeviceTypes, falls back to Standard;
			// otherwise the description is mapped back to its DeviceType.
			if (_selectedDeviceTypeIndex == -1 || _selectedDeviceTypeIndex >= DeviceTypes.Count) return DeviceType.Standard;
			return DeviceTypes[_selectedDeviceTypeIndex].GetFromDescription();
		}

		private SensorView getSensorView(SensorResponse sensorResponse)
		{
			var sensor = new SensorView
			{
				Sensor      = sensorResponse,
				Name        = sensorResponse.Name ?? "",
			};

			sensor.SelectCommand = new Command(() =>
			{
				SelectedSensor = sensor;
			});
			return sensor;
		}

		private async Task saveModule()
		{
			// Ignores a second tap while a save is already running.
			if (_isSaving) return;
			// Max flow is checked only for inline dosing pumps; blank text passes and is later
			// sent as null.
			if (IsDosingPumpInlineModule && !string.IsNullOrWhiteSpace(_maxGallonsPerHour) && !decimal.TryParse(_maxGallonsPerHour, out _))
			{
				await _alertHandler.DisplayAlert(new FormatException("Max flow must be a number."));
				return;
			}
			IsSaving = true;
			try
			{
				var configResult = await SaveSubstrateConfig();
				// If the substrate settings fail to save, the method returns without navigating,
				// and finally still clears IsSaving.
				if (!configResult.Success) return;
				var deviceId = _applicationService?.SelectedController?.GetControllerDeviceId(_module?.ContainerGuid);
				// Single-device modules always update the device but call updateModule only when
				// the hidden or offline-alert flags changed, keeping the stored module name. Other
				// modules always call updateModule with the edited name.
				if (_module.ProductType.IsSingleDevice())
				{
					await updateFirstDevice(deviceId); 
					if (_module.IsHidden != IsHidden || _module.EnableOfflineAlerts != EnableOfflineAlerts) await updateModule(deviceId, _module.Name, configResult);
				}
				else
				{
					await updateModule(deviceId, _name, configResult);
					_module.Name = _name;
					_module.GrowMedium = configResult.SelectedGrowMedium;
					_module.SoilECType = configResult.SelectedSoilEcType;
					// The placeholder's Guid.Empty is stored as null, meaning no aggregate parent.
					_module.AggregateModuleId = SelectedAggregateModule?.Guid != Guid.Empty ? SelectedAggregateModule?.Guid : null;
				}
				// The local copy is updated only after the service calls return; then subscribers
				// are told the controller changed and the page is closed.
				_module.IsHidden = IsHidden;
				_module.EnableOfflineAlerts = EnableOfflineAlerts;
				_applicationService.SendMessage(this, "CurrentControllerUpdated");
				await _pageFactory.PopNavigation();
			}
			catch (Exception ex)
			{
				await _alertHandler.DisplayAlert(ex);
			}
			finally
			{
				IsSaving = false;
			}
		}

		private async Task updateModule(string deviceId, string moduleName, SaveSubstrateConfigResult saveSubstrateConfigResult)
		{
			// The "(None)" entry becomes null. The final argument asks for a config update unless
			// the substrate result says to skip it.
			var aggregateModuleId = SelectedAggregateModule?.Guid != Guid.Empty ? SelectedAggregateModule?.Guid : null;
			await _modulesService.UpdateModule(deviceId, _module.Guid, moduleName, saveSubstrateConfigResult.SelectedGrowMedium, aggregateModuleId, IsHidden, EnableOfflineAlerts,
                                                        saveSubstrateConfigResult.SelectedSoilEcType, !saveSubstrateConfigResult.SkipConfigUpdate);
		}

		private async Task updateFirstDevice(string deviceId)
		{
			var device = _module.Devices.First();
			decimal? maxGallonsPerHour = null;
			// Text that cannot be parsed is sent as null: for example, "2.5" becomes 2.5 and "abc"
			// becomes null.
			if (decimal.TryParse(_maxGallonsPerHour, out var max)) maxGallonsPerHour = max;
			var deviceRequest = new Elnorex.Services.CloudApi.Models.Device
			{
				ModuleId           = _module.Guid,
				Name               = _name,
				ParticleDevice     = device.ParticleDevice,
				DeviceType         = SelectedDeviceType,
				MaxGallonsPerHour  = maxGallonsPerHour,
				IsShared           = IsShared,
			};

			await _rulesUpdateService.UpdateDevice(device.Guid, deviceRequest, deviceId);
			// The local device changes only after UpdateDevice returns, so an exception leaves it
			// unchanged.
			device.Name = _name;
			device.DeviceType = SelectedDeviceType;
			device.MaxGallonsPerHour = maxGallonsPerHour;
			device.IsShared = IsShared;
		}
	}
}
