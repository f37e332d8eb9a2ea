using Elnorex.Models.Operational;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.StoredProcedureResults;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        private void setAuxValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
        {
            deviceState.a = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.State).FirstOrDefault();
            deviceState.am = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.IsManual).FirstOrDefault();
            deviceState.at = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.Throttle).FirstOrDefault();
            deviceState.abv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.b = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.B).Select(m => m.State).FirstOrDefault();
            deviceState.bm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.B).Select(m => m.IsManual).FirstOrDefault();
            deviceState.bt = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.B).Select(m => m.Throttle).FirstOrDefault();
            deviceState.bbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.B).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.c = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.C).Select(m => m.State).FirstOrDefault();
            deviceState.cm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.C).Select(m => m.IsManual).FirstOrDefault();
            deviceState.ct = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.C).Select(m => m.Throttle).FirstOrDefault();
            deviceState.cbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.C).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.d = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.D).Select(m => m.State).FirstOrDefault();
            deviceState.dm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.D).Select(m => m.IsManual).FirstOrDefault();
            deviceState.dt = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.D).Select(m => m.Throttle).FirstOrDefault();
            deviceState.dbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.D).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.e = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.E).Select(m => m.State).FirstOrDefault();
            deviceState.em = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.E).Select(m => m.IsManual).FirstOrDefault();
            deviceState.et = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.E).Select(m => m.Throttle).FirstOrDefault();
            deviceState.ebv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.E).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.f = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.F).Select(m => m.State).FirstOrDefault();
            deviceState.fm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.F).Select(m => m.IsManual).FirstOrDefault();
            deviceState.ft = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.F).Select(m => m.Throttle).FirstOrDefault();
            deviceState.fbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.F).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.g = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.G).Select(m => m.State).FirstOrDefault();
            deviceState.gm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.G).Select(m => m.IsManual).FirstOrDefault();
            deviceState.gt = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.G).Select(m => m.Throttle).FirstOrDefault();
            deviceState.gbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.G).Select(m => m.BacnetValue).FirstOrDefault();
            deviceState.h = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.State).FirstOrDefault();
            deviceState.hm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.IsManual).FirstOrDefault();
            deviceState.ht = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.Throttle).FirstOrDefault();
            deviceState.hbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.BacnetValue).FirstOrDefault();
        }
    }
}
