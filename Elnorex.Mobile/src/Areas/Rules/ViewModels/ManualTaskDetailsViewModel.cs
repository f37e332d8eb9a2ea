/*
 * Backs the page that creates, edits and deletes a manual task on the selected controller. The
 * constructor copies duration, active state, name and devices from an existing task, and moves
 * devices flagged as overrides from SelectedDevices into SelectedDeviceOverrides. Saving builds a
 * ManualTask request from the base rule fields plus the overrides and sends it through
 * RulesUpdateService. It then writes the same fields into the local ManualTaskResponse, adding a
 * new one to the controller's ManualTasks or updating the loaded one in place. Save and delete
 * both finish by updating the controller, sending "ManualTasksUpdated", setting the rules menu to
 * refresh and popping the page.
 */
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Exceptions;
using Elnorex.Models.Extensions;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using ErrorMessages = Elnorex.Mobile.Areas.Rules.Resources.ErrorMessages;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
	internal class ManualTaskDetailsViewModel : RuleDetailsViewModel
	{
		/// <summary>
		/// Null when creating a new task and set when editing one; saveManualTask picks its create
		/// or update path from this.
		/// </summary>
		private readonly ManualTaskResponse _manualTask;
		private readonly Container? _controller;
		private readonly INavigation _navigation;
		private TimeSpan? _duration;
		/// <summary>
		/// The active state at load time, passed to UpdateControllerIfNeeded as the previous state;
		/// delete passes it for both states.
		/// </summary>
		private readonly bool _startIsActive;
		/// <summary>
		/// Taken from the controller's firmware options, and false when no controller is selected.
		/// </summary>
		private readonly bool _supportsDeviceOverrides;

		public TimeSpan? Duration
		{
			get => _duration;
			set
			{
				// Returning early on an unchanged value avoids change events; Descriptions is also
				// raised because its text is built from the duration.
				if (_duration == value)
					return;

				_duration = value;
				OnPropertyChanged(nameof(Duration));
				OnPropertyChanged(nameof(Descriptions));
			}
		}

		/// <summary>
		/// Empty while no duration is set; otherwise one sentence naming only the selected entries
		/// whose Device is not null.
		/// </summary>
		public override IEnumerable<string> Descriptions => _duration == null
			? new string[0]
			: new[] { $"{Elnorex.Services.Rules.RuleDescriptionFormatter.GetDescriptionDeviceName(Elnorex.Models.Operational.DayNightOption.Anytime, false, SelectedDevices.Where(d => d.Device != null).Select(d => d.Device.Name).ToArray())} runs for {_duration.Value.ToFriendlyString()} each time the task is started." };

		/// <summary>
		/// A manual task runs only when the user starts it; its page gives no rules evaluator, so
		/// no other rules are weighed against it.
		/// </summary>
		public override IEnumerable<string> OtherRuleDescriptions => new string[0];

		/// <summary>
		/// Stays visible on firmware without override support whenever overrides are already
		/// selected, so they can still be seen.
		/// </summary>
		public bool DeviceOverridesVisible => _supportsDeviceOverrides || SelectedDeviceOverrides.Any();

		public ObservableCollection<DeviceWithThrottle> SelectedDeviceOverrides { get; } = new ObservableCollection<DeviceWithThrottle>();

		public ManualTaskDetailsViewModel(
			ManualTaskResponse manualTask = null,
			IApplicationService applicationService = null,
			Elnorex.Services.Rules.IRulesEvaluator rulesEvaluator = null,
			IRulesUpdateService rulesUpdateService = null,
			IAlertHandler alertHandler = null,
			INavigation navigation = null)
			: base(manualTask?.SetpointOption, applicationService, rulesEvaluator, rulesUpdateService, alertHandler, false)
		{
			_manualTask = manualTask;
			_controller = applicationService?.SelectedController;
			_navigation = navigation;
			_supportsDeviceOverrides = _controller?.FirmwareOptions.ManualTaskDeviceOverrides ?? false;

			SaveCommand = new Commands.AsyncCommand(saveManualTask);
			DeleteConfirmedCommand = new Commands.AsyncCommand(deleteManualTask);

			// Runs before the null check so a new task also gets its device lists; the override
			// split below needs SelectedDevices already filled.
			InitializeSelectedDevices(manualTask);

			if (manualTask is null)
				return;

			initializeSelectedDeviceOverrides(manualTask);

			// A zero duration loads as null, which leaves Descriptions empty; saving turns null
			// back into TimeSpan.Zero.
			_duration = manualTask.Duration == TimeSpan.Zero ? null : manualTask.Duration;
			// Fields are set directly, so no change events fire during construction.
			_isActive = manualTask.IsActive;
			_startIsActive = manualTask.IsActive;
			_displayName = manualTask.DisplayName;
		}

		/// <summary>
		/// Builds the local copy of a newly created task from the server's id, database id and
		/// metadata; when no controller is selected, nothing is added.
		/// </summary>
		private void addManualTaskToCurrentContainer(Guid id, int? databaseId,
			List<Elnorex.Models.Api.v2.ControllerMetadataResponse> controllerMetadata)
		{
			var manualTask = new ManualTaskResponse
			{
				Id = id,
				DatabaseId = databaseId,
				Duration = _duration ?? TimeSpan.Zero,
				ControllerMetadata = controllerMetadata
			};

			SetRuleResponseFields(manualTask);
			setResponseDeviceOverrideFields(manualTask);

			_controller?.ManualTasks.Add(manualTask);
		}

		private async Task<ManualTaskResponse> createManualTask()
		{
			var manualTask = new ManualTask
			{
				Duration = _duration ?? TimeSpan.Zero
			};

			SetRuleFields(manualTask);
			setDeviceOverrideFields(manualTask);

			return await RulesUpdateService.CreateManualTask(manualTask);
		}

		private async Task deleteManualTask()
		{
			if (!await Confirm(DialogPrompts.ConfirmDelete))
				return;

			IsProcessing = true;

			try
			{
				await RulesUpdateService.DeleteManualTask(_manualTask, SelectedController);
				await UpdateControllerIfNeeded(_startIsActive, _startIsActive);
			}
			catch (Exception e)
			{
				// A failed delete clears the busy state and keeps the page open, so the later
				// steps do not run.
				await DisplayAlert(e);
				IsProcessing = false;
				return;
			}

			MessagingCenter.Send(this, "ManualTasksUpdated");

			RulesMenuViewModel.ForceRefresh = true;
			await popNavigation();
		}

		/// <summary>
		/// For each device flagged as an override, copies throttle and BACnet value from the
		/// SelectedDevices entry to the matching OverrideDevices entry (matched by Guid) and moves
		/// it into SelectedDeviceOverrides; a device with no match on either side stays where it
		/// is.
		/// </summary>
		private void initializeSelectedDeviceOverrides(ManualTaskResponse manualTask)
		{
			if (manualTask.IsDeviceOverride)
			{
				var primaryDevice = SelectedDevices.SingleOrDefault(d => d.Device.Guid == manualTask.DeviceId);
				var primaryOverride = OverrideDevices.SingleOrDefault(d => d.Device.Guid == manualTask.DeviceId);

				if (primaryDevice is not null && primaryOverride is not null)
				{
					primaryOverride.Throttle = primaryDevice.Throttle;
					primaryOverride.BacnetValue = primaryDevice.BacnetValue;
					SelectedDevices.Remove(primaryDevice);
					SelectedDeviceOverrides.Add(primaryOverride);
				}
			}

			if (manualTask.AdditionalIsDeviceOverrides is null)
				return;

			// Ids and flags are read as parallel lists by index; if the flags list is shorter,
			// ElementAt throws and the loop stops, e.g. 3 ids with 2 flags leaves the third id
			// unchecked.
			for (var i = 0; i < manualTask.AdditionalDeviceIds.Count(); i++)
			{
				try
				{
					var secondaryDeviceId = manualTask.AdditionalDeviceIds.ElementAt(i);
					if (!manualTask.AdditionalIsDeviceOverrides.ElementAt(i))
						continue;

					var secondaryDevice = SelectedDevices.SingleOrDefault(d => d.Device.Guid == secondaryDeviceId);
					var secondaryOverride = OverrideDevices.SingleOrDefault(d => d.Device.Guid == secondaryDeviceId);

					if (secondaryDevice is null || secondaryOverride is null)
						continue;

					secondaryOverride.Throttle = secondaryDevice.Throttle;
					secondaryOverride.BacnetValue = secondaryDevice.BacnetValue;
					SelectedDevices.Remove(secondaryDevice);
					SelectedDeviceOverrides.Add(secondaryOverride);
				}
				catch (ArgumentOutOfRangeException)
				{
					break;
				}
			}
		}

		private void setDeviceOverrideFields(ManualTask manualTask)
		{
			// Starts with one false flag per device already added by SetRuleFields, so flags stay
			// index-aligned with AdditionalDeviceIds. Example: primary X, additional [Y],
			// overrides A and B gives ids [Y, A, B] and flags [false, true, true]. With no regular
			// devices, A becomes the primary with IsDeviceOverride set and only B is appended.
			manualTask.AdditionalIsDeviceOverrides = new List<bool>(new bool[manualTask.AdditionalDeviceIds.Count]);
			foreach (var selectedDeviceOverride in SelectedDeviceOverrides)
			{
				if (!manualTask.DeviceId.HasValue)
				{
					manualTask.DeviceId = SelectedDeviceOverrides.First().Device.Guid;
					manualTask.IsDeviceOverride = true;
				}
				else
				{
					manualTask.AdditionalDeviceIds.Add(selectedDeviceOverride.Device.Guid);
					// Override devices carry no throttle or BACnet value, but null entries keep
					// these lists the same length as the ids.
					manualTask.AdditionalThrottles.Add(null);
					manualTask.AdditionalBacnetValues.Add(null);
					manualTask.AdditionalIsDeviceOverrides.Add(true);
				}
			}
		}

		private void setResponseDeviceOverrideFields(ManualTaskResponse manualTask)
		{
			// Repeats setDeviceOverrideFields on the response type, using Concat because its lists
			// are sequences, so the local copy matches what was sent.
			manualTask.AdditionalIsDeviceOverrides = new List<bool>(new bool[manualTask.AdditionalDeviceIds.Count()]);
			foreach (var selectedDeviceOverride in SelectedDeviceOverrides)
			{
				if (!manualTask.DeviceId.HasValue)
				{
					manualTask.DeviceId = SelectedDeviceOverrides.First().Device.Guid;
					manualTask.IsDeviceOverride = true;
				}
				else
				{
					manualTask.AdditionalDeviceIds = manualTask.AdditionalDeviceIds.Concat(new[] { selectedDeviceOverride.Device.Guid });
					manualTask.AdditionalThrottles = manualTask.AdditionalThrottles.Concat(new byte?[] { null });
					manualTask.AdditionalBacnetValues = manualTask.AdditionalBacnetValues.Concat(new string[] { null });
					manualTask.AdditionalIsDeviceOverrides = manualTask.AdditionalIsDeviceOverrides.Concat(new[] { true });
				}
			}
		}

		private async Task popNavigation() => await _navigation.PopAsync();

		private async Task saveManualTask()
		{
			// Selecting overrides on firmware without support asks for confirmation; declining
			// cancels the save.
			if (!_supportsDeviceOverrides && SelectedDeviceOverrides.Any()
				&& !await AlertHandler.Confirm(ErrorMessages.ManualTaskDeviceOverridesFirmwareWarning))
				return;

			// A save needs at least one device, one override or a dosing recipe.
			if (!SelectedDevices.Any() && !SelectedDeviceOverrides.Any() && !(SelectedDosingRecipeId is not null))
			{
				await DisplayNoDeviceSelectedAlert();
				return;
			}

			// A version of 0, including no controller, skips the prompt; 203 prompts and 204 does
			// not.
			var firmwareVersion = _controller?.FirmwareVersion ?? 0;
			if (firmwareVersion > 0 && firmwareVersion < 204 && !await AlertHandler.Confirm(DialogPrompts.FeatureRequiresUpdate))
				return;

			// Blocks a second save while one is running; the flag is set before the first awaited
			// call.
			if (IsSaving)
				return;

			IsSaving = true;
			try
			{
				if (_manualTask is null)
				{
					var manualTask = await createManualTask();
					addManualTaskToCurrentContainer(manualTask.Id, manualTask.DatabaseId, manualTask.ControllerMetadata);
				}
				else
				{
					var manualTask = new ManualTask
					{
						Duration = _duration ?? TimeSpan.Zero
					};

					SetRuleFields(manualTask);
					setDeviceOverrideFields(manualTask);

					await RulesUpdateService.UpdateManualTask(_manualTask.Id, manualTask, null);

					// After the update succeeds, the loaded response is changed in place so the
					// task list shows the edits.
					SetRuleResponseFields(_manualTask);
					setResponseDeviceOverrideFields(_manualTask);

					_manualTask.Duration = _duration ?? TimeSpan.Zero;
				}

				await UpdateControllerIfNeeded(_startIsActive, _isActive);

				MessagingCenter.Send(this, "ManualTasksUpdated");

				RulesMenuViewModel.ForceRefresh = true;
				await DisplayRuleSavedAlert();
				await popNavigation();
			}
			catch (Exception e)
			{
				// On failure the alert is shown and the page stays open; IsSaving is cleared on
				// both paths.
				await DisplayAlert(e);
			}
			IsSaving = false;
		}
	}
}
