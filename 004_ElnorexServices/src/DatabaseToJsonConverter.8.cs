using System.Linq;
using System.Collections.Generic;

using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.StoredProcedureResults;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        #region Particle Data Points
        private void setIrrigationControllerDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.sm1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SoilMoistureSensor1)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sm2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SoilMoistureSensor2)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sm3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SoilMoistureSensor3)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sm4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SoilMoistureSensor4)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.st1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.WaterTankSwitch1)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.st2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.WaterTankSwitch2)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.st3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.WaterTankSwitch3)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.st4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.WaterTankSwitch4)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.se1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SolenoidValve1)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.se2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SolenoidValve2)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.se3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SolenoidValve3)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.se4 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SolenoidValve4)
                .Select(m => m.Value)
                .FirstOrDefault();

        }

        private void setNutrientControllerDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.st = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SolutionTemp)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.p = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.PumpSpeed)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.t = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.RemoteMqttTopic)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.@do = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.DissolvedOxygen)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.f = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.Flowrate)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sw1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SwitchSensor1)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sw2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SwitchSensor2)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.sw3 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SwitchSensor3)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.fr = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.FultonRatio)
                .Select(m => m.Value)
                .FirstOrDefault();
        }
        #endregion
    }
}
