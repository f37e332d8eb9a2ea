/*
 * Fixes the one-byte codes that compact device messages use for comparison direction, day/night
 * windows, device roles, grow media, control widgets, output slots, sensor channels, product
 * kinds, pump makes, setpoint transitions, soil EC kinds, dosing solutions and input modes. Every
 * enum has byte as its underlying type, so a message carries only the number and existing numbers
 * must never change. fbComparisonType, fbDayNightOption and fbDeviceType share their numbers with
 * the int-based ComparisonType, DayNightOption and DeviceType in the Operational namespace, so a
 * cast converts between them. The remaining enums match the v2 Module namespace member for member.
 */
namespace Elnorex.Models.FlatBuffers.v3.Module
{
    /// <summary>
    /// There is no neutral member: zero is IsGreaterThan, so a default value already selects a
    /// comparison.
    /// </summary>
    public enum fbComparisonType : byte {
        IsGreaterThan = 0,
        IsLessThan = 1,
    }

    /// <summary>
    /// Zero is TwentyFourHours, so the default selects it. The numbers 0 to 3 equal the implicit
    /// numbering of DayNightOption.
    /// </summary>
    public enum fbDayNightOption : byte {
        TwentyFourHours = 0,
        DayOnly = 1,
        NightOnly = 2,
        CustomTime = 3,
    }

    /// <summary>
    /// Values 0 to 29 equal the implicit numbering of DeviceType, member for member; for example,
    /// Valve is 24 in both. DeviceType also defines the light roles LightWhiteIntensity (30) to
    /// LightWarmIntensity (41), which cast here to numbers with no named member.
    /// </summary>
    public enum fbDeviceType : byte {
        None = 0,
        ReservoirChiller = 1,
        ReservoirPump = 2,
        Light = 3,
        Fan = 4,
        Heater = 5,
        AirConditioner = 6,
        Humidifier = 7,
        Dehumidifier = 8,
        Co2Burner = 9,
        Co2Regulator = 10,
        ExhaustFan = 11,
        Irrigation = 12,
        DosingPump = 13,
        ReservoirFill = 14,
        ReservoirDrain = 15,
        NotInUse = 16,
        LightAnalog = 17,
        LightPwm = 18,
        DosingPumpInline = 19,
        MotorVents = 20,
        ThermalScreen = 21,
        ShadingScreen = 22,
        PadPump = 23,
        Valve = 24,
        ExclusiveValve = 25,
        LightAnalogHps = 26,
        LightAnalogCmh = 27,
        LightAnalogLed = 28,
        BatchTank = 29
    }

    /// <summary>
    /// Undefined is 0 and is the default. Other is 3, and MineralSoil to Perlite (4 to 6) come
    /// after it, so Other is not the highest code.
    /// </summary>
    public enum fbGrowMedium : byte {
        Undefined = 0,
        PottingSoil = 1,
        Rockwool = 2,
        Other = 3,
        MineralSoil = 4,
        ClayPebbles = 5,
        Perlite = 6,
    }

    /// <summary>
    /// Zero is Default, not None; None is 1. A zero or default value therefore reads as Default,
    /// and a check for None must compare with 1.
    /// </summary>
    public enum fbInterfaceType : byte {
        Default = 0,
        None = 1,
        OnOff = 2,
        PercentageSlider = 3,
        FourToTwentyMilliampSlider = 4,
        ZeroToTenVoltSlider = 5,
    }

    /// <summary>
    /// Aux slots are scattered (3 to 6, 10 to 11, 28 to 29). Device1 to 16 are 12 to 27 and
    /// Device17 to 24 are 30 to 37; for example, Device20 is 20 + 13 = 33.
    /// </summary>
    public enum fbParticleDevice : byte {
        None = 0,
        ReservoirChiller = 1,
        ReservoirPump = 2,
        AuxA = 3,
        AuxB = 4,
        AuxC = 5,
        AuxD = 6,
        DosingPumpA = 7,
        DosingPumpB = 8,
        DosingPumpC = 9,
        AuxE = 10,
        AuxF = 11,
        Device1 = 12,
        Device2 = 13,
        Device3 = 14,
        Device4 = 15,
        Device5 = 16,
        Device6 = 17,
        Device7 = 18,
        Device8 = 19,
        Device9 = 20,
        Device10 = 21,
        Device11 = 22,
        Device12 = 23,
        Device13 = 24,
        Device14 = 25,
        Device15 = 26,
        Device16 = 27,
        AuxG = 28,
        AuxH = 29,
        Device17 = 30,
        Device18 = 31,
        Device19 = 32,
        Device20 = 33,
        Device21 = 34,
        Device22 = 35,
        Device23 = 36,
        Device24 = 37,
    }

