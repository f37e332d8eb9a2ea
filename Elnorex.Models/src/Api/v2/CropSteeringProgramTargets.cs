/*
 * Converts crop-steering dryback and shot values between relative and percent VWC, using each
 * program's RampUpTarget as the field capacity. The request converter rewrites the request in
 * place and returns that same object. The response and program converters build a new targets
 * object instead. All three share convertUoM and use the same precision per field: one decimal for
 * RampUpShotDryback and MaintenanceDryBack, whole numbers for the rest.
 */
using Elnorex.Models.Operational;
using System;

namespace Elnorex.Models.Api.v2
{
    public class CropSteeringProgramTargets
    {
        public decimal AdditionalDryBack { get; set; }
        public decimal RampUpShotSize { get; set; }
        public decimal RampUpShotDryback { get; set; }
        public decimal RampUpTarget { get; set; }
        public decimal MaintenanceDryBack { get; set; }
        public decimal DryBackTarget { get; set; }

        public static CropSteeringProgramRequest ConvertFromCropSteeringProgramRequest(CropSteeringUnitOfMeasure fromUoM, CropSteeringUnitOfMeasure toUoM, CropSteeringProgramRequest request)
        {
            // RampUpTarget is read before any field changes and is not itself converted, so every
            // field scales against the same capacity.
            var fieldCapacity = request.RampUpTarget;

            request.AdditionalDryBack = convertUoM(fromUoM, toUoM, request.AdditionalDryBack, 0, fieldCapacity);
            request.RampUpShotSize = convertUoM(fromUoM, toUoM, request.RampUpShotSize, 0, fieldCapacity);
            // A missing shot dryback is taken as 1.5 in the source unit before conversion.
            request.RampUpShotDryback = convertUoM(fromUoM, toUoM, request.RampUpShotDryback??1.5m, 1, fieldCapacity);
            request.MaintenanceDryBack = convertUoM(fromUoM, toUoM, request.MaintenanceDryBack, 1, fieldCapacity);
            request.DryBackTarget = convertUoM(fromUoM, toUoM, request.DryBackTarget, 0, fieldCapacity);

            return request;
        }

        public static CropSteeringProgramTargets ConvertFromCropSteeringProgramResponse(CropSteeringUnitOfMeasure fromUoM, CropSteeringUnitOfMeasure toUoM, CropSteeringProgramResponse response)
        {
            var fieldCapacity = response.RampUpTarget;

            var targets = new CropSteeringProgramTargets
            {
                AdditionalDryBack = convertUoM(fromUoM, toUoM, response.AdditionalDryBack, 0, fieldCapacity),
                RampUpShotSize = convertUoM(fromUoM, toUoM, response.RampUpShotSize, 0, fieldCapacity),
                RampUpShotDryback = convertUoM(fromUoM, toUoM, response.RampUpShotDryback??1.5m, 1, fieldCapacity),
                MaintenanceDryBack = convertUoM(fromUoM, toUoM, response.MaintenanceDryBack, 1, fieldCapacity),
                DryBackTarget = convertUoM(fromUoM, toUoM, response.DryBackTarget, 0, fieldCapacity),
            };

            return targets;
        }

        public static CropSteeringProgramTargets ConvertFromCropSteeringProgram(CropSteeringUnitOfMeasure fromUoM, CropSteeringUnitOfMeasure toUoM, CropSteeringProgram response)
        {
            var fieldCapacity = response.RampUpTarget;

            var targets = new CropSteeringProgramTargets
            {
                AdditionalDryBack = convertUoM(fromUoM, toUoM, response.AdditionalDryBack, 0, fieldCapacity),
                RampUpShotSize = convertUoM(fromUoM, toUoM, response.RampUpShotSize, 0, fieldCapacity),
                RampUpShotDryback = convertUoM(fromUoM, toUoM, response.RampUpShotDryback ?? 1.5m, 1, fieldCapacity),
                MaintenanceDryBack = convertUoM(fromUoM, toUoM, response.MaintenanceDryBack, 1, fieldCapacity),
                DryBackTarget = convertUoM(fromUoM, toUoM, response.DryBackTarget, 0, fieldCapacity),
            };

            return targets;
        }

        /// <summary>
        /// Relative to percent computes value/100 × capacity, and percent to relative computes
        /// value/capacity × 100. For example, 50 relative with a capacity of 60 gives 30 percent,
        /// and back again gives 50. Any other pair of units, including identical ones, returns
        /// value unrounded.
        /// </summary>
        private static decimal convertUoM(
            CropSteeringUnitOfMeasure fromUoM, 
            CropSteeringUnitOfMeasure toUoM,
            decimal value, 
            int precision, 
            decimal fieldCapacity)
        {
            // A zero or negative capacity would make the percent-to-relative division fail or be
            // meaningless, so the value passes through unchanged.
            if (fieldCapacity <= 0)
            {
                return value;
            }

            if (fromUoM == CropSteeringUnitOfMeasure.RelativeVWC && toUoM == CropSteeringUnitOfMeasure.PercentVWC)
            {
                // Math.Round uses banker's rounding by default, so 2.5 at precision 0 becomes 2.
                value = Math.Round((value / 100.0M) * fieldCapacity, precision);
            }

            if (fromUoM == CropSteeringUnitOfMeasure.PercentVWC && toUoM == CropSteeringUnitOfMeasure.RelativeVWC)
            {
                value = Math.Round((value / fieldCapacity) * 100.0M, precision);
            }

            return value;
        }
    }
}
