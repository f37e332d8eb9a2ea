/*
 * Byte module kinds with explicit values 0 to 25, listed by family rather than in numeric order.
 */
namespace Elnorex.Models.Operational
{
    public enum ModuleType : byte
    {
        None=0,
        Controller = 1,
        NutrientModule = 2,
        PowerLink = 3,
        DosingPump = 4,
        EnvironmentModule = 5,
        /// <summary>
        /// EnvironmentModule002 = 10 follows 5 here; the same names carry other numbers in
        /// ProductType, where EnvironmentModule is 10, so a value must not be read across the two
        /// enums.
        /// </summary>
        EnvironmentModule002 = 10,
        RemoteLightRelay = 9,
        PowerBank = 8,
        LightFixture = 12,
        NeedsSerialNumber = 11,
        IrrigationModule = 13,
        IrrigationModuleSdi12 = 16,
        IrrigationModuleConvertedSdi12 = 20,
        IrrigationModuleWithSerial = 22,
        IrrigationModuleSdi12CompleteTdr = 23,
        IrrigationModuleSdi12Single = 24,
        FourChannelInputModule = 19,
        CurrentLoopInputModule = 21,
        PowerLinkThreeChannel = 15,
        WeatherStationModule = 14,
        RfStats = 6,
        RfQaTest = 7,
        CanopyModule = 17,
        SensorCalibration = 18,

        /// <summary>
        /// The type of a module whose type is not known yet, the next free number.
        /// </summary>
        Unknown = 25
    }
}
