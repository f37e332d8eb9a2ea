using System.Collections.Generic;
using System.Linq;
using Elnorex.Core;
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Models.Enum;
using Elnorex.Models.Operational;
using Elnorex.Models.StoredProcedureResults;

namespace Elnorex.Services
{
        public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
        {
            private void setEnvironmentLightingCanopyDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql,
             ParticleDataPoints dataPoint)
            {
                dataPoint.at =
                  controllerDashboardReadingsSql.Where(
                      m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_AmbientTemperature).Select(m => m.Value)
                      .FirstOrDefault();

                dataPoint.at2 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_SpareAmbientTemperature)
                        .Select(m => m.Value)
                        .FirstOrDefault();

                dataPoint.ah =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_RelativeHumidity)
                        .Select(m => m.Value)
                        .FirstOrDefault();
                dataPoint.vpd =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_VPD)
                        .Select(m => m.Value)
                        .FirstOrDefault();
                dataPoint.c =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_CO2)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.bl =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_LightStrength)
                        .Select(m => m.Value)
                        .FirstOrDefault();

                dataPoint.ll =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_LightSetting)
                        .Select(m => m.Value)
                        .FirstOrDefault();
            }

            private void setMultiIOControllerDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql,
             ParticleDataPoints dataPoint)
            {
                dataPoint.gp1 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueOne)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp2 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueTwo)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp3 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueThree)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp4 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueFour)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp5 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueFive)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp6 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueSix)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp7 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueSeven)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.gp8 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.GeneralPurpose_ValueEight)
                    .Select(m => m.Value)
                    .FirstOrDefault();
            }

            private void setCurrentLoopInputDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql,
             ParticleDataPoints dataPoint)
            {
                dataPoint.cl1 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop1)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.cl2 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop2)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.cl3 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop3)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.cl4 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop4)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                dataPoint.clu1 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop1)
                    .Select(m => m.UnitOfMeasure)
                    .FirstOrDefault();

                dataPoint.clu2 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop2)
                    .Select(m => m.UnitOfMeasure)
                    .FirstOrDefault();

                dataPoint.clu3 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop3)
                    .Select(m => m.UnitOfMeasure)
                    .FirstOrDefault();

                dataPoint.clu4 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop4)
                    .Select(m => m.UnitOfMeasure)
                    .FirstOrDefault();

                dataPoint.clm1 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop1)
                    .Select(m => m.DataPointMetric)
                    .FirstOrDefault();

                dataPoint.clm2 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop2)
                    .Select(m => m.DataPointMetric)
                    .FirstOrDefault();

                dataPoint.clm3 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop3)
                    .Select(m => m.DataPointMetric)
                    .FirstOrDefault();

                dataPoint.clm4 =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.CurrentLoop4)
                    .Select(m => m.DataPointMetric)
                    .FirstOrDefault();
            }
        }
}
