/*
 * Backs the dashboard settings page, where each picker binds to a list of unit or option texts and
 * a selected index. The constructor finds the text of each value the application service currently
 * holds in its list and keeps that index. Save maps the indices back to values, writes them to the
 * service, sends "RefreshCurrentController" and pops the page. Reading LightLevelUnits also fills
 * _lightLevelUnits, which Save indexes, so the constructor's read must come before any save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.ControllerList.Models;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
	public class OrgDashboardSettingsViewModel : BaseViewModel
	{
		private readonly IApplicationService _applicationService;
		private readonly INavigation _navigation;
		private readonly IAlertHandler _alertHandler;
		/// <summary>
		/// These initial indices are overwritten by the constructor, which stores -1 for any value
		/// whose text is not in its list.
		/// </summary>
		private int _selectedTemperatureUnitIndex = 0;
		private int _selectedVpdUnitIndex = 0;
		private int _selectedTdsUnitIndex = 0;
		private int _selectedLightLevelUnitIndex = 2;
		private int _selectedOrgDashboardFilterIndex = 0;
		private int _selectedOrgDashboardGroupByIndex = 0;
		/// <summary>
		/// Filled as a side effect of each read of LightLevelUnits; its positions match that list's
		/// text entries.
		/// </summary>
		private UnitOfMeasure[] _lightLevelUnits;
		private bool _isSaving;

		/// <summary>
		/// The list properties build new arrays on every read, and their order fixes what each
		/// index means, e.g. index 1 of TemperatureUnits is Celcius.
		/// </summary>
		public IList<string> TemperatureUnits => new[] { UnitOfMeasure.Fahrenheit.ToString(), UnitOfMeasure.Celcius.ToString() };
		public IList<string> VpdUnits => new[] { UnitOfMeasure.Kilopascal.ToString(), UnitOfMeasure.Millibar.ToString() };
		public IList<string> TdsUnits => new[] { UnitOfMeasure.PartsPerMillion.ToDescription(DataPointMetric.Tds), UnitOfMeasure.Siemens.ToDescription(DataPointMetric.Tds) };
		public IList<string> LightLevelUnits { get { return getLightLevelUnits(); } }
		public IList<string> OrgDashboardFilters => SensorTypeFilterExtensions.GetDescriptions();
		public IList<string> OrgDashboardGroupByDescriptions => OrgDashboardGroupByExtensions.GetDescriptions();

		public int SelectedTemperatureUnitIndex
		{
			get => _selectedTemperatureUnitIndex;
			set
			{
				if (_selectedTemperatureUnitIndex == value)
				{
					return;
				}

				_selectedTemperatureUnitIndex = value;
				OnPropertyChanged(nameof(SelectedTemperatureUnitIndex));
			}
		}

		public int SelectedVpdUnitIndex
		{
			get => _selectedVpdUnitIndex;
			set
			{
				if (_selectedVpdUnitIndex == value)
				{
					return;
				}

				_selectedVpdUnitIndex = value;
				OnPropertyChanged(nameof(SelectedVpdUnitIndex));
			}
		}

		public int SelectedTdsUnitIndex
		{
			get => _selectedTdsUnitIndex;
			set
			{
				if (_selectedTdsUnitIndex == value)
				{
					return;
				}

				_selectedTdsUnitIndex = value;
				OnPropertyChanged(nameof(SelectedTdsUnitIndex));
			}
		}

		public int SelectedLightLevelUnitIndex
		{
			get => _selectedLightLevelUnitIndex;
			set
			{
				if (_selectedLightLevelUnitIndex == value)
				{
					return;
				}

				_selectedLightLevelUnitIndex = value;
				OnPropertyChanged(nameof(SelectedLightLevelUnitIndex));
			}
		}

		public int SelectedOrgDashboardFilterIndex
		{
			get => _selectedOrgDashboardFilterIndex;
			set
			{
				if (_selectedOrgDashboardFilterIndex != value)
				{
					_selectedOrgDashboardFilterIndex = value;
					OnPropertyChanged(nameof(SelectedOrgDashboardFilterIndex));
				}
			}
		}

		public int SelectedOrgDashboardGroupByIndex
		{
			get => _selectedOrgDashboardGroupByIndex;
			set
			{
				if (_selectedOrgDashboardGroupByIndex != value)
				{
					_selectedOrgDashboardGroupByIndex = value;
					OnPropertyChanged(nameof(SelectedOrgDashboardGroupByIndex));
				}
			}
		}

		public bool IsSaving
		{
			get => _isSaving;
			set
			{
				if (value == _isSaving)
				{
					return;
				}

				_isSaving = value;
				OnPropertyChanged(nameof(IsSaving));
			}
		}

		public AsyncCommand SaveCommand { get; private set; }

		public OrgDashboardSettingsViewModel(IApplicationService applicationService, INavigation navigation, IAlertHandler alertHandler)
		{
			_applicationService = applicationService;
			_navigation = navigation;
			_alertHandler = alertHandler;
			// IndexOf gives -1 when the text is absent. With no service supplied, the
			// null-conditional chain gives null text, which also yields -1.
			_selectedTemperatureUnitIndex = TemperatureUnits.IndexOf(_applicationService?.TemperatureUnitOfMeasure.ToString());
			_selectedVpdUnitIndex = VpdUnits.IndexOf(applicationService?.VpdUnitOfMeasure.ToString());
			_selectedTdsUnitIndex = TdsUnits.IndexOf(_applicationService?.TdsUnitOfMeasure.ToDescription(DataPointMetric.Tds));
			// Reading LightLevelUnits here also fills _lightLevelUnits for Save.
			_selectedLightLevelUnitIndex = LightLevelUnits.IndexOf(_applicationService?.LightLevelUnitOfMeasure.ToDescription(DataPointMetric.Light));
			_selectedOrgDashboardFilterIndex = OrgDashboardFilters.IndexOf(_applicationService?.OrgDashboardFilter.ToDescription());
			_selectedOrgDashboardGroupByIndex = OrgDashboardGroupByDescriptions.IndexOf(_applicationService?.OrgDashboardGroupBy.ToDescription());

			SaveCommand = new AsyncCommand(Save);
		}

		/// <summary>
		/// Builds the fixed order of light units, caches the enum values and returns their
		/// light-metric descriptions in the same positions.
		/// </summary>
		private string[] getLightLevelUnits()
		{
			_lightLevelUnits = new[]
			{
				UnitOfMeasure.PercentOfSun,
				UnitOfMeasure.Watts,
				UnitOfMeasure.WattsPerSquareMeter,
				UnitOfMeasure.WattsPerSquareFoot,
				UnitOfMeasure.MicromolesPerSquareMeterSecond,
				UnitOfMeasure.MicromolesPerSquareFootSecond,
				UnitOfMeasure.MicromolesPerSquareMeterDay,
				UnitOfMeasure.MicromolesPerSquareFootDay,
				UnitOfMeasure.Lumen,
				UnitOfMeasure.Lux,
				UnitOfMeasure.Foot
			};

			return _lightLevelUnits.Select(u => u.ToDescription(DataPointMetric.Light)).ToArray();
		}

		private async System.Threading.Tasks.Task Save()
		{
			// Keeps a second save from starting while one is still awaiting navigation.
			if (_isSaving)
			{
				return;
			}

			IsSaving = true;

			try
			{
				// Temperature and VPD texts are plain enum names, so Enum.Parse turns the selected
				// entry straight back into a value.
				_applicationService.TemperatureUnitOfMeasure = (UnitOfMeasure)Enum.Parse(typeof(UnitOfMeasure), TemperatureUnits[_selectedTemperatureUnitIndex]);
				_applicationService.VpdUnitOfMeasure = (UnitOfMeasure)Enum.Parse(typeof(UnitOfMeasure), VpdUnits[_selectedVpdUnitIndex]);
				// Relies on the TdsUnits order: index 0 is parts per million and any other index
				// is Siemens.
				_applicationService.TdsUnitOfMeasure = _selectedTdsUnitIndex == 0 ? UnitOfMeasure.PartsPerMillion : UnitOfMeasure.Siemens;

				// Index -1 means the stored light unit had no entry in the list, so the stored
				// setting is left as it is.
				if (_selectedLightLevelUnitIndex != -1)
				{
					_applicationService.LightLevelUnitOfMeasure = _lightLevelUnits[_selectedLightLevelUnitIndex];
				}

				// An out-of-range index or a text that maps to no value leaves the stored filter
				// unchanged; the group-by choice below follows the same rule.
				if (_selectedOrgDashboardFilterIndex >= 0 && _selectedOrgDashboardFilterIndex < OrgDashboardFilters.Count)
				{
					var selectedFilter = SensorTypeFilterExtensions.FromDescription(OrgDashboardFilters[_selectedOrgDashboardFilterIndex]);
					if (selectedFilter.HasValue)
					{
						_applicationService.OrgDashboardFilter = selectedFilter.Value;
					}
				}

				if (_selectedOrgDashboardGroupByIndex >= 0 && _selectedOrgDashboardGroupByIndex < OrgDashboardGroupByDescriptions.Count)
				{
					var selectedGroupBy = OrgDashboardGroupByExtensions.FromDescription(OrgDashboardGroupByDescriptions[_selectedOrgDashboardGroupByIndex]);
					if (selectedGroupBy.HasValue)
					{
						_applicationService.OrgDashboardGroupBy = selectedGroupBy.Value;
					}
				}

				// Announces the new settings to subscribers before the page closes.
				MessagingCenter.Send(this, "RefreshCurrentController");

				await _navigation.PopAsync();
			}
			catch (Exception e)
			{
				// A failure in the writes or in the pop is shown as an alert, and the page stays
				// open.
				await _alertHandler.DisplayAlert(e);
			}

			// Reached after success and after a handled failure alike, so the save command works
			// again.
			IsSaving = false;
		}
	}
}
