using System;

namespace Elnorex.Models.Api
{
    public enum CalibrationStep
    {
        Clear = 0,
        Offset = 1,
        Span = 2,
        Analog = 3,
    }

    public enum CalibrationType
    {
        NorrorexTemperature = 0,
        NorrorexHumidity = 1,
        NorrorexLight = 2,
        NorrorexCO2 = 3,
        NorrorexPh = 4,
        NorrorexTds = 5,
        NorrorexOrp = 6,
        NorrorexDo = 7,
        TrolmasterTemperature = 8,
        TrolmasterPh = 9,
        TrolmasterTds = 10,
        TrolmasterVwc = 11,
    }
}
