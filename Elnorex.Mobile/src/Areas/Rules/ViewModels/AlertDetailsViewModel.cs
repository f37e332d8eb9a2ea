/*
 * Drives the form for creating or editing one sensor alert: which sensor it watches, the
 * time-of-day window, the comparison and threshold (or a float level for binary or water-height
 * sensors), a minimum duration, email recipients, push notifications and the active flag. A null
 * alert passed to the constructor means a new one; otherwise the fields are seeded from it and it
 * is updated in place after saving. Property setters raise change notifications for their
 * dependants, above all Description, and keep the comparison/threshold pair and the float level in
 * step through BinaryReadingConverter. Saving creates or updates the alert on the server first and
 * only then changes the sensors' cached Alerts lists. A successful save or delete sets
 * RulesMenuViewModel.ForceRefresh and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Rules.Models;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Elnorex.Services.Rules;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using SensorAlert = Elnorex.Models.Api.SensorAlert;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    /// <summary>
    /// Derives from DeletableView; the constructor binds its DeleteConfirmedCommand to deleteAlert.
    /// </summary>
    internal class AlertDetailsViewModel : Mobile.Models.DeletableView
    {
        /// <summary>
        /// Null when creating a new alert. When editing, this instance is also used to find which
        /// sensor's Alerts list holds the alert, and it is the object changed after a successful
        /// update.
        /// </summary>
        private readonly SensorAlertResponse _sensorAlert;
        private readonly IApplicationService _applicationService;
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly IRuleDescriptionFormatter _ruleDescriptionFormatter;
        /// <summary>
        /// Nullable, yet most calls use it with the null-forgiving operator; only the "rule saved"
        /// message checks it for null first.
        /// </summary>
        private readonly IAlertHandler? _alertHandler;
        private readonly INavigation _navigation;
        /// <summary>
        /// Index into Sensors. It is -1 when the edited alert's sensor is not found, which makes
        /// SelectedSensor null.
        /// </summary>
        private int _selectedSensorIndex;
        /// <summary>
        /// Index into TimesOfDay, cast straight to DayNightOption, so the order of the descriptions
        /// must match the enum values. Index 3 shows the start and end time fields.
        /// </summary>
        private int _selectedTimeOfDayIndex;
        /// <summary>
        /// Text form of the comparison, turned back into a ComparisonType by
        /// RuleDescriptionFormatter.GetComparisonTypeFromDescription when saving.
        /// </summary>
        private string? _selectedComparisonType = "Below";
        private decimal _threshold;
        private TimeSpan? _minimumDuration;
        private TimeSpan? _startTime;
        private TimeSpan? _endTime;
        private string? _selectedFloatLevel = BinaryReadingConverter.FullName;
        private bool _isActive = true;
        private bool _isSaving;
        private string? _newEmailAddress;
        private ObservableCollection<EmailAddressView> _emailAddresses;
        private bool _sendPushNotifications;

        /// <summary>
        /// Rebuilt as a new array on every read by flattening the selected controller's modules and
        /// keeping sensors flagged IsEligibleForRules. Stored indices stay meaningful only while
        /// that module list is unchanged. If the application service is null, the whole chain
        /// short-circuits to an empty array.
        /// </summary>
        public IList<SensorResponse> Sensors => _applicationService?.SelectedController.Modules
            .Where(m => m.Sensors != null).SelectMany(m => m.Sensors.Where(s => s.IsEligibleForRules)).ToArray() ?? Array.Empty<SensorResponse>();

        /// <summary>
        /// The argument true is passed to GetDescriptions. The order of this list is what
        /// SelectedTimeOfDayIndex and the DayNightOption casts depend on.
        /// </summary>
        public IList<string> TimesOfDay => DayNightOptionExtensions.GetDescriptions(true);

        public IList<string> FloatLevels
        {
            get
            {
                // A water-height metric offers only the converter's on/off values; any other
                // sensor gets the values that depend on its particle sensor type.
                return SelectedDataPointMetric == DataPointMetric.EstimatedWaterHeight
                    ? BinaryReadingConverter.OnOffValues
                    : BinaryReadingConverter.GetValues(SelectedParticleSensor);
            }
        }

        /// <summary>
        /// Falls back to Guid.Empty when no rule group is selected.
        /// </summary>
        private Guid RuleGroupId => _applicationService.SelectedRuleGroup?.Id ?? Guid.Empty;

        /// <summary>
        /// Bounds-checked, so -1 or an out-of-range index gives null rather than an exception.
        /// </summary>
        public SensorResponse? SelectedSensor => _selectedSensorIndex < 0 || _selectedSensorIndex >= Sensors.Count ? null : Sensors[_selectedSensorIndex];

        /// <summary>
        /// With no sensor selected this is the enum's zero value, which is then passed to the
        /// converter methods.
        /// </summary>
        public ParticleSensor SelectedParticleSensor => SelectedSensor?.ParticleSensor ?? 0;

        public UnitOfMeasure? SelectedUnitOfMeasure => SelectedSensor?.CalibrationUnitOfMeasure;

        public DataPointMetric? SelectedDataPointMetric => SelectedSensor?.CalibrationDataPointMetric;

        public string? SelectedSuffix => SelectedSensor?.ReadingSuffix;

        public int SelectedSensorIndex
        {
            get => _selectedSensorIndex;
            set
            {
                // The equality guard on each setter stops redundant notifications and lets two-way
                // bindings settle.
                if (_selectedSensorIndex == value) return;
                _selectedSensorIndex = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedParticleSensor));
                OnPropertyChanged(nameof(SelectedUnitOfMeasure));
                OnPropertyChanged(nameof(SelectedDataPointMetric));
                OnPropertyChanged(nameof(FloatLevels));
                OnPropertyChanged(nameof(SelectedSuffix));
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(SensorIsSolutionFloat));
                // Goes through the SelectedFloatLevel setter, not its field. If the name changes,
                // GetThreshold rewrites the comparison and threshold from that name, so the pair
                // is normalised to what the new sensor can express.
                SelectedFloatLevel = BinaryReadingConverter.GetName(_selectedComparisonType!, _threshold, SelectedParticleSensor);
            }
        }

        public int SelectedTimeOfDayIndex
        {
            get => _selectedTimeOfDayIndex;
            set
            {
                if (_selectedTimeOfDayIndex == value) return;
                _selectedTimeOfDayIndex = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(StartEndTimesAreVisible));
                // Any time-of-day choice other than 3 clears the custom start and end times, so
                // stale values are not saved.
                if (_selectedTimeOfDayIndex != 3)
                {
                    StartTime = null;
                    EndTime = null;
                }
            }
        }

        public string? SelectedComparisonType
        {
            get => _selectedComparisonType;
            set
            {
                if (_selectedComparisonType == value) return;
                _selectedComparisonType = value;
                // Writes the float level field directly, which skips that setter's GetThreshold
                // round trip back into these same fields.
                _selectedFloatLevel = BinaryReadingConverter.GetName(_selectedComparisonType!, _threshold, SelectedParticleSensor);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(SelectedFloatLevel));
            }
        }

        public decimal Threshold
        {
            get => _threshold;
            set
            {
                if (_threshold == value) return;
                _threshold = value;
                // Same direct write as for the comparison type; the float level follows the new
                // threshold without feeding back into it.
                _selectedFloatLevel = BinaryReadingConverter.GetName(_selectedComparisonType!, _threshold, SelectedParticleSensor);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(SelectedFloatLevel));
            }
        }

        public TimeSpan? MinimumDuration
        {
            get => _minimumDuration;
            set
            {
                if (_minimumDuration == value) return;
                _minimumDuration = value;
                // A zero duration is stored as null, so 00:00:00 and "no minimum" mean the same
                // thing. The notification still fires after this change.
                if (_minimumDuration is not null && _minimumDuration.Value.TotalSeconds == 0)
                {
                    _minimumDuration = null;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
            }
        }

        public TimeSpan? StartTime
        {
            get => _startTime;
            set
            {
                if (_startTime == value) return;
                _startTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
            }
        }

        public TimeSpan? EndTime
        {
            get => _endTime;
            set
            {
                if (_endTime == value) return;
                _endTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Read-only, so SelectedTimeOfDayIndex raises its change notification.
        /// </summary>
        public bool StartEndTimesAreVisible => SelectedTimeOfDayIndex == 3;

        public string? SelectedFloatLevel
        {
            get => _selectedFloatLevel;
            set
            {
                if (_selectedFloatLevel == value) return;
                _selectedFloatLevel = value;
                // Parses the chosen level name into both the comparison text and the numeric
                // threshold, writing the backing fields through out parameters. Notifications for
                // both are raised just after.
                BinaryReadingConverter.GetThreshold(value, out _selectedComparisonType, out _threshold);
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedComparisonType));
                OnPropertyChanged(nameof(Threshold));
                OnPropertyChanged(nameof(Description));
            }
        }

        public ObservableCollection<EmailAddressView> EmailAddresses
        {
            get => _emailAddresses;
            set
            {
                // Has no equality guard, so assigning the same collection still notifies.
                _emailAddresses = value;
                OnPropertyChanged();
            }
        }

        public string? NewEmailAddress
        {
            get => _newEmailAddress;
            set
            {
                if (_newEmailAddress == value) return;
                _newEmailAddress = value;
                OnPropertyChanged();
            }
        }

        public bool SendPushNotifications
        {
            get => _sendPushNotifications;
            set
            {
                if (_sendPushNotifications == value) return;
                _sendPushNotifications = value;
                OnPropertyChanged();
            }
        }

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value) return;
                _isActive = value;
                OnPropertyChanged();
            }
        }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (_isSaving == value) return;
                _isSaving = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SaveToolbarItemText));
            }
        }

        /// <summary>
        /// Switches while a save runs; IsSaving raises the notification for it.
        /// </summary>
        public string SaveToolbarItemText => _isSaving ? "Saving..." : "Save";

        /// <summary>
        /// Rebuilt from the current state on every read. Each setter that feeds it raises its
        /// change notification.
        /// </summary>
        public string Description => getDescription();

        public bool SensorIsSolutionFloat
        {
            get
            {
                // True for binary particle sensors and for sensors calibrated to estimated water
                // height, the same metric that FloatLevels treats as on/off.
                if (SelectedParticleSensor.IsBinary())
                    return true;
                return SelectedDataPointMetric == DataPointMetric.EstimatedWaterHeight;
            }
        }

        public AsyncCommand SaveCommand { get; }

        public AsyncCommand NewEmailAddressCompletedCommand { get; }

        /// <summary>
        /// All services are optional parameters defaulting to null and are stored as given. The
        /// commands are created before any state is seeded.
        /// </summary>
        public AlertDetailsViewModel(string? userEmailAddress, SensorAlertResponse? sensorAlert, 
            IApplicationService? applicationService = null, IRulesUpdateService? rulesUpdateService = null,
            IRuleDescriptionFormatter? ruleDescriptionFormatter = null, IAlertHandler? alertHandler = null,
            INavigation? navigation = null)
        {
            _sensorAlert = sensorAlert;
            _applicationService = applicationService;
            _rulesUpdateService = rulesUpdateService;
            _ruleDescriptionFormatter = ruleDescriptionFormatter;
            _alertHandler = alertHandler;
            _navigation = navigation;
            SaveCommand = new AsyncCommand(saveAlert);
            NewEmailAddressCompletedCommand = new AsyncCommand(appendNewEmailAddress);
            DeleteConfirmedCommand = new AsyncCommand(deleteAlert);

            if (sensorAlert is not null)
            {
                // Finds the sensor whose Alerts list contains this alert. If none does, the null
                // result makes IndexOf return -1.
                var selectedSensor = Sensors.FirstOrDefault(s => s.Alerts.Contains(sensorAlert))!;
                _selectedSensorIndex = Sensors.IndexOf(selectedSensor);
                // Converts the saved DayNightOption to its description and looks it up, which
                // depends on TimesOfDay listing descriptions in enum order.
                _selectedTimeOfDayIndex = TimesOfDay.IndexOf(sensorAlert.DayNightOption.ToDescription()!);
                _startTime = sensorAlert.StartTime;
                _endTime = sensorAlert.EndTime;
                // Any comparison other than Above is shown as "Below".
                _selectedComparisonType = sensorAlert.ComparisonType == ComparisonType.Above ? "Above" : "Below";
                _threshold = sensorAlert.Threshold;
                // Assigned through the setter, so a zero duration from the server is normalised to
                // null. This also raises notifications during construction.
                MinimumDuration = sensorAlert.MinimumDuration;
                _emailAddresses = getSplitEmailAddresses(sensorAlert);
                _sendPushNotifications = sensorAlert.SendPushNotifications;
                _isActive = sensorAlert.IsActive;
            }
            else
            {
                _emailAddresses = new ObservableCollection<EmailAddressView>();
                // A new alert starts with the given address as its first recipient when one is
                // supplied.
                if (!String.IsNullOrWhiteSpace(userEmailAddress))
                {
                    _emailAddresses.Add(getEmailAddressView(userEmailAddress));
                }
            }

            // Derives the float level from the seeded comparison and threshold, but only when
            // there are sensors to read a particle type from.
            if (Sensors.Any())
            {
                _selectedFloatLevel = BinaryReadingConverter.GetName(_selectedComparisonType!, _threshold, SelectedParticleSensor);
            }

            // Flags the final entry so the view can mark it as the last address.
            updateLastEmailAddressView(true);
        }

        /// <summary>
        /// Mirrors a just-created alert into the cached sensor list under the id the server
        /// returned, so the rules screen shows it without reloading. SelectedSensorIndex must be in
        /// range here.
        /// </summary>
        private void addAlertToCurrentContainer(Guid id, decimal threshold)
        {
            Sensors![SelectedSensorIndex].Alerts.Add(new SensorAlertResponse
            {
                Id = id,
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex!,
                StartTime = _startTime,
                EndTime = _endTime,
                ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType!),
                Threshold = threshold,
                MinimumDuration = MinimumDuration,
                EmailAddresses = getJoinedEmailAddresses(),
                SendPushNotifications = _sendPushNotifications,
                IsActive = _isActive,
                RuleGroupId = RuleGroupId
            });
        }

        private async Task appendNewEmailAddress()
        {
            // Rejects the typed address before touching the list; the input is kept so it can be
            // corrected.
            if (!emailAddressIsValid(NewEmailAddress!))
            {
                await _alertHandler!.DisplayAlert(ErrorMessages.InvalidEmailAddress);
                return;
            }

            // Clears the last-entry flag on the current tail, appends the new address, then flags
            // the new tail. The full-collection notification and the input reset follow.
            updateLastEmailAddressView(false);
            EmailAddresses!.Add(getEmailAddressView(NewEmailAddress!));
            updateLastEmailAddressView(true);
            OnPropertyChanged(nameof(EmailAddresses));
            NewEmailAddress = null;
        }

        /// <summary>
        /// Builds the API model from the current form state and returns the id the rules update
        /// service assigns. SelectedSensor must be non-null.
        /// </summary>
        private async Task<Guid> createSensorAlert(decimal threshold)
        {
            var sensorAlert = new SensorAlert
            {
                SensorId = SelectedSensor!.Guid,
                DayNightOption = (DayNightOption)_selectedTimeOfDayIndex!,
                StartTime = _startTime,
                EndTime = _endTime,
                ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType!),
                Threshold = threshold,
                MinimumDuration = MinimumDuration,
                EmailAddresses = getJoinedEmailAddresses(),
                SendPushNotifications = _sendPushNotifications,
                IsActive = _isActive,
                RuleGroupId = _applicationService.SelectedRuleGroup?.Id ?? Guid.Empty
            };
            return await _rulesUpdateService!.CreateSensorAlert(sensorAlert);
        }

        private async Task deleteAlert()
        {
            // Nothing happens unless the confirmation is accepted. On failure the error is shown,
            // IsProcessing is cleared and the page stays open. On success the rules menu is
            // flagged for refresh and the page is popped.
            if (await _alertHandler!.Confirm(Mobile.Resources.DialogPrompts.ConfirmDelete))
            {
                IsProcessing = true;
                try
                {
                    await _rulesUpdateService.DeleteSensorAlert(_sensorAlert, _applicationService.SelectedController);
                }
                catch (Exception e)
                {
                    await _alertHandler.DisplayAlert(e);
                    IsProcessing = false;
                    return;
                }
                RulesMenuViewModel.ForceRefresh = true;
                await _navigation.PopAsync();
            }
        }

        private async Task deleteEmailAddress(EmailAddressView emailAddressView)
        {
            // Refuses to remove the only remaining address, so an alert always keeps at least one
            // recipient.
            if (EmailAddresses.Count == 1)
            {
                await _alertHandler!.DisplayAlert(Resources.ErrorMessages.SensorAlertAtLeastOneEmailRequired);
                return;
            }

            EmailAddresses.Remove(emailAddressView);
            updateLastEmailAddressView(true);
            OnPropertyChanged(nameof(EmailAddresses));
        }

        /// <summary>
        /// Gives an empty string when no sensor is selected.
        /// </summary>
        private string? getDescription()
        {
            if (SelectedSensor == null)
                return "";
            
            // The reading suffix appears only when the sensor has a calibration unit of measure.
            string? suffix = SelectedUnitOfMeasure is not null ? SelectedSuffix : null;
            
            return _ruleDescriptionFormatter.GetAlertDescription((DayNightOption)_selectedTimeOfDayIndex!, _startTime, _endTime, 
                SelectedSensor.Name, SelectedParticleSensor, SelectedUnitOfMeasure, suffix, 
                _threshold, _selectedComparisonType!, MinimumDuration);
        }

        private EmailAddressView getEmailAddressView(string emailAddress)
        {
            var emailAddressView = new EmailAddressView { EmailAddress = emailAddress };
            // The delete command captures the view it belongs to, so each row removes exactly its
            // own entry.
            emailAddressView.DeleteConfirmedCommand = new AsyncCommand(() => deleteEmailAddress(emailAddressView));
            return emailAddressView;
        }

        private string? getJoinedEmailAddresses()
        {
            string[] emailAddresses = EmailAddresses.Select(v => v.EmailAddress).ToArray();
            // Joins with commas and no spaces, so entries A and B become "A,B". An empty list
            // gives null.
            return emailAddresses.Any() ? String.Join(",", emailAddresses) : null;
        }

        private ObservableCollection<EmailAddressView> getSplitEmailAddresses(SensorAlertResponse sensorAlert)
        {
            if (sensorAlert.EmailAddresses == null)
                return new ObservableCollection<EmailAddressView>();

            // Reverses getJoinedEmailAddresses by splitting on commas. Parts are not trimmed, so
            // spaces around a comma stay in the addresses.
            return new ObservableCollection<EmailAddressView>(
                sensorAlert.EmailAddresses.Split(',').Select(getEmailAddressView));
        }

        private static bool emailAddressIsValid(string emailAddress)
        {
            if (emailAddress == null)
                return false;

            // Accepts the allowed local-part characters, one @, then letter, digit or hyphen
            // labels separated by dots. A host with no dot also matches.
            Regex regex = new Regex(@"^[a-zA-Z0-9.!#$%&'*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]+)*$");
            return regex.IsMatch(emailAddress);
        }

        private async Task saveAlert()
        {
            // The email check runs before the re-entrancy guard, so a missing recipient is
            // reported even while a save is in progress.
            if(!EmailAddresses.Any())
            {
                await _alertHandler!.DisplayAlert(Resources.ErrorMessages.SensorAlertEmailRequired);
                return;
            }
            
            // Ignores repeated taps while a save is already running.
            if (_isSaving) return;
            IsSaving = true;
            try
            {
                if (_sensorAlert == null)
                {
                    // Creates on the server first, then adds the local copy using the returned id
                    // and the same threshold.
                    addAlertToCurrentContainer(await createSensorAlert(_threshold), _threshold);
                }
                else
                {
                    if (SelectedSensor == null)
                    {
                        // Thrown into the catch below, so the message is shown and the page stays
                        // open.
                        throw new Exception(Resources.ErrorMessages.MustSelectSensor);
                    }
                    string? joinedEmailAddresses = getJoinedEmailAddresses();
                    var sensorAlert = new SensorAlert
                    {
                        SensorId = SelectedSensor.Guid,
                        DayNightOption = (DayNightOption)_selectedTimeOfDayIndex!,
                        StartTime = _startTime,
                        EndTime = _endTime,
                        ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType!),
                        Threshold = _threshold,
                        MinimumDuration = MinimumDuration,
                        EmailAddresses = joinedEmailAddresses,
                        SendPushNotifications = _sendPushNotifications,
                        IsActive = _isActive,
                        RuleGroupId = _applicationService.SelectedRuleGroup?.Id ?? Guid.Empty
                    };
                    // The server update happens first; the local lists and fields below change
                    // only if it succeeds.
                    await _rulesUpdateService.UpdateSensorAlert(_sensorAlert.Id, sensorAlert);

                    // Single throws unless exactly one sensor matches. The alert is removed from
                    // the sensor that held it and added to the one now selected, which may be the
                    // same sensor.
                    SensorResponse originalRule = Sensors!.Single(d => d.Alerts.Contains(_sensorAlert));
                    SensorResponse selectedRule = Sensors!.Single(d => d.Guid == SelectedSensor.Guid);

                    originalRule.Alerts.Remove(_sensorAlert);
                    selectedRule.Alerts.Add(_sensorAlert);
                    
                    // Copies the saved values into the shared response object, so screens holding
                    // it see the edit.
                    _sensorAlert.DayNightOption = (DayNightOption)_selectedTimeOfDayIndex;
                    _sensorAlert.StartTime = _startTime;
                    _sensorAlert.EndTime = _endTime;
                    _sensorAlert.ComparisonType = RuleDescriptionFormatter.GetComparisonTypeFromDescription(SelectedComparisonType!);
                    _sensorAlert.Threshold = _threshold;
                    _sensorAlert.MinimumDuration = MinimumDuration;
                    _sensorAlert.EmailAddresses = joinedEmailAddresses;
                    _sensorAlert.SendPushNotifications = _sendPushNotifications;
                    _sensorAlert.IsActive = _isActive;
                    _sensorAlert.RuleGroupId = RuleGroupId;
                }
                // Reached only after a successful create or update.
                RulesMenuViewModel.ForceRefresh = true;
                if (_alertHandler != null)
                    await _alertHandler.DisplayAlert(ErrorMessages.RuleSaved);
                await _navigation.PopAsync();
            }
            catch (Exception e)
            {
                // Any failure, including the server call and the list moves, is shown to the user
                // and the page stays open.
                await _alertHandler.DisplayAlert(e);
            }
            // Runs after both success and a handled failure, which re-enables saving.
            IsSaving = false;
        }

        private void updateLastEmailAddressView(bool isLast)
        {
            // Does nothing on an empty list.
            var lastEmailAddress = _emailAddresses.LastOrDefault();
            if (lastEmailAddress != null)
                lastEmailAddress.IsLast = isLast;
        }
    }
}
