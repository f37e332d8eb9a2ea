/*
 * Loads one device of a module into editable fields and offers pickers for device type, solution
 * type, and a HeAnderson pump head and dial position. It saves the result through the rules update
 * service. The constructor fills the pickers first and then writes the stored values straight into
 * backing fields, so the setters' side effects do not run while loading. Editing the max flow text
 * clears the head and dial choices, while picking both a head and a dial recomputes that text.
 * Saving validates the dosing inputs, sends a Device built from the fields, copies the saved
 * values back onto the loaded device, broadcasts "CurrentControllerUpdated" and pops the page.
 */
namespace Elnorex.Mobile.Areas.Modules.ViewModels
{
	using Elnorex.Mobile.Areas.Rules.Services;
	using Elnorex.Mobile.Areas.Settings.ViewModels;
	using Elnorex.Mobile.Commands;
	using Elnorex.Mobile.Resources;
	using Elnorex.Mobile.Services;
	using Elnorex.Mobile.ViewModels;
	using Elnorex.Models.Operational;
	using Elnorex.Services;
	using Elnorex.Services.CloudApi.Models;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Xamarin.Forms;
	using Device = Elnorex.Services.CloudApi.Models.Device;

	internal class DeviceDetailsViewModel : BaseViewModel
	{
		#region Fields

		private readonly IApplicationService _applicationService;
		private readonly IRulesUpdateService _rulesUpdateService;
		private readonly IAlertHandler _alertHandler;
		private readonly INavigation _navigation;
		private readonly IPageFactory _pageFactory;
		private readonly Guid _moduleId;
		/// <summary>
		/// Passed to GetControllerDeviceId on save to pick the controller device id the update is
		/// sent to.
		/// </summary>
		private readonly Guid? _moduleContainerGuid;
		private readonly ProductType _moduleProductType;

		/// <summary>
		/// The loaded device; after a successful save its fields are overwritten in place with the
		/// saved values.
		/// </summary>
		private readonly DeviceResponse _device;

		private readonly bool _inlineDosingEnabled;
		private readonly bool _enableStrokePumpDosing;

		private string _name;
		private int _selectedDeviceTypeIndex;
		private bool _lightingVoltageIsVisible;
		private string _maxGallonsPerHour;
		private int _selectedSolutionTypeIndex;
		private bool _isSaving;
		private ModuleResponse _motorControlModule;
		private string _motorControlName;

		/// <summary>
		/// The constructor leaves each of these on a list entry, falling back to the "(None)" entry
		/// at index 0.
		/// </summary>
		private HeAndersonPumpHeadViewModel _selectedHeAndersonPumpHead;
		private HeAndersonDialPositionViewModel _selectedHeAndersonDialPosition;

		private readonly DeviceTypeService _deviceTypeService = new DeviceTypeService();

		#endregion

		#region Constructors

