using Elnorex.Extensions.Timezones;
using Elnorex.Extensions.Units;
using Elnorex.Models.Api;
using Elnorex.Models.Identity;
using Elnorex.Models.StoredProcedureResults;
using Elnorex.Models.Operational;
using Elnorex.Models.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        private void setWeatherStationDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.ot = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.oh = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationHumidity).Select(m => m.Value).FirstOrDefault();
            dataPoint.ov = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationVoltage).Select(m => m.Value).FirstOrDefault();
            dataPoint.oa = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationAtmosphericPressure).Select(m => m.Value).FirstOrDefault();
            dataPoint.wd = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationWindDirection).Select(m => m.Value).FirstOrDefault();
            dataPoint.ws = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationWindSpeed).Select(m => m.Value).FirstOrDefault();
            dataPoint.pc = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationPrecipitation).Select(m => m.Value).FirstOrDefault();
            dataPoint.pr = Convert.ToInt32(controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationPrecipitationProbability).Select(m => m.Value).FirstOrDefault());
        }

        private void setNutrientController008DataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.st = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWaterTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.p = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointpH).Select(m => m.Value).FirstOrDefault();
            dataPoint.p2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointpHAdjusted).Select(m => m.Value).FirstOrDefault();
            dataPoint.t = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.fr = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointDuration).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.Value).FirstOrDefault();

            dataPoint.clu1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();

            dataPoint.clm1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
        }

    }
}
