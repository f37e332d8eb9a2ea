/*
 * Turns rows from dashboard database queries into indented JSON strings, one for per-module device
 * states and one for sensor data points. processDBDeviceStates groups state rows by module serial
 * number and product type and builds one ParticleDeviceState per group. For each group, a
 * product-type switch picks a helper that copies State, IsManual, Throttle and sometimes
 * BacnetValue into short-named slots. processDBDataPoints groups reading rows the same way, turns
 * groups that carry sensor serial numbers into one data point per sensor, and otherwise dispatches
 * on product type to a helper that fills that module kind's slots. The class keeps no fields, so
 * the two public methods share no state and may be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Elnorex.Models;
using Elnorex.Models.StoredProcedureResults;
using Elnorex.Models.Particle;
using Elnorex.Models.Operational;
using Elnorex.Models.Api;
using ProductType = Elnorex.Models.Operational.ProductType;
using ParticleDevice = Elnorex.Models.Operational.ParticleDevice;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {
        /// <summary>
        /// Takes no dependencies and sets nothing, so every method below works only on its
        /// arguments and the returned string; one instance can serve any number of calls.
        /// </summary>
        public DatabaseToJsonConverter()
        {
        }
        /// <summary>
        /// Builds one entry per distinct pair of ModuleSerialNumber and ProductType in the input
        /// and returns them as an indented JSON array. Rows for the same serial number but a
        /// different product type land in separate entries. Empty input yields no groups and so
        /// serialises as an empty array, while a null argument makes GroupBy throw
        /// ArgumentNullException before anything is built.
        /// </summary>
        public string processDBDeviceStates(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql)
        {
            // Entries are added in group order, and LINQ to Objects yields groups in the order
            // their first row appears in the input, so the JSON array follows input order.
            List<DeviceStates> deviceStates = new List<DeviceStates>();

            // The key is an anonymous type, which compares by value, so rows with equal serial
            // number and product type join one group. Example: rows (S1, type 7, device A), (S1,
            // type 7, device B) and (S2, type 4, Pump) give two groups, S1 with two rows and S2
            // with one. Inside a group, rows keep their input order, which is what the
            // FirstOrDefault lookups in the helpers rely on.
            foreach (var deviceState in controllerDashboardDeviceStateSql.GroupBy(m => {return new { m.ModuleSerialNumber, m.ProductType }; }))
            {
                // sn names the module; ts is the latest Timestamp in the group, found by sorting
                // ascending and taking the last element. Example: rows stamped 10:00, 10:05 and
                // 09:55 give ts 10:05. A group is never empty, so LastOrDefault always sees at
                // least one row here.
                ParticleDeviceState particleDeviceState = new ParticleDeviceState
                {
                    sn = deviceState.Key.ModuleSerialNumber,
                    ts = deviceState.OrderBy(m => m.Timestamp).Select(m => m.Timestamp).LastOrDefault()
                };

                // The product type decides which helper fills the device slots. The labels are
                // numeric casts, not named members. A product type that matches no case adds no
                // device slots, so its entry carries only sn and ts but is still added to the
                // output.
                switch (deviceState.Key.ProductType)
                {
                    // Every value from here down to the setAuxValues call falls through to one
                    // helper, which fills the lettered slots a to h from devices A to H.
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
                    // These five values fall through to setSwitchValues, which fills the numbered
                    // d slots instead of the lettered ones.
                    case (ProductType)32:
                    case (ProductType)33:
                    case (ProductType)51:
                    case (ProductType)57:
                    case (ProductType)79: setSwitchValues(deviceState, particleDeviceState); break;
                    // Only this one value uses the single pump slot group.
                    case (ProductType)4: setPumpValues(deviceState, particleDeviceState); break;

                }
                // Runs for every group, whether or not a case matched, so the output holds exactly
                // one entry per module and product type pair.
                DeviceStates deviceState_ = new DeviceStates(particleDeviceState);
                deviceStates.Add(deviceState_);
            }
            // NullValueHandling.Ignore leaves every null property out of the JSON, so slots no
            // helper touched, or that FirstOrDefault left null, produce no key at all. A slot of a
            // non-nullable value type would still be written with its default.
            return JsonConvert.SerializeObject(deviceStates, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Copies four readings for each of the devices A to H into matching slots: the bare letter
        /// gets State, the m suffix IsManual, the t suffix Throttle and the bv suffix BacnetValue.
        /// Each slot takes the first row in group order whose ParticleDevice matches, so a later
        /// duplicate row for the same device is ignored. When no row matches, the slot gets the
        /// default of the selected property's type, which for a nullable or reference type is null
        /// and therefore omitted from the JSON.
        /// </summary>
        private void setAuxValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
        {
            // Example: a group with an A row holding State 1, IsManual true and Throttle 50 sets
            // a, am and at to 1, true and 50. Letters with no row of their own, say B, get
            // defaults in all four of their slots.
            deviceState.a = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.State).FirstOrDefault();
            deviceState.am = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.IsManual).FirstOrDefault();
            deviceState.at = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.Throttle).FirstOrDefault();
            // The bv slots are the only ones in this class filled from BacnetValue; the switch and
            // pump helpers never copy it.
            deviceState.abv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.A).Select(m => m.BacnetValue).FirstOrDefault();
            // B through H repeat the four lookups of A with the next device value. Each letter's
            // slots depend only on rows for that letter, so adding a letter means adding all four
            // assignments together to keep its slots in step.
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
            // h is the last letter; by the time the method returns, all 32 lettered slots have
            // been assigned, either from a row or with a default.
            deviceState.h = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.State).FirstOrDefault();
            deviceState.hm = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.IsManual).FirstOrDefault();
            deviceState.ht = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.Throttle).FirstOrDefault();
            deviceState.hbv = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.H).Select(m => m.BacnetValue).FirstOrDefault();
        }

		#region Private Methods

		/// <summary>
		/// Fills numbered slots dN, dNm and dNt with State, IsManual and Throttle, covering slot
		/// numbers 1 to 24; unlike setAuxValues it copies no BACnet value. The lookup rule is the
		/// same: the first matching row in group order wins, and a device with no row leaves the
		/// default of the property type.
		/// </summary>
		private void setSwitchValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
		{
			// Slots d1 to d10 take DigitalSwitch1 to DigitalSwitch10 in order, so the slot number
			// equals the switch number here.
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

			// The numbering runs on past the digital switches: d11 to d16 take AnalogSwitch1 to
			// AnalogSwitch6. A slot number alone therefore does not say which kind of device it
			// holds; d11 is the first analog switch, not an eleventh digital one.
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

			// d17 to d22 carry ProportionalValve1 to ProportionalValve6, again offset so that
			// valve N lands in slot N plus 16.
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

			// d23 and d24 carry Pump1 and Pump2, which are different device values from the single
			// Pump that setPumpValues reads.
			deviceState.d23 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.State).FirstOrDefault();
			deviceState.d23m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d23t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump1).Select(m => m.Throttle).FirstOrDefault();

			deviceState.d24 = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.State).FirstOrDefault();
			deviceState.d24m = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.IsManual).FirstOrDefault();
			deviceState.d24t = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == ParticleDevice.Pump2).Select(m => m.Throttle).FirstOrDefault();

		}
		#endregion

        /// <summary>
        /// Fills only the pa slots from rows whose device is Pump: pa gets State, pam IsManual and
        /// pat Throttle, each from the first matching row. Rows for any other device in the group
        /// are ignored, and with no Pump row all three keep the default of the property type. The
        /// fully qualified enum here is the same type the ParticleDevice alias at the top points
        /// to.
        /// </summary>
        private void setPumpValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
        {
            deviceState.pa = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.State).FirstOrDefault();
            deviceState.pam = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.IsManual).FirstOrDefault();
            deviceState.pat = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.Throttle).FirstOrDefault();
        }

        /// <summary>
        /// Returns an indented JSON array of data points built from reading rows, grouped like the
        /// device states by module serial number and product type. A group in which any row carries
        /// a sensor serial number yields one data point per sensor. Every other group yields
        /// exactly one module-level data point filled by a product-type helper. Empty input gives
        /// an empty array.
        /// </summary>
        public string processDBDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql)
        {
            // Entries are appended in group order and, inside a sensor-bearing module, in the
            // order each sensor serial number first appears in the input.
            var particleDataPoints = new List<ParticleDataPoints>();
            // GroupBy is deferred, so the grouping actually runs when the foreach below starts
            // enumerating, reading the source once at that point.
            var filteredModules = controllerDashboardReadingsSql.GroupBy(m => new
            {
                m.ModuleSerialNumber,
                m.ProductType
            });
            foreach (var module in filteredModules)
            {
                // The test is true as soon as one row in the group has a non-null
                // SensorSerialNumber. The whole group then takes the sensor path, and no
                // module-level data point, timestamp or product-type slots are produced for it.
                if (module.Where(m => m.SensorSerialNumber != null).Count() > 0)
                {
                    // GroupBy accepts null keys, so in a group mixing rows with and without a
                    // sensor serial number, the rows without one form their own group and yield a
                    // data point whose ssn is null. Example: rows with sensor serials X, X, Y and
                    // one null give three data points, for X, Y and null.
                    var filteredSensors = module.GroupBy(m => m.SensorSerialNumber);
                    foreach (var sensor in filteredSensors)
                    {
                        // sn is the module serial and ssn the sensor group's key read from its
                        // first row. This path fills only moisture content, electrical
                        // conductivity and water temperature, each from the first matching row. ts
                        // and all product-type slots stay unset.
                        var dataPoint = new ParticleDataPoints
                        {
                            sn = module.Key.ModuleSerialNumber,
                            ssn = sensor.Select(s => s.SensorSerialNumber).FirstOrDefault(),
                            sms = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.MoistureContent).Select(m => m.Value).FirstOrDefault(),
                            ses = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.ElectricalConductivity).Select(m => m.Value).FirstOrDefault(),
                            sts = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.WaterTemperature).Select(m => m.Value).FirstOrDefault(),
                        };
                        // One entry per sensor; the module itself contributes none on this path.
                        particleDataPoints.Add(dataPoint);
                    }
                }
                else
                {
                    // this should be a module, not a sensor dash tile
                    var dataPoint = new ParticleDataPoints
                    {
                        sn = module.Key.ModuleSerialNumber,
                        ts = module.Select(m => m.Timestamp).FirstOrDefault().Value,
                    };
                    // Dispatch here uses named ProductType members. The ts set above is the
                    // Timestamp of the group's first row in input order, not the latest as in
                    // processDBDeviceStates. Types with no case still get a data point carrying
                    // only sn and ts.
                    switch (module.Key.ProductType)
                    {
                        // Only this type reads Channel1 to Channel8 together with each channel's
                        // unit and metric.
                        case Elnorex.Models.Operational.ProductType.EightChannelAnalogExpansionOutput:
                            setEightChannelAnalogExpansionDataPoints(module, dataPoint);
                            break;
                        // These eleven types share the environment and lighting helper. A type
                        // that lacks one of those sensors finds no matching row and leaves that
                        // slot at its default, which then drops out of the JSON if it is null.
                        case Elnorex.Models.Operational.ProductType.EnvironmentSensor:
                        case Elnorex.Models.Operational.ProductType.LightingExpansionModule:
                        case Elnorex.Models.Operational.ProductType.LightingExpansionModulePigment:
                        case Elnorex.Models.Operational.ProductType.CO2Controller:
                        case Elnorex.Models.Operational.ProductType.CO2ControllerAdvanced:
                        case Elnorex.Models.Operational.ProductType.SprinklerController:
                        case Elnorex.Models.Operational.ProductType.ExpansionControllerAdvanced:
                        case Elnorex.Models.Operational.ProductType.CropSteeringController:
                        case Elnorex.Models.Operational.ProductType.VentilationController:
                        case Elnorex.Models.Operational.ProductType.SolutionChiller:
                        case Elnorex.Models.Operational.ProductType.EnvironmentSensor2:
                            setEnvironmentLightingCanopyDataPoints(module, dataPoint);
                            break;
                        // Six controller types share the eight general-purpose value slots.
                        case Elnorex.Models.Operational.ProductType.MultiIoController:
                        case Elnorex.Models.Operational.ProductType.RelayExpansionModule:
                        case Elnorex.Models.Operational.ProductType.MultiIoControllerBasic:
                        case Elnorex.Models.Operational.ProductType.WaterSourceHeatPumpController:
                        case Elnorex.Models.Operational.ProductType.WaterSourceHeatPumpControllerMini:
                        case Elnorex.Models.Operational.ProductType.MultiIoControllerAdvanced:
                            setMultiIOControllerDataPoints(module, dataPoint);
                            break;
                        // Only the four-channel current loop input fills cl1 to cl4 together with
                        // units and metrics from loop sensors.
                        case Elnorex.Models.Operational.ProductType.FourChannelCurrentLoopInput:
                            setCurrentLoopInputDataPoints(module, dataPoint);
                            break;
                        // Only the weather station reaches the weather slots, including the one
                        // integer-converted slot.
                        case Elnorex.Models.Operational.ProductType.WeatherStation:
                            setWeatherStationDataPoints(module, dataPoint);
                            break;
                        // The three 008 variants share a helper that reuses the cl slots for
                        // calibrated values and is the only one to reach slot 5.
                        case Elnorex.Models.Operational.ProductType.NutrientController008Car:
                        case Elnorex.Models.Operational.ProductType.NutrientController008Heart:
                        case Elnorex.Models.Operational.ProductType.NutrientController008:
                            setNutrientController008DataPoints(module, dataPoint);
                            break;
                        // Ten irrigation-family types share one helper for soil moisture, tank
                        // switch and solenoid slots.
                        case Elnorex.Models.Operational.ProductType.SprinklerExpansionModule:
                        case Elnorex.Models.Operational.ProductType.IrrigationController:
                        case Elnorex.Models.Operational.ProductType.HydroponicIrrigationController:
                        case Elnorex.Models.Operational.ProductType.IrrigationControllerBasic:
                        case Elnorex.Models.Operational.ProductType.DripIrragationController:
                        case Elnorex.Models.Operational.ProductType.DripIrrigationExpansion:
                        case Elnorex.Models.Operational.ProductType.DrainToWasteController:
                        case Elnorex.Models.Operational.ProductType.DrainToWasteExpansion:
                        case Elnorex.Models.Operational.ProductType.IrrigationControllerMini:
                        case Elnorex.Models.Operational.ProductType.ExoTestX1Controller:
                            setIrrigationControllerDataPoints(module, dataPoint);
                            break;
                        // Six nutrient controller types share one helper; its keys overlap with
                        // the 008 and nutrient module helpers but are filled from different
                        // sensors.
                        case Elnorex.Models.Operational.ProductType.NutrientController:
                        case Elnorex.Models.Operational.ProductType.AdvancedNutrientController:
                        case Elnorex.Models.Operational.ProductType.NutrientControllerMini:
                        case Elnorex.Models.Operational.ProductType.ExpansionBasicNutrient:
                        case Elnorex.Models.Operational.ProductType.NutrientControllerMiniStandalone:
                        case Elnorex.Models.Operational.ProductType.ExppansionNutrientControllerMini:
                            setNutrientControllerDataPoints(module, dataPoint);
                            break;
                        // Both nutrient module types share their own helper.
                        case Elnorex.Models.Operational.ProductType.NutrientModule:
                        case Elnorex.Models.Operational.ProductType.NutrientModule2:
                            setNutrientModuleDataPoints(module, dataPoint);
                            break;
                        // Both gateway types go to the BACnet helper, so a Modbus gateway's slots
                        // are filled only if its rows use the same BACnet sensor values.
                        case Elnorex.Models.Operational.ProductType.ModbusGateway:
                        case Elnorex.Models.Operational.ProductType.BacnetGateway:
                            setBacnetGatewayDataPoints(module, dataPoint);
                            break;
                    }
                    // Added whether or not a case matched, so every group on this path contributes
                    // exactly one entry.
                    particleDataPoints.Add(dataPoint);
                }
            }
            // Serialised the same way as the device states: indented, with null properties
            // omitted. The fully qualified names refer to the same Newtonsoft.Json types imported
            // at the top.
            return Newtonsoft.Json.JsonConvert.SerializeObject(particleDataPoints, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
        }

        #region private methods

        /// <summary>
        /// For Channel1 to Channel8 the slot number equals the channel number: aN gets Value, auN
        /// UnitOfMeasure and amN DataPointMetric. Each of the three lookups for a channel scans
        /// separately but picks the first matching row in the same order, so all three read the
        /// same row. Example: two Channel2 rows, the first with Value 4.2 and unit mA and the
        /// second with Value 5.0, give a2 4.2 and au2 mA from the first row.
        /// </summary>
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

            // The au slots hold UnitOfMeasure; a channel with no row leaves its value, unit and
            // metric at their defaults together.
            dataPoint.au1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel1).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel2).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel3).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel4).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel5).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au6 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel6).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au7 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel7).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.au8 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.Channel8).Select(m => m.UnitOfMeasure).FirstOrDefault();

            // The am slots hold DataPointMetric from the same rows as the values and units.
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

            /// <summary>
            /// Reads seven environment readings into at, at2, ah, vpd, c, bl and ll: ambient
            /// temperature, spare ambient temperature, relative humidity, VPD, CO2, light strength
            /// and light setting. Only Value is copied, never unit or metric, and each slot comes
            /// from the first matching row.
            /// </summary>
            private void setEnvironmentLightingCanopyDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql,
             ParticleDataPoints dataPoint)
            {
                dataPoint.at =
                  controllerDashboardReadingsSql.Where(
                      m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_AmbientTemperature).Select(m => m.Value)
                      .FirstOrDefault();

                // at2 is read from its own sensor value and does not depend on at; either may be
                // present without the other.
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
                // This c is a data-point slot holding the CO2 reading and has nothing to do with
                // the lettered c device slot of the device-state output.
                dataPoint.c =
                    controllerDashboardReadingsSql.Where(
                        m => m.ParticleSensor == ParticleSensor.EnvironmentLighting_CO2)
                    .Select(m => m.Value)
                    .FirstOrDefault();

                // bl is read from LightStrength and ll from LightSetting; both are plain values
                // with no unit attached.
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

            /// <summary>
            /// Copies GeneralPurpose_ValueOne to GeneralPurpose_ValueEight into gp1 to gp8 in
            /// matching order, value only, first matching row per sensor. No unit or metric is
            /// copied for these slots.
            /// </summary>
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

            /// <summary>
            /// Fills clN, cluN and clmN with Value, UnitOfMeasure and DataPointMetric for
            /// CurrentLoop1 to CurrentLoop4. Slot 5 and its unit and metric are never touched here;
            /// only the 008 nutrient helper writes slot 5.
            /// </summary>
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

                // Units come from the same first matching row as the values, so when a row exists,
                // cl1 and clu1 describe the same reading.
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

                // Metrics follow the same pattern, one per loop from that loop's first row.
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

        /// <summary>
        /// Maps eight weather station readings to ot, oh, ov, oa, wd, ws, pc and pr: temperature,
        /// humidity, voltage, atmospheric pressure, wind direction, wind speed, precipitation and
        /// precipitation probability. The first seven are copied as they are.
        /// </summary>
        private void setWeatherStationDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.ot = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.oh = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationHumidity).Select(m => m.Value).FirstOrDefault();
            dataPoint.ov = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationVoltage).Select(m => m.Value).FirstOrDefault();
            dataPoint.oa = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationAtmosphericPressure).Select(m => m.Value).FirstOrDefault();
            dataPoint.wd = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationWindDirection).Select(m => m.Value).FirstOrDefault();
            dataPoint.ws = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationWindSpeed).Select(m => m.Value).FirstOrDefault();
            dataPoint.pc = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationPrecipitation).Select(m => m.Value).FirstOrDefault();
            // pr is the only converted slot: Convert.ToInt32 makes it an int and drops any
            // fraction. If Value is floating point, the conversion rounds to the nearest integer
            // with ties going to even, so 62.5 becomes 62 and 63.5 becomes 64. pr is assigned even
            // when no probability row exists, from the conversion of the default value.
            dataPoint.pr = Convert.ToInt32(controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWeatherStationPrecipitationProbability).Select(m => m.Value).FirstOrDefault());
        }

        /// <summary>
        /// Fills st, p, p2, t and fr from water temperature, pH, adjusted pH, temperature and
        /// duration, plus five calibrated values. Where keys coincide with
        /// setNutrientControllerDataPoints and setNutrientModuleDataPoints, the readings differ;
        /// fr, for one, holds a duration here. Which reading a key carries is fixed only by the
        /// module's product type.
        /// </summary>
        private void setNutrientController008DataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.st = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointWaterTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.p = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointpH).Select(m => m.Value).FirstOrDefault();
            dataPoint.p2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointpHAdjusted).Select(m => m.Value).FirstOrDefault();
            dataPoint.t = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointTemperature).Select(m => m.Value).FirstOrDefault();
            dataPoint.fr = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointDuration).Select(m => m.Value).FirstOrDefault();
            // cl1 to cl5 reuse the current-loop slots for the Reservoir, SolutionA, SolutionB,
            // SolutionC and p2 calibrated values, in that order.
            dataPoint.cl1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.Value).FirstOrDefault();
            dataPoint.cl5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.Value).FirstOrDefault();

            // Units for the five calibrated values, slot N matching the value in clN.
            dataPoint.clu1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();
            dataPoint.clu5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.UnitOfMeasure).FirstOrDefault();

            // Metrics for the same five values, again slot N matching clN.
            dataPoint.clm1 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointReservoirCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm2 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionACalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm3 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionBCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm4 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointSolutionCCalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
            dataPoint.clm5 = controllerDashboardReadingsSql.Where(m => m.ParticleSensor == ParticleSensor.DataPointp2CalibratedValue).Select(m => m.DataPointMetric).FirstOrDefault();
        }

        #region Particle Data Points
        /// <summary>
        /// Fills four slots each for soil moisture sensors (sm1 to sm4), water tank switches (st1
        /// to st4) and solenoid valves (se1 to se4), value only, first matching row per sensor. The
        /// numbered st1 to st4 are separate keys from the bare st that the nutrient helpers set.
        /// </summary>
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
            // st1 to st4 come from the WaterTankSwitch sensors, not from any temperature reading.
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
            // se1 to se4 come from SolenoidValve1 to SolenoidValve4 in matching order.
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

        /// <summary>
        /// Nine readings go into st, p, t, do, f, sw1 to sw3 and fr, each from the first matching
        /// row. p holds PumpSpeed, t RemoteMqttTopic and fr FultonRatio, so these keys carry
        /// different readings here than in the 008 and nutrient module helpers.
        /// </summary>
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
            // The @ prefix lets the C# keyword do be used as a member name; it refers to the
            // member named do, which gets DissolvedOxygen.
            dataPoint.@do = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.DissolvedOxygen)
                .Select(m => m.Value)
                .FirstOrDefault();
            dataPoint.f = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.Flowrate)
                .Select(m => m.Value)
                .FirstOrDefault();
            // sw1 to sw3 come from SwitchSensor1 to SwitchSensor3 in matching order.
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

        /// <summary>
        /// Uses the same st, p, p2, t, fr, f, sw and cl slots as the other nutrient helpers, filled
        /// from nutrient module sensors. These are solution temperature, pH, pH-probe temperature,
        /// EC-probe temperature, system flow rate, two cupboard temperatures with unit and metric,
        /// dosing rate and two tank floats. fr is a flow rate here, whereas the 008 helper uses it
        /// for duration and the nutrient controller helper for FultonRatio.
        /// </summary>
        private void setNutrientModuleDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql, ParticleDataPoints dataPoint)
        {
            dataPoint.st = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_Reading_SolutionTemperature)
                .Select(m => m.Value)
                .FirstOrDefault(); // SolutionTemperature;

            dataPoint.p = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_Reading_PH)
                .Select(m => m.Value)
                .FirstOrDefault(); // pH;

            dataPoint.p2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_Reading_PHTemperature)
                .Select(m => m.Value)
                .FirstOrDefault(); // pHSensorTemperature;

            dataPoint.t = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_Reading_ECTemperature)
                .Select(m => m.Value)
                .FirstOrDefault(); // ecSensorTemperature;

            dataPoint.fr = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.SystemData_FlowRate)
                .Select(m => m.Value)
                .FirstOrDefault(); // FlowRate;

            // cl1 and cl2, with their units and metrics below, come from the two cupboard
            // temperature sensors; slots 3 to 5 are not set for nutrient modules.
            dataPoint.cl1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1)
                .Select(m => m.Value)
                .FirstOrDefault(); // temperature1;

            dataPoint.cl2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2)
                .Select(m => m.Value)
                .FirstOrDefault(); // temperature2;

            dataPoint.clu1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault(); // temperature1;

            dataPoint.clu2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2)
                .Select(m => m.UnitOfMeasure)
                .FirstOrDefault(); // temperature2;

            dataPoint.clm1 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors1)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault(); // temperatureMetric1;

            dataPoint.clm2 = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModule_ActiveCupboard_Reading_TemperatureSensors2)
                .Select(m => m.DataPointMetric)
                .FirstOrDefault(); // temperatureMetric2;

            // f carries the dosing rate here, while the nutrient controller helper puts Flowrate
            // into the same key.
            dataPoint.f = controllerDashboardReadingsSql
                .Where(m => m.ParticleSensor == ParticleSensor.NutrientModuleData_DosingRateForCropUptake)
                .Select(m => m.Value)
                .FirstOrDefault(); // DosingRateForCropUptake;

            // sw1 and sw2 come from the two tank float readings; sw3 stays unset for nutrient
            // modules.
            dataPoint.sw1 = controllerDashboardReadingsSql
               .Where(m => m.ParticleSensor == ParticleSensor.NutrientModuleWaterTank_Reading_Float1)
               .Select(m => m.Value)
               .FirstOrDefault(); // Float1;

            dataPoint.sw2 = controllerDashboardReadingsSql
               .Where(m => m.ParticleSensor == ParticleSensor.NutrientModuleWaterTank_Reading_Float2)
               .Select(m => m.Value)
               .FirstOrDefault(); // Float2;
        }

        /// <summary>
        /// Maps eight BACnet readings to slot numbers 1 to 8: slot 1 is BACnetAflowNc3, slots 2 to
        /// 4 are the three switches and 5 to 8 the four alarms. For each slot, bN gets Value, bmN
        /// DataPointMetric and buN UnitOfMeasure, each from the first row for that sensor, so a
        /// sensor with no row leaves all three at their defaults.
        /// </summary>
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

            // Metrics are filled in a second pass over the same eight sensors, in the same slot
            // order as the values.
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

            // Units are filled last; buN belongs to the same sensor as bN and bmN.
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
