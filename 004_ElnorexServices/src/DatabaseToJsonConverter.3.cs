using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Interfaces;
using Elnorex.Models.Operational;
using Elnorex.Models.StoredProcedureResults;

namespace Elnorex.Services
{
	public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
	{
		#region Private Methods

		private void setSwitchValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
		{
			deviceState.d1 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch1).Select(m => m.State).FirstOrDefault();
			deviceState.d1m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch1).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d1t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch1).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d2 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch2).Select(m => m.State).FirstOrDefault();
			deviceState.d2m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch2).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d2t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch2).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d3 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch3).Select(m => m.State).FirstOrDefault();
			deviceState.d3m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch3).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d3t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch3).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d4 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch4).Select(m => m.State).FirstOrDefault();
			deviceState.d4m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch4).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d4t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch4).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d5 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch5).Select(m => m.State).FirstOrDefault();
			deviceState.d5m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch5).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d5t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch5).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d6 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch6).Select(m => m.State).FirstOrDefault();
			deviceState.d6m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch6).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d6t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch6).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d7 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch7).Select(m => m.State).FirstOrDefault();
			deviceState.d7m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch7).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d7t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch7).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d8 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch8).Select(m => m.State).FirstOrDefault();
			deviceState.d8m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch8).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d8t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch8).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d9 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch9).Select(m => m.State).FirstOrDefault();
			deviceState.d9m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch9).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d9t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch9).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d10 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.State).FirstOrDefault();
			deviceState.d10m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d10t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d10 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.State).FirstOrDefault();
			deviceState.d10m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d10t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.DigitalSwitch10).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d11 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch1).Select(m => m.State).FirstOrDefault();
			deviceState.d11m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch1).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d11t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch1).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d12 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch2).Select(m => m.State).FirstOrDefault();
			deviceState.d12m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch2).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d12t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch2).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d13 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch3).Select(m => m.State).FirstOrDefault();
			deviceState.d13m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch3).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d13t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch3).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d14 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch4).Select(m => m.State).FirstOrDefault();
			deviceState.d14m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch4).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d14t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch4).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d15 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch5).Select(m => m.State).FirstOrDefault();
			deviceState.d15m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch5).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d15t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch5).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d16 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch6).Select(m => m.State).FirstOrDefault();
			deviceState.d16m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch6).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d16t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.AnalogSwitch6).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d17 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve1).Select(m => m.State).FirstOrDefault();
			deviceState.d17m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve1).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d17t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve1).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d18 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve2).Select(m => m.State).FirstOrDefault();
			deviceState.d18m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve2).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d18t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve2).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d19 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve3).Select(m => m.State).FirstOrDefault();
			deviceState.d19m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve3).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d19t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve3).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d20 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve4).Select(m => m.State).FirstOrDefault();
			deviceState.d20m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve4).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d20t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve4).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d21 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve5).Select(m => m.State).FirstOrDefault();
			deviceState.d21m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve5).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d21t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve5).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d22 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve6).Select(m => m.State).FirstOrDefault();
			deviceState.d22m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve6).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d22t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.ProportionalValve6).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d23 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.State).FirstOrDefault();
			deviceState.d23m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d23t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d24 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.State).FirstOrDefault();
			deviceState.d24m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d24t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.Throttle).FirstOrDefault();

		}
		#endregion
	}
}
