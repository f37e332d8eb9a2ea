/*
 * Holds one controller's settings and its related records, and answers questions about them. Local
 * time comes from a fixed UTC offset plus one hour when a daylight-saving rule applies, with the
 * rule chosen by whether the time zone id is European. The Sunday helpers and the two rule methods
 * work out each year's daylight-saving boundaries in UTC. Other methods walk the loaded navigation
 * collections to build a sorted hardware listing, find shared controllers in the same
 * organization, and copy the first active light schedule's times into the day start and end.
 */
namespace Elnorex.Models.Operational
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.DataAnnotations;
  using System.Linq;
  using System.Text;
  using Setpoint;
  using SetpointPrograms;

  public class Container : ApiEntity
  {
    /// <summary>
    /// Lowest firmware version that SupportsVirtualSensors accepts; firmware 411 or higher
    /// qualifies.
    /// </summary>
    public const int VirtualSensorsFirmwareVersion = 411;
    /// <summary>
    /// The constructor gives most collections an empty list so that items can be added to a new
    /// controller at once; ParticleEvents, ControllerEvents, ControllerVariables,
    /// ControllerFunctionCalls, SetpointScheduleDailies, SensorTriggerPrograms, SchedulePrograms,
    /// TimerPrograms and ProductRegistrationAuthCodes are not set here.
    /// </summary>
    public Container()
    {
      DosingRecipes = new List<DosingRecipe>();
      JournalImages = new List<JournalImage>();
      JournalNotes = new List<JournalNote>();
      Modules = new List<Module>();
      ModuleGroups = new List<ModuleGroup>();
      NestCameraSchedules = new List<NestCameraSchedule>();
      RuleGroups = new List<RuleGroup>();
      RuleGroupFolders = new List<RuleGroupFolder>();
      Dashboards = new List<Dashboard>();
      EmailGroupAssignments = new List<EmailGroupAssignment>();
      Rooms = new List<Room>();

      SetPointValues = new List<SetPointEntry>();
      ScheduleSetPointEntries = new List<ScheduleSetPointEntry>();
      AdvancedRulesPrograms = new List<AdvancedRulesProgram>();
    }
    public int CustomerId { get; set; }
    public int? ControllerGroupId { get; set; }
    [Display(Name = "Controller")]
    public string Name { get; set; }
    public string DeviceId { get; set; }
    public string AzureEdgeDeviceId { get; set; }
    public bool IsOutOfService { get; set; }
    public TimeSpan DayStartTime { get; set; }
    public TimeSpan DayEndTime { get; set; }
    public string CountryCode { get; set; }
    public string TimeZoneId { get; set; }
    /// <summary>
    /// Offset in hours from UTC, used as the standard-time offset; it is a decimal so that
    /// fractional zones such as 5.5 work, and one hour is added on top of it during daylight
    /// saving.
    /// </summary>
    public decimal TimeZoneOffset { get; set; }
    public bool TimeZoneObservesDaylightSaving { get; set; }
    [Display(Name = "Lighting Shutdown Temp.")]
    public decimal? ShutdownTemperature { get; set; }
    [Display(Name = "Disable No Data Lighting Shutdown")]
    public bool DisableNoDataLightingShutdown { get; set; }
    public byte LedBrightness { get; set; }
    public DayNightOption LedDayNightOption { get; set; }
    public bool DisableRfListening { get; set; }
    public bool ResetOnConfigUpdate { get; set; }
    public bool EnableInlineDosing { get; set; }
    public bool EnableStrokePumpDosing { get; set; }
    public bool EnableAnalogLightingOverride { get; set; }
    public bool EnableMotorControls { get; set; }
    public bool IsSharedController { get; set; }
    /// <summary>
    /// Counts only modules that are not deleted; comparing with true turns a null Modules
    /// collection into false.
    /// </summary>
    public bool HasNutrientModule => Modules?.Any(m => !m.DeleteTimestamp.HasValue && m.IsNutrientModule) == true;
    public decimal MinimumLightingVoltage { get; set; }
    public decimal InactiveLightingVoltage { get; set; }
    public TimeSpan? NutrientDosingRunTime { get; set; }
    public TimeSpan? NutrientDosingWaitTime { get; set; }
    [Display(Name = "Firmware")]
    public int? FirmwareVersion { get; set; }
    public string NotificationEmailAddresses { get; set; }
    public TimeSpan? NotificationOfflineDuration { get; set; }
    public int? DefaultDashboardId { get; set; }
    public bool DisableNewRfModuleDetection { get; set; }
    public bool BypassCloudPartnerApi { get; set; }
    public bool UseLightScheduleForDayStartEnd { get; set; }
    [Display(Name = "Supports Crop Steering")]
    public bool SupportsCropSteering { get; set; }
    public bool EnableCropSteeringRecipes { get; set; }
    public bool ConvertedToRoom { get; set; }
    public string LastKnownIpAddress { get; set; }
    public UnitOfMeasure? TempUnitOfMeasure { get; set; }
    public UnitOfMeasure? TdsUnitOfMeasure { get; set; }
    public int? DefaultRoomId { get; set; }

    public bool SupportsVirtualSensors
    {
      get
      {
        // A controller with no recorded firmware version is treated as not supporting virtual
        // sensors.
        if (!FirmwareVersion.HasValue) return false;
        return FirmwareVersion.Value >= VirtualSensorsFirmwareVersion;
      }
    }

    // Navigation properties
    public virtual AgrilystEntity AgrilystEntity { get; set; }
    public virtual Customer Customer { get; set; }
    public virtual ControllerGroup ControllerGroup { get; set; }
    public virtual Dashboard DefaultDashboard { get; set; }
    public virtual Room DefaultRoom { get; set; }
    public virtual ICollection<DosingRecipe> DosingRecipes { get; set; }
    public virtual ICollection<JournalImage> JournalImages { get; set; }
    public virtual ICollection<JournalNote> JournalNotes { get; set; }
    public virtual ICollection<ModuleGroup> ModuleGroups { get; set; }
    public virtual ICollection<Module> Modules { get; set; }
    public virtual ICollection<NestCameraSchedule> NestCameraSchedules { get; set; }
    public virtual ICollection<ParticleEvent> ParticleEvents { get; set; }
    public virtual ICollection<ControllerEvent> ControllerEvents { get; set; }
    public virtual ICollection<RuleGroup> RuleGroups { get; set; }
    public virtual ICollection<RuleGroupFolder> RuleGroupFolders { get; set; }
    public virtual ICollection<Dashboard> Dashboards { get; set; }
    public virtual ICollection<ControllerVariable> ControllerVariables { get; set; }
    public virtual ICollection<ControllerFunctionCall> ControllerFunctionCalls { get; set; }
    public virtual ICollection<EmailGroupAssignment> EmailGroupAssignments { get; set; }
    public virtual ICollection<Room> Rooms { get; set; }
    public virtual ICollection<SetPointEntry> SetPointValues { get; set; }
    public virtual ICollection<ScheduleSetPointEntry> ScheduleSetPointEntries { get; set; }
    public virtual ICollection<SetpointScheduleDaily> SetpointScheduleDailies { get; set; }
    public virtual ICollection<SensorTriggerProgram> SensorTriggerPrograms { get; set; }
    public virtual ICollection<ScheduleProgram> SchedulePrograms { get; set; }
    public virtual ICollection<TimerProgram> TimerPrograms { get; set; }
    public virtual ICollection<AdvancedRulesProgram> AdvancedRulesPrograms { get; set; }

    public virtual ICollection<ProductRegistrationAuthCode> ProductRegistrationAuthCodes { get; set; }

    /// <summary>
    /// Finds the module whose inventory serial number equals this controller's DeviceId; it is null
    /// when no module matches.
    /// </summary>
    public ProductInventory ProductInventory => Modules.FirstOrDefault(m => m.ProductInventory?.SerialNumber == DeviceId)?.ProductInventory;
    public Product Product => ProductInventory?.Product;
    /// <summary>
    /// Based only on the id prefix, so a null or non-"Europe/" id uses the American daylight-saving
    /// rule.
    /// </summary>
    public bool TimeZoneIsInEurope => IsTimeZoneInEurope(TimeZoneId);

    public DateTime GetAdjustedTimestamp(DateTime dateTimeUtc)
    {
      return GetAdjustedTimestamp(dateTimeUtc, TimeZoneOffset, TimeZoneObservesDaylightSaving, TimeZoneIsInEurope);
    }

    public ScheduleSetPointEntry GetScheduleSetPoint()
    {
      // Returns the first schedule setpoint that is not deleted and has no room, so room-specific
      // entries are skipped; it is null if there is none.
      return ScheduleSetPointEntries.FirstOrDefault(x => !x.DeleteTimestamp.HasValue && !x.RoomId.HasValue);
    }

    public static DateTime GetAdjustedTimestamp(DateTime dateTimeUtc, decimal timeZoneOffset, bool timeZoneObservesDaylightSaving, bool timeZoneIsInEurope)
    {
      // MinValue and MaxValue come back unchanged, because shifting them by the offset could fall
      // outside the DateTime range and throw.
      if (dateTimeUtc == DateTime.MinValue || dateTimeUtc == DateTime.MaxValue) return dateTimeUtc;
      // Example: offset -5 with daylight saving, at 12:00 UTC in July, gives -4, so the result is
      // 08:00.
      var adjustedTimeZoneOffset = getAdjustedTimeZoneOffset(dateTimeUtc, timeZoneOffset, timeZoneObservesDaylightSaving, timeZoneIsInEurope);
      return dateTimeUtc.AddHours(adjustedTimeZoneOffset);
    }

    public DateTimeOffset GetAdjustedTimestampOffset(DateTimeOffset dateTimeOffsetUtc)
    {
      // The daylight-saving test uses only the clock part of the input and ignores its offset, so
      // the input is expected to be at UTC.
      var adjustedTimeZoneOffset = getAdjustedTimeZoneOffset(dateTimeOffsetUtc.DateTime,
        TimeZoneOffset, TimeZoneObservesDaylightSaving, TimeZoneIsInEurope);

      // The clock time and the offset attached to it come from the same daylight-saving decision,
      // so the two agree.
      return new DateTimeOffset(GetAdjustedTimestamp(dateTimeOffsetUtc.DateTime), TimeSpan.FromHours(adjustedTimeZoneOffset));
    }

    /// <summary>
    /// Writes one line per module that is not deleted (its ProductType), followed by one "(name)
    /// sensor" line for each of its sensors and one "(name) device" line for each of its devices;
    /// the sorting helpers make the text independent of collection order.
    /// </summary>
    public string GetHardwareProfile()
    {
      var stringBuilder = new StringBuilder();
      var orderedModules = getOrderedModules();

      foreach (var module in orderedModules)
      {
        stringBuilder.AppendLine(string.Format("{0}", module.ProductType));

        var orderedSensors = getOrderedSensors(module);

        foreach (var sensor in orderedSensors)
        {
          stringBuilder.AppendLine(string.Format("({0}) {1}", sensor.Name, sensor.ParticleSensor));
        }

        var orderedDevices = getOrderedDevices(module);

        foreach (var device in orderedDevices)
        {
          stringBuilder.AppendLine(string.Format("({0}) {1}", device.Name, device.ParticleDevice));
        }
      }

      return stringBuilder.ToString();
    }

    public IEnumerable<Container> GetSharedControllers(bool includeSelf = false)
    {
      // A controller whose organization has ElnorexGuid only looks within its own customer.
      // Otherwise it looks at every customer in the organization that is not deleted. With no
      // customer or organization it uses an empty set.
      var customers = this.Customer?.Organization?.Guid == Organization.ElnorexGuid
        ? new[] { Customer }
        : Customer?.Organization?.Customers.Where(c => !c.DeleteTimestamp.HasValue) ?? new Customer[0];

      // Keeps only shared controllers that are not deleted; this controller is left out unless
      // includeSelf is true.
      return customers.SelectMany(c => c.Containers)
        .Where(c => c.IsSharedController && (c != this || includeSelf) && !c.DeleteTimestamp.HasValue);
    }

    public bool IsDaylightSavingTime(DateTime dateTimeUtc)
    {
      // Zones that do not observe daylight saving are never in it, whatever the date.
      if (!TimeZoneObservesDaylightSaving) return false;
      return isDaylightSavingTime(dateTimeUtc, TimeZoneOffset, TimeZoneIsInEurope);
    }

    public bool IsEspDevice()
    {
      // An ESP device has a 24-character DeviceId that starts with twelve zeros; an IoT Edge id
      // takes precedence and makes this false.
      return DeviceId != null && DeviceId.StartsWith("000000000000") && DeviceId.Length == 24 && !IsIotEdgeDevice();
    }

    public bool IsIotEdgeDevice()
    {
      // Any non-empty AzureEdgeDeviceId counts.
      return !string.IsNullOrEmpty(AzureEdgeDeviceId);
    }

    public static bool IsTimeZoneInEurope(string timeZoneId)
    {
      // Null gives false; the prefix match is case-sensitive.
      return timeZoneId?.StartsWith("Europe/") ?? false;
    }

    // Call this function to update the controller's day start and end times based on the lights' schedule.
    public bool UpdateDayStartEndFromLightSchedule()
    {
      // If the flag is off, this returns false and the stored times stay as they are.
      if (!UseLightScheduleForDayStartEnd) return false;

      // Takes the first active, non-deleted light schedule in an active, non-deleted rule group;
      // when several match, collection order decides which one wins.
      var lightSchedule = RuleGroups.Where(g => g.IsActive && !g.DeleteTimestamp.HasValue).SelectMany(g => g.DeviceSchedules)
        .Where(s => s.IsActive && !s.DeleteTimestamp.HasValue).FirstOrDefault(s => s.Device?.DeviceType == DeviceType.Light);

      if (lightSchedule == null) return false;

      // Only this object's properties change here; nothing is saved.
      DayStartTime = lightSchedule.StartTime;
      DayEndTime = lightSchedule.EndTime;

      return true;
    }

    public bool HasUserDefinedRules()
    {
      // Returns true at the first rule group that has rules; deleted and inactive groups are not
      // filtered out.
      foreach (var rulegroup in RuleGroups)
      {
        var hasRules = rulegroup.HasRules;
        if (hasRules) return hasRules;
      }
      return false;
    }

    private static double getAdjustedTimeZoneOffset(DateTime dateTimeUtc, decimal timeZoneOffset, bool timeZoneObservesDaylightSaving, bool timeZoneIsInEurope)
    {
      var isDaylightSaving = timeZoneObservesDaylightSaving
        && isDaylightSavingTime(dateTimeUtc, timeZoneOffset, timeZoneIsInEurope);
      // Example: a standard offset of 1 during daylight saving gives 2.0; outside daylight saving
      // it stays 1.0.
      return (double)timeZoneOffset + (isDaylightSaving ? 1 : 0);
    }

    private static DateTime getFirstSundayOfMonth(int month, int year)
    {
      // Starts at midnight UTC on the 1st and moves forward a day at a time; if the 1st is a
      // Friday, the result is the 3rd.
      var utcTimestamp = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Utc);

      while (utcTimestamp.DayOfWeek != System.DayOfWeek.Sunday)
      {
        utcTimestamp = utcTimestamp.AddDays(1);
      }

      return utcTimestamp;
    }

    private static DateTime getLastSundayOfMonth(int month, int year)
    {
      // Adding one month to the 1st and stepping back one day gives the month's last day, and the
      // loop then walks back to a Sunday.
      var utcTimestamp = new DateTime(year, month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1).AddDays(-1);

      while (utcTimestamp.DayOfWeek != System.DayOfWeek.Sunday)
      {
        utcTimestamp = utcTimestamp.AddDays(-1);
      }

      return utcTimestamp;
    }

    private static DateTime getSecondSundayOfMonth(int month, int year)
    {
      // Starting one day after the first Sunday, the loop stops at the next Sunday, which is
      // always seven days after the first.
      var utcTimestamp = getFirstSundayOfMonth(month, year).AddDays(1);

      while (utcTimestamp.DayOfWeek != System.DayOfWeek.Sunday)
      {
        utcTimestamp = utcTimestamp.AddDays(1);
      }

      return utcTimestamp;
    }

    private static IEnumerable<Device> getOrderedDevices(Module module)
    {
      // Leaves out deleted devices and sorts by ParticleDevice, then by name.
      return module.Devices.Where(s => !s.DeleteTimestamp.HasValue).OrderBy(s => s.ParticleDevice).ThenBy(d => d.Name);
    }

    private IEnumerable<Module> getOrderedModules()
    {
      // Sorts by ProductType, then by the name of each module's first sensor, then by its first
      // device; these tie-breakers look at the first item in collection order, deleted or not.
      return Modules.Where(m => !m.DeleteTimestamp.HasValue).OrderBy(m => m.ProductType)
                    .ThenBy(m => m.Sensors.FirstOrDefault()?.Name).ThenBy(m => m.Devices.FirstOrDefault()?.Name);
    }

    private static IEnumerable<Sensor> getOrderedSensors(Module module)
    {
      // Leaves out deleted sensors and sorts by ParticleSensor, then by name.
      return module.Sensors.Where(s => !s.DeleteTimestamp.HasValue).OrderBy(s => s.ParticleSensor).ThenBy(s => s.Name);
    }

    private static bool isDaylightSavingTime(DateTime dateTimeUtc, decimal timeZoneOffset, bool timeZoneIsInEurope)
    {
      return timeZoneIsInEurope
        ? isEuropeanDaylightSavingTime(dateTimeUtc, timeZoneOffset)
        : isAmericanDaylightSavingTime(dateTimeUtc, timeZoneOffset);
    }

    private static bool isAmericanDaylightSavingTime(DateTime dateTimeUtc, decimal timeZoneOffset)
    {
      // The change happens at 02:00 local standard time on the second Sunday of March, which is
      // midnight minus (offset - 2) hours in UTC; for an offset of -5 that is 07:00 UTC.
      var dstStart = getSecondSundayOfMonth(3, dateTimeUtc.Year) - TimeSpan.FromHours((double)timeZoneOffset - 2);
      // The end is 02:00 local daylight time on the first Sunday of November, which equals 01:00
      // standard time; for an offset of -5 that is 06:00 UTC.
      var dstEnd = getFirstSundayOfMonth(11, dateTimeUtc.Year) - TimeSpan.FromHours((double)timeZoneOffset - 1);
      return dateTimeUtc >= dstStart && dateTimeUtc < dstEnd;
    }

    private static bool isEuropeanDaylightSavingTime(DateTime dateTimeUtc, decimal timeZoneOffset)
    {
      // The European boundaries are fixed at 01:00 UTC on the last Sundays of March and October,
      // so the switch happens at the same instant in every European zone.
      var dstStart = getLastSundayOfMonth(3, dateTimeUtc.Year) + TimeSpan.FromHours(1);
      var dstEnd = getLastSundayOfMonth(10, dateTimeUtc.Year) + TimeSpan.FromHours(1);
      return dateTimeUtc >= dstStart && dateTimeUtc < dstEnd;
    }
  }
}
