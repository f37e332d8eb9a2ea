/*
 * Turns a calibration value into the figure used for its type. Norrorex types are scaled by 100
 * and rounded to a whole number, Trolmaster types pass through unchanged, and any other type is
 * only rounded.
 */
using System;

namespace Elnorex.Models.Api
{
    public static class CalibrationTypeExtensions
    {
        public static decimal CalibrationValue(this CalibrationType type, decimal value)
        {
            switch (type)
            {
                case CalibrationType.NorrorexTemperature:
                case CalibrationType.NorrorexHumidity:
                case CalibrationType.NorrorexLight:
                case CalibrationType.NorrorexCO2:
                case CalibrationType.NorrorexPh:
                case CalibrationType.NorrorexOrp:
                case CalibrationType.NorrorexDo:
                    // Falls through to the rounding below; for example, NorrorexPh with 7.015
                    // becomes 701.5 and then rounds to 702.
                    value = value * 100m;
                    break;
                case CalibrationType.TrolmasterTemperature:
                case CalibrationType.TrolmasterPh:
                case CalibrationType.TrolmasterTds:
                case CalibrationType.TrolmasterVwc:
                    return value; //only zero balance and span has multiplier equal 100;
                default:
                    break;
            }
            // Math.Round on a decimal rounds halves to even, so 2.5 gives 2, and the int cast
            // throws OverflowException for results outside int range.
            return (int)Math.Round(value);
        }
    }
}
