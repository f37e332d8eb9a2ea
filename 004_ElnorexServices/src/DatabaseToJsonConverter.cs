using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Elnorex.Models.StoredProcedureResults;
using Elnorex.Models.Particle;
using Elnorex.Models.Operational;
using Elnorex.Models.Api;
using ProductType = Elnorex.Models.Operational.ProductType;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        public DatabaseToJsonConverter()
        {
        }
        public string processDBDeviceStates(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql)
        {
            List<DeviceStates> deviceStates = new List<DeviceStates>();

            foreach (var deviceState in controllerDashboardDeviceStateSql.GroupBy(m => {return new { m.ModuleSerialNumber, m.ProductType }; }))
            {
                ParticleDeviceState particleDeviceState = new ParticleDeviceState
                {
                    sn = deviceState.Key.ModuleSerialNumber,
                    ts = deviceState.OrderBy(m => m.Timestamp).Select(m => m.Timestamp).LastOrDefault()
                };

                switch (deviceState.Key.ProductType)
                {
                    case (ProductType)7:
                    case (ProductType)12:
                    case (ProductType)13:
                    case (ProductType)19:
                    case (ProductType)28:
                    case (ProductType)34:
                    case (ProductType)35:
                    case (ProductType)38:
                    case (ProductType)39:
                    case (ProductType)44:
                    case (ProductType)45:
                    case (ProductType)48:
                    case (ProductType)52:
                    case (ProductType)53:
                    case (ProductType)55:
                    case (ProductType)58:
                    case (ProductType)59:
                    case (ProductType)60:
                    case (ProductType)62:
                    case (ProductType)64:
                    case (ProductType)65:
                    case (ProductType)66:
                    case (ProductType)68:
                    case (ProductType)75:
                    case (ProductType)76:
                    case (ProductType)81:
                    case (ProductType)87: setAuxValues(deviceState, particleDeviceState); break;
                    case (ProductType)32:
                    case (ProductType)33:
                    case (ProductType)51:
                    case (ProductType)57:
                    case (ProductType)79: setSwitchValues(deviceState, particleDeviceState); break;
                    case (ProductType)4: setPumpValues(deviceState, particleDeviceState); break;

                }
                DeviceStates deviceState_ = new DeviceStates(particleDeviceState);
                deviceStates.Add(deviceState_);
            }
            return JsonConvert.SerializeObject(deviceStates, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
