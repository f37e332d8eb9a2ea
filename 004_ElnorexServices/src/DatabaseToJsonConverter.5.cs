using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Sql;
using Elnorex.Models.StoredProcedureResults;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        #region private methods

        private void setEightChannelAnalogExpansionDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.a1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel1).Select(m => m.Value).FirstOrDefault();
            dataPoint.a2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel2).Select(m => m.Value).FirstOrDefault();
            dataPoint.a3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel3).Select(m => m.Value).FirstOrDefault();
            dataPoint.a4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel4).Select(m => m.Value).FirstOrDefault();
            dataPoint.a5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel5).Select(m => m.Value).FirstOrDefault();
            dataPoint.a6 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel6).Select(m => m.Value).FirstOrDefault();
            dataPoint.a7 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel7).Select(m => m.Value).FirstOrDefault();
            dataPoint.a8 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel8).Select(m => m.Value).FirstOrDefault();

            dataPoint.au1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel1).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel2).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel3).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel4).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel5).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au6 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel6).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au7 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel7).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au8 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel8).Select(m => m.UnitOfMeasure).FirstOrDefault();

            dataPoint.am1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel1).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel2).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel3).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel4).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel5).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am6 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel6).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am7 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel7).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.am8 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel8).Select(m => m.DataPointMetric).FirstOrDefault();
        }

        #endregion
    }
}