		/// <summary>
		/// pageServices may be omitted, which leaves the alert handler and navigation null;
		/// pageFactory defaults to a PageFactory built over that navigation.
		/// </summary>
		public DeviceDetailsViewModel(
			ModuleResponse module,
			DeviceResponse device,
			IAppServices appServices,
			IPageServices pageServices = null,
			IPageFactory pageFactory = null)
		{
			_applicationService = appServices.ApplicationService;
			_rulesUpdateService = appServices.RulesUpdateService;
			_alertHandler = pageServices?.AlertHandler;
			_navigation = pageServices?.Navigation;
			_pageFactory = pageFactory ?? new PageFactory(_navigation);

			_device = device;
			_moduleId = module.Guid;
			_moduleContainerGuid = module.ContainerGuid;
			_moduleProductType = module.ProductType;

			_inlineDosingEnabled = _applicationService.SelectedController?.EnableInlineDosing ?? false;
			_enableStrokePumpDosing = _applicationService.SelectedController?.EnableStrokePumpDosing ?? false;

			string selectedDeviceTypeDescription;
			// DeviceTypes must exist before initializeHeAndersonFields runs, because its selection
			// setters reach SelectedDeviceType, which reads DeviceTypes.Count while the index is
			// still 0.
			DeviceTypes = getDeviceTypes(module, device, out selectedDeviceTypeDescription);

			SolutionTypes = new List<string>();
			SolutionTypes.AddRange(Enum.GetNames(typeof(SolutionType)));

			// Any max flow the HeAnderson setters compute here is discarded when
			// _maxGallonsPerHour is assigned from the device below, so the stored value wins.
			initializeHeAndersonFields();

			refreshMotorControl();
			refreshLightingVoltageIsVisible(device.DeviceType);

			MinimumLightingVoltage = device.MinimumLightingVoltage;
			InactiveLightingVoltage = device.InactiveLightingVoltage;

			// Backing fields are written directly: the SelectedDeviceTypeIndex setter could put
			// "0" into an empty max flow, and the MaxGallonsPerHour setter would reset the head
			// and dial just loaded.
			_name = _device.Name;
			// Never -1 here, because getDeviceTypes adds the device's own type description when
			// the available list lacks it.
			_selectedDeviceTypeIndex = DeviceTypes.IndexOf(selectedDeviceTypeDescription);
			_maxGallonsPerHour = _device.MaxGallonsPerHour?.ToString();
			// The index is the enum's numeric value; Enum.GetNames lists names in value order, and
			// SelectedSolutionType maps the name at the index back to the enum.
			_selectedSolutionTypeIndex = (int)_device.SolutionType;

			IsShared = _device.IsShared;
			IsSharedIsVisible = _applicationService.SelectedController?.IsSharedController ?? false;

			SupportsTargetPh = _applicationService.SelectedController?.FirmwareOptions.PhTargeting ?? false;

			SaveCommand = new AsyncCommand(saveDevice);
			SelectMotorControlCommand = new AsyncCommand(selectMotorControl);

			// Reloads the linked motor control module and its name whenever a
			// MotorControlDetailsViewModel publishes "MotorControlsUpdated".
			MessagingCenter.Subscribe<MotorControlDetailsViewModel>(this, "MotorControlsUpdated",
				(m) =>
				{
					refreshMotorControl();
				});
		}

		#endregion

		#region Properties

		public ParticleDevice ParticleDevice => _device.ParticleDevice;

		public string ParticleDeviceDescription => ParticleDevice.ToDescription();

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name == value)
				{
					return;
				}

				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public IList<string> DeviceTypes { get; }

		public List<string> SolutionTypes { get; }

		public int SelectedDeviceTypeIndex
		{
			get
			{
				return _selectedDeviceTypeIndex;
			}
			set
			{
				if (_selectedDeviceTypeIndex == value)
				{
					return;
				}

				_selectedDeviceTypeIndex = value;
				OnPropertyChanged(nameof(SelectedDeviceTypeIndex));
				OnPropertyChanged(nameof(IsDosingPumpInlineModule));
				OnPropertyChanged(nameof(ShowHeAnderson));

				refreshLightingVoltageIsVisible(SelectedDeviceType);
				// Switching to an inline dosing pump with no max flow seeds "0". That goes through
				// the MaxGallonsPerHour setter, so it also resets the head and dial to "(None)".
				if (IsDosingPumpInlineModule && string.IsNullOrEmpty(_maxGallonsPerHour))
				{
					MaxGallonsPerHour = "0";
				}
			}
		}

		/// <summary>
		/// Maps the picker index back through its description text; an index outside the list, such
		/// as -1, yields DeviceType.None.
		/// </summary>
		public DeviceType SelectedDeviceType
		{
			get
			{
				if (_selectedDeviceTypeIndex < 0 || _selectedDeviceTypeIndex >= DeviceTypes.Count)
				{
					return DeviceType.None;
				}

				return DeviceTypeExtensions.GetFromDescription(DeviceTypes[_selectedDeviceTypeIndex]);
			}
		}

