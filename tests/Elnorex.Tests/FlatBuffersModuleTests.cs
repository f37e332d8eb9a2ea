/*
 * Tests that check the text dump `fbModuleExtensions.ToString` makes of v3 and v1 module buffers.
 * Each test builds a buffer with a `FlatBufferBuilder`, finishes it with the module as root, and
 * reads the root back. It then matches whole runs of expected lines against the dump. The
 * constructor's invariant culture makes values such as 1.5 and 2.5 in the v1 test print with a
 * period, whatever the machine's settings.
 */
using System;
using System.Globalization;
using Google.FlatBuffers;
using Xunit;
using V1 = Elnorex.Models.FlatBuffers.Module;
using V3 = Elnorex.Models.FlatBuffers.v3.Module;

namespace Elnorex.Tests
{
    // Builds module buffers through the generated Create… methods, as the services' factories do,
    // and reads them back through fbModuleExtensions.ToString, the project's reader of a module.
    public class FlatBuffersModuleTests
    {
        // The dump formats numbers with the current culture.
        public FlatBuffersModuleTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Joins the lines with `Environment.NewLine` and ends with one more, so `Block("a", "b")`
        /// is "a⏎b⏎". With `StartsWith`, `Contains` and `EndsWith`, each expected line must
        /// therefore be a whole line of the dump, and `EndsWith` also needs the dump to end with a
        /// newline.
        /// </summary>
        private static string Block(params string[] lines) => string.Join(Environment.NewLine, lines) + Environment.NewLine;

        /// <summary>
        /// Every rule device built here gets the BacnetValue "on". `IsDeviceOverride` is never
        /// passed, which is why the expected blocks show "on" and False. The string is created
        /// while the arguments are evaluated, before the table starts, because FlatBuffers does not
        /// allow a string to be created while a table is being built.
        /// </summary>
        private static Offset<V3.fbRuleDevice> RuleDevice(FlatBufferBuilder b, V3.fbParticleDevice device, byte throttle) =>
            V3.fbRuleDevice.CreatefbRuleDevice(b, device, throttle, b.CreateString("on"));

        /// <summary>
        /// The builder starts at 1024 bytes and grows as needed. `Finish` writes the root offset,
        /// and `GetRootAsfbModule` reads the table back from the builder's own `DataBuffer`.
        /// </summary>
        private static string V3Text(Func<FlatBufferBuilder, Offset<V3.fbModule>> build)
        {
            var b = new FlatBufferBuilder(1024);
            b.Finish(build(b).Value);
            return V3.fbModuleExtensions.ToString(V3.fbModule.GetRootAsfbModule(b.DataBuffer));
        }

        [Fact]
        public void V3_ScalarsComeFirstWithoutCountsOrNestedTables_AndAbsentSectionsKeepTheirHeaders()
        {
            var text = V3Text(b =>
            {
                // The string has to exist before `StartfbModule`, since no other object may be
                // created between Start and End of a table.
                var serial = b.CreateString("SN-1");
                V3.fbModule.StartfbModule(b);
                V3.fbModule.AddProductType(b, V3.fbProductType.NutrientModule);
                V3.fbModule.AddSerialNumber(b, serial);
                V3.fbModule.AddExpansionIndex(b, 2);
                return V3.fbModule.EndfbModule(b);
            });

            // `DeviceId` is never set and still prints, with nothing after the arrow. The scalars
            // lead the dump in this order.
            Assert.StartsWith(Block("ProductType -> NutrientModule", "DeviceId -> ", "SerialNumber -> SN-1", "ExpansionIndex -> 2"), text);
            Assert.DoesNotContain("Length ->", text);
            Assert.DoesNotContain("MotorControlDevice -> ", text);
            Assert.DoesNotContain("BacnetGateway -> ", text);
            // All five table and vector sections print their header even when they are absent,
            // with no child lines. `LinkedModules` ends the dump.
            Assert.EndsWith(Block("DisplayUnitId -> 0", "OpenMotorControlDevice ->", "CloseMotorControlDevice ->", "BacnetGateway ->", "LinkedModules ->"), text);
        }

