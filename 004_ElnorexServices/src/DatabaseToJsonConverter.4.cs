using Elnorex.Models.Api;
using Elnorex.Models.StoredProcedureResults;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Services
{
    public partial class DatabaseToJsonConverter : IDatabaseToJsonConverter
    {

        private void setPumpValues(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql, ParticleDeviceState deviceState)
        {
            deviceState.pa = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.State).FirstOrDefault();
            deviceState.pam = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.IsManual).FirstOrDefault();
            deviceState.pat = controllerDashboardDeviceStateSql.Where(m => m.ParticleDevice == Elnorex.Models.Operational.ParticleDevice.Pump).Select(m => m.Throttle).FirstOrDefault();
        }

        public string processDBDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql)
        {
            var particleDataPoints = new List<ParticleDataPoints>();
            var filteredModules = controllerDashboardReadingsSql.GroupBy(m => new
            {
                m.ModuleSerialNumber,
                m.ProductType
            });
            foreach (var module in filteredModules)
            {
                if (module.Where(m => m.SensorSerialNumber != null).Count() > 0)
                {
                    var filteredSensors = module.GroupBy(m => m.SensorSerialNumber);
                    foreach (var sensor in filteredSensors)
                    {
                        var dataPoint = new ParticleDataPoints
                        {
                            sn = module.Key.ModuleSerialNumber,
                            ssn = sensor.Select(s => s.SensorSerialNumber).FirstOrDefault(),
                            sms = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.MoistureContent).Select(m => m.Value).FirstOrDefault(),
                            ses = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.ElectricalConductivity).Select(m => m.Value).FirstOrDefault(),
                            sts = sensor.Where(m => m.ParticleSensor == Elnorex.Models.Operational.ParticleSensor.WaterTemperature).Select(m => m.Value).FirstOrDefault(),
                        };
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
                    switch (module.Key.ProductType)
                    {
                        case Elnorex.Models.Operational.ProductType.EightChannelAnalogExpansionOutput:
                            setEightChannelAnalogExpansionDataPoints(module, dataPoint);
                            break;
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
                        case Elnorex.Models.Operational.ProductType.MultiIoController:
                        case Elnorex.Models.Operational.ProductType.RelayExpansionModule:
                        case Elnorex.Models.Operational.ProductType.MultiIoControllerBasic:
                        case Elnorex.Models.Operational.ProductType.WaterSourceHeatPumpController:
                        case Elnorex.Models.Operational.ProductType.WaterSourceHeatPumpControllerMini:
                        case Elnorex.Models.Operational.ProductType.MultiIoControllerAdvanced:
                            setMultiIOControllerDataPoints(module, dataPoint);
                            break;
                        case Elnorex.Models.Operational.ProductType.FourChannelCurrentLoopInput:
                            setCurrentLoopInputDataPoints(module, dataPoint);
                            break;
                        case Elnorex.Models.Operational.ProductType.WeatherStation:
                            setWeatherStationDataPoints(module, dataPoint);
                            break;
                        case Elnorex.Models.Operational.ProductType.NutrientController008Car:
                        case Elnorex.Models.Operational.ProductType.NutrientController008Heart:
                        case Elnorex.Models.Operational.ProductType.NutrientController008:
                            setNutrientController008DataPoints(module, dataPoint);
                            break;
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
                        case Elnorex.Models.Operational.ProductType.NutrientController:
                        case Elnorex.Models.Operational.ProductType.AdvancedNutrientController:
                        case Elnorex.Models.Operational.ProductType.NutrientControllerMini:
                        case Elnorex.Models.Operational.ProductType.ExpansionBasicNutrient:
                        case Elnorex.Models.Operational.ProductType.NutrientControllerMiniStandalone:
                        case Elnorex.Models.Operational.ProductType.ExppansionNutrientControllerMini:
                            setNutrientControllerDataPoints(module, dataPoint);
                            break;
                        case Elnorex.Models.Operational.ProductType.NutrientModule:
                        case Elnorex.Models.Operational.ProductType.NutrientModule2:
                            setNutrientModuleDataPoints(module, dataPoint);
                            break;
                        case Elnorex.Models.Operational.ProductType.ModbusGateway:
                        case Elnorex.Models.Operational.ProductType.BacnetGateway:
                            setBacnetGatewayDataPoints(module, dataPoint);
                            break;
                    }
                    particleDataPoints.Add(dataPoint);
                }
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(particleDataPoints, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore });
        }
    }
}
