/*
 * Keeps the live sensor view for one module. StartMonitoring subscribes to the shared updater's
 * event. Each event is filtered down to this module's serial number and its sensor pairs, then
 * applied on the UI thread through UpdateSensorReadings. That method moves the battery reading
 * into the title, widens the lows and highs, and appends to a short rolling history per sensor.
 * Lows and highs are only created by LoadGaugeSummaries from cloud summaries, so live readings
 * leave them untouched until that load succeeds. LastUpdateTimestamp is rebuilt on each read from
 * the newest reading, shifted into the time zone of the one controller that owns this module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using Device = Xamarin.Forms.Device;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
using SensorReading = Elnorex.Mobile.Areas.Dashboard.Models.SensorReading;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public class ModuleSensorsViewModel : BaseViewModel
    {
        private readonly string _moduleName;
        private readonly Guid _moduleId;
        private readonly ProductType _moduleProductType;
        /// <summary>
        /// Pairs of sensor type and sensor serial number; an event reading is kept only if it
        /// matches one pair and the module serial number.
        /// </summary>
        private readonly IEnumerable<KeyValuePair<ParticleSensor, string>> _particleSensors;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IApplicationService _applicationService;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly ISensorReadingConverter _sensorReadingConverter;
        private readonly Elnorex.Services.IDateTimeFormatter _dateTimeFormatter;
        private readonly ITimeZoneService _timezoneService;

        private List<SensorReading> _sensorReadings;
        /// <summary>
        /// Keyed by sensor type and sensor serial number; each list holds valid readings in the
        /// order they arrived, trimmed to a time window in addPairs.
        /// </summary>
        private Dictionary<KeyValuePair<ParticleSensor, string>, IList<SensorReading>> _sensorReadingsHistory = new Dictionary<KeyValuePair<ParticleSensor, string>, IList<SensorReading>>();
        private string _moduleDisplayName;
        private bool _isVisible;
        /// <summary>
        /// The heading is shown by default; only the setter changes it.
        /// </summary>
        private bool _showHeading = true;

        public ModuleSensorsViewModel(
            string moduleName,
            Guid moduleId,
            ProductType moduleProductType,
            string  serialNumber,
            bool isVisible,
            IEnumerable<KeyValuePair<ParticleSensor, string>> particleSensors,
            ISensorReadingsUpdater sensorReadingsUpdater,
            ICloudApiClient cloudApiClient, 
            ISensorReadingFormatter sensorReadingFormatter,
            IApplicationService applicationService, 
            Elnorex.Services.IDateTimeFormatter dateTimeFormatter,
            ITimeZoneService timezoneService,
            string groupName)
        {
            _moduleName = moduleName;
            _moduleId = moduleId;
            _moduleProductType = moduleProductType;
            _particleSensors = particleSensors;
            _cloudApiClient = cloudApiClient;
            _sensorReadingFormatter = sensorReadingFormatter;
            _applicationService = applicationService;
            _dateTimeFormatter = dateTimeFormatter;
            _timezoneService = timezoneService;
            ModuleName = _moduleName;
            GroupName = groupName;
            SerialNumber = serialNumber;
            IsVisible = isVisible;
            SensorReadingsUpdater = sensorReadingsUpdater;
            // Unit settings are read once here, and loadSensorReadingSummaries asks the cloud for
            // summaries in these same units.
            _sensorReadingConverter = new SensorReadingConverter(
                _applicationService.TemperatureUnitOfMeasure, 
                _applicationService.TdsUnitOfMeasure,
                _applicationService.VpdUnitOfMeasure,
                _applicationService.LightLevelUnitOfMeasure);
        }

        public ISensorReadingsUpdater SensorReadingsUpdater { get; }

        public string ModuleName
        {
            // May carry a battery suffix set by UpdateSensorReadings, while _moduleName keeps the
            // bare name used to rebuild it.
            get { return _moduleDisplayName; }
            set
            {
                _moduleDisplayName = value;
                OnPropertyChanged("ModuleName");
            }
        }
        public string SerialNumber { get; }

        public List<SensorReading> SensorReadings
        {
            get { return _sensorReadings; }
            set
            {
                // Setting the list also notifies IsVisible, but notifies LastUpdateTimestamp only
                // when the list is non-empty, so a null or empty list raises no timestamp change.
                _sensorReadings = value;
                OnPropertyChanged("SensorReadings");
                OnPropertyChanged("IsVisible");
                if (_sensorReadings != null && _sensorReadings.Any())
                    OnPropertyChanged("LastUpdateTimestamp");
            }
        }

        public Dictionary<KeyValuePair<ParticleSensor, string>, IList<SensorReading>> SensorReadingsHistory
        {
            get => _sensorReadingsHistory;
            set
            {
                _sensorReadingsHistory = value;
                OnPropertyChanged(nameof(SensorReadingsHistory));
            }
        }

        /// <summary>
        /// Null until summaries load; each value pairs the raw number used for comparisons with its
        /// formatted text for display.
        /// </summary>
        public IDictionary<KeyValuePair<ParticleSensor, UnitOfMeasure?>, KeyValuePair<decimal, string>> SensorReadingFormattedLows
        {
            get; private set;
        }
        public IDictionary<KeyValuePair<ParticleSensor, UnitOfMeasure?>, KeyValuePair<decimal, string>> SensorReadingFormattedHighs
        {
            get; private set;
        }

        public string LastUpdateTimestamp
        {
            get
            {
                DateTimeOffset? lastUpdateTimestamp = null;

                // The out timestamp is discarded here; only the display text is returned.
                return getLastUpdateTimestamp(out lastUpdateTimestamp);
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if(_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public bool ShowHeading
        {
            get { return _showHeading; }
            set
            {
                if(_showHeading != value)
                {
                    _showHeading = value;
                    OnPropertyChanged("ShowHeading");
                }
            }
        }

        public Guid ModuleId => _moduleId;
        public IEnumerable<KeyValuePair<ParticleSensor, string>> ParticleSensors => _particleSensors;

        //Associated group
        public string GroupName { get; private set; }

        public void StartMonitoring()
        {
            // Standard C# event semantics apply, so subscribing twice without StopMonitoring
            // handles each update twice.
            SensorReadingsUpdater.SensorReadingsUpdated += sensorReadingsUpdater_OnSensorReadingsUpdated;
        }

        public async Task LoadGaugeSummaries() {
            try
            {
                // Any failure from the cloud call or from building the dictionaries is swallowed,
                // and the lows and highs keep whatever was last assigned.
                await loadSensorReadingSummaries();
            }
            catch(Exception)
            {
            }
        }

        public void StopMonitoring()
        {
            SensorReadingsUpdater.SensorReadingsUpdated -= sensorReadingsUpdater_OnSensorReadingsUpdated;
        }

        public void UpdateSensorReadings(ICollection<SensorReading> sensorReadings)
        {
            // The battery reading is shown in the title, e.g. name "Tent A" with "87%" gives "Tent
            // A (Battery @ 87%)"; without one, the title keeps its previous value.
            var batterySensor = sensorReadings.FirstOrDefault(r => r.ParticleSensor == ParticleSensor.Battery);
            if (batterySensor != null)
                ModuleName = $"{_moduleName} (Battery @ {batterySensor.FormattedReading})";

            // Battery readings are excluded from the list, so they never reach the lows, highs or
            // history.
            SensorReadings = sensorReadings.Where(r => r.ParticleSensor != ParticleSensor.Battery).ToList();

            foreach (var sensorReading in SensorReadings)
            {
                // Lows and highs are widened before history is added; both steps return early
                // while the summaries are not loaded or have no entry for the reading's sensor and
                // unit.
                updateSensorReadingHigh(sensorReading);
                updateSensorReadingLow(sensorReading);
            }

            addSensorReadingsToHistory();
        }

        private void addSensorReadingsToHistory()
        {
            foreach (var sensorReading in SensorReadings)
            {
                // Invalid readings stay in SensorReadings but are kept out of history.
                if (!sensorReading.IsValid)
                    continue;

                var key = new KeyValuePair<ParticleSensor, string>(sensorReading.ParticleSensor, sensorReading.SensorSerialNumber);

                if (!(SensorReadingsHistory.ContainsKey(key)))
                    _sensorReadingsHistory.Add(key, new List<SensorReading>());

                _sensorReadingsHistory[key].Add(sensorReading);

                // The window is 300 seconds for CalnelinProBanner and 30 seconds otherwise. For a
                // reading at 12:00:30 with a 30 s window, the cutoff is 12:00:00. Entries are then
                // removed from the front, the earliest added, while any entry is at or before that
                // cutoff.
                var minDateTime = sensorReading.DateTime.AddSeconds(_moduleProductType == ProductType.CalnelinProBanner ? -300 : -30);
                while (_sensorReadingsHistory[key].Any(r => r.DateTime <= minDateTime))
                    _sensorReadingsHistory[key].RemoveAt(0);
            }
        }

        private KeyValuePair<decimal, string> getFormattedReadingPair(ParticleSensor particleSensor, UnitOfMeasure? unitOfMeasure, decimal value)
        {
            // The formatter converts and formats for display, while the key keeps the number
            // passed in, so later comparisons use that number rather than the text.
            var formattedValue = _sensorReadingFormatter.ConvertAndFormat(value,
                particleSensor,
                unitOfMeasure);
            return new KeyValuePair<decimal, string>(value, formattedValue);
        }

        public string getLastUpdateTimestamp(out DateTimeOffset? lastUpdateTimestamp)
        {
            lastUpdateTimestamp = null;
            var autoMessage = "N/A";

            // Uninitialized RF readings are ignored; with no readings left, the text stays "Last
            // Updated: N/A" and the out value stays null.
            var sensorReadings = (SensorReadings?.Where(r => !r.IsUninitializedRf).ToArray() ?? Array.Empty<SensorReading>());
            
            var manualMessage = "";
            if (sensorReadings.Any())
            {
                // The newest reading decides the time; a minimum-value time means nothing has been
                // recorded yet.
                DateTimeOffset lastUpdate = coalesceDateTimeMinValueToUtc(sensorReadings.Max(r => r.DateTime));
                if (lastUpdate != DateTimeOffset.MinValue)
                {
                    var controller = SensorReadingsUpdater?.Controllers?
                        .Where(c => c.Modules != null && c.Modules.Any(d => d.Guid == _moduleId))
                        ?.ToArray();

                    // Zero or several controllers owning this module leave the N/A text, because
                    // the time zone cannot be chosen.
                    if (controller?.Count() == 1)
                    {
                        var container = controller.First();
                        var lastUpdateAdjusted = Elnorex.Models.Operational.Container.GetAdjustedTimestamp(lastUpdate.ToUniversalTime().UtcDateTime, container.TimeZoneOffset,
                            container.TimeZoneObservesDaylightSaving, Elnorex.Models.Operational.Container.IsTimeZoneInEurope(container.TimeZoneId));
                        lastUpdateTimestamp = lastUpdateAdjusted;
                        // Times from today, by the device's local date, get the short format;
                        // anything older gets the long date and time.
                        if (lastUpdateAdjusted.Date == DateTime.Today)
                        {
                            autoMessage = _dateTimeFormatter.Format(lastUpdateAdjusted);
                        }
                        else
                        {
                            autoMessage = _dateTimeFormatter.FormatLongDateTime(lastUpdateAdjusted);
                        }

                        manualMessage = GetTimeZoneName(lastUpdateAdjusted, container);
                    }
                }
            }

            // TrimEnd removes the trailing space when no time zone name was found.
            return $"Last Updated: {autoMessage} {manualMessage}".TrimEnd();
        }

        /// <summary>
        /// Any value whose date and time of day equal the minimum, whatever its offset, becomes
        /// DateTimeOffset.MinValue. This lets the instant comparison in getLastUpdateTimestamp
        /// treat it as "no timestamp".
        /// </summary>
        private static DateTimeOffset coalesceDateTimeMinValueToUtc(DateTimeOffset dateTimeOffset)
        {
            if (dateTimeOffset.Date != DateTimeOffset.MinValue.Date)
                return dateTimeOffset;

            if (dateTimeOffset.TimeOfDay != DateTimeOffset.MinValue.TimeOfDay)
                return dateTimeOffset;

            return DateTimeOffset.MinValue;
        }

        private async Task loadSensorReadingSummaries()
        {
            var temperatureUnitOfMeasure = _sensorReadingConverter.TemperatureUnitOfMeasure;
            var tdsUnitOfMeasure = _sensorReadingConverter.TdsUnitOfMeasure;
            var vpdUnitOfMeasure = _sensorReadingConverter.VpdUnitOfMeasure;
            var lightLevelUnitOfMeasure = _sensorReadingConverter.LightLevelUnitOfMeasure;

            // A null response returns early and keeps any earlier lows and highs. ToDictionary
            // throws on a repeated sensor and unit pair, and that exception is swallowed by
            // LoadGaugeSummaries.
            var sensorReadingSummaries = (await _cloudApiClient.GetSensorReadingSummaries(_moduleId, temperatureUnitOfMeasure, tdsUnitOfMeasure, vpdUnitOfMeasure, lightLevelUnitOfMeasure))?.ToArray();
            if (sensorReadingSummaries == null)
                return;

            //Low values
            SensorReadingFormattedLows = sensorReadingSummaries.ToDictionary(s => new KeyValuePair<ParticleSensor, UnitOfMeasure?>(s.ParticleSensor, s.UnitOfMeasure),
                s => getFormattedReadingPair(s.ParticleSensor, s.UnitOfMeasure, s.MinValue));

            //High values
            SensorReadingFormattedHighs = sensorReadingSummaries.ToDictionary(s => new KeyValuePair<ParticleSensor, UnitOfMeasure?>(s.ParticleSensor, s.UnitOfMeasure),
                s => getFormattedReadingPair(s.ParticleSensor, s.UnitOfMeasure, s.MaxValue));
        }

        private void sensorReadingsUpdater_OnSensorReadingsUpdated(
            object sender, SensorReadingsUpdatedEventArgs sensorReadingsUpdatedEventArgs)
        {
            try
            {
                // Readings are kept only when both the module serial number and a configured
                // sensor type and serial pair match.
                var sensorReadings = sensorReadingsUpdatedEventArgs.SensorReadings
                    .Where(r => 
                        SerialNumber == r.ModuleSerialNumber && _particleSensors.Any(a => a.Key == r.ParticleSensor && a.Value == r.SensorSerialNumber))
                    .ToArray();

                //Send back on UI thread
                if (Application.Current == null)
                    UpdateSensorReadings(sensorReadings);
                else
                {
                    // With a running application, the update is queued to the main thread because
                    // it raises property-change notifications for bound views; without one, it
                    // runs at once on the event's thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateSensorReadings(sensorReadings);
                    });
                }

            }
            catch(Exception)
            {
            }
        }

        private void updateSensorReadingHigh(SensorReading sensorReading)
        {
            // The lookup key includes the reading's unit, so a reading in a unit missing from the
            // summaries is ignored.
            if (SensorReadingFormattedHighs == null)
                return;

            var value = sensorReading.ConvertedCurrentReading;
            var particleSensor = sensorReading.ParticleSensor;
            var unitOfMeasure = sensorReading.UnitOfMeasure;
            var searchParameter = new KeyValuePair<ParticleSensor, UnitOfMeasure?>(particleSensor, unitOfMeasure);

            if (!SensorReadingFormattedHighs.ContainsKey(searchParameter))
                return;

            // Only a strictly greater value replaces the high. With a high of 25.0, a reading of
            // 25.4 is stored and freshly formatted, while 25.0 leaves it unchanged.
            if (value <= SensorReadingFormattedHighs[searchParameter].Key)
                return;

            SensorReadingFormattedHighs[searchParameter] = getFormattedReadingPair(particleSensor, unitOfMeasure, value);
        }

        private void updateSensorReadingLow(SensorReading sensorReading)
        {
            if (SensorReadingFormattedLows == null)
                return;

            var value = sensorReading.ConvertedCurrentReading;
            var particleSensor = sensorReading.ParticleSensor;
            var unitOfMeasure = sensorReading.UnitOfMeasure;
            var searchParameter = new KeyValuePair<ParticleSensor, UnitOfMeasure?>(particleSensor, unitOfMeasure);

            if (!SensorReadingFormattedLows.ContainsKey(searchParameter))
                return;

            // Mirrors the high update: only a strictly smaller value replaces the low, compared
            // against the stored raw number.
            if (value >= SensorReadingFormattedLows[searchParameter].Key)
                return;

            SensorReadingFormattedLows[searchParameter] = getFormattedReadingPair(particleSensor, unitOfMeasure, value);
        }
        
        
        /// <summary>
        /// Picks the daylight or standard name of the container's zone for the given time; an
        /// unknown zone or any exception yields an empty string, so the text ends at the time.
        /// </summary>
        private string GetTimeZoneName(DateTimeOffset time, Container controller)
        {
            try
            {
                var timezoneId = controller.TimeZoneId;
                var timezoneInfo = _timezoneService.GetTimeZoneInfo(timezoneId);

                if (timezoneInfo != null)
                {
                    if (timezoneInfo.IsDaylightSavingTime(time))
                    {
                        return timezoneInfo.DaylightName;
                    }
                    else
                    {
                        return timezoneInfo.StandardName;
                    }
                }

            }
            catch { }

            return "";
        }
    }
}