    /// <summary>
    /// Some families run in sequence, such as SoilMoisture1 to 5 at 17 to 21 and AnalogInputN at N
    /// + 49. BacnetInput1 to 8 and CurrentLoopInput1 to 5 are interleaved across 58 to 72. For
    /// example, BacnetInput2 is 63, not 59, because 59 to 62 are CurrentLoopInput1 to 4.
    /// </summary>
    public enum fbParticleSensor : byte {
        None = 0,
        AmbientTemperature = 1,
        AmbientHumidity = 2,
        AmbientCo2 = 3,
        SolutionTemperature = 4,
        SolutionPh = 5,
        SolutionTds = 6,
        SolutionFloat = 7,
        LightLevel = 8,
        BatteryLevel = 9,
        SoilMoisture = 10,
        SoilSalinity = 11,
        SoilTemperature = 12,
        Switch1 = 13,
        Switch2 = 14,
        Switch3 = 15,
        VaporPressureDeficit = 16,
        SoilMoisture1 = 17,
        SoilMoisture2 = 18,
        SoilMoisture3 = 19,
        SoilMoisture4 = 20,
        SoilMoisture5 = 21,
        SoilTemperature1 = 22,
        SoilTemperature2 = 23,
        SoilTemperature3 = 24,
        SoilTemperature4 = 25,
        SoilEc1 = 26,
        SoilEc2 = 27,
        SoilEc3 = 28,
        SoilEc4 = 29,
        Voltage = 30,
        Amperage = 31,
        ExpansionInput1 = 32,
        ExpansionInput2 = 33,
        ExpansionInput3 = 34,
        ExpansionInput4 = 35,
        ExpansionInput5 = 36,
        ExpansionInput6 = 37,
        ExpansionInput7 = 38,
        ExpansionInput8 = 39,
        DissolvedOxygen = 40,
        FlowRate = 41,
        OutsideTemperature = 42,
        OutsideHumidity = 43,
        OutsideVaporPressure = 44,
        OutsideAtmosphericPressure = 45,
        WindDirection = 46,
        WindSpeed = 47,
        Par = 48,
        Precipitation = 49,
        AnalogInput1 = 50,
        AnalogInput2 = 51,
        AnalogInput3 = 52,
        AnalogInput4 = 53,
        AnalogInput5 = 54,
        AnalogInput6 = 55,
        AnalogInput7 = 56,
        AnalogInput8 = 57,
        BacnetInput1 = 58,
        CurrentLoopInput1 = 59,
        CurrentLoopInput2 = 60,
        CurrentLoopInput3 = 61,
        CurrentLoopInput4 = 62,
        BacnetInput2 = 63,
        BacnetInput3 = 64,
        BacnetInput4 = 65,
        AmbientTemperature2 = 66,
        SolutionPh2 = 67,
        CurrentLoopInput5 = 68,
        BacnetInput5 = 69,
        BacnetInput6 = 70,
        BacnetInput7 = 71,
        BacnetInput8 = 72,
        SoilMoistureSerial = 73,
        SoilTemperatureSerial = 74,
        SoilEcSerial = 75,
    }

