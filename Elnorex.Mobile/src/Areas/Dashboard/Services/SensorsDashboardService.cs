/*
 * Turns raw controller data points into dashboard SensorReading objects. GetSensorReadings fetches
 * the readingsJson variable for all device ids of a container and matches each data point to a
 * module by serial. GetSensorReading then converts and formats the value for each of that module's
 * sensors. The updater also calls GetSensorReading directly for pushed points, so polled and
 * pushed readings are built the same way.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Annotations;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Container = Elnorex.Services.CloudApi.Models.Container;
using SensorReading = Elnorex.Mobile.Areas.Dashboard.Models.SensorReading;
using SensorResponse = Elnorex.Services.CloudApi.Models.SensorResponse;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class SensorsDashboardService : ISensorsDashboardService
    {
        private readonly IControllerService _controllerService;
        private readonly ISensorReadingConverter _sensorReadingConverter;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;

        public SensorsDashboardService(IControllerService controllerService, ISensorReadingConverter sensorReadingConverter, ISensorReadingFormatter sensorReadingFormatter)
        {
            _controllerService = controllerService;
            _sensorReadingConverter = sensorReadingConverter;
            _sensorReadingFormatter = sensorReadingFormatter;
        }

        /// <summary>
        /// Returns null rather than an empty array when the controller service returns no data, and
        /// the updater treats that as a failed poll.
        /// </summary>
        public async Task<SensorReading[]> GetSensorReadings([NotNull] Container container, bool bypassDatabase = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            var requestIds = container.GetDeviceIds();

            var containerReadings = await _controllerService.GetVariable<ParticleDataPoints>(requestIds, "readingsJson", bypassDatabase, cancellationToken, true);

            if (containerReadings == null) return null;

            var readings = new System.Collections.Generic.List<SensorReading>();
            foreach (var sensorReadings in containerReadings.Select(s => s.Value))
            {
                // The first module whose serial matches is used; data points for unknown modules
                // add nothing.
                var module = container.Modules.FirstOrDefault(m => m.SerialNumber == sensorReadings.sn);

                if (module?.Sensors != null)
                    readings.AddRange(module.Sensors.Select(s => GetSensorReading(s, sensorReadings, module.ProductType)).Where(r => r != null));
            }

            return readings.ToArray();
        }

        /// <summary>
        /// Returns null when the data point names a different sensor serial or holds no value for
        /// this sensor's particle sensor.
        /// </summary>
        public SensorReading GetSensorReading(SensorResponse sensor, ParticleDataPoints sensorReadings, Elnorex.Models.Operational.ProductType productType)
        {
            const int particleSensor10VoltAdcInfinityInternal = 100;

            // A blank ssn is accepted for any sensor of the module.
            if (!string.IsNullOrWhiteSpace(sensorReadings.ssn) && sensorReadings.ssn != sensor.SerialNumber)
            {
                // Received a sensor reading for a sensor that is no longer related to the module
                return null;
            }

            var value = sensorReadings.GetReading(sensor.ParticleSensor, out var currentAdc);
            decimal convertedValue = default;
            string formattedValue = null;

            if (value == null)
                return null;

            var calibrationUom = sensor.CalibrationUnitOfMeasure;

            // 10-volt ADC values above 100 are clamped to 100 and shown as the infinity sign, and
            // the sensor's calibration unit is left unchanged.
            if (sensor.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.Sensor10VoltAdc &&
                value > particleSensor10VoltAdcInfinityInternal)
            {
                convertedValue = particleSensor10VoltAdcInfinityInternal;
                formattedValue = "\u221E";
            }
            else if (calibrationUom != null)
            {
                // The converter applies the calibration metric and reports the unit actually used,
                // which replaces the stored calibration unit.
                convertedValue = _sensorReadingConverter.GetConvertedValue(value.Value, (Elnorex.Models.Operational.UnitOfMeasure)sensor.CalibrationUnitOfMeasure, sensor.CalibrationDataPointMetric, out var calibratedUnitOfMeasure);

                formattedValue = _sensorReadingFormatter.Format(convertedValue, calibratedUnitOfMeasure);

                calibrationUom = calibratedUnitOfMeasure;
            }
            else
            {
                // Without a calibration unit, the converter derives the unit from the particle
                // sensor type.
                convertedValue = _sensorReadingConverter.GetConvertedValue(value.Value, sensor.ParticleSensor, out var unitOfMeasure);

                formattedValue = _sensorReadingFormatter.Format(convertedValue, unitOfMeasure);

                calibrationUom = unitOfMeasure;
            }

            // DateTime holds the device timestamp that FilterOutOldReadings uses for ordering,
            // while ReceivedDateTime is the local creation time the updater uses for its 5-second
            // freshness check.
            return new SensorReading
            {
                SensorId = sensor.Guid,
                SensorName = sensor.Name,
                ProductType = productType,
                ModuleSerialNumber = sensorReadings.sn,
                SensorSerialNumber = sensorReadings.ssn,
                ParticleSensor = sensor.ParticleSensor,
                UnitOfMeasure = calibrationUom,
                CurrentReading = value.Value,
                ConvertedCurrentReading = convertedValue,
                CurrentAdc = currentAdc,
                FormattedReading = formattedValue,
                CalibrationTimestamp = sensorReadings.ct,
                DateTime = sensorReadings.ts,
                ReceivedDateTime = DateTimeOffset.Now
            };
        }
    }
}
