/*
 * Shows one sensor's details. The constructor finds the latest reading for this module and sensor
 * and gives it, with app services, to a view model used as the binding context. Unless the view
 * model is read-only, it also wires four tap commands that open calibration or scaling pages. A
 * flag set by those taps tells the view model, on disappearing, whether the page was left for
 * calibration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Elnorex.Mobile.Areas.Modules.ViewModels;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Modules.Views
{
	public partial class SensorDetailsPage : SaveDeletePage
	{
		readonly SensorDetailsViewModel _viewModel;
		readonly AlertHandler _alertHandler;
		bool _isCalibrating;

		public SensorDetailsPage(ModuleResponse module, SensorResponse sensor)
		{
			// A reading matches only when module serial, particle sensor and sensor serial are all
			// equal; the result is null if there are no readings yet or none match.
			var sensorReading = App.SensorReadingsUpdater.LastSensorReadings?.FirstOrDefault(r =>
				r.ModuleSerialNumber == module.SerialNumber
				&& r.ParticleSensor == sensor.ParticleSensor
				&& r.SensorSerialNumber == sensor.SerialNumber
			);
			_alertHandler = new AlertHandler(this);
			_viewModel = new SensorDetailsViewModel(module, sensor, sensorReading, App.ApplicationService, App.RulesUpdateService,
				Navigation, _alertHandler, App.SensorReadingConverter, App.SensorReadingsUpdater, App.CloudApiClient);
			Title = "Sensors";
			Style = Styles.ContentPageStyle;
			BindingContext = _viewModel;
			InitializeComponent();
			IncludeDeleteToolbarItem = false;

			// Read-only views stop here, so Status is not set to Ready, no tap commands are wired
			// and property changes are never forwarded.
			if (_viewModel.IsReadOnly) return;
			Status = SaveDeletePageStatus.Ready;

			// This is null when no controller is selected, and it is passed to the calibration
			// pages as it is.
			string controllerDeviceId = App.ApplicationService.SelectedController?.GetControllerDeviceId(module.ContainerGuid);

			CalibrateLabeledLabel.TapCommand = new AsyncCommand(async () =>
			{
				// The flag is set before the push, so the disappearing that the navigation causes
				// reports true.
				_isCalibrating = true;
				await Navigation.PushAsync(new CalibrateSensorPage(controllerDeviceId, module.SerialNumber, sensor));
			});

			CalibrateToValueLabeledLabel.TapCommand = new AsyncCommand(async () =>
			{
				_isCalibrating = true;
				await Navigation.PushAsync(new CalibrateToValuePage(controllerDeviceId, module.SerialNumber, sensor));
			});

			CalibrateNorrorexLabel.TapCommand = new AsyncCommand(async () =>
			{
				_isCalibrating = true;
				await Navigation.PushAsync(new CalibrateNorrorexPage(controllerDeviceId, module.SerialNumber, sensor));
			});

			ScaleAnalogSensorLabeledLabel.TapCommand = new AsyncCommand(async () =>
			{
				_isCalibrating = true;
				await Navigation.PushAsync(new ScaleAnalogSensorPage(module, sensor));
			});
			
			_viewModel.PropertyChanged += viewModel_OnPropertyChanged;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			MessagingCenter.Subscribe<IRulesUpdateService>(this, "ControllerUpdateFailed", async (s) =>
			{
				await _alertHandler.DisplayAlert(ErrorMessages.ControllerUpdateFailed);
			});
			_viewModel.Appearing();
			// The flag is cleared after each appearance, so coming back from a calibration page
			// resets it.
			_isCalibrating = false;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// This pairs with the subscription in OnAppearing, so repeated appearances do not
			// stack alert handlers.
			MessagingCenter.Unsubscribe<IRulesUpdateService>(this, "ControllerUpdateFailed");
			_viewModel.Disappearing(_isCalibrating);
		}

		/// <summary>
		/// Every view-model property change is forwarded to the base page with the current saving
		/// state, and the last argument is always false.
		/// </summary>
		void viewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
			=> OnChanged(propertyChangedEventArgs.PropertyName, _viewModel.IsSaving, false);
	}
}
