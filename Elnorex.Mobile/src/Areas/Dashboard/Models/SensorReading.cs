/*
 * One reading of one sensor as the dashboard shows it: the raw value the controller reported, the
 * value converted to the user's units and its text, when it was measured (DateTime, the
 * controller's time stamp) and when the app received it. A reading is stale once it is older than
 * its module's stale-reading threshold; a wireless (RF) module that has never reported carries no
 * time stamp (the epoch) and is left out of the dashboard.
 */
using System;
using System.Linq;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Models.Operational;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Areas.Dashboard.Models
{
    public class SensorReading
    {
        public static readonly DateTimeOffset UninitializedTimestampLimit = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public Guid SensorId { get; set; }
        public string SensorName { get; set; }
        public ParticleSensor ParticleSensor { get; set; }
        public ProductType ProductType { get; set; }
        public string ModuleSerialNumber { get; set; }
        public string SensorSerialNumber { get; set; }
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public decimal CurrentReading { get; set; }
        public int? CurrentAdc { get; set; }
        public decimal ConvertedCurrentReading { get; set; }
        public string FormattedReading { get; set; }
        public ushort? CalibrationTimestamp { get; set; }
        public DateTimeOffset DateTime { get; set; }
        public DateTimeOffset ReceivedDateTime { get; set; }

        /// <summary>
        /// A wireless module that has not reported since the controller started (no time stamp).
        /// </summary>
        public bool IsUninitializedRf => ProductType.IsWirelessModule() && DateTime < UninitializedTimestampLimit;

        public bool IsStale => IsStaleAt(DateTimeOffset.UtcNow);

        /// <summary>
        /// Whether the reading belongs in a chart: measured at a known time and formatted.
        /// </summary>
        public bool IsValid => !IsUninitializedRf && DateTime > DateTimeOffset.MinValue && FormattedReading != null;

        public bool IsStaleAt(DateTimeOffset now)
            => now - DateTime > TimeSpan.FromSeconds(ProductType.GetStaleReadingThreshold());

        /// <summary>
        /// The controller of the updater that has the module with this serial number.
        /// </summary>
        public static Container FindControllerBySerialNumber(ISensorReadingsUpdater sensorReadingsUpdater, string moduleSerialNumber)
        {
            if (string.IsNullOrEmpty(moduleSerialNumber))
                return null;

            return sensorReadingsUpdater?.Controllers?
                .FirstOrDefault(c => c?.Modules?.Any(m => m.SerialNumber == moduleSerialNumber) == true);
        }

        /// <summary>
        /// The time shown for a reading: its UTC time on the controller's clock (time zone and
        /// daylight saving). The controller is looked up once by module serial number and kept in
        /// <paramref name="controller"/> for the next call; without a controller the UTC time is
        /// returned.
        /// </summary>
        public static DateTime GetDateTimeInControllerTimezone(DateTimeOffset dateTime, ISensorReadingsUpdater sensorReadingsUpdater,
            string moduleSerialNumber, ref Container controller)
            => GetDateTimeInControllerTimezone(dateTime.UtcDateTime, sensorReadingsUpdater, moduleSerialNumber, ref controller);

        /// <summary>
        /// As above for a time without an offset, which is taken as UTC.
        /// </summary>
        public static DateTime GetDateTimeInControllerTimezone(DateTime dateTime, ISensorReadingsUpdater sensorReadingsUpdater,
            string moduleSerialNumber, ref Container controller)
        {
            var utcDateTime = System.DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);

            if (controller == null)
                controller = FindControllerBySerialNumber(sensorReadingsUpdater, moduleSerialNumber);

            if (controller == null)
                return utcDateTime;

            return Elnorex.Models.Operational.Container.GetAdjustedTimestamp(utcDateTime, controller.TimeZoneOffset,
                controller.TimeZoneObservesDaylightSaving, Elnorex.Models.Operational.Container.IsTimeZoneInEurope(controller.TimeZoneId));
        }
    }
}