    /// <summary>
    /// Codes run from 0 to 69 with no gaps. Zero is Calnelin, so no value means "unknown product",
    /// and a new product would take 70.
    /// </summary>
    public enum fbProductType : byte {
        Calnelin = 0,
        Hydroconnect001 = 1,
        NutrientModule = 2,
        PowerBlockDouble = 3,
        DosingPumpSingle = 4,
        Hydroconnect002 = 5,
        DosingPumpHighFlow = 6,
        PowerBlockSingle = 7,
        NutrientController = 8,
        EnvironmentController = 9,
        EnvironmentModule = 10,
        EnvironmentControllerWithoutCo2 = 11,
        PowerBank = 12,
        RemoteLightRelay = 13,
        EnvironmentControllerAsModule = 14,
        EnvironmentControllerWithoutCo2AsModule = 15,
        SoilMoisture = 16,
        EnvironmentController003 = 17,
        EnvironmentControllerWithoutCo2003 = 18,
        PowerLink = 19,
        NutrientControllerWithMultiSwitch = 20,
        NutrientControllerWithTwoStageFloat = 21,
        EnvironmentController004 = 22,
        EnvironmentControllerWithoutCo2004 = 23,
        NutrientModuleWithMultiSwitch = 24,
        IrrigationController = 25,
        EnvironmentController005 = 26,
        EnvironmentControllerWithoutCo2005 = 27,
        IrrigationControllerEc5 = 28,
        LightingController001 = 29,
        EnvironmentModule002 = 30,
        Ec1 = 31,
        Ec3 = 32,
        Ec6 = 33,
        IrrigationControllerGs3 = 34,
        LightingController002 = 35,
        LightFixture = 36,
        InputExpansionModule = 37,
        LightingControllerTwoChannelExpansion = 38,
        LightingControllerFourChannelExpansion = 39,
        OutputExpansionModule = 40,
        NutrientControllerExpansion = 41,
        IrrigationControllerAsModuleEc5 = 42,
        WeatherStationModule = 43,
        IrrigationControllerTeros12 = 44,
        PowerLinkThreeChannel = 45,
        NutrientController006 = 46,
        PowerLinkHvac = 47,
        PowerLinkDehumidifier = 48,
        FieldMonitor = 49,
        DosingPumpEightChannelExpansion = 50,
        TwentyFourChannelOutputExpansionModule = 51,
        IrrigationControllerAsModuleGs3 = 52,
        IrrigationControllerAsModuleTeros12 = 53,
        CanopyModule = 54,
        CurrentLoopExpansionModule = 55,
        EnvironmentExpansionModule = 56,
        SixteenChannelOutputExpansionModule = 57,
        MotorControl = 58,
        EightChannelAnalogExpansionModule = 59,
        EightChannelOutputExpansionModule = 60,
        SharedControllerModule = 61,
        BacnetGateway = 62,
        CurrentLoopInputExpansionModule = 63,
        FourChannelInputOutputController = 64,
        LightingControllerIluminar = 65,
        IrrigationControllerTeros10 = 66,
        FourChannelInputModule = 67,
        MotorController = 68,
        NutrientControllerExpansion005 = 69
    }

    /// <summary>
    /// None (0) is the default.
    /// </summary>
    public enum fbPumpType : byte {
        None = 0,
        Seko = 1,
        Etatron = 2,
    }

    /// <summary>
    /// None is 0, so an unset value selects no transition.
    /// </summary>
    public enum fbSetpointTransitionType : byte {
        None = 0,
        Continuous = 1,
        Hourly = 2,
        Daily = 3,
    }

    /// <summary>
    /// Undefined (0) is what an unset byte reads as.
    /// </summary>
    public enum fbSoilEcType : byte {
        Undefined = 0,
        Raw = 1,
        Bulk = 2,
        BulkCorrected = 3,
        Pore = 4,
        Dortadex = 5,
    }

    /// <summary>
    /// None (0) is the default.
    /// </summary>
    public enum fbSolutionType : byte {
        None = 0,
        Nutrient = 1,
        PhUp = 2,
        PhDown = 3,
    }

    /// <summary>
    /// Undefined (0) is the default; 1 to 4 pick a mode.
    /// </summary>
    public enum fbUniversalInputType : byte {
        Undefined = 0,
        AnalogVoltage = 1,
        CurrentLoop = 2,
        Digital = 3,
        Resistance = 4,
    }

}