        [Fact]
        public void V3_PresentMotorDevicesGatewayAndLinkedModulesArePrintedUnderTheirHeaders()
        {
            var text = V3Text(b =>
            {
                // Named and optional arguments leave every field not given at its default, so
                // `CloseMotorControlDevice` stays absent here.
                var open = V3.fbMotorControlDevice.CreatefbMotorControlDevice(b, b.CreateString("M-7"), V3.fbParticleDevice.AuxA, 30);
                var gateway = V3.fbBacnetGateway.CreatefbBacnetGateway(b, b.CreateString("10.0.0.5"), b.CreateString("gw"),
                    deviceIdsOffset: V3.fbBacnetGateway.CreateDeviceIdsVector(b, new[] { 3, 7 }));
                var linked = V3.fbModule.CreateLinkedModulesVector(b, new[] { b.CreateString("L-1"), b.CreateString("L-2") });
                return V3.fbModule.CreatefbModule(b, openMotorControlDeviceOffset: open, bacnetGatewayOffset: gateway, linkedModulesOffset: linked);
            });

            // Child fields are indented two spaces under their header. The absent close device
            // shows only its header, directly followed by the gateway.
            Assert.Contains(Block("OpenMotorControlDevice ->", "  ModuleSerialNumber -> M-7", "  ParticleDevice -> AuxA", "  Duration -> 30",
                "CloseMotorControlDevice ->", "BacnetGateway ->", "  IpAddress -> 10.0.0.5", "  Name -> gw"), text);
            // Vector ints print on one line joined by ", ", so { 3, 7 } becomes "3, 7". Each
            // linked-module string prints on its own indented line.
            Assert.EndsWith(Block("  DeviceIds -> 3, 7", "LinkedModules ->", "  L-1", "  L-2"), text);
        }

        [Fact]
        public void V3_RulesNestTheirRuleDevicesAndSetpointsTwoSpacesPerLevel_NumberedFromOne()
        {
            var text = V3Text(b =>
            {
                // The positional values map to the printed fields in order: 100 and 200 are the
                // setpoint timestamps, 3600 and 7200 the start and end times, then DosingRecipeId
                // 0, Friday, and fade in and out 0.
                var setpoint = V3.fbScheduleSetpoint.CreatefbScheduleSetpoint(b, 100, 200, V3.fbSetpointTransitionType.Daily, 3600, 7200, 0,
                    V3.fbDayOfWeek.Friday, 0, 0, V3.fbScheduleSetpoint.CreateRuleDevicesVector(b, new[] { RuleDevice(b, V3.fbParticleDevice.AuxB, 40) }));
                var schedule = V3.fbSchedule.CreatefbSchedule(b,
                    V3.fbSchedule.CreateRuleDevicesVector(b, new[] { RuleDevice(b, V3.fbParticleDevice.AuxA, 50), RuleDevice(b, V3.fbParticleDevice.AuxB, 60) }),
                    dayOfWeek: V3.fbDayOfWeek.Everyday, id: 11, setpointsOffset: V3.fbSchedule.CreateSetpointsVector(b, new[] { setpoint }));
                var task = V3.fbManualTask.CreatefbManualTask(b, 9, V3.fbSchedule.CreateRuleDevicesVector(b, new[] { RuleDevice(b, V3.fbParticleDevice.AuxA, 100) }));
                return V3.fbModule.CreatefbModule(b,
                    schedulesOffset: V3.fbModule.CreateSchedulesVector(b, new[] { schedule }),
                    manualTasksOffset: V3.fbModule.CreateManualTasksVector(b, new[] { task }));
            });

            // Each nesting level adds two spaces. Schedule fields sit at 2, its rule devices and
            // setpoints at 4, and the setpoint's own rule devices at 6. Numbering restarts at #1
            // in every list.
            Assert.Contains(Block("  Id -> 11",
                "  RuleDevice #1 ->", "    ParticleDevice -> AuxA", "    Throttle -> 50", "    BacnetValue -> on", "    IsDeviceOverride -> False",
                "  RuleDevice #2 ->", "    ParticleDevice -> AuxB", "    Throttle -> 60", "    BacnetValue -> on", "    IsDeviceOverride -> False",
                "  Setpoint #1 ->", "    SetpointStartTimestamp -> 100", "    SetpointEndTimestamp -> 200", "    TransitionType -> Daily",
                "    StartTime -> 3600", "    EndTime -> 7200", "    DosingRecipeId -> 0", "    DayOfWeek -> Friday",
                "    ThrottleFadeIn -> 0", "    ThrottleFadeOut -> 0",
                "    RuleDevice #1 ->", "      ParticleDevice -> AuxB", "      Throttle -> 40"), text);
            // The manual task's header has a space ("Manual Task"). Its unset recipe ids print as
            // 0.
            Assert.Contains(Block("Manual Task #1 ->", "  Id -> 9", "  DosingRecipeId -> 0", "  RuleDosingRecipeId -> 0",
                "  RuleDevice #1 ->", "    ParticleDevice -> AuxA", "    Throttle -> 100"), text);
        }

