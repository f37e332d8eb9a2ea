/*
 * Fixes the one-byte numeric codes that compact device messages use for output slots, product
 * kinds, pump makes, soil EC kinds, dosing solutions, universal input modes and sensor channels.
 * Every enum has byte as its underlying type, so each code fits in one byte and at most 256 values
 * are possible. Messages carry the number, not the name, so an existing member must keep its
 * number and new members take the next free value. The v3 Module namespace declares these same
 * enums with identical names and numbers, so a plain cast converts between the two.
 */
namespace Elnorex.Models.FlatBuffers.v2.Module
{
    /// <summary>
    /// The numbers do not follow the names in order. AuxA to AuxD are 3 to 6, AuxE and AuxF are 10
    /// and 11, and AuxG and AuxH are 28 and 29. Device1 to Device16 are 12 to 27 (DeviceN = N +
    /// 11), and Device17 to Device24 are 30 to 37 (DeviceN = N + 13). For example, Device16 is 27
    /// but Device17 is 30, because AuxG and AuxH sit between them.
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
    /// Codes run from 0 to 69 with no gaps, so the next product takes 70. There is no None member:
    /// zero is Calnelin, so default(fbProductType) or a zero byte reads as that product. Numeric
    /// suffixes are separate codes, for example EnvironmentController003 is 17 and
    /// EnvironmentController004 is 22.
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
    /// None is 0, so an unset value reads as no pump make.
    /// </summary>
    public enum fbPumpType : byte {
        None = 0,
        Seko = 1,
        Etatron = 2,
    }

    /// <summary>
    /// Undefined is 0, so an unset value reads as Undefined rather than as one of the EC kinds 1 to
    /// 5.
    /// </summary>
    public enum fbSoilEcType : byte {
        Undefined = 0,
        Raw = 1,
        Bulk = 2,
        BulkCorrected = 3,
        Pore = 4,
        Dortadex = 5,
    }

    public enum fbSolutionType : byte {
        None = 0,
        Nutrient = 1,
        PhUp = 2,
        PhDown = 3,
    }

    /// <summary>
    /// Undefined is 0, so the default is no input mode; 1 to 4 pick one.
    /// </summary>
    public enum fbUniversalInputType : byte {
        Undefined = 0,
        AnalogVoltage = 1,
        CurrentLoop = 2,
        Digital = 3,
        Resistance = 4,
    }

    /// <summary>
    /// Some numbered families are contiguous. SoilMoisture1 to 5 are 17 to 21, SoilTemperature1 to
    /// 4 are 22 to 25 and SoilEc1 to 4 are 26 to 29. ExpansionInputN is N + 31 (1 gives 32) and
    /// AnalogInputN is N + 49 (8 gives 57). BacnetInput and CurrentLoopInput are split:
    /// BacnetInput1 is 58, BacnetInput2 to 4 are 63 to 65 and BacnetInput5 to 8 are 69 to 72.
    /// CurrentLoopInput1 to 4 are 59 to 62 and CurrentLoopInput5 is 68. Look those two families up
    /// by name, not by offset.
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

}
