using Elnorex.Models.Api;
using Elnorex.Models.StoredProcedureResults;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        private void setBacnetGatewayDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.b1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowNc3)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch1)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch2)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch3)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b5 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm1)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b6 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm2)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b7 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm3)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.b8 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm4)
                .Select(m => m.Value)
                .FirstOrDefault();

            dataPoint.bm1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowNc3)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch1)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch2)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch3)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm5 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm1)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm6 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm2)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm7 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm3)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bm8 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm4)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault();

            dataPoint.bu1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowNc3)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch1)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch2)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowSwitch3)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu5 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm1)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu6 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm2)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu7 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm3)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();

            dataPoint.bu8 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == Models.Operational.ParticleSensor.BACnetAflowAlarm4)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault();
        }
    }
}
