/*
 * Models a sensor on a module, with optional calibration fields that override what its
 * ParticleSensor would otherwise report. SensorType, UnitOfMeasure and DataPointMetric each return
 * the calibration override when it is set and otherwise ask ParticleSensor. SensorGroup passes the
 * resolved SensorType into GetSensorGroup, which buckets the sensor by type first and by hardware
 * input second. The Supports and Include methods answer yes/no questions from UniversalInputType,
 * ParticleSensor, calibration fields and the parent Module; several of them read Module without a
 * null check, so it has to be loaded first. SensorGroupExtensions turns a group into a display
 * label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO.BACnet;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class Sensor : ApiEntity, INamedEntity
    {
        /// <summary>
        /// Only these five collections start out empty; HeatmapSensors, BacnetDevices,
        /// AggregateFromSensors and RuleScriptProperties stay null until assigned, which is why
        /// IncludeInControllerConfig reads AggregateFromSensors with a null-conditional.
        /// </summary>
        public Sensor()
        {
            DataPoints = new List<DataPointLong>();
            DeviceSensorTriggers = new List<DeviceSensorTrigger>();
            SensorAlerts = new List<SensorAlert>();
            Rooms = new List<Room>();
            ReferenceSensorEntities = new List<ReferenceSensorEntity>();
        }

        public int ModuleId { get; set; }
        
        public ParticleSensor ParticleSensor { get; set; }
        
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private float? calibrationSlope2;
        public float? CalibrationSlope2
        {
            get { return calibrationSlope2; }
            set { calibrationSlope2 = value; }
        }

        public const float Ec5_Vwc_SoilSlope2 = 0f;
        public const float Ec5_Vwc_SoilSlope1 = 0.0013f;
        public const float Ec5_Vwc_SoilIntercept = -0.696f;
        public const float Ec5_Vwc_RockwoolSlope2 = 0.000000628f;
        public const float Ec5_Vwc_RockwoolSlope1 = 0.000137f;
        public const float Ec5_Vwc_RockwoolIntercept = -0.183f;

        public const float Tdr_Vwc_Coco100_Slope2 = 0.0048f;
        public const float Tdr_Vwc_Coco100_Slope1 = 1.0725f;
        public const float Tdr_PoreEc_Coco100_Slope2 = 0.4947f;
        public const float Tdr_PoreEc_Coco100_Slope1 = -73.048f;
        public const float Tdr_PoreEc_Coco100_Intercept = 2349.7f;

        private float? calibrationSlope;
        public float? CalibrationSlope
        {
            get { return calibrationSlope; }
            set { calibrationSlope = value; }
        }

        private float? calibrationIntercept;
        public float? CalibrationIntercept
        {
            get { return calibrationIntercept; }
            set { calibrationIntercept = value; }
        }

        /* Conditions of calibration */
        float? calibrationValue;
        public float? CalibrationValue
        {
            get { return calibrationValue; }
            set { calibrationValue = value; }
        }

        UnitOfMeasure? calibrationUnitOfMeasure;
        public UnitOfMeasure? CalibrationUnitOfMeasure
        {
            get { return calibrationUnitOfMeasure; }
            set { calibrationUnitOfMeasure = value; }
        }

        public UnitOfMeasure UnitOfMeasure
        {
            // A set CalibrationUnitOfMeasure always wins; only when it is null is the unit derived
            // from ParticleSensor, and DataPointMetric and SensorType below follow the same
            // override-then-fallback rule.
            get { return this.CalibrationUnitOfMeasure != null ? (UnitOfMeasure)this.CalibrationUnitOfMeasure : this.ParticleSensor.GetUnitOfMeasure(); }
        }

        DataPointMetric? calibrationDataPointMetric;
        public DataPointMetric? CalibrationDataPointMetric
        {
            get { return calibrationDataPointMetric; }
            set { calibrationDataPointMetric = value; }
        }

        public DataPointMetric DataPointMetric
        {
            get { return this.CalibrationDataPointMetric != null ? (DataPointMetric)this.CalibrationDataPointMetric : this.ParticleSensor.GetDataPointMetric(); }
        }

        float? calibrationTemperature;
        public float? CalibrationTemperature
        {
            get { return calibrationTemperature; }
            set { calibrationTemperature = value; }
        }

        private string serialNumber;
        /// <summary>
        /// DataAnnotations validation rejects serial numbers longer than 50 characters.
        /// </summary>
        [StringLength(50)]
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        float? baselineReading;
        public float? BaselineReading
        {
            get { return baselineReading; }
            set { baselineReading = value; }
        }

        int sortId;
        public int SortId
        {
            get { return sortId; }
            set { sortId = value; }
        }

        long? lastDataPointId;
        public long? LastDataPointId
        {
            get { return lastDataPointId; }
            set { lastDataPointId = value; }
        }

        int? bacnetSensorId;
        public int? BacnetSensorId
        {
            get { return bacnetSensorId; }
            set { bacnetSensorId = value; }
        }

        decimal? lastValue;
        public decimal? LastValue
        {
            get { return lastValue; }
            set { lastValue = value; }
        }

        int? lastUnitOfMeasure;
        public int? LastUnitOfMeasure
        {
            get { return lastUnitOfMeasure; }
            set { lastUnitOfMeasure = value; }
        }

        int? lastMetric;
        public int? LastMetric
        {
            get { return lastMetric; }
            set { lastMetric = value; }
        }

        DateTime? lastTimestamp;
        public DateTime? LastTimestamp
        {
            get { return lastTimestamp; }
            set { lastTimestamp = value; }
        }

        SensorType? calibrationSensorType;
        public SensorType? CalibrationSensorType
        {
            get { return calibrationSensorType; }
            set { calibrationSensorType = value; }
        }

        public UniversalInputType UniversalInputType { get; set; }

        public GrowMedium GrowMedium { get; set; }

        public SoilECType SoilECType { get; set; }

        public SensorType SensorType
        {
            get { return this.CalibrationSensorType != null ? (SensorType)this.CalibrationSensorType : this.ParticleSensor.GetSensorType(); }
        }

        public SensorGroup SensorGroup
        {
            // SensorType is never null here, so this path always tries the type mapping first and
            // falls back to ParticleSensor only for types the mapping does not list.
            get { return GetSensorGroup(this.SensorType, this.ParticleSensor);}
        }

        /// <summary>
        /// Maps a sensor to its group in two stages: a listed SensorType decides the group
        /// outright, and otherwise the ParticleSensor decides it as analog, current loop or BACnet
        /// input, ending in None. For example, SoilEc gives Irrigation whatever the hardware is,
        /// while a type outside the list on BacnetInput3 gives BacnetInput. A null sensorType skips
        /// straight to the hardware stage.
        /// </summary>
        public static SensorGroup GetSensorGroup(SensorType? sensorType, ParticleSensor particleSensor) 
        {
            if (sensorType != null)
            {
                switch (sensorType)
                {
                    case SensorType.AmbientTemperature:
                    case SensorType.AmbientHumidity:
                    case SensorType.AmbientCo2:
                    case SensorType.LightLevel:
                    case SensorType.VaporPressureDeficit:
                    case SensorType.ColorTemperature:
                    case SensorType.LightFlicker:
                        return SensorGroup.Climate;
                    case SensorType.SoilMoisture:
                    case SensorType.SoilSalinity:
                    case SensorType.SoilTemperature:
                    case SensorType.SoilEc:
                        return SensorGroup.Irrigation;
                    case SensorType.SolutionTemperature:
                    case SensorType.SolutionPh:
                    case SensorType.SolutionTds:
                    case SensorType.SolutionFloat:
                    case SensorType.FlowRate:
                    case SensorType.AuxiliaryFlowRate:
                        return SensorGroup.Fertigation;
                    case SensorType.OutsideTemperature:
                    case SensorType.OutsideHumidity:
                    case SensorType.OutsideVaporPressure:
                    case SensorType.OutsideAtmosphericPressure:
                    case SensorType.WindDirection:
                    case SensorType.WindSpeed:
                    case SensorType.Par:
                    case SensorType.Precipitation:
                        return SensorGroup.Weather;
                    case SensorType.InputSwitch:
                    case SensorType.PumpAlarm:
                        return SensorGroup.DigitalInput;
                }
            }

            // The analog check runs before the switch, so any ParticleSensor that IsAnalog reports
            // true for is AnalogInput, even if it also appears among the cases below.
            if (particleSensor.IsAnalog()) return SensorGroup.AnalogInput;

            switch (particleSensor)
            {
                case ParticleSensor.CurrentLoopInput1:
                case ParticleSensor.CurrentLoopInput2:
                case ParticleSensor.CurrentLoopInput3:
                case ParticleSensor.CurrentLoopInput4:
                case ParticleSensor.CurrentLoopInput5:
                    return SensorGroup.CurrentLoopInput;
                case ParticleSensor.BacnetInput1:
                case ParticleSensor.BacnetInput2:
                case ParticleSensor.BacnetInput3:
                case ParticleSensor.BacnetInput4:
                case ParticleSensor.BacnetInput5:
                case ParticleSensor.BacnetInput6:
                case ParticleSensor.BacnetInput7:
                case ParticleSensor.BacnetInput8:
                    return SensorGroup.BacnetInput;
                default:
                    return SensorGroup.None;
            }
        }

        public virtual AgrilystEntity AvgMetric { get; set; }
        public virtual AgrilystEntity MinMetric { get; set; }
        public virtual AgrilystEntity MaxMetric { get; set; }
        public virtual AgrilystEntity StdDevMetric { get; set; }

        public virtual ICollection<DataPointLong> DataPoints { get; set; }
        public virtual ICollection<DeviceSensorTrigger> DeviceSensorTriggers { get; set; }
        public virtual ICollection<HeatmapSensor> HeatmapSensors { get; set; }
        public virtual ICollection<SensorAlert> SensorAlerts { get; set; }
        public virtual Module Module { get; set; }
        public virtual DataPointLong LastDataPoint { get; set; }
        public virtual BacnetSensor BacnetSensor { get; set; }
        public virtual ICollection<BacnetDevice> BacnetDevices { get; set; }
        public virtual ICollection<AggregateSensor> AggregateFromSensors { get; set; }
        public virtual ICollection<Room> Rooms { get; set; }
        public virtual ICollection<RuleScriptProperty> RuleScriptProperties { get; set; }
        public virtual ICollection<ReferenceSensorEntity> ReferenceSensorEntities { get; set; }

        /// <summary>
        /// Determines if this sensor should be synced to the controller.
        /// Some sensors such as an aggregate sensor may not be sent to the controller
        /// </summary>
        public bool IncludeInControllerConfig(bool includeAggregateSensors, bool includeDailyLightIntegral = false)
        {
            // The checks run in order and the first match wins, so an aggregate sensor is included
            // even without calibration when includeAggregateSensors is true; with it false,
            // aggregation alone never qualifies a sensor.
            if (includeAggregateSensors)
            {
                if (AggregateFromSensors?.Count > 0) { return true; }
            }
            /* Module room controller. */
            if (this.Module.ProductType == ProductType.RoomControllerInputModule) return true;

            // A chosen grow medium or soil EC type marks the sensor as needing controller-side
            // handling, so either one alone is enough to include it.
            if (this.GrowMedium != GrowMedium.None) return true;
            if (this.SoilECType != SoilECType.None) return true;

            // A DailyLightIntegral metric counts only when the caller asks for it; the metric
            // check at the end of the method excludes it, so without the flag a DLI-only
            // calibration leaves the sensor out.
            if (includeDailyLightIntegral) { if (this.CalibrationDataPointMetric == DataPointMetric.DailyLightIntegral) return true; }

            /* Has additional calibration. */
            if (this.CalibrationSlope != null) return true;
            if (this.CalibrationIntercept != null) return true;
            if (this.CalibrationTemperature != null) return true;
            if (this.CalibrationUnitOfMeasure != null) return true;
            // Any other override metric counts as extra calibration; a sensor with none of these
            // fields set and no qualifying module, medium or aggregate returns false.
            if (this.CalibrationDataPointMetric != null && this.CalibrationDataPointMetric != DataPointMetric.DailyLightIntegral) return true;

            return false;
        }

        /// <summary>
        /// Finds whether another live sensor on the same module is bound to the virtual BACnet
        /// object whose instance matches this sensor's input. The instance comes from this sensor's
        /// BACnet object name when it parses, otherwise from its analog input index plus one.
        /// </summary>
        public bool HasMatchingDliSensor()
        {
            var bacnetObject = (this.BacnetSensor?.Name).ToBacnetObject();
            // Sensors with a DeleteTimestamp are left out, so a deleted virtual sensor does not
            // count as a match. The list still contains this sensor itself.
            Sensor[] sensors = this.Module.Sensors.Where(s => !s.DeleteTimestamp.HasValue).ToArray();
            // Stays 0 when the sensor is neither a parsable BACnet object nor an analog input with
            // a valid index, so the lookup then searches for the virtual object with instance 0.
            uint parSensorInstance = 0;
            if (bacnetObject != null)
            {
                parSensorInstance = bacnetObject.Value.Instance;
            }
            else if (this.ParticleSensor.IsAnalog())
            {
                var idx = this.ParticleSensor.GetAnalogInputIndex();
                if (idx >= 0)
                {
                    // Analog indexes are zero-based while instances start at 1: an analog input
                    // with index 2 looks for the virtual object with instance 3.
                    parSensorInstance = (uint)idx + 1;
                }
            }
            // Matches by comparing the formatted object name string exactly, so a sibling bound to
            // the same instance under a different object type does not match.
            return sensors.Any(s => s.BacnetSensor?.Name == BacnetObjectTypes.VIRTUAL.ToBacnetString(parSensorInstance)); 
        }

        public bool SupportsAdaptiveLightDimming()
        {
            // True for light-level or PAR hardware, or for any sensor whose calibration reports
            // PAR, so an analog input recalibrated to PAR also qualifies.
            return this.ParticleSensor == ParticleSensor.LightLevel
                || this.ParticleSensor == ParticleSensor.Par
                || this.CalibrationDataPointMetric == DataPointMetric.Par;
        }

        public bool SupportsCurrentLoopScaling()
        {
            return this.UniversalInputType == UniversalInputType.CurrentLoop
                || this.ParticleSensor.IsCurrentLoop();
        }

        public bool SupportsAnalogVoltageScaling(ProductType controllerProductType)
        {
            // Controllers whose product type implements the equipment list never get analog
            // voltage scaling, whatever the input type.
            if (controllerProductType.ImplementsEquipmentList()) return false;
            return this.UniversalInputType == UniversalInputType.AnalogVoltage
                || this.ParticleSensor.IsAnalog();
        }

        public bool SupportsGrowNetScaling(ProductType productType, string vendorProductName)
        {
            // Only these three module product types can qualify; for any other product type the
            // vendor name is never examined.
            if (productType == ProductType.NorrorexModule
                || productType == ProductType.TrolmasterModule
                || productType == ProductType.LinkModule)
            {
                switch (vendorProductName)
                {
                    case "SXC":
                    case "SXE":
                    case "SXF":
                    case "SXG":
                    case "SXH":
                    case "PHX":
                    case "SXHF":
                    case "SXHL":
                    case "SXIR":
                    case "SXCR":
                    case "PHXR":
                    case "WCS-1":
                    case "WCS-2":
                    case "AMP-3":
                        // A listed vendor product qualifies unless it has been recalibrated to
                        // vapor pressure deficit; a null calibration metric still qualifies.
                        return this.CalibrationDataPointMetric != DataPointMetric.VaporPressureDeficit;
                }
            }
            return false;
        }

        public bool SupportsPercentageScaling()
        {
            // Each guard returns false early, so the sensor needs a loaded BACnet module, a vendor
            // product that counts as a Metz analog input and a BACnet object name that parses as
            // an analog input.
            if (this.Module == null) return false;
            bool isBacnetProduct = this.Module.ProductType.IsBacNetProduct();
            if (!isBacnetProduct) return false;
            bool isMetzAnalogInput = VendorProducts.IsMetzAnalogInput(this.Module.VendorProductName);
            if (!isMetzAnalogInput) return false;
            var bacnetObject = this.BacnetSensor?.Name;
            // The name is null when no BacnetSensor is attached, and it goes to ParseObjectName as
            // it is.
            BacnetObjectType bacnetObjectType = BacnetObjectTypeExtension.ParseObjectName(bacnetObject);
            return bacnetObjectType == BacnetObjectType.Analog_Input;
        }

        public bool SupportsResistanceScaling()
        {
            return this.UniversalInputType == UniversalInputType.Resistance;
        }

        public bool IsDeleted()
        {
            // Deletion cascades downward: the sensor counts as deleted if it, its module or the
            // module's container carries a DeleteTimestamp, so Module and Module.Container have to
            // be loaded.
            if (this.DeleteTimestamp.HasValue) return true; /* Deleted */
            if (this.Module.DeleteTimestamp.HasValue) return true; /* Deleted */
            if (this.Module.Container.DeleteTimestamp.HasValue) return true; /* Deleted */

            return false;
        }
    }

    public static class SensorGroupExtensions
    {
        /// <summary>
        /// Spells out the four groups whose enum names are run together; the other groups, None
        /// included, are shown under their enum name unchanged.
        /// </summary>
        public static string GetGroupName(this SensorGroup sensorGroup)
        {
            switch (sensorGroup)
            {
                case SensorGroup.AnalogInput: return "Analog Input";
                case SensorGroup.CurrentLoopInput: return "Current Loop Input";
                case SensorGroup.DigitalInput: return "Digital Input";
                case SensorGroup.BacnetInput: return "BACNet";
                default: return sensorGroup.ToString();
            }
        }

    }
}
