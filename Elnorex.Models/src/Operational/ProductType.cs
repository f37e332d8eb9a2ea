/*
 * Byte product codes for controllers, modules, expansions, gateways and hub entries; every member
 * has an explicit value, all within 0 to 211 (92 to 211 are the product names of the Services and
 * Mobile code), so the byte range still allows codes up to 255.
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
        LinkModule = 91,

        /// <summary>
        /// Product names of the Services and Mobile code, numbered from 92, the next free code.
        /// </summary>
        AdvancedNutrientController = 92,
        Aeration = 93,
        Aeroponics1 = 94,
        Aeroponics2 = 95,
        AnalogExpansion = 96,
        AnalogExpansion2 = 97,
        AnalogExpansion3 = 98,
        AnalogOutputControllerSp = 99,
        ArrayController = 100,
        BulkheadControl = 101,
        BulkheadSwitch = 102,
        BulkheadSwitch2 = 103,
        BulkheadSwitch2024 = 104,
        BulkPanel2002 = 105,
        BulkPanel2004Lm = 106,
        BulkPanel2008 = 107,
        CalnelinProBanner = 108,
        CanopyController015 = 109,
        CO2Controller = 110,
        CO2ControllerAdvanced = 111,
        ConixLightController = 112,
        Controller025OuSp = 113,
        Controller025Stp = 114,
        Controller025Stpo = 115,
        ControllerOu = 116,
        CropSteeringController = 117,
        Cultivatorr = 118,
        CurrentLoopDevice = 119,
        DehumidificationInterface = 120,
        DigitalPump025hp = 121,
        DrainToWasteController = 122,
        DrainToWasteExpansion = 123,
        DripIrragationController = 124,
        DripIrrigationExpansion = 125,
        EightChannelAnalogExpansionOutput = 126,
        Environment2Controller = 127,
        EnvironmentLighting310 = 128,
        EnvironmentLightingCanopy = 129,
        EnvironmentLightingCanopy2 = 130,
        EnvironmentSensor = 131,
        EnvironmentSensor2 = 132,
        ExoTestX1Controller = 133,
        ExpansionBasicNutrient = 134,
        ExpansionControllerAdvanced = 135,
        ExppansionNutrientControllerMini = 136,
        FourChannelCurrentLoopInput = 137,
        GrowlinkCore = 138,
        GrowNetDeviceProxy = 139,
        HydroponicIrrigationController = 140,
        Irrigation = 141,
        IrrigationConrollerMultiPump = 142,
        IrrigationConsole = 143,
        IrrigationController025 = 144,
        IrrigationController033 = 145,
        IrrigationController047 = 146,
        IrrigationController050 = 147,
        IrrigationController091 = 148,
        IrrigationController100 = 149,
        IrrigationControllerBasic = 150,
        IrrigationControllerMini = 151,
        Irrigator = 152,
        Light = 153,
        LightDome = 154,
        LightingExpansionModule = 155,
        LightingExpansionModulePigment = 156,
        LightPanel = 157,
        LightPanel2OutputsLm = 158,
        Logic = 159,
        MasterController = 160,
        ModbusGateway = 161,
        MultiIoController = 162,
        MultiIoControllerAdvanced = 163,
        MultiIoControllerBasic = 164,
        MultiOutputSwitch = 165,
        MultiOutputSwitchDc = 166,
        MultiSwitchController = 167,
        NitrogenDoser = 168,
        NutrientController4OutputsSp = 169,
        NutrientController008Car = 170,
        NutrientController008Heart = 171,
        NutrientController015 = 172,
        NutrientController025 = 173,
        NutrientController025OuSp = 174,
        NutrientController025Sp = 175,
        NutrientController025Stp = 176,
        NutrientController025Stpo = 177,
        NutrientController033 = 178,
        NutrientController047 = 179,
        NutrientControllerMini = 180,
        NutrientControllerMiniStandalone = 181,
        NutrientControllerSp = 182,
        NutrientModule2 = 183,
        NutrientModuleExisting = 184,
        NutrientPeristalticPump = 185,
        Other = 186,
        OutdoorController = 187,
        PeristalticDoser = 188,
        RDWC = 189,
        RelayExpansionModule = 190,
        RoutingSwitch5p = 191,
        RoutingSwitch10p = 192,
        Seal = 193,
        SolutionChiller = 194,
        SprinklerController = 195,
        SprinklerExpansionModule = 196,
        StandaloneLink = 197,
        Stp025Enviro = 198,
        SwitchController = 199,
        SwitchController3Vdc = 200,
        Takkt = 201,
        Unknown = 202,
        VentilationController = 203,
        WallSwitch = 204,
        WaterSourceHeatPumpController = 205,
        WaterSourceHeatPumpControllerMini = 206,
        WeatherStation = 207,
        WeatherStationController = 208,
        WeStation = 209,
        WirelessNutrientModule = 210,
        WirelessWeatherStation = 211
    }
}
