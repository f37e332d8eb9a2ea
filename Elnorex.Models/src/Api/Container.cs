/*
 * Describes the full API view of one controller or room: day and time-zone settings, feature
 * switches, notification settings, units, and the modules, schedules, triggers, timers, rules and
 * recipes attached to it. Container builds on the slim summary. It adds one computed flag,
 * RulesRequireNewPortal, derived from the room conversion flag and from the triggers and
 * schedules. ContainerSettings is the matching settings input, with several fields nullable where
 * Container's are not.
 */
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Elnorex.Models.Api
{
    public class Container : ContainerSlimResponse
    {
        /// <summary>
        /// Has no setter and is never assigned in this class, so it stays the empty array it starts
        /// with.
        /// </summary>
        [Required]
        public IEnumerable<ModuleGroupResponse> ModuleGroups { get; } = new ModuleGroupResponse[0];
        /// <summary>
        /// This will be populated with data for models created after May 2020
        /// </summary>
        public Container() : base()
        {
            // The other list properties, except ModuleGroups, start null until assigned;
            // RulesRequireNewPortal checks for null, and other readers must too.
            ControllerMetadata = new List<ControllerMetadataResponse>();
        }
        [Required]
        public bool UseLightScheduleForDayStartEnd { get; set; }
        [Required]
        public TimeSpan DayStartTime { get; set; }

        [Required]
        public TimeSpan DayEndTime { get; set; }

        public string CountryCode { get; set; }

        public string TimeZoneId { get; set; }

        [Required]
        public decimal TimeZoneOffset { get; set; }
        
        public bool TimeZoneObservesDaylightSaving { get; set; }
        
        public decimal? ShutdownTemperature { get; set; }
        
        [Required]
        public byte LedBrightness { get; set; }
        
        [Required]
        public DayNightOption LedDayNightOption { get; set; }

        [Required]
        public bool EnableInlineDosing { get; set; }

        [Required]
        public bool EnableStrokePumpDosing { get; set; }
        
        [Required] 
        public bool EnableAnalogLightingOverride { get; set; }
        
        [Required]
        public bool EnableMotorControls { get; set; }
        
        public bool EnableCropSteeringRecipes { get; set; }

        /// <summary>
        /// These capability flags default to false, so a controller reports a feature only when the
        /// flag is set.
        /// </summary>
        [Required]
        public bool SupportsStreaming { get; set; } = false;

        public bool SupportsTargetPh { get; set; } = false;

        public bool SupportsTdrSubstrateCalibrations { get; set; } = false;
        
        public bool SupportsMotorControlPositioning { get; set; } = false;

        public ControllerFirmwareOptions FirmwareOptions { get; set; }

        // IotEdgeFirmwareOptions
        public IotEdgeFirmwareOptions IotEdgeFirmwareOptions { get; set; } = null;

        [Required]
        public bool IsSharedController { get; set; }
       
        [Required]
        public decimal MinimumLightingVoltage { get; set; }
        
        [Required]
        public decimal InactiveLightingVoltage { get; set; }

        public TimeSpan? NutrientDosingRunTime { get; set; }

        public TimeSpan? NutrientDosingWaitTime { get; set; }
        
        public int? FirmwareVersion { get; set; }

        [Required]
        public string NotificationEmailAddresses { get; set; }
        
        [Required]
        public IEnumerable<Guid> NotificationEmailGroupIds { get; set; }

        public TimeSpan? NotificationOfflineDuration { get; set; }

        /// <summary>
        /// Setting this makes RulesRequireNewPortal true regardless of triggers and schedules.
        /// </summary>
        public bool ConvertedToRoom { get; set; }

        /// <summary>
        /// When using GEP firmware (Generic), the controller is a different class since Functions are flexible. 
        /// At this time, no other class would be eligible of crop steering
        /// </summary>
        public bool SupportsCropSteering { get; set; } = false;

        /// <summary>
        /// This controller does not allow edits because their subscription is no longer active
        /// </summary>
        public bool IsReadOnly { get; set; } = false;

        /// <summary>
        /// Historical data for some sensors will collected at a faster rate than normally available to the
        /// customer. This will trigger deviceinit to provide the class with different thresholds.
        /// </summary>
        public bool EnableHighFrequencyJournalData { get; set; } = false;

        /// <summary>
        /// Room or Controller distinction
        /// </summary>
        public bool IsRoom { get; set; } = false;

        /// <summary>
        /// Null by default, so readers must handle a unit that is not set.
        /// </summary>
        public UnitOfMeasure? TempUnitOfMeasure { get; set; } = null;

        public UnitOfMeasure? TdsUnitOfMeasure { get; set; } = null;

        /// <summary>
        /// Declares its own Modules of the full ModuleResponse type, which hides the base class's
        /// slim Modules; code that holds the object as a ContainerSlimResponse reads the base
        /// property, which is a separate value.
        /// </summary>
        [Required]
        public IEnumerable<ModuleResponse> Modules { get; set; }
        [Required]
        public IEnumerable<DeviceScheduleResponse> Schedules { get; set; }
        [Required]
        public IEnumerable<DeviceSensorTriggerResponse> SensorTriggers { get; set; }
        [Required]
        public IEnumerable<DeviceTimerResponse> Timers { get; set; }
        [Required]
        public IEnumerable<ManualTaskResponse> ManualTasks { get; set; }
        [Required]
        public IEnumerable<NestCameraScheduleResponse> NestCameraSchedules { get; set; }
        [Required]
        public IEnumerable<RuleGroupResponse> RuleGroups { get; set; }
        public IEnumerable<RuleGroupFolderResponse> RuleGroupFolders { get; set; }
        [Required]
        public IEnumerable<DosingRecipeResponse> DosingRecipes { get; set; }
        [Required]
        public IEnumerable<MotorControlResponse> MotorControls { get; set; } 
        // V1 is not fully supported with shared gep controllers
        [Required]
        public IEnumerable<ModuleResponse> SharedModules { get; set; } 
        [Required]
        public IEnumerable<DosingRecipeResponse> SharedDosingRecipes { get; set; }
        public IEnumerable<ScriptRuleResponse> RuleScripts { get; set; }

        /// <summary>
        /// Created by the constructor, so it is non-null unless a caller assigns null.
        /// </summary>
        public List<ControllerMetadataResponse> ControllerMetadata { get; set; }
        
        /// <summary>
        /// True when the container was converted to a room, or when any sensor trigger or schedule
        /// has a SetpointOption; a null collection counts as having none.
        /// </summary>
        public bool RulesRequireNewPortal
        {
            get
            {
                // Checked first and returns at once, so the collections are not scanned for
                // converted rooms.
                if (this.ConvertedToRoom) return true;

                if (this.SensorTriggers != null)
                {
                    // Check to see if the sensor trigger is a target control trigger
                    if (this.SensorTriggers.Any(x => x.SetpointOption != null)) return true;
                }
                // Check to see if the schedule uses target settings
                if (this.Schedules != null)
                {
                    // For example, three schedules where only one has a SetpointOption still
                    // return true, while an empty or null Schedules falls through to false.
                    if (this.Schedules.Any(x => x.SetpointOption != null)) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns Name as is, which may be null.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
    /// <summary>
    /// Unlike Container, this type requires CountryCode and TimeZoneId, while LedBrightness,
    /// LedDayNightOption and the lighting voltages are nullable, so a payload that leaves them out
    /// arrives with null.
    /// </summary>
    public class ContainerSettings
    {
        [Required]
        public string Name { get; set; }
        public bool UseLightScheduleForDayStartEnd { get; set; }
        [Required]
        public TimeSpan DayStartTime { get; set; }

        [Required]
        public TimeSpan DayEndTime { get; set; }

        [Required]
        public string CountryCode { get; set; }

        [Required]
        public string TimeZoneId { get; set; }

        [Required]
        public decimal TimeZoneOffset { get; set; }
        
        public bool? TimeZoneObservesDaylightSaving { get; set; }
        
        public decimal? ShutdownTemperature { get; set; }
        
        public byte? LedBrightness { get; set; }
        
        public DayNightOption? LedDayNightOption { get; set; }
        
        public bool EnableAnalogLightingOverride { get; set; }
        
        public decimal? MinimumLightingVoltage { get; set; }
        
        public decimal? InactiveLightingVoltage { get; set; }

        public TimeSpan? NutrientDosingRunTime { get; set; }

        public TimeSpan? NutrientDosingWaitTime { get; set; }
        
        public string NotificationEmailAddresses { get; set; }
        public IEnumerable<Guid> NotificationEmailGroupIds { get; set; }

        public TimeSpan? NotificationOfflineDuration { get; set; }

        /// <summary>
        /// Appears only here, not on Container.
        /// </summary>
        public bool? BetaFirmwareOptIn { get; set; }
        public UnitOfMeasure? TempUnitOfMeasure { get; set; }
        public UnitOfMeasure? TdsUnitOfMeasure { get; set; }
    }
}
