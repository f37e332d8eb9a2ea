namespace Elnorex.Models.Api
{
    /// <summary>
    /// Defines the current features that are supported by a Particle Controller (via the current firmware installed on the Controller).
    /// Also, the options below inform the user if a firmware upgrade is pending or if their firmware is out of date.
    /// </summary>
    /// <remarks>
    /// Only data for a SELECTED Controller is returned. This data is sent down a Web API /Controller/GetCurrentUserControllers/ endpoint.
    /// </remarks>
    public struct ControllerFirmwareOptions
    {
        /// <summary>
        /// True if the Controller contains the latest Elnorex firmwware version available. 
        /// </summary>
        public bool? HasLatestFirmwareVersion { get; set; }

        /// <summary>
        /// True if the Controller Elnorex firmware update is pending (typically updated overnight).
        /// </summary>
        public bool? LatestFirmwareUpdateIsPending { get; set; }

        /// <summary>
        /// If the Controller contains an old version of the firmware, warn the user they need to update
        /// </summary>
        public string LatestFirmwareUpgradeWarning { get; set; }

        /// <summary>
        /// The minimum version of Elnorex firmware that is required to use Elnorex. Any version
        /// of the firmware prior to this version will be deprecated.
        /// </summary>
        public bool? RequiresFirmwareUpdate { get; set; }

        /// <summary>
        /// If the Controller contains a Elnorex firmware prior to the required version, then advise that the
        /// user must update their firmware
        /// </summary>
        public string RequiredFirmwareUpdateMessage { get; set; }

        /// <summary>
        /// Device shadow event stream logic required for PMs, Battery Probe and AWS Integration.
        /// </summary>
        public bool EventStreaming { get; set; }

        /// <summary>
        /// Supports substrate calibrations for TDR and Soil probes.
        /// </summary>
        public bool TdrSubstrateCalibrations { get; set; }

        /// <summary>
        /// Supports systemic motor control target and positioning algorithm for Shade operated Fans with partnering light dimming enhancement.
        /// </summary>
        public bool MotorControlPositioning { get; set; }

        /// <summary>
        /// Supports devices queries of pH.
        /// </summary>
        public bool PhTargeting { get; set; }

        /// <summary>
        /// Supports advanced light dimming via PPFD vs TIME QUAD model.
        /// </summary>
        public bool AdaptiveLightDimming { get; set; }

        /// <summary>
        /// Supports new rule-engine conditional logic.
        /// </summary>
        public bool RuleScripts { get; set; }

        /// <summary>
        /// Supports the bacnet devices and sensors
        /// </summary>
        /// <remarks>
        /// Option not presented in the Elnorex Controller Monitor and Test tool.
        /// </remarks>
        public bool BacnetExplorer { get; set; }

        /// <summary>
        /// Supports unique substrate tuning for every pH and Soil probe.
        /// </summary>
        public bool PerProbeSubstrateConfig { get; set; }

        /// <summary>
        /// Supports sensor and device group logic Blueprints.
        /// </summary>
        public bool Blueprints { get; set; }

        /// <summary>
        /// Supports the weather station with par offset values.
        /// </summary>
        public bool WeatherStationParCalibration { get; set; }

        /// <summary>
        /// Supports recitpes with manual task device overrides.
        /// </summary>
        public bool ManualTaskDeviceOverrides { get; set; }
    }
}
