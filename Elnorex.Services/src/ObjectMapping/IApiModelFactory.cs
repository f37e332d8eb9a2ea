/*
 * Declares a factory that turns operational entities and stored-procedure result rows into API
 * response models. Several Create methods come in pairs, one taking an operational model and one
 * taking a Sql row, and both yield the same response type. CreateController receives schedules,
 * triggers, timers, manual tasks and rule scripts as separate collections alongside the container.
 * Setpoints and DaySchedule are settable properties on the factory rather than parameters of any
 * Create method.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Api;
using Elnorex.Models.StoredProcedureResults;
using Elnorex.Models.Operational;
using Elnorex.Models.Api.Alerts;
using Elnorex.Models.Api.Rules;
using Elnorex.Models.Api.SchedulingAndManualTasks;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational.Setpoint;
using ScheduleSetPointEntry = Elnorex.Models.Operational.Setpoint.ScheduleSetPointEntry;
using Container = Elnorex.Models.Operational.Container;
using DeviceSchedule = Elnorex.Models.Operational.DeviceSchedule;
using DeviceSensorTrigger = Elnorex.Models.Operational.DeviceSensorTrigger;
using DeviceTimer = Elnorex.Models.Operational.DeviceTimer;
using DosingRecipe = Elnorex.Models.Operational.DosingRecipe;
using Module = Elnorex.Models.Operational.Module;
using MotorControl = Elnorex.Models.Operational.MotorControl;
using ProductInventory = Elnorex.Models.Operational.ProductInventory;
using RuleGroup = Elnorex.Models.Operational.RuleGroup;
using SensorAlert = Elnorex.Models.Operational.SensorAlert;
using Customer = Elnorex.Models.Operational.Customer;
using Dashboard = Elnorex.Models.Operational.Dashboard;
using Device = Elnorex.Models.Operational.Device;
using Sensor = Elnorex.Models.Operational.Sensor;

namespace Elnorex.Services.ObjectMapping
{
    public interface IApiModelFactory
    {
        IEnumerable<SetPointEntry> Setpoints { get; set; }
        ScheduleSetPointEntry DaySchedule { get; set; }

        ContainerSlimResponse CreateControllerSlim(Container container, string fidelity);

        /// <summary>
        /// firmwareOptions defaults to default(ControllerFirmwareOptions) and
        /// iotEdgeFirmwareOptions defaults to null, so callers can leave out both.
        /// </summary>
        Elnorex.Models.Api.Container CreateController(
            Container container,
            bool disableDeviceLevelRules,
            IEnumerable<ScheduleSql> schedules,
            IEnumerable<SensorTriggerSql> sensorTriggers,
            IEnumerable<TimerSql> timers,
            IEnumerable<ManualTaskSql> manualTasks,
            IEnumerable<RuleScriptSql> ruleScripts,
            ControllerFirmwareOptions firmwareOptions = default(ControllerFirmwareOptions),
            IotEdgeFirmwareOptions iotEdgeFirmwareOptions = null);

        CustomerResponse CreateCustomer(Customer customer);

        /// <summary>
        /// The two flags after disableDeviceLevelRules default to false when omitted.
        /// </summary>
        DeviceResponse CreateDevice(Device device, bool disableDeviceLevelRules, bool supportsMotorControlPositioning = false, bool moduleIsShared = false);

        DeviceScheduleResponse CreateDeviceSchedule(DeviceSchedule schedule);

        DeviceScheduleResponse CreateDeviceSchedule(ScheduleSql schedule);

        DeviceSensorTriggerResponse CreateDeviceSensorTrigger(DeviceSensorTrigger sensorTrigger);

        DeviceSensorTriggerResponse CreateDeviceSensorTrigger(SensorTriggerSql sensorTrigger);

        DeviceTimerResponse CreateDeviceTimer(DeviceTimer timer);

        DeviceTimerResponse CreateDeviceTimer(TimerSql timer);

        DosingRecipeResponse CreateDosingRecipe(DosingRecipe dosingRecipe);

        ManualTaskResponse CreateManualTask(ManualTaskSql manualTask);

        /// <summary>
        /// container defaults to null and isMultiRoom to false, so a module can be built without
        /// passing its container.
        /// </summary>
        ModuleResponse CreateModule(Module module,
            bool disableDeviceLevelRules,
            bool isShared,
            Container container = null,
            ControllerFirmwareOptions controllerFirmwareOptions = default(ControllerFirmwareOptions),
            bool isMultiRoom = false);

        /// <summary>
        /// The owning module's id is passed separately from the motor control itself.
        /// </summary>
        MotorControlResponse CreateMotorControl(MotorControl motorControl, Guid moduleId);

        ProductInventoryResponse CreateProductInventory(ProductInventory productInventory, string deviceConnectionString = null);

        RuleGroupResponse CreateRuleGroup(RuleGroup ruleGroup);

        SensorResponse CreateSensor(Sensor sensor, bool supportsWeatherStationParCalibration = false);

        SensorAlertResponse CreateSensorAlert(SensorAlert alert);
        DashboardResponse CreateDashboard(Dashboard dashboard);
        AggregateModuleResponse CreateAggregateModule(Module aggregateModule);
        /// <summary>
        /// This overload takes a slim flag, but the UserTasksTagged_View overload below takes none.
        /// CreateBlueprintTemplate pairs its Blueprint and Blueprint_View overloads the same way.
        /// </summary>
        UserTaskResponse CreateUserTask(UserTask task, bool slim);
        RoomResponse CreateRoom(Room room, bool slim);
        /// <summary>
        /// The slim forms here and in CreateControllerSlim take a fidelity string instead of a
        /// bool.
        /// </summary>
        RoomSlimResponse CreateRoomSlim(Room room, string fidelity);
        EntityTagResponse CreateEntityTag(EntityTag input);
        UserTaskResponse CreateUserTask(UserTasksTagged_View input);
        BlueprintTemplateResponse CreateBlueprintTemplate(Blueprint input, bool slim);
        BlueprintTemplateResponse CreateBlueprintTemplate(Blueprint_View input);
        ScriptRuleResponse CreateScriptRule(RuleScript rule);
        ScriptRuleResponse CreateScriptRule(RuleScriptSql rule);
    }
}
