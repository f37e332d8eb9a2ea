/*
 * Carries one timestamped set of readings as named, nullable DataPoint properties, plus identity
 * strings. ParticleDataPointExtensions.ToParticleDataPoints flattens it into ParticleDataPoints,
 * reading each DataPoint's Value and, for analog, current-loop and BACnet inputs, also
 * UnitOfMeasure and Metric. An unset DataPoint stays null and turns into null fields in the flat
 * form.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ParticleDataPoint
    {
        /// <summary>
        /// ModuleSerialNumber, SensorSerialNumber and TimeStamp are what the conversion puts in the
        /// flat object's initializer; TimeStamp is not nullable, so an instance that never sets it
        /// carries DateTime.MinValue.
        /// </summary>
        public string DeviceId { get; set; }
        public string ModuleSerialNumber { get; set; }
        public string SensorSerialNumber { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Each reading is its own DataPoint reference; leaving one null is how a reading is marked
        /// absent, and the conversion passes that on as null rather than zero.
        /// </summary>
        public DataPoint AmbientTemp { get; set; }
        public DataPoint AmbientTemp2 { get; set; }
        public DataPoint AmbientHumidity { get; set; }
        public DataPoint VaporPressureDeficit { get; set; }
        public DataPoint Co2 { get; set; }

        public DataPoint SolutionTemp { get; set; }

        public DataPoint Ph { get; set; }
        /// <summary>
        /// The raw ADC counts here and on Ph2Adc and TdsAdc are ushort?, so they range 0 to 65535
        /// and widen to int? without loss when converted.
        /// </summary>
        public ushort? PhAdc { get; set; }

        public DataPoint Ph2 { get; set; }
        public ushort? Ph2Adc { get; set; }

        public DataPoint Tds { get; set; }
        public ushort? TdsAdc { get; set; }
        public DataPoint DissolvedOxygen { get; set; }

        public DataPoint FlowRate { get; set; }

        public DataPoint Float { get; set; }

        public DataPoint LightLevel { get; set; }
        public DataPoint BatteryLevel { get; set; }
        public DataPoint Switch1 { get; set; }
        public DataPoint Switch2 { get; set; }
        public DataPoint Switch3 { get; set; }

        public DataPoint OutsideTemp { get; set; }
        public DataPoint OutsideHumidity { get; set; }
        public DataPoint OutsideVaporPressure { get; set; }
        public DataPoint OutsideAtmosphericPressure { get; set; }
        public DataPoint WindDirection { get; set; }
        public DataPoint WindSpeed { get; set; }
        public DataPoint Precipitation { get; set; }
        /// <summary>
        /// Par is the one DataPoint whose Value the conversion passes through an explicit int?
        /// cast, so its flat field holds a whole number.
        /// </summary>
        public DataPoint Par { get; set; }

        public DataPoint SoilMoisture1 { get; set; }
        public DataPoint SoilMoisture2 { get; set; }
        public DataPoint SoilMoisture3 { get; set; }
        public DataPoint SoilMoisture4 { get; set; }
        public DataPoint SoilMoisture5 { get; set; }
        /// <summary>
        /// The Serial variants of moisture, temperature and EC map to their own flat fields (sms,
        /// sts, ses), apart from the numbered ones.
        /// </summary>
        public DataPoint SoilMoistureSerial { get; set; }

        public DataPoint SoilTemperature1 { get; set; }
        public DataPoint SoilTemperature2 { get; set; }
        public DataPoint SoilTemperature3 { get; set; }
        public DataPoint SoilTemperature4 { get; set; }
        public DataPoint SoilTemperatureSerial { get; set; }

        public DataPoint SoilEc1 { get; set; }
        public DataPoint SoilEc2 { get; set; }
        public DataPoint SoilEc3 { get; set; }
        public DataPoint SoilEc4 { get; set; }
        public DataPoint SoilEcSerial { get; set; }

        public DataPoint Voltage { get; set; }

        public DataPoint Amperage { get; set; }

        /// <summary>
        /// Input1 to Input8 land in gp1 to gp8, carrying only their Value.
        /// </summary>
        public DataPoint Input1 { get; set; }
        public DataPoint Input2 { get; set; }
        public DataPoint Input3 { get; set; }
        public DataPoint Input4 { get; set; }
        public DataPoint Input5 { get; set; }
        public DataPoint Input6 { get; set; }
        public DataPoint Input7 { get; set; }
        public DataPoint Input8 { get; set; }

        /// <summary>
        /// For analog inputs, and for the current-loop and BACnet groups below, each index n feeds
        /// matching numbered value, unit and metric fields in the flat form.
        /// </summary>
        public DataPoint AnalogInput1 { get; set; }
        public DataPoint AnalogInput2 { get; set; }
        public DataPoint AnalogInput3 { get; set; }
        public DataPoint AnalogInput4 { get; set; }
        public DataPoint AnalogInput5 { get; set; }
        public DataPoint AnalogInput6 { get; set; }
        public DataPoint AnalogInput7 { get; set; }
        public DataPoint AnalogInput8 { get; set; }
        public DataPoint AnalogInput9 { get; set; }
        public DataPoint AnalogInput10 { get; set; }
        public DataPoint AnalogInput11 { get; set; }
        public DataPoint AnalogInput12 { get; set; }
        public DataPoint AnalogInput13 { get; set; }
        public DataPoint AnalogInput14 { get; set; }
        public DataPoint AnalogInput15 { get; set; }
        public DataPoint AnalogInput16 { get; set; }
        public DataPoint AnalogInput17 { get; set; }
        public DataPoint AnalogInput18 { get; set; }
        public DataPoint AnalogInput19 { get; set; }
        public DataPoint AnalogInput20 { get; set; }
        public DataPoint AnalogInput21 { get; set; }
        public DataPoint AnalogInput22 { get; set; }
        public DataPoint AnalogInput23 { get; set; }
        public DataPoint AnalogInput24 { get; set; }

        /// <summary>
        /// Five current-loop inputs map to cl, clu and clm fields numbered 1 to 5.
        /// </summary>
        public DataPoint CurrentLoopInput1 { get; set; }
        public DataPoint CurrentLoopInput2 { get; set; }
        public DataPoint CurrentLoopInput3 { get; set; }
        public DataPoint CurrentLoopInput4 { get; set; }
        public DataPoint CurrentLoopInput5 { get; set; }

        /// <summary>
        /// Eight BACnet inputs map to b, bm and bu fields numbered 1 to 8.
        /// </summary>
        public DataPoint BacnetInput1 { get; set; }
        public DataPoint BacnetInput2 { get; set; }
        public DataPoint BacnetInput3 { get; set; }
        public DataPoint BacnetInput4 { get; set; }
        public DataPoint BacnetInput5 { get; set; }
        public DataPoint BacnetInput6 { get; set; }
        public DataPoint BacnetInput7 { get; set; }
        public DataPoint BacnetInput8 { get; set; }
    }
}
