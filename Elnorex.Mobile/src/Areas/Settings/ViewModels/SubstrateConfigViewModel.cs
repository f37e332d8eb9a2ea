/*
 * Backs a settings screen that edits the substrate (grow medium and soil EC type) of a module, or
 * of one of its sensors, for three controller families: Teros12, precision irrigation (PIC) and
 * EC5-equipped controllers. The constructor builds picker lists from enum metadata and seeds each
 * selection from the sensor's saved value, then the module's, then a per-family default. Derived
 * view models call SaveSubstrateConfig, which maps picker text back to enum values. When the
 * chosen value needs newer firmware than the selected controller reports, it asks the user and may
 * push a firmware update through the cloud API before reporting success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using ModuleResponse = Elnorex.Services.CloudApi.Models.ModuleResponse;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
	internal class SubstrateConfigViewModel : DeletableView
	{
		#region Private Variables

		/// <summary>
		/// Product id sent with firmware update requests; the version constants that follow are
		/// thresholds chosen between in getRequiredFirmwareVersion.
		/// </summary>
		private const int _irrigationControllerProductId = 10892;
		private const int _substrateConfigFirmwareVersion = 249;
		private const int _picAllOtherSubstrateFirmwareVersion = 276;
		private const int _perProbeSubstrateConfigFirmwareVersion = 283;
		private const int _minimumEspFirmwareVersion = 300;
		private const int _espSubstrateConfigFirmwareVersion = 400;

		private readonly ModuleResponse _module;
		private readonly SensorResponse _sensor;
		/// <summary>
		/// True when a sensor was passed in, so only that probe is configured rather than the whole
		/// module.
		/// </summary>
		private readonly bool _isSensorConfig;
		private readonly IApplicationService _applicationService;
		private readonly ICloudApiClient _cloudApiClient;
		private readonly IAlertHandler _alertHandler;
		/// <summary>
		/// Pickers show only Description text, so selections are mapped back to enum ids by
		/// matching Description against these arrays.
		/// </summary>
		private readonly EnumDetails[] _allGrowMediums;
		private readonly EnumDetails[] _allPicGrowMediums;
		private readonly EnumDetails[] _allSoilEcTypes;

		private string _selectedTeros12GrowMedium;
		private string _selectedTeros12SoilTypeEc;
		private string _selectedPicGrowMedium;
		private string _selectedMedium;

		#endregion

		#region Generic Properties

		public string[] AllGrowMediumDescriptions => _allGrowMediums.Select(gm => gm.Description).ToArray();
		public string[] AllPicGrowMediumDescriptions => _allPicGrowMediums.Select(gm => gm.Description).ToArray();
		public string[] AllSoilECsDescriptions => _allSoilEcTypes.Select(st => st.Description).ToArray();

		/// <summary>
		/// All family flags exclude aggregate modules; the sensor-kind flags are false when no
		/// sensor was given.
		/// </summary>
		public bool MediumIsVisible => _module.ProductType.IsIrrigationControllerWithEc5() && !_module.IsAggregate;
		public bool IsTeros12 => _module.ProductType.IsIrrigationControllerTeros12() && !_module.IsAggregate;
		public bool IsTeros12GrowMedium => IsTeros12 && _sensor?.ParticleSensor.IsSoilMoistureSensor() == true;
		public bool IsTeros12EcType => IsTeros12 && _sensor?.ParticleSensor.IsSoilEcSensor() == true;
		public bool IsPIC => _module.ProductType.IsPrecisionIrrigationController() && !_module.IsAggregate;
		public bool IsPicGrowMedium => IsPIC && _sensor?.ParticleSensor.IsSoilMoistureSensor() == true;

		public string SelectedMedium
		{
			get => _selectedMedium;
			set
			{
				if (_selectedMedium == value)
					return;
				_selectedMedium = value;
				OnPropertyChanged();
			}
		}

		public string SelectedTeros12GrowMedium
		{
			get => _selectedTeros12GrowMedium;
			set
			{
				if (_selectedTeros12GrowMedium == value)
					return;
				_selectedTeros12GrowMedium = value;
				OnPropertyChanged();
			}
		}

		public string SelectedTeros12SoilTypeEC
		{
			get => _selectedTeros12SoilTypeEc;
			set
			{
				if (_selectedTeros12SoilTypeEc == value)
					return;
				_selectedTeros12SoilTypeEc = value;
				OnPropertyChanged();
			}
		}

		public string SelectedPicGrowMedium
		{
			get => _selectedPicGrowMedium;
			set
			{
				if (_selectedPicGrowMedium == value)
					return;
				_selectedPicGrowMedium = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// EC5 picker options; "Other" is appended only when the saved module medium is Other, so
		/// index 2 may not exist.
		/// </summary>
		public List<string> Mediums { get; } = new List<string> { "Soil", "Rockwool" };

		#endregion

		#region Constructor

		protected SubstrateConfigViewModel(ModuleResponse module, IApplicationService applicationService, ICloudApiClient cloudApiClient, IAlertHandler alertHandler, SensorResponse sensor = null)
		{
			_module = module;
			_sensor = sensor;
			_isSensorConfig = sensor != null;
			_applicationService = applicationService;
			_cloudApiClient = cloudApiClient;
			_alertHandler = alertHandler;
			_allGrowMediums = getGrowMediumDetails(GrowMediumExtensions.GetDictionary());
			_allPicGrowMediums = getGrowMediumDetails(GrowMediumExtensions.GetDictionaryForPic());
			_allSoilEcTypes = getAllSoilEcTypes();
			// These defaults go through the setters and raise change notifications;
			// setSelectedMedium overrides them only when it finds a saved value.
			SelectedTeros12GrowMedium = _allGrowMediums.FirstOrDefault()?.Description;
			SelectedPicGrowMedium = _allPicGrowMediums.FirstOrDefault()?.Description;
			SelectedTeros12SoilTypeEC = _allSoilEcTypes?.FirstOrDefault()?.Description;
			setSelectedMedium(module, sensor);
		}

		#endregion

		#region Public Methods

		protected async Task<bool> FirmwareCheckFailed(int minimumVersionRequired)
		{
			// A missing controller gives version 0, which never fails the check. The method
			// returns true only when the version is known, below the minimum, and the user
			// declines the prompt.
			var firmwareVersion = _applicationService.SelectedController?.FirmwareVersion ?? 0;
			return firmwareVersion != 0 && firmwareVersion < minimumVersionRequired && !await _alertHandler.Confirm(DialogPrompts.FeatureRequiresUpdate);
		}

		protected async Task<SaveSubstrateConfigResult> SaveSubstrateConfig()
		{
			var currentFirmwareVersion = _applicationService.SelectedController?.FirmwareVersion;
			var controllerFirmwareOptions = _applicationService.SelectedController?.FirmwareOptions;
			// Unknown firmware options count as supporting per-probe config, so a prompt is never
			// triggered on that ground alone.
			var perProbeSubstrateUpdate = controllerFirmwareOptions == null || controllerFirmwareOptions.Value.PerProbeSubstrateConfig;
			var result = new SaveSubstrateConfigResult();

			if (IsTeros12)
			{
				assignTeros12SubstrateFields(result);
				// An unset field counts as the Teros12 default. For example, a module-level
				// Teros12 save at version 240 with Soil selected needs 249 or later and prompts;
				// keeping both defaults never prompts.
				var growMedium = result.SelectedGrowMedium ?? GrowMedium.Teros12;
				var soilType = result.SelectedSoilEcType ?? SoilECType.Teros12;
				if ((growMedium != GrowMedium.Teros12 || soilType != SoilECType.Teros12) && (currentFirmwareVersion < _substrateConfigFirmwareVersion || _isSensorConfig && !perProbeSubstrateUpdate) &&
					!await promptForFirmwareUpdate(currentFirmwareVersion, result))
				{
					return result;
				}
			}
			else if (IsPIC)
			{
				assignPicSubstrateFields(result);
				// PIC treats Rockwool as the default. A prompt is needed only when another medium
				// is chosen and either the known options lack TDR calibrations or a per-probe save
				// lacks per-probe support.
				if ((result.SelectedGrowMedium ?? GrowMedium.Rockwool) != GrowMedium.Rockwool && (controllerFirmwareOptions != null && !controllerFirmwareOptions.Value.TdrSubstrateCalibrations || _isSensorConfig && !perProbeSubstrateUpdate) &&
					!await promptForFirmwareUpdate(currentFirmwareVersion, result))
				{
					return result;
				}
			}
			else
			{
				result.SelectedGrowMedium = getSelectedEc5GrowMedium();
				result.SelectedSoilEcType = SoilECType.None;
			}
			// Reached on a normal save or after a successful firmware request; a declined or
			// failed update returns early with Success still false.
			result.Success = true;
			return result;
		}

		private void assignPicSubstrateFields(SaveSubstrateConfigResult result)
		{
			// A per-sensor save sets the medium only for soil moisture sensors, and a module-level
			// save always sets it.
			if (!_isSensorConfig || IsPicGrowMedium)
			{
				var growMedium = _allPicGrowMediums.FirstOrDefault(g => g.Description == SelectedPicGrowMedium);
				if (growMedium != null)
					result.SelectedGrowMedium = (GrowMedium)growMedium.Id;
			}
			// A module-level PIC save always clears the soil EC type to No; a per-sensor save
			// leaves it unset.
			if (!_isSensorConfig)
				result.SelectedSoilEcType = SoilECType.No;
		}

		private void assignTeros12SubstrateFields(SaveSubstrateConfigResult result)
		{
			// For a per-sensor save, only the field matching the sensor's kind is filled, so the
			// other stays null and is read as the Teros12 default in SaveSubstrateConfig.
			if (!_isSensorConfig || IsTeros12GrowMedium)
			{
				var growMedium = _allGrowMediums.FirstOrDefault(g => g.Description == SelectedTeros12GrowMedium);
				if (growMedium != null)
					result.SelectedGrowMedium = (GrowMedium)growMedium.Id;
			}
			if (!_isSensorConfig || IsTeros12EcType)
			{
				var soilEcType = _allSoilEcTypes.FirstOrDefault(g => g.Description == SelectedTeros12SoilTypeEC);
				if (soilEcType != null)
					result.SelectedSoilEcType = (SoilECType)soilEcType.Id;
			}
		}

		#endregion

		#region Private Methods

		private bool getRequiredFirmwareVersion(int? currentFirmwareVersion)
		{
			// Returns whether an update is needed, not a version. A null version compares false
			// against both thresholds and falls through to the final branch, so it also yields
			// false.
			if (currentFirmwareVersion == 0)
				return false;
			int requestedFirmwareVersion;
			// Example: at 260 a per-sensor save needs 283 (true), a PIC module save needs 276
			// (true), and any other save needs 249 (false). At 350 the target is 400 (true), and
			// at 450 no update is requested.
			if (currentFirmwareVersion < _minimumEspFirmwareVersion)
			{
				if (_isSensorConfig)
					requestedFirmwareVersion = _perProbeSubstrateConfigFirmwareVersion;
				else if (IsPIC)
					requestedFirmwareVersion = _picAllOtherSubstrateFirmwareVersion;
				else
					requestedFirmwareVersion = _substrateConfigFirmwareVersion;
			}
			else if (currentFirmwareVersion < _espSubstrateConfigFirmwareVersion)
			{
				requestedFirmwareVersion = _espSubstrateConfigFirmwareVersion;
			}
			else
			{
				return false;
			}

			return currentFirmwareVersion < requestedFirmwareVersion;
		}

		private static EnumDetails[] getAllSoilEcTypes()
		{
			var enumValues = Enum.GetValues(typeof(SoilECType));
			var enumList = new List<EnumDetails>();
			foreach (SoilECType se in enumValues)
			{
				enumList.Add(new EnumDetails(se));
			}

			// Id 0 is dropped so the "no value" member never appears in the picker; the rest
			// follow SortId rather than declaration order.
			var orderedSoilTypes = enumList.Where(s => s.Id != 0).OrderBy(s => s.SortId);
			return orderedSoilTypes.ToArray();
		}

		private static EnumDetails[] getGrowMediumDetails(Dictionary<int, string> growMediums)
		{
			// Name holds the enum member name used for matching saved values in setSelectedMedium;
			// Description holds the dictionary text shown to the user.
			var growMediumList = growMediums.Select(m => new EnumDetails(m.Key, ((GrowMedium)m.Key).ToString(), m.Value));
			return growMediumList.ToArray();
		}

		private GrowMedium getSelectedEc5GrowMedium()
		{
			if (!_module.ProductType.IsIrrigationControllerWithEc5())
				return GrowMedium.None;
			// Compares by string against Mediums, so any unmatched or null selection maps to None.
			if (_selectedMedium == Mediums[0])
				return GrowMedium.Soil;
			if (_selectedMedium == Mediums[1])
				return GrowMedium.Rockwool;
			if (Mediums.Count >= 3 && _selectedMedium == Mediums[2])
				return GrowMedium.Other;

			return GrowMedium.None;
		}

		private void setSelectedMedium(ModuleResponse module, SensorResponse sensor)
		{
			// The sensor's own medium wins unless it is null or None, in which case the module's
			// is used.
			var setMedium = sensor?.GrowMedium;
			if (setMedium == null || setMedium == GrowMedium.None)
				setMedium = module?.GrowMedium;
			if (IsTeros12)
			{
				// Matches by enum member name; a missing or id-0 match falls back to the Teros12
				// entry, leaving the constructor default only if that entry is absent too.
				var medium = _allGrowMediums.FirstOrDefault(g => g.Name == setMedium?.ToString());
				if (medium == null || medium.Id == 0)
					medium = _allGrowMediums.FirstOrDefault(g => g.Name == GrowMedium.Teros12.ToString());
				if (medium != null)
					SelectedTeros12GrowMedium = medium.Description;

				// Soil EC follows the same order: sensor value, then module value when the
				// sensor's is 0, then the Teros12 entry.
				var soilEcType = sensor?.SoilEcType ?? 0;
				if (soilEcType == 0)
					soilEcType = module?.SoilECType ?? 0;
				var soil = _allSoilEcTypes.FirstOrDefault(g => g.Name ==  soilEcType.ToString());
				if (soil == null || soil.Id == 0)
					soil = _allSoilEcTypes.FirstOrDefault(g => g.Name == SoilECType.Teros12.ToString());
				if (soil != null)
					SelectedTeros12SoilTypeEC = soil.Description;
			}
			else if (IsPIC)
			{
				var setPicMedium = _allPicGrowMediums.FirstOrDefault(g => g.Name == setMedium?.ToString());
				if (setPicMedium == null || setPicMedium.Id == 0)
					setPicMedium = _allPicGrowMediums.FirstOrDefault(g => g.Name == GrowMedium.Rockwool.ToString());
				if (setPicMedium != null)
					SelectedPicGrowMedium = setPicMedium.Description;
			}
			else
			{
				// EC5 selection reads only the module's medium, never the sensor's, and writes the
				// field directly without a change notification.
				if (!module.ProductType.IsIrrigationControllerWithEc5())
					return;
				if (module.GrowMedium == null)
					return;

				// Any other medium leaves the EC5 selection null, which getSelectedEc5GrowMedium
				// turns into None.
				switch (module.GrowMedium.Value)
				{
					case GrowMedium.Soil:
						_selectedMedium = Mediums[0];
						break;
					case GrowMedium.Rockwool:
						_selectedMedium = Mediums[1];
						break;
					case GrowMedium.Other:
						// Added before indexing so that Mediums[2] exists; the list grows only
						// during construction.
						Mediums.Add("Other");
						_selectedMedium = Mediums[2];
						break;
				}
			}
		}

		private async Task<bool> promptForFirmwareUpdate(int? currentFirmwareVersion, SaveSubstrateConfigResult result)
		{
			// When no update is required, a version of 999 still asks for confirmation, and
			// declining stops the save; any other version returns true with no prompt.
			if (getRequiredFirmwareVersion(currentFirmwareVersion))
			{
				if (!await _alertHandler.Confirm(DialogPrompts.ApplyFirmwareUpdate))
					return false;
				var deviceId = _applicationService.SelectedController.DeviceId;
				var productId = $"{_irrigationControllerProductId}";
				try
				{
					// Any exception from the request shows an error and stops the save with
					// SkipConfigUpdate left unset.
					await _cloudApiClient.PutControllerFirmware(deviceId, productId, "latest");
				}
				catch (Exception)
				{
					await _alertHandler.DisplayAlert(ErrorMessages.FirmwareUpdateFailed);
					return false;
				}
				// Updates the cached options locally so later checks in this session treat the
				// controller as already supporting these features.
				_applicationService.SelectedController.FirmwareOptions.TdrSubstrateCalibrations = true;
				_applicationService.SelectedController.FirmwareOptions.PerProbeSubstrateConfig = true;
				// Tells the caller not to send the substrate settings now, though the save still
				// reports success.
				result.SkipConfigUpdate = true;
			}
			else if (currentFirmwareVersion == 999 && !await _alertHandler.Confirm(DialogPrompts.FeatureRequiresUpdate))
				return false;
			// True lets the caller continue: either no update was needed or the update request was
			// accepted.
			return true;
		}

		#endregion
	}
}
