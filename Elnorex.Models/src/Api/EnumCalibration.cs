using System;

namespace Elnorex.Models.Api
{
    public enum CalibrationStep
    {
        Clear = 0,
        Offset = 1,
        Span = 2,
        Analog = 3,

        /// <summary>
        /// The numbered steps of a multi-step calibration, after Analog.
        /// </summary>
        Step1 = 4,
        Step2 = 5,
        Step3 = 6
    }

    /// <summary>
    /// Temperature, LightLevel, Ph, Tds and ORP are other names of the Norrorex calibrations; EC,
    /// AnalogScale and Scale are numbered from 12.
    /// </summary>
    public enum CalibrationType
    {
        NorrorexTemperature = 0,
        Temperature = NorrorexTemperature,
        NorrorexHumidity = 1,
        NorrorexLight = 2,
        LightLevel = NorrorexLight,
        NorrorexCO2 = 3,
        NorrorexPh = 4,
        Ph = NorrorexPh,
        NorrorexTds = 5,
        Tds = NorrorexTds,
        NorrorexOrp = 6,
        ORP = NorrorexOrp,
        NorrorexDo = 7,
        TrolmasterTemperature = 8,
        TrolmasterPh = 9,
        TrolmasterTds = 10,
        TrolmasterVwc = 11,

        /// <summary>
        /// Calibrations with no Norrorex member above, numbered from 12.
        /// </summary>
        AnalogScale = 12,
        EC = 13,
        Scale = 14,
    }
}
