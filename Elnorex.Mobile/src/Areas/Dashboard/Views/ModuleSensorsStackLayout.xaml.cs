/*
 * Shows one module's sensors as rows in a list, one SensorReadingView per pair of particle sensor
 * and serial number. Work is driven by the view model's PropertyChanged event. On the first
 * "SensorReadings" change the rows are built from the readings, plus rows for configured sensors
 * that have no reading yet. Later changes update those same row objects in place. The list's
 * ItemsSource is assigned once, on the main thread and sorted by SortId, and tapping a row pushes
 * a SensorOverviewPage for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Elnorex.Mobile.Models;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Views
{
	[DesignTimeVisible(true)]
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ModuleSensorsStackLayout : StackLayout
	{
		private readonly ModuleSensorsViewModel _viewModel;
		private readonly INavigation _navigation;
		/// <summary>
		/// Stays null until the first SensorReadings change. Keying on the sensor type together
		/// with the serial number gives two sensors of the same type separate rows.
		/// </summary>
		private IDictionary<KeyValuePair<ParticleSensor, string>, SensorReadingView> _sensorReadingViews;

		public ModuleSensorsStackLayout(
			ModuleSensorsViewModel viewModel,
			DashboardViewModel dashboardViewModel,
			INavigation navigation)
		{
			_viewModel = viewModel;
			_navigation = navigation;
			BindingContext = _viewModel;
			
			InitializeComponent();

			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		public void OnAppearing()
		{
			SensorReadingsListView.ClearSelection();
		}

		private void createOrUpdateSensorReadingViews()
		{
			if (_sensorReadingViews == null)
			{
				// Readings flagged IsUninitializedRf are dropped. When several readings share a
				// key, only the last one in the sequence builds the row. A reading whose sensor
				// isn't found in the selected controller yields null and gets no row. A null
				// SensorReadings gives an empty dictionary.
				_sensorReadingViews = _viewModel.SensorReadings
					?.Where(sr => !sr.IsUninitializedRf)
					.GroupBy(c => new KeyValuePair<ParticleSensor, string>(c.ParticleSensor, c.SensorSerialNumber))
					.Select(c => new {Key = c.Key, Value = getSensorReadingView(c.Last())})
					.Where(c => c.Value != null).ToDictionary(c => c.Key, c => c.Value)
					?? new Dictionary<KeyValuePair<ParticleSensor, string>, SensorReadingView>();

				if (_viewModel.SensorReadingsUpdater != null
					&& _viewModel.SensorReadingsUpdater.Controllers != null)
				{
					// Placeholder rows are added only when exactly one module across all
					// controllers matches ModuleId. Each sensor also needs its pair listed in
					// ParticleSensors and no existing row.
					ModuleResponse[] modules = _viewModel.SensorReadingsUpdater.Controllers
						.Where(c => c.Modules != null)
						.SelectMany(c => c.Modules)
						.Where(m => m.Guid == _viewModel.ModuleId)
						.ToArray();

					if (modules.Length == 1 && modules[0]?.Sensors != null)
					{
						foreach (SensorResponse sensor in modules[0].Sensors)
						{
							var sensorKey = new KeyValuePair<ParticleSensor, string>(sensor.ParticleSensor, sensor.SerialNumber);
							if (!_sensorReadingViews.ContainsKey(sensorKey)
								&& (_viewModel?.ParticleSensors?.Any(a => a.Key == sensor.ParticleSensor && a.Value == sensor.SerialNumber)??false))
							{
								// With no reading, the row shows "--" and an empty chart, and it
								// starts disabled.
								SensorReadingView sensorReadingView = getSensorReadingView(sensor, null);

								if (sensorReadingView != null)
								{
									_sensorReadingViews[sensorKey] = sensorReadingView;
								}
							}
						}
					}
				}
			}
			else
			{
				// After the first build, only keys already in the dictionary are refreshed, so a
				// sensor that first appears later gets no row here.
				if (_viewModel.SensorReadings != null)
				{
					updateSensorReadingViews(_viewModel.SensorReadings);
				}
			}
		}

		private ObservableCollection<ChartDataPoint> getChartDataPoints(SensorReading sensorReading)
		{
			var key = new KeyValuePair<ParticleSensor, string>(sensorReading.ParticleSensor, sensorReading.SensorSerialNumber);
			// No history for this key gives an empty chart rather than an exception.
			if (!_viewModel.SensorReadingsHistory.ContainsKey(key))
			{
				return new ObservableCollection<ChartDataPoint>();
			}

			var readings = _viewModel.SensorReadingsHistory[key];
			// The same container variable is passed by ref to every point's conversion, so
			// whatever the helper stores in it carries from one point to the next. Values are
			// rounded to one decimal, for example 12.36 becomes 12.4.
			Container container = null;
			return new ObservableCollection<ChartDataPoint>(readings.Select(r => new ChartDataPoint(
				SensorReading.GetDateTimeInControllerTimezone(r.DateTime, _viewModel.SensorReadingsUpdater, _viewModel.SerialNumber, ref container),
				(double)Math.Round(r.ConvertedCurrentReading,1)
			)));
		}

		private static SensorResponse getSensor(SensorReading sensorReading)
		{
			// Looks up the sensor by SensorId across every module of the app's selected
			// controller, not only this view's module. A null Modules list returns null.
			var sensors = App.ApplicationService.SelectedController.Modules
				?.Where(m => m.Sensors != null)
				.SelectMany(m => m.Sensors);

			if (sensors == null)
			{
				return null;
			}

			return sensors.FirstOrDefault(s => s.Guid == sensorReading.SensorId);
		}

		private SensorReadingView getSensorReadingView(SensorReading sensorReading)
		{
			SensorResponse sensor = getSensor(sensorReading);

			return getSensorReadingView(sensor, sensorReading);
		}

		private SensorReadingView getSensorReadingView(SensorResponse sensor, SensorReading sensorReading)
		{
			if (sensor == null)
			{
				return null;
			}

			// Values from the reading win over the sensor's own config when present. Flowmeter
			// inputs still get a row, but it is hidden.
			return new SensorReadingView
			{
				SensorId = sensor.Guid,
				ParticleSensor = sensorReading?.ParticleSensor ?? sensor.ParticleSensor,
                CalibrationUnitOfMeasure = sensor?.CalibrationUnitOfMeasure,
                CalibrationDataPointMetric = sensor?.CalibrationDataPointMetric,
				Name = sensorReading?.SensorName ?? sensor.Name,
				ModuleSerialNumber = sensorReading?.ModuleSerialNumber,
				SensorSerialNumber = sensorReading?.SensorSerialNumber,
				FormattedReading = sensorReading?.FormattedReading ?? "--",
				DataPoints = sensorReading != null ? getChartDataPoints(sensorReading) : new ObservableCollection<ChartDataPoint>(),
				IsDisabled = sensorReading?.IsStale ?? true,
				IsVisible = sensor.UniversalInputType != UniversalInputType.FlowmeterType,
				SortId = sensor.SortId
			};
		}

		private void updateSensorReadingViews(IEnumerable<SensorReading> sensorReadings)
		{
			foreach (var sensorReading in sensorReadings)
			{
				var key = new KeyValuePair<ParticleSensor, string>(sensorReading.ParticleSensor, sensorReading.SensorSerialNumber);
				
				// Uninitialized RF readings leave the existing row untouched.
				if (_sensorReadingViews.ContainsKey(key)
				    && !sensorReading.IsUninitializedRf)
				{
					SensorReadingView sensorReadingView = _sensorReadingViews[key];

					sensorReadingView.Name = sensorReading.SensorName;
					sensorReadingView.ModuleSerialNumber = sensorReading.ModuleSerialNumber;
					sensorReadingView.SensorSerialNumber = sensorReading.SensorSerialNumber;
					sensorReadingView.DataPoints = getChartDataPoints(sensorReading);
					sensorReadingView.FormattedReading = sensorReading.FormattedReading;
					sensorReadingView.IsDisabled = sensorReading.IsStale;
				}
			}
		}

		private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName != "SensorReadings")
			{
				return;
			}

			createOrUpdateSensorReadingViews();

			// Once ItemsSource is set, later changes stop here, because the bound rows were
			// already updated in place above.
			if (_sensorReadingViews == null
				|| SensorReadingsListView.ItemsSource != null)
			{
				return;
			}

			// The sorted array is built before dispatching, so the main thread receives a finished
			// snapshot.
			var sensorReadingViews = _sensorReadingViews
				.Select(p => p.Value)
				.OrderBy(p => p.SortId)
				.ToArray();

			Device.BeginInvokeOnMainThread(() =>
			{
				SensorReadingsListView.ItemsSource = sensorReadingViews;
				// The heading is hidden when the module has no rows to show.
				headingLayout.IsVisible = (sensorReadingViews.Length > 0);
			});
		}

		private async void sensorReadingsListView_OnItemTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
		{
			if (!(itemTappedEventArgs.Item is SensorReadingView sensorRow))
			{
				return;
			}

			// Clearing first keeps the tapped row from staying highlighted, and OnAppearing clears
			// it again on return.
			SensorReadingsListView.ClearSelection();
			await _navigation.PushAsync(new SensorOverviewPage(sensorRow, _viewModel.SensorReadingsUpdater));
		}
	}
}