		/// <summary>
		/// The picker is hidden, and DeviceTypeIsReadOnly is true, when the module's product type
		/// fixes the device type for this particle device and inline dosing setting.
		/// </summary>
		public bool DeviceTypeListPickerIsVisible => !_moduleProductType.IsFixedDevice(_inlineDosingEnabled, _device.ParticleDevice);

		public string MaxGallonsPerHour
		{
			get
			{
				return _maxGallonsPerHour;
			}
			set
			{
				if (_maxGallonsPerHour == value)
				{
					return;
				}

				// A typed value clears both HeAnderson choices. Each setter's recalculation
				// returns early on a "(None)" entry, so the typed text is kept rather than
				// overwritten.
				_maxGallonsPerHour = value;
				SelectedHeAndersonDialPosition = HeAndersonDialPositions[0];
				SelectedHeAndersonPumpHead = HeAndersonPumpHeads[0];
				OnPropertyChanged(nameof(MaxGallonsPerHour));
			}
		}

		public int SelectedSolutionTypeIndex
		{
			get
			{
				return _selectedSolutionTypeIndex;
			}
			set
			{
				if (_selectedSolutionTypeIndex == value)
				{
					return;
				}

				_selectedSolutionTypeIndex = value;
				OnPropertyChanged(nameof(SelectedSolutionTypeIndex));
			}
		}

		public SolutionType SelectedSolutionType
		{
			get
			{
				if (_selectedSolutionTypeIndex < 0 || _selectedSolutionTypeIndex >= SolutionTypes.Count)
				{
					return SolutionType.None;
				}

				return SolutionTypeExtensions.GetFromDescription(SolutionTypes[_selectedSolutionTypeIndex]);
			}
		}

		public bool SupportsTargetPh { get; set; }

		public bool IsDosingPumpInlineModule => SelectedDeviceType == DeviceType.DosingPumpInlineModule;

		public bool ShowHeAnderson => IsDosingPumpInlineModule && _enableStrokePumpDosing;

		public string MotorControlName
		{
			get => _motorControlName;
			set
			{
				_motorControlName = value;
				OnPropertyChanged(nameof(MotorControlName));
			}
		}

		public bool LightingVoltageIsVisible
		{
			get => _lightingVoltageIsVisible;
			set
			{
				if (value == _lightingVoltageIsVisible)
				{
					return;
				}

				_lightingVoltageIsVisible = value;
				OnPropertyChanged(nameof(LightingVoltageIsVisible));
			}
		}

		public decimal? MinimumLightingVoltage { get; set; }

		public decimal? InactiveLightingVoltage { get; set; }

		public bool IsShared { get; set; }

