using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.StoredProcedureResults;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        private void setNutrientModuleDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.st = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_Reading_SolutionTemperature))
                .Select(m => m.Value)
                .FirstOrDefault(); // SolutionTemperature;

            dataPoint.p = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_Reading_PH))
                .Select(m => m.Value)
                .FirstOrDefault(); // pH;

            dataPoint.p2 = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_Reading_PHTemperature))
                .Select(m => m.Value)
                .FirstOrDefault(); // pHSensorTemperature;

            dataPoint.t = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_Reading_ECTemperature))
                .Select(m => m.Value)
                .FirstOrDefault(); // ecSensorTemperature;

            dataPoint.fr = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.SystemData_FlowRate))
                .Select(m => m.Value)
                .FirstOrDefault(); // FlowRate;

            dataPoint.cl1 = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1))
                .Select(m => m.Value)
                .FirstOrDefault(); // temperature1;

            dataPoint.cl2 = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2))
                .Select(m => m.Value)
                .FirstOrDefault(); // temperature2;

            dataPoint.clu1 = (UnitOfMeasure?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1))
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault(); // temperature1;

            dataPoint.clu2 = (UnitOfMeasure?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2))
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault(); // temperature2;

            dataPoint.clm1 = (DataPointMetric?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1))
                .Select(m => m.DataPointMetric)
                .FirstOrDefault(); // temperatureMetric1;

            dataPoint.clm2 = (DataPointMetric?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2))
                .Select(m => m.DataPointMetric)
                .FirstOrDefault(); // temperatureMetric2;

            dataPoint.f = (decimal?)controllerDashboardReadingsSql
                .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModuleData_DosingRateForCropUptake))
                .Select(m => m.Value)
                .FirstOrDefault(); // DosingRateForCropUptake;

            dataPoint.sw1 = (decimal?)controllerDashboardReadingsSql
               .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModuleWaterTank_Reading_Float1))
               .Select(m => m.Value)
               .FirstOrDefault(); // Float1;

            dataPoint.sw2 = (decimal?)controllerDashboardReadingsSql
               .Where(m => (((ParticleSensor)m.ParticleSensor) == ParticleSensor.NutrientModuleWaterTank_Reading_Float2))
               .Select(m => m.Value)
               .FirstOrDefault(); // Float2;
        }
    }
}
