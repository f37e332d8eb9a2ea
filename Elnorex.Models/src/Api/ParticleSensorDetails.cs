/*
 * Flattens the capabilities of one Operational.ParticleSensor enum value into plain properties for
 * an API response. The parameterless constructor leaves every property at its default. The other
 * constructor asks one extension method on the enum per property, so the flags can differ for the
 * same sensor when the firmware version or calibration timestamp passed in differs.
 */
using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ParticleSensorDetails
    {
        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Int32 SortId { get; set; }
        public Boolean AllowCalibrateToValue { get; set; }
        public Boolean AllowManualAdjustment { get; set; }
        public Boolean AllowProportionalControl { get; set; }
        public Single ManualAdjustmentRange { get; set; }
        public Single ManualAdjustmentStepValue { get; set; }
        public Boolean IsBinary { get; set; }
        public Boolean IsEligibleForRules { get; set; }
        public Boolean IsTemperatureSensor { get; set; }
        public Boolean IsCurrentLoop { get; set; }
        public Boolean SupportsCalibration { get; set; }
        public String AbbreviatedReadingField { get; set; }
        public Boolean UsesCalibrationUnitOfMeasure { get; set; }

        public ParticleSensorDetails() { }

        public ParticleSensorDetails(Operational.ParticleSensor particleSensor, Int32 firmwareVersion, UInt16? calibrationTimestamp)
        {
            // Id is the enum's underlying number and Name its member name from ToString, so both
            // identify the same sensor type.
            Id = (Int32)particleSensor;
            Name = particleSensor.ToString();
            Description = particleSensor.ToDescription();
            SortId = particleSensor.GetSortId();
            AllowCalibrateToValue = particleSensor.AllowCalibrateToValue(firmwareVersion, calibrationTimestamp);
            // The third and fourth arguments are fixed to null and false, so this flag depends
            // only on the sensor type, firmware version and calibration timestamp.
            AllowManualAdjustment = particleSensor.AllowManualAdjustment(firmwareVersion, calibrationTimestamp, null, false);
            AllowProportionalControl = particleSensor.AllowProportionalControl();
            // Range and step are requested with a null argument, so neither depends on the
            // firmware version or timestamp given to this constructor.
            ManualAdjustmentRange = particleSensor.GetManualAdjustmentRange(null);
            ManualAdjustmentStepValue = particleSensor.GetManualAdjustmentStepValue(null);
            IsBinary = particleSensor.IsBinary();
            IsEligibleForRules = particleSensor.IsEligibleForRules();
            IsTemperatureSensor = particleSensor.IsTemperatureSensor();
            IsCurrentLoop = particleSensor.IsCurrentLoop();
            SupportsCalibration = particleSensor.SupportsCalibration();
            AbbreviatedReadingField = particleSensor.ToAbbreviated();
            UsesCalibrationUnitOfMeasure = particleSensor.UsesCalibrationUnitOfMeasure();
        }
    }
}