		public bool IsSharedIsVisible { get; }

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
				OnPropertyChanged(nameof(IsSaving));
				OnPropertyChanged(nameof(SaveToolbarItemText));
			}
		}

		public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

		public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

		public bool DeviceTypeIsReadOnly =>
			IsReadOnly || _moduleProductType.IsFixedDevice(_inlineDosingEnabled, _device.ParticleDevice);

		public AsyncCommand SaveCommand { get; }

		public AsyncCommand SelectMotorControlCommand { get; }

		public List<HeAndersonPumpHeadViewModel> HeAndersonPumpHeads { get; private set; }

		public HeAndersonPumpHeadViewModel SelectedHeAndersonPumpHead
		{
			get => _selectedHeAndersonPumpHead;
			set
			{
				if (ReferenceEquals(_selectedHeAndersonPumpHead, value))
				{
					return;
				}

				_selectedHeAndersonPumpHead = value;
				OnPropertyChanged(nameof(SelectedHeAndersonPumpHead));
				// Picking a head or a dial recomputes the max flow once both hold values.
				CalculatedMaxGallonsPerHour();
			}
		}

		public List<HeAndersonDialPositionViewModel> HeAndersonDialPositions { get; private set; }

		public HeAndersonDialPositionViewModel SelectedHeAndersonDialPosition
		{
			get => _selectedHeAndersonDialPosition;
			set
			{
				if (ReferenceEquals(_selectedHeAndersonDialPosition, value))
				{
					return;
				}

				_selectedHeAndersonDialPosition = value;
				OnPropertyChanged(nameof(SelectedHeAndersonDialPosition));
				CalculatedMaxGallonsPerHour();
			}
		}

		#endregion

		#region When Properties Change

		/// <summary>
		/// Voltage inputs show only for analog lighting types; saveDevice sends null voltages
		/// whenever they are hidden.
		/// </summary>
		private void refreshLightingVoltageIsVisible(DeviceType deviceType)
		{
			LightingVoltageIsVisible = deviceType.IsAnalogLighting();
		}

		#endregion

		#region Commands

		private async Task selectMotorControl()
		{
			await _pageFactory.PushMotorControlDetailsPage(_motorControlModule);
		}

		#endregion

		#region Retrieve data

		/// <summary>
		/// Builds the type picker's description strings from the device's own available types or,
		/// when that set is empty, from the module's. The out parameter returns the device's
		/// current type description so the caller can find its index.
		/// </summary>
		private static IList<string> getDeviceTypes(
			ModuleResponse module,
			DeviceResponse device,
			out string deviceTypeDescription)
		{
			var availableDeviceTypes = device.GetAvailableDeviceTypes();
			if (!availableDeviceTypes.Any())
			{
				availableDeviceTypes = module.GetAvailableDeviceTypes();
			}

			var deviceTypeDescriptions = availableDeviceTypes
				.Select(t => t.ToDescription())
				.ToList();

			deviceTypeDescription = device.DeviceType.ToDescription();

			// Handle unrecognized device type
			// The available device list will not include our device's type if it is unrecognized so add it
			if (!deviceTypeDescriptions.Contains(deviceTypeDescription))
			{
				deviceTypeDescriptions.Add(deviceTypeDescription);
			}

			return deviceTypeDescriptions;
		}

		/// <summary>
		/// Finds the first module on the selected controller whose motor control opens or closes
		/// this device. Returns null when there is no controller, no module list or no match.
		/// </summary>
		private ModuleResponse getMotorControlModule()
		{
			var modules = _applicationService.SelectedController?.Modules;

			return modules?.FirstOrDefault(c =>
				c.MotorControl != null &&
				(c.MotorControl.OpenDeviceId == _device.Guid ||
				c.MotorControl.CloseDeviceId == _device.Guid));
		}

		/// <summary>
		/// Builds both picker lists with a "(None)" entry at index 0 and selects the entries that
		/// match the device's stored values.
		/// </summary>
		private void initializeHeAndersonFields()
		{
			HeAndersonPumpHeads = new List<HeAndersonPumpHeadViewModel>
			{
				new HeAndersonPumpHeadViewModel("(None)", null),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5100.ToString(), HeAndersonPumpHead.Head5100),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5200.ToString(), HeAndersonPumpHead.Head5200),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5300.ToString(), HeAndersonPumpHead.Head5300),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5600.ToString(), HeAndersonPumpHead.Head5600),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5700.ToString(), HeAndersonPumpHead.Head5700),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5400.ToString(), HeAndersonPumpHead.Head5400),
				new HeAndersonPumpHeadViewModel(HeAndersonPumpHead.Head5500.ToString(), HeAndersonPumpHead.Head5500),
			};

			// A device with no stored pump head matches the "(None)" entry directly, since its
			// null equals that entry's null; the fallback covers a stored head that is not in the
			// list.
			SelectedHeAndersonPumpHead = HeAndersonPumpHeads
				.FirstOrDefault(d => d.PumpHead == _device.HeAndersonPumpHead);

			if (SelectedHeAndersonPumpHead == null)
			{
				SelectedHeAndersonPumpHead = HeAndersonPumpHeads[0];
			}

			HeAndersonDialPositions = new List<HeAndersonDialPositionViewModel>
			{
				new HeAndersonDialPositionViewModel("(None)", null),
				new HeAndersonDialPositionViewModel("1", 1),
				new HeAndersonDialPositionViewModel("2", 2),
				new HeAndersonDialPositionViewModel("3", 3),
				new HeAndersonDialPositionViewModel("4", 4),
				new HeAndersonDialPositionViewModel("5", 5),
				new HeAndersonDialPositionViewModel("6", 6),
				new HeAndersonDialPositionViewModel("7", 7),
				new HeAndersonDialPositionViewModel("8", 8),
				new HeAndersonDialPositionViewModel("9", 9),
				new HeAndersonDialPositionViewModel("10", 10),
			};

			// Both sides are lifted to int? so the comparison is numeric. A null stored position
			// matches "(None)", and a position outside 1 to 10 falls back to it.
			SelectedHeAndersonDialPosition = HeAndersonDialPositions
				.FirstOrDefault(d => (int?)d.DialPosition == (int?)_device.HeAndersonDialPosition);

			if (SelectedHeAndersonDialPosition == null)
			{
				SelectedHeAndersonDialPosition = HeAndersonDialPositions[0];
			}
		}

		private void refreshMotorControl()
		{
			_motorControlModule = getMotorControlModule();
			MotorControlName = _motorControlModule?.Name;
		}

		#endregion

		#region Save

		/// <summary>
		/// Returns at once while a save is in flight, so repeated taps send one update.
		/// </summary>
		private async Task saveDevice()
		{
			if (_isSaving)
			{
				return;
			}

			try
			{
				// These stay null unless the type is an inline dosing pump with a numeric max
				// flow, so other types save no flow, head or dial.
				decimal? maxGallonsPerHour = null;
				byte? dialPosition = null;
				HeAndersonPumpHead? pumpHead = null;

				if (IsDosingPumpInlineModule &&
					decimal.TryParse(_maxGallonsPerHour, out var parsedMaxGallonsPerHour))
				{
					// A flow of 1000 or more is rejected; 999.99 passes.
					if (parsedMaxGallonsPerHour >= 1000)
					{
						await _alertHandler.DisplayAlert(ErrorMessages.MaxPumpFlowTooLarge);
						return;
					}

					dialPosition = SelectedHeAndersonDialPosition?.DialPosition;
					pumpHead = SelectedHeAndersonPumpHead?.PumpHead;

					// Head and dial must be chosen together or both left at "(None)"; one without
					// the other is rejected.
					if ((!dialPosition.HasValue && pumpHead.HasValue) ||
						(dialPosition.HasValue && !pumpHead.HasValue))
					{
						await _alertHandler.DisplayAlert(ErrorMessages.HeAndersonPumpHeadAndDialPositionRequired);
						return;
					}

					maxGallonsPerHour = parsedMaxGallonsPerHour;
				}
				else if (IsDosingPumpInlineModule && !string.IsNullOrWhiteSpace(_maxGallonsPerHour))
				{
					await _alertHandler.DisplayAlert(new FormatException("Max flow must be a number."));
					return;
				}

				// Set only after validation, so the early returns above never leave the toolbar
				// showing "Saving...".
				IsSaving = true;

				// Lighting voltages are sent only when the selected type shows them; otherwise
				// null is sent.
				var updatedDevice = new Device
				{
					ModuleId = _moduleId,
					ParticleDevice = _device.ParticleDevice,
					Name = _name,
					DeviceType = SelectedDeviceType,
					MaxGallonsPerHour = maxGallonsPerHour,
					SolutionType = SelectedSolutionType,
					MinimumLightingVoltage = LightingVoltageIsVisible ? MinimumLightingVoltage : null,
					InactiveLightingVoltage = LightingVoltageIsVisible ? InactiveLightingVoltage : null,
					IsShared = IsShared,
					HeAndersonDialPosition = dialPosition,
					HeAndersonPumpHead = pumpHead,
				};

				// If this is a shared controller we need to use the Container's Device Id
				var controllerDeviceId = _applicationService.SelectedController.GetControllerDeviceId(_moduleContainerGuid);

				await _rulesUpdateService.UpdateDevice(_device.Guid, updatedDevice, controllerDeviceId);

				// The loaded device changes only after UpdateDevice returns. If UpdateDevice
				// throws, the catch shows the error and the local copy keeps its old values.
				_device.Name = _name;
				_device.DeviceType = SelectedDeviceType;
				_device.MaxGallonsPerHour = maxGallonsPerHour;
				_device.HeAndersonDialPosition = dialPosition;
				_device.HeAndersonPumpHead = pumpHead;
				_device.SolutionType = SelectedSolutionType;
				_device.MinimumLightingVoltage = updatedDevice.MinimumLightingVoltage;
				_device.InactiveLightingVoltage = updatedDevice.InactiveLightingVoltage;
				_device.IsShared = IsShared;

				_applicationService.SendMessage<DeviceDetailsViewModel>(this, "CurrentControllerUpdated");
				await _navigation.PopAsync();
			}
			catch (Exception ex)
			{
				await _alertHandler.DisplayAlert(ex);
			}

			// Reached both after success and after a caught failure, so the toolbar text is
			// restored either way.
			IsSaving = false;
		}
		#endregion

		/// <summary>
		/// Rewrites the max flow text only when the type is an inline dosing pump, both a head and
		/// a dial have values, and the head reports a maximum. Otherwise it leaves the text as is.
		/// </summary>
		private void CalculatedMaxGallonsPerHour()
		{
			if (!IsDosingPumpInlineModule)
			{
				return;
			}

			if (SelectedHeAndersonDialPosition == null || !SelectedHeAndersonDialPosition.DialPosition.HasValue)
			{
				return;
			}

			if (SelectedHeAndersonPumpHead == null || !SelectedHeAndersonPumpHead.PumpHead.HasValue)
			{
				return;
			}

			var maxGallonsPerHour = SelectedHeAndersonPumpHead.PumpHead.Value.GetMaxGallonsPerHour();
			if (maxGallonsPerHour == null)
			{
				return;
			}

			// The dial scales the head's maximum in tenths: a head maximum of 20 at dial 5 gives
			// 20 * 5 / 10 = 10, shown as "10.00".
			var calculated = maxGallonsPerHour.Value *
				 SelectedHeAndersonDialPosition.DialPosition.Value / 10m;

			// Written to the field rather than through the setter, because the setter would reset
			// the head and dial just used for the calculation.
			_maxGallonsPerHour = $"{calculated:F2}";
			OnPropertyChanged(nameof(MaxGallonsPerHour));
		}
	}

	/// <summary>
	/// A dial picker item: the label shown and the position, which is null for the "(None)" entry.
	/// </summary>
	public class HeAndersonDialPositionViewModel : BaseViewModel
	{
		public string Label { get; private set; }
		public byte? DialPosition { get; private set; }

		public HeAndersonDialPositionViewModel(string label, byte? value)
		{
			Label = label;
			DialPosition = value;
		}

		public override string ToString()
		{
			return Label;
		}
	}

	/// <summary>
	/// A pump head picker item; ToString returns the label, so anything that shows the item as text
	/// displays "(None)" or the head's enum name.
	/// </summary>
	public class HeAndersonPumpHeadViewModel : BaseViewModel
	{
		public string Label { get; private set; }
		public HeAndersonPumpHead? PumpHead { get; private set; }

		public HeAndersonPumpHeadViewModel(string label, HeAndersonPumpHead? value)
		{
			Label = label;
			PumpHead = value;
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