        [Fact]
        public void V3_SensorsAlwaysListAggregateSourcesAndUnnumberedDliResetTimes()
        {
            var text = V3Text(b =>
            {
                var withSources = V3.fbSensor.CreatefbSensor(b, V3.fbParticleSensor.AmbientTemperature,
                    aggregateFromSensorsOffset: V3.fbSensor.CreateAggregateFromSensorsVector(b, new[] { b.CreateString("A-1"), b.CreateString("A-2") }),
                    dliResetTimesOffset: V3.fbSensor.CreateDliResetTimesVector(b, new[]
                    {
                        V3.fbDailyLightIntegralResetTime.CreatefbDailyLightIntegralResetTime(b, 1000, 21600),
                        V3.fbDailyLightIntegralResetTime.CreatefbDailyLightIntegralResetTime(b, 2000, 25200),
                    }));
                // A sensor given only its type, used to show that the list headers still print
                // when the vectors are absent.
                var bare = V3.fbSensor.CreatefbSensor(b, V3.fbParticleSensor.AmbientHumidity);
                return V3.fbModule.CreatefbModule(b, sensorsOffset: V3.fbModule.CreateSensorsVector(b, new[] { withSources, bare }));
            });

            // The reset times print as StartTimestamp/ResetTime pairs with no numbers. The next
            // sensor's header follows straight after them.
            Assert.Contains(Block("  RoomId -> 0", "  AggregateFromSensors ->", "    A-1", "    A-2",
                "  DliResetTimes ->", "    StartTimestamp -> 1000", "    ResetTime -> 21600", "    StartTimestamp -> 2000", "    ResetTime -> 25200",
                "Sensor #2 ->", "  ParticleSensor -> AmbientHumidity"), text);
            // The bare sensor is the last one, so its empty headers run straight into the
            // motor-device header.
            Assert.Contains(Block("  RoomId -> 0", "  AggregateFromSensors ->", "  DliResetTimes ->", "OpenMotorControlDevice ->"), text);
        }

        [Fact]
        public void V1_DevicesCarryTheirRulesWithAdditionalDevicesThrottlesAndDosingRatesOnNumberedLines()
        {
            var b = new FlatBufferBuilder(1024);
            // Throttle -1 and MillilitersPerGallon 2.5 print as given. The two int vectors and the
            // ushort vector become the numbered "Add'l" lines.
            var timer = V1.fbTimer.CreatefbTimer(b, V1.fbDayNightOption.DayOnly, 1700000000, 0, 0, 600, 60, -1, 2.5f,
                V1.fbTimer.CreateAdditionalDevicesVector(b, new[] { 5, 6 }),
                V1.fbTimer.CreateAdditionalThrottlesVector(b, new[] { 80, 90 }),
                V1.fbSchedule.CreateAdditionalInlineDosingRatesVector(b, new ushort[] { 100, 250 }));
            // The schedules and sensor triggers are empty vectors, so no "Schedule #" or trigger
            // lines appear and Timer #1 directly follows MaxGallonsPerHour.
            var device = V1.fbDevice.CreatefbDevice(b, V1.fbParticleDevice.AuxA, V1.fbDeviceType.DosingPump, 1.5f, 4f,
                V1.fbDevice.CreateSchedulesVector(b, new Offset<V1.fbSchedule>[0]),
                V1.fbDevice.CreateSensorTriggersVector(b, new Offset<V1.fbSensorTrigger>[0]),
                V1.fbDevice.CreateTimersVector(b, new[] { timer }));
            b.Finish(V1.fbModule.CreatefbModule(b, devicesOffset: V1.fbModule.CreateDevicesVector(b, new[] { device })).Value);

            var text = V1.fbModuleExtensions.ToString(V1.fbModule.GetRootAsfbModule(b.DataBuffer));

            // SyncTime is not passed and prints 0. The block ends at the motor-device header,
            // which shows the device list is the last section before it.
            Assert.Contains(Block("Device #1 ->", "  ParticleDevice -> AuxA", "  DeviceType -> DosingPump", "  DosingRatio -> 1.5", "  MaxGallonsPerHour -> 4",
                "  Timer #1 ->", "    DayNightOption -> DayOnly", "    StartTimestamp -> 1700000000", "    StartTime -> 0", "    EndTime -> 0",
                "    Frequency -> 600", "    Duration -> 60", "    Throttle -> -1", "    MillilitersPerGallon -> 2.5", "    SyncTime -> 0",
                "    Add'l Device #1 -> 5", "    Add'l Device #2 -> 6", "    Add'l Throttle #1 -> 80", "    Add'l Throttle #2 -> 90",
                "    Add'l Dosing Rate #1 -> 100", "    Add'l Dosing Rate #2 -> 250", "OpenMotorControlDevice ->"), text);
        }
    }
}
