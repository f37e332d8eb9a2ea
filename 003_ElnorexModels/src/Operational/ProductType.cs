/*
 * Byte product codes for controllers, modules, expansions, gateways and hub entries; every member
 * has an explicit value, all within 0 to 91, so the byte range still allows codes up to 255.
 */
namespace Elnorex.Models.Operational
{
    public enum ProductType : byte
    {
        None=0,

        /// <summary>
        /// Members are grouped by product family, not by value: NutrientController = 8 comes first,
        /// while NutrientModule = 2 follows entries numbered 41 and 69.
        /// </summary>
        NutrientController = 8,

        /// <summary>
        /// This is the model that was sold before the water level module.
        /// </summary>
        NutrientControllerWithTwoStageFloat=21,

        /// <summary>
        /// This is the model that was sold before the water level module.
        /// </summary>
        NutrientControllerWithMultiSwitch=20,

        /// <summary>
        /// Nutrient Controller with the new animated OLED
        /// </summary>
        NutrientController006=46,

        /// <summary>
        /// Nutrient Controller 008 with touchscreen OLED display.
        /// </summary>
        NutrientController008=71,

        NutrientControllerExpansion = 41,

        NutrientControllerExpansion005 = 69,

        NutrientModule = 2,

        NutrientModuleWithMultiSwitch = 24,

        EnvironmentController = 9,

        EnvironmentController003 = 17,

        EnvironmentController004 = 22,

        EnvironmentControllerWithoutCo2 = 11,

        EnvironmentControllerWithoutCo2003 = 18,

        EnvironmentModule = 10,

        EnvironmentModule002 = 30,

        EnvironmentExpansionModule = 56,

        CanopyModule = 54,

        WeatherStationModule = 43,

        Ec1 = 31,

        Ec3 = 32,

        Ec6 = 33,

        /// <summary>
        /// Irrigation entries mix values from 25 to 76, so finding a family's codes means reading
        /// each one rather than assuming a run.
        /// </summary>
        IrrigationController=25,

        IrrigationControllerEc5=28,

        IrrigationControllerGs3=34,

        IrrigationControllerTeros10=66,

        IrrigationControllerTeros12=44,

        IrrigationControllerAsModuleEc5=42,

        IrrigationControllerAsModuleGs3=52,

        IrrigationControllerAsModuleTeros12=53,

        PrecisionIrrigationController = 75,

        PrecisionIrrigationControllerAsModule = 76,

        LightingController002 = 35,

        LightingControllerIluminar=65,

        LightingControllerTwoChannelExpansion = 38,

        LightingControllerFourChannelExpansion = 39,

        FourChannelInputOutputController = 64,

        FourChannelInputModule = 67,

        /// <summary>
        /// The numbering has gaps and no order to infer from, so a new member needs its value
        /// checked against the whole list; C# accepts a repeated value silently, and the two names
        /// would then compare equal.
        /// </summary>
        PowerBlockSingle = 7,

        PowerLink = 19,

        PowerLinkDehumidifier = 48,

        PowerLinkThreeChannel = 45,

        /// <summary>
        /// PowerLinkMoko = 87 is listed with the power link entries but numerically falls between
        /// the hub and module codes 82 to 86 and 88 to 91.
        /// </summary>
        PowerLinkMoko = 87,

        PowerBank = 12,

        RemoteLightRelay = 13,

        MotorControl = 58,

        MotorController = 68,

        DosingPumpSingle = 4,

        DosingPumpEightChannelExpansion = 50,

        InputExpansionModule = 37,

        EightChannelOutputExpansionModule = 60,

        SixteenChannelOutputExpansionModule = 57,

        TwentyFourChannelOutputExpansionModule = 51,

        CurrentLoopExpansionModule = 55,

        CurrentLoopInputExpansionModule = 63,

        EightChannelAnalogExpansionModule = 59,

        SharedControllerModule = 61,

        BacnetGateway = 62,

        DortadexCore = 70,

        DraginoGateway = 72,

        DraginoLhtTeros12 = 73,

        BacnetMstp = 74,

        BatchTankController001 = 77,

        BatchTankControllerAsModule001 = 78,
        /// <summary>
        /// The three room controller module codes continue the batch tank numbers, taking 79 to 81
        /// right after 78.
        /// </summary>
        RoomControllerDigitalOutputModule = 79,
        RoomControllerInputModule = 80,
        RoomControllerAnalogOutputModule = 81,

        // New Vendor integrations
        NorrorexGcx = 82,
        NorrorexHub = 83,
        NorrorexModule = 84,

        TrolmasterHub = 85,
        TrolmasterModule = 86,

        AranetBaseStation = 88,
        AranetSensorModule = 89,

        LinkHub = 90,
        LinkModule = 91
    }
}
