/*
 * Turns a dashboard view model's sensor readings into one gauge model per sensor of a single
 * module and keeps them current. On the first SensorReadings change it builds a dictionary keyed
 * by particle sensor and serial number. It then adds placeholder gauges for the module's sensors
 * that have no reading, and sizes the grid on the main thread. That first pass also binds a
 * snapshot array of the gauges to the list. Each later SensorReadings change only rewrites values
 * on the existing gauge objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Telerik.XamarinForms.DataVisualization.Gauges;

using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Shared;

using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi.Models;

using SensorReadingView = Elnorex.Mobile.Areas.Dashboard.Models.SensorReadingView;

using Container = Elnorex.Services.CloudApi.Models.Container;
using Module = Elnorex.Services.CloudApi.Models.ModuleResponse;
using Sensor = Elnorex.Services.CloudApi.Models.SensorResponse;
using Device = Xamarin.Forms.Device;

namespace Elnorex.Mobile.Areas.Dashboard.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ModuleGaugesView : ContentView {
		/// <summary>
		/// Shown in place of the reading, low and high text when a gauge has no reading.
		/// </summary>
		private const string NoReadingLabel = "--";

		private readonly ModuleSensorsViewModel _viewModel;
		private readonly Page _page;

		/// <summary>
		/// Stays null until the first SensorReadings change. Once built it is never replaced, so
		/// every later call takes the update path.
		/// </summary>
		private IDictionary<KeyValuePair<ParticleSensor, string>, SensorReadingView> _sensorReadingViews;

		/// <summary>
		/// BindingContext is set before InitializeComponent so the XAML binds to the view model.
		/// The handler is attached afterwards because it touches FlowListView.
		/// </summary>
		public ModuleGaugesView(ModuleSensorsViewModel viewModel, Page page) {
			_viewModel = viewModel;
			_page = page;

			BindingContext = _viewModel;

			InitializeComponent();

			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		private void createOrUpdateSensorReadingViews() {
			if (_sensorReadingViews == null) {
				// Create views...
				if (_viewModel.SensorReadings != null) {
					// Grouping before ToDictionary avoids duplicate-key exceptions. When several
					// readings share a sensor and serial, the last one in the sequence wins.
					_sensorReadingViews = _viewModel.SensorReadings.Where(sr => !sr.IsUninitializedRf)
					                                .GroupBy(c => new KeyValuePair<ParticleSensor, string>(c.ParticleSensor, c.SensorSerialNumber))
					                                .ToDictionary(c => c.Key,
					                                              c => getSensorReadingView(c.Last()));
				} else {
					// An empty dictionary still counts as built, so later calls go to the update
					// branch. Module placeholders can still be added below.
					_sensorReadingViews = new Dictionary<KeyValuePair<ParticleSensor, string>, SensorReadingView>();
				}

				IEnumerable<Container> controllers = _viewModel.SensorReadingsUpdater?.Controllers;

				// Gathers every module across all controllers whose Guid matches this view's
				// module.
				Module[] modules = controllers?.Where(c => c.Modules != null)
				                              .SelectMany(c => c.Modules)
				                              .Where(m => m.Guid == _viewModel.ModuleId)
				                              .ToArray();

				// Placeholders and grid sizing happen only when exactly one module matches. No
				// match or a duplicate match skips both.
				if (modules?.Length == 1) {
					Module? module = modules[0];

					if (module?.Sensors is not null) {
						foreach (Sensor sensor in module.Sensors) {
							KeyValuePair<ParticleSensor, string> key = new(sensor.ParticleSensor, sensor.SerialNumber);

							// A placeholder is added only for a sensor that has no reading yet and
							// whose type and serial pair is listed in ParticleSensors. It is
							// disabled and shows "--".
							if (!_sensorReadingViews.ContainsKey(key) && _viewModel.ParticleSensors?.Any(a => a.Key == sensor.ParticleSensor && a.Value == sensor.SerialNumber) == true) {
								_sensorReadingViews[key] = getSensorReadingView(sensor, null);
							}
						}
					}

					// Sizing is queued to the main thread after the dictionary is complete, so the
					// item count is final.
					Device.BeginInvokeOnMainThread(setFlowListViewHeight);
				}

				// Returning here keeps the first call from also running the update pass.
				return;
			}

			if (_viewModel.SensorReadings != null) {
				// ...or update the views
				updateSensorReadingViews(_viewModel.SensorReadings);
			}
		}

		/// <summary>
		/// Moves the unit onto its own line, for example "412 ppm" becomes "412\nppm". Other units,
		/// or a unit without a leading space, are left unchanged.
		/// </summary>
		private static string formatFormattedReading(string sensorReadingFormattedReading) {
			return sensorReadingFormattedReading.Replace(" ppm", "\nppm")
			                                    .Replace(" lux", "\nlux")
			                                    .Replace(" mbar", "\nmbar")
			                                    .Replace(" kPa", "\nkPa");
		}

		/// <summary>
		/// Looks up by particle sensor and unit of measure. A missing table gives (0, "N/A"), but a
		/// missing key leaves the default pair (0, null).
		/// </summary>
		private KeyValuePair<decimal, string> getFormattedHighReading(Elnorex.Mobile.Areas.Dashboard.Models.SensorReading sensorReading) {
			if (_viewModel.SensorReadingFormattedHighs == null) {
				return new KeyValuePair<decimal, string>(0, "N/A");
			}

			var key = new KeyValuePair<ParticleSensor, UnitOfMeasure?>(sensorReading.ParticleSensor, sensorReading.UnitOfMeasure);
			_viewModel.SensorReadingFormattedHighs.TryGetValue(key, out KeyValuePair<decimal, string> formattedHighReading);
			return formattedHighReading;
		}

		private KeyValuePair<decimal, string> getFormattedLowReading(Elnorex.Mobile.Areas.Dashboard.Models.SensorReading sensorReading) {
			if (_viewModel.SensorReadingFormattedLows == null) {
				return new KeyValuePair<decimal, string>(0, "N/A");
			}

			var key = new KeyValuePair<ParticleSensor, UnitOfMeasure?>(sensorReading.ParticleSensor, sensorReading.UnitOfMeasure);
			_viewModel.SensorReadingFormattedLows.TryGetValue(key, out KeyValuePair<decimal, string> formattedLowReading);
			return formattedLowReading;
		}

		/// <summary>
		/// Searches every module of the application's selected controller for a sensor with the
		/// reading's SensorId. It returns null when none is found.
		/// </summary>
		private static Sensor? getSensor(Elnorex.Mobile.Areas.Dashboard.Models.SensorReading sensorReading) {
			return App.ApplicationService.SelectedController.Modules?
			          .SelectMany(m => m.Sensors ?? Enumerable.Empty<Sensor>())?
			          .FirstOrDefault(s => s.Guid == sensorReading.SensorId);
		}

		private SensorReadingView getSensorReadingView(Elnorex.Mobile.Areas.Dashboard.Models.SensorReading sensorReading) {
			Sensor? sensor = getSensor(sensorReading);
			return getSensorReadingView(sensor, sensorReading);
		}

		/// <summary>
		/// Values from the reading take precedence over the sensor's own values. The sensor
		/// supplies calibration, range, visibility and sort order.
		/// </summary>
		private SensorReadingView getSensorReadingView(Sensor sensor, Elnorex.Mobile.Areas.Dashboard.Models.SensorReading? sensorReading) {
			decimal formattedLowReadingKey = 0;
			string formattedLowReadingValue = NoReadingLabel;
			decimal formattedHighReadingKey = 0;
			string formattedHighReadingValue = NoReadingLabel;

			// Without a reading, low and high stay at 0 and "--".
			if (sensorReading != null) {
				KeyValuePair<decimal, string> formattedLowReading = getFormattedLowReading(sensorReading);
				KeyValuePair<decimal, string> formattedHighReading = getFormattedHighReading(sensorReading);

				formattedLowReadingKey = formattedLowReading.Key;
				formattedLowReadingValue = formattedLowReading.Value;
				formattedHighReadingKey = formattedHighReading.Key;
				formattedHighReadingValue = formattedHighReading.Value;
			}

			// The gauge range widens past the sensor limits only when the observed low or high
			// falls outside them. For example, a low of 20 with MinRange 25 gives Floor(18) = 18.
			// A high of 50 with MaxRange 40 gives Ceiling(55) = 55. A gauge with no reading is
			// disabled, and only door-switch inputs are hidden.
			return new SensorReadingView {
				ParticleSensor = sensorReading?.ParticleSensor ?? sensor.ParticleSensor,
				CalibrationUnitOfMeasure = sensor?.CalibrationUnitOfMeasure,
				CalibrationDataPointMetric = sensor?.CalibrationDataPointMetric,
				Name = sensorReading?.SensorName ?? sensor.Name,
				Reading = sensorReading?.ConvertedCurrentReading ?? 0,
				FormattedReading = sensorReading != null ? formatFormattedReading(sensorReading.FormattedReading) : NoReadingLabel,
				LowReading = formattedLowReadingKey,
				FormattedLowReading = formattedLowReadingValue,
				HighReading = formattedHighReadingKey,
				FormattedHighReading = formattedHighReadingValue,
				IsDisabled = sensorReading?.IsStale ?? true,
				ModuleSerialNumber = sensorReading?.ModuleSerialNumber,
				SensorSerialNumber = sensorReading?.SensorSerialNumber,
				GaugeMinimum = sensor != null && sensor.MinRange < formattedLowReadingKey ? sensor.MinRange : Math.Floor(formattedLowReadingKey * Convert.ToDecimal(0.9)),
				GaugeMaximum = sensor != null && sensor.MaxRange > formattedHighReadingKey ? sensor.MaxRange : Math.Ceiling(formattedHighReadingKey * Convert.ToDecimal(1.1)),
				IsVisible = sensor?.UniversalInputType != UniversalInputType.DoorSwitch,
				SortId = sensor != null ? sensor.SortId : default
			};
		}

		/// <summary>
		/// Only gauges already in the dictionary change. Readings for unknown keys are ignored, and
		/// name, range and visibility are not recomputed.
		/// </summary>
		private void updateSensorReadingViews(IEnumerable<Elnorex.Mobile.Areas.Dashboard.Models.SensorReading> sensorReadings) {
			foreach (var sensorReading in sensorReadings) {
				var key = new KeyValuePair<ParticleSensor, string>(sensorReading.ParticleSensor, sensorReading.SensorSerialNumber);
				if (_sensorReadingViews.ContainsKey(key) && !sensorReading.IsUninitializedRf) {
					SensorReadingView sensorReadingView = _sensorReadingViews[key];
					KeyValuePair<decimal, string> formattedLowReading = getFormattedLowReading(sensorReading);
					KeyValuePair<decimal, string> formattedHighReading = getFormattedHighReading(sensorReading);

					sensorReadingView.Reading = sensorReading.ConvertedCurrentReading;
					sensorReadingView.FormattedReading = formatFormattedReading(sensorReading.FormattedReading);
					sensorReadingView.LowReading = formattedLowReading.Key;
					sensorReadingView.FormattedLowReading = formattedLowReading.Value;
					sensorReadingView.HighReading = formattedHighReading.Key;
					sensorReadingView.FormattedHighReading = formattedHighReading.Value;
					sensorReadingView.IsDisabled = sensorReading.IsStale;
				}
			}
		}

		/// <summary>
		/// Portrait uses 2 gauges per row and 3 rows per screen height; landscape uses 3 per row
		/// and 2 rows. For example, a portrait height of 830 gives a row of (800 × 1.5) / 3 = 400.
		/// With 5 gauges, integer division gives 2 full rows (800), and the remainder adds one more
		/// row, for 1200.
		/// </summary>
		private void setFlowListViewHeight() {
			if (_sensorReadingViews == null) {
				return;
			}

			var isPortrait = _page.Height > _page.Width;
			var moduleSensorReadingsCount = _sensorReadingViews.Count;
			var flowListViewItemsPerRow = isPortrait ? 2 : 3;
			var flowListViewRows = isPortrait ? 3 : 2;

			var rowHeight = (_page.Height - 30) * 1.5 / flowListViewRows;

			var flowListViewHeight = (moduleSensorReadingsCount / flowListViewItemsPerRow) * rowHeight;
			flowListViewHeight += moduleSensorReadingsCount % flowListViewItemsPerRow > 0 ? rowHeight : 0;

			FlowListView.ItemsLayout = new GridItemsLayout(flowListViewItemsPerRow, ItemsLayoutOrientation.Vertical);
			// The row height is truncated to an int before being stored for the XAML to use.
			Resources["GaugeRowHeight"] = (int)rowHeight;
			FlowListView.HeightRequest = flowListViewHeight;
		}

		private void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {

			if (propertyChangedEventArgs.PropertyName != nameof(_viewModel.SensorReadings)) {
				return;
			}

			createOrUpdateSensorReadingViews();

			// ItemsSource is assigned only once. After that, refreshes happen through the gauge
			// objects' properties rather than a new list.
			if (_sensorReadingViews == null || FlowListView.ItemsSource != null) {
				return;
			}

			// The values are copied to an array now, so the list binds to this set of gauges even
			// though assignment is deferred.
			SensorReadingView[] sensorReadingViews = _sensorReadingViews.Select(p => p.Value).ToArray();

			// Assignment is queued to the main thread whichever thread raised the property change.
			Device.BeginInvokeOnMainThread(() => {
				FlowListView.ItemsSource = sensorReadingViews;
			});
		}
	}
}
