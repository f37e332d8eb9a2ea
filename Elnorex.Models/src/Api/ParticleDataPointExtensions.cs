/*
 * Converts the nested ParticleDataPoint model, where each reading is a DataPoint object, into the
 * flat ParticleDataPoints form, where each reading spreads over short-named fields. The single
 * extension method builds the target, sets the identity fields in its initializer, then assigns
 * every mapped reading one by one with null-conditional access, so a missing DataPoint yields null
 * fields instead of an exception. The assignments do not depend on each other, so their order has
 * no effect on the result.
 */
namespace Elnorex.Models.Api
{
    /// <summary>
    /// Being static and top-level, it lets the conversion be called as point.ToParticleDataPoints()
    /// wherever Elnorex.Models.Api is imported.
    /// </summary>
    public static class ParticleDataPointExtensions
    {
        /// <summary>
        /// Returns a new ParticleDataPoints on each call. A null argument is not guarded: the
        /// extension call itself goes through, but reading ModuleSerialNumber in the initializer
        /// throws NullReferenceException. Worked case: a point with only AmbientTemp set, to a
        /// DataPoint with Value 21.5, gives at = 21.5, sn, ssn and ts from the source, and null in
        /// every other reading field assigned here.
        /// </summary>
        public static ParticleDataPoints ToParticleDataPoints(this ParticleDataPoint particleDataPoint)
        {
            var particleDataPoints = new ParticleDataPoints()
            {
                sn = particleDataPoint.ModuleSerialNumber,
                ssn = particleDataPoint.SensorSerialNumber,
                ts = particleDataPoint.TimeStamp
            };

            // Pattern for every reading below: X?.Value is null when the DataPoint is null and its
            // Value otherwise, so each target field must accept null; at, at2, ah, vpd and c take
            // the ambient group.
            particleDataPoints.at = particleDataPoint.AmbientTemp?.Value;
            particleDataPoints.at2 = particleDataPoint.AmbientTemp2?.Value;
            particleDataPoints.ah = particleDataPoint.AmbientHumidity?.Value;
            particleDataPoints.vpd = particleDataPoint.VaporPressureDeficit?.Value;
            particleDataPoints.c = particleDataPoint.Co2?.Value;

            particleDataPoints.st = particleDataPoint.SolutionTemp?.Value;

            particleDataPoints.p = particleDataPoint.Ph?.Value;
            // The ADC count is a ushort? cast to int?, which keeps null as null and carries 0 to
            // 65535 over as the same numbers; p2a and ta below work the same way.
            particleDataPoints.pa = (int?) particleDataPoint.PhAdc;

            particleDataPoints.p2 = particleDataPoint.Ph2?.Value;
            particleDataPoints.p2a = (int?) particleDataPoint.Ph2Adc;

            // Tds follows the same value-plus-ADC pairing into t and ta.
            particleDataPoints.t = particleDataPoint.Tds?.Value;
            particleDataPoints.ta = (int?) particleDataPoint.TdsAdc;
            // The target member is named do, a C# keyword, so the @ prefix is needed to use it as
            // an identifier.
            particleDataPoints.@do = particleDataPoint.DissolvedOxygen?.Value;

            particleDataPoints.fr = particleDataPoint.FlowRate?.Value;

            particleDataPoints.f = particleDataPoint.Float?.Value;

            particleDataPoints.ll = particleDataPoint.LightLevel?.Value;
            particleDataPoints.bl = particleDataPoint.BatteryLevel?.Value;            
            particleDataPoints.sw1 = particleDataPoint.Switch1?.Value;
            particleDataPoints.sw2 = particleDataPoint.Switch2?.Value;
            particleDataPoints.sw3 = particleDataPoint.Switch3?.Value;

            // Outdoor and weather readings, ot through pc, use plain Value access like the ambient
            // group.
            particleDataPoints.ot = particleDataPoint.OutsideTemp?.Value;
            particleDataPoints.oh = particleDataPoint.OutsideHumidity?.Value;
            particleDataPoints.ov = particleDataPoint.OutsideVaporPressure?.Value;
            particleDataPoints.oa = particleDataPoint.OutsideAtmosphericPressure?.Value;
            particleDataPoints.wd = particleDataPoint.WindDirection?.Value;
            particleDataPoints.ws = particleDataPoint.WindSpeed?.Value;
            particleDataPoints.pc = particleDataPoint.Precipitation?.Value;
            // Par alone gets an explicit (int?) cast on the null-conditional result: a null Par
            // stays null, and a present one is converted to int, so pr carries no fractional part.
            particleDataPoints.pr = (int?) particleDataPoint.Par?.Value;

            // Soil moisture 1 to 5 fill sm1 to sm5, and the serial variant fills sms.
            particleDataPoints.sm1 = particleDataPoint.SoilMoisture1?.Value;
            particleDataPoints.sm2 = particleDataPoint.SoilMoisture2?.Value;
            particleDataPoints.sm3 = particleDataPoint.SoilMoisture3?.Value;
            particleDataPoints.sm4 = particleDataPoint.SoilMoisture4?.Value;
            particleDataPoints.sm5 = particleDataPoint.SoilMoisture5?.Value;
            particleDataPoints.sms = particleDataPoint.SoilMoistureSerial?.Value;

            // Soil temperature 1 to 4 fill st1 to st4, and the serial variant fills sts.
            particleDataPoints.st1 = particleDataPoint.SoilTemperature1?.Value;
            particleDataPoints.st2 = particleDataPoint.SoilTemperature2?.Value;
            particleDataPoints.st3 = particleDataPoint.SoilTemperature3?.Value;
            particleDataPoints.st4 = particleDataPoint.SoilTemperature4?.Value;
            particleDataPoints.sts = particleDataPoint.SoilTemperatureSerial?.Value;

            // Soil EC 1 to 4 fill se1 to se4, and the serial variant fills ses.
            particleDataPoints.se1 = particleDataPoint.SoilEc1?.Value;
            particleDataPoints.se2 = particleDataPoint.SoilEc2?.Value;
            particleDataPoints.se3 = particleDataPoint.SoilEc3?.Value;
            particleDataPoints.se4 = particleDataPoint.SoilEc4?.Value;
            particleDataPoints.ses = particleDataPoint.SoilEcSerial?.Value;

            particleDataPoints.a = particleDataPoint.Amperage?.Value;

            // Input1 to Input8 fill gp1 to gp8 by index.
            particleDataPoints.gp1 = particleDataPoint.Input1?.Value;
            particleDataPoints.gp2 = particleDataPoint.Input2?.Value;
            particleDataPoints.gp3 = particleDataPoint.Input3?.Value;
            particleDataPoints.gp4 = particleDataPoint.Input4?.Value;
            particleDataPoints.gp5 = particleDataPoint.Input5?.Value;
            particleDataPoints.gp6 = particleDataPoint.Input6?.Value;
            particleDataPoints.gp7 = particleDataPoint.Input7?.Value;
            particleDataPoints.gp8 = particleDataPoint.Input8?.Value;

            // Analog inputs are handled in three passes over the same 24 DataPoints: values into
            // a1 to a24, units into au1 to au24, metrics into am1 to am24. Each pass repeats the
            // null check, so a null AnalogInputN gives null in aN, auN and amN together.
            particleDataPoints.a1 = particleDataPoint.AnalogInput1?.Value;
            particleDataPoints.a2 = particleDataPoint.AnalogInput2?.Value;
            particleDataPoints.a3 = particleDataPoint.AnalogInput3?.Value;
            particleDataPoints.a4 = particleDataPoint.AnalogInput4?.Value;
            particleDataPoints.a5 = particleDataPoint.AnalogInput5?.Value;
            particleDataPoints.a6 = particleDataPoint.AnalogInput6?.Value;
            particleDataPoints.a7 = particleDataPoint.AnalogInput7?.Value;
            particleDataPoints.a8 = particleDataPoint.AnalogInput8?.Value;
            particleDataPoints.a9 = particleDataPoint.AnalogInput9?.Value;
            particleDataPoints.a10 = particleDataPoint.AnalogInput10?.Value;
            particleDataPoints.a11 = particleDataPoint.AnalogInput11?.Value;
            particleDataPoints.a12 = particleDataPoint.AnalogInput12?.Value;
            particleDataPoints.a13 = particleDataPoint.AnalogInput13?.Value;
            particleDataPoints.a14 = particleDataPoint.AnalogInput14?.Value;
            particleDataPoints.a15 = particleDataPoint.AnalogInput15?.Value;
            particleDataPoints.a16 = particleDataPoint.AnalogInput16?.Value;
            particleDataPoints.a17 = particleDataPoint.AnalogInput17?.Value;
            particleDataPoints.a18 = particleDataPoint.AnalogInput18?.Value;
            particleDataPoints.a19 = particleDataPoint.AnalogInput19?.Value;
            particleDataPoints.a20 = particleDataPoint.AnalogInput20?.Value;
            particleDataPoints.a21 = particleDataPoint.AnalogInput21?.Value;
            particleDataPoints.a22 = particleDataPoint.AnalogInput22?.Value;
            particleDataPoints.a23 = particleDataPoint.AnalogInput23?.Value;
            particleDataPoints.a24 = particleDataPoint.AnalogInput24?.Value;

            // auN takes the UnitOfMeasure of AnalogInputN; keeping the index aligned across the
            // three passes is what ties a unit to its value.
            particleDataPoints.au1 = particleDataPoint.AnalogInput1?.UnitOfMeasure;
            particleDataPoints.au2 = particleDataPoint.AnalogInput2?.UnitOfMeasure;
            particleDataPoints.au3 = particleDataPoint.AnalogInput3?.UnitOfMeasure;
            particleDataPoints.au4 = particleDataPoint.AnalogInput4?.UnitOfMeasure;
            particleDataPoints.au5 = particleDataPoint.AnalogInput5?.UnitOfMeasure;
            particleDataPoints.au6 = particleDataPoint.AnalogInput6?.UnitOfMeasure;
            particleDataPoints.au7 = particleDataPoint.AnalogInput7?.UnitOfMeasure;
            particleDataPoints.au8 = particleDataPoint.AnalogInput8?.UnitOfMeasure;
            particleDataPoints.au9 = particleDataPoint.AnalogInput9?.UnitOfMeasure;
            particleDataPoints.au10 = particleDataPoint.AnalogInput10?.UnitOfMeasure;
            particleDataPoints.au11 = particleDataPoint.AnalogInput11?.UnitOfMeasure;
            particleDataPoints.au12 = particleDataPoint.AnalogInput12?.UnitOfMeasure;
            particleDataPoints.au13 = particleDataPoint.AnalogInput13?.UnitOfMeasure;
            particleDataPoints.au14 = particleDataPoint.AnalogInput14?.UnitOfMeasure;
            particleDataPoints.au15 = particleDataPoint.AnalogInput15?.UnitOfMeasure;
            particleDataPoints.au16 = particleDataPoint.AnalogInput16?.UnitOfMeasure;
            particleDataPoints.au17 = particleDataPoint.AnalogInput17?.UnitOfMeasure;
            particleDataPoints.au18 = particleDataPoint.AnalogInput18?.UnitOfMeasure;
            particleDataPoints.au19 = particleDataPoint.AnalogInput19?.UnitOfMeasure;
            particleDataPoints.au20 = particleDataPoint.AnalogInput20?.UnitOfMeasure;
            particleDataPoints.au21 = particleDataPoint.AnalogInput21?.UnitOfMeasure;
            particleDataPoints.au22 = particleDataPoint.AnalogInput22?.UnitOfMeasure;
            particleDataPoints.au23 = particleDataPoint.AnalogInput23?.UnitOfMeasure;
            particleDataPoints.au24 = particleDataPoint.AnalogInput24?.UnitOfMeasure;

            // amN takes the Metric of AnalogInputN, completing the value, unit and metric triple
            // for that index.
            particleDataPoints.am1 = particleDataPoint.AnalogInput1?.Metric;
            particleDataPoints.am2 = particleDataPoint.AnalogInput2?.Metric;
            particleDataPoints.am3 = particleDataPoint.AnalogInput3?.Metric;
            particleDataPoints.am4 = particleDataPoint.AnalogInput4?.Metric;
            particleDataPoints.am5 = particleDataPoint.AnalogInput5?.Metric;
            particleDataPoints.am6 = particleDataPoint.AnalogInput6?.Metric;
            particleDataPoints.am7 = particleDataPoint.AnalogInput7?.Metric;
            particleDataPoints.am8 = particleDataPoint.AnalogInput8?.Metric;
            particleDataPoints.am9 = particleDataPoint.AnalogInput9?.Metric;
            particleDataPoints.am10 = particleDataPoint.AnalogInput10?.Metric;
            particleDataPoints.am11 = particleDataPoint.AnalogInput11?.Metric;
            particleDataPoints.am12 = particleDataPoint.AnalogInput12?.Metric;
            particleDataPoints.am13 = particleDataPoint.AnalogInput13?.Metric;
            particleDataPoints.am14 = particleDataPoint.AnalogInput14?.Metric;
            particleDataPoints.am15 = particleDataPoint.AnalogInput15?.Metric;
            particleDataPoints.am16 = particleDataPoint.AnalogInput16?.Metric;
            particleDataPoints.am17 = particleDataPoint.AnalogInput17?.Metric;
            particleDataPoints.am18 = particleDataPoint.AnalogInput18?.Metric;
            particleDataPoints.am19 = particleDataPoint.AnalogInput19?.Metric;
            particleDataPoints.am20 = particleDataPoint.AnalogInput20?.Metric;
            particleDataPoints.am21 = particleDataPoint.AnalogInput21?.Metric;
            particleDataPoints.am22 = particleDataPoint.AnalogInput22?.Metric;
            particleDataPoints.am23 = particleDataPoint.AnalogInput23?.Metric;
            particleDataPoints.am24 = particleDataPoint.AnalogInput24?.Metric;

            // Current-loop inputs 1 to 5 repeat the analog scheme: values into cl1 to cl5.
            particleDataPoints.cl1 = particleDataPoint.CurrentLoopInput1?.Value;
            particleDataPoints.cl2 = particleDataPoint.CurrentLoopInput2?.Value;
            particleDataPoints.cl3 = particleDataPoint.CurrentLoopInput3?.Value;
            particleDataPoints.cl4 = particleDataPoint.CurrentLoopInput4?.Value;
            particleDataPoints.cl5 = particleDataPoint.CurrentLoopInput5?.Value;

            // Units of the same five inputs go into clu1 to clu5.
            particleDataPoints.clu1 = particleDataPoint.CurrentLoopInput1?.UnitOfMeasure;
            particleDataPoints.clu2 = particleDataPoint.CurrentLoopInput2?.UnitOfMeasure;
            particleDataPoints.clu3 = particleDataPoint.CurrentLoopInput3?.UnitOfMeasure;
            particleDataPoints.clu4 = particleDataPoint.CurrentLoopInput4?.UnitOfMeasure;
            particleDataPoints.clu5 = particleDataPoint.CurrentLoopInput5?.UnitOfMeasure;

            // Metrics of the same five inputs go into clm1 to clm5.
            particleDataPoints.clm1 = particleDataPoint.CurrentLoopInput1?.Metric;
            particleDataPoints.clm2 = particleDataPoint.CurrentLoopInput2?.Metric;
            particleDataPoints.clm3 = particleDataPoint.CurrentLoopInput3?.Metric;
            particleDataPoints.clm4 = particleDataPoint.CurrentLoopInput4?.Metric;
            particleDataPoints.clm5 = particleDataPoint.CurrentLoopInput5?.Metric;

            // BACnet inputs 1 to 8 put values in b1 to b8; here the metric pass comes before the
            // unit pass, which has no effect since each assignment stands alone.
            particleDataPoints.b1 = particleDataPoint.BacnetInput1?.Value;
            particleDataPoints.b2 = particleDataPoint.BacnetInput2?.Value;
            particleDataPoints.b3 = particleDataPoint.BacnetInput3?.Value;
            particleDataPoints.b4 = particleDataPoint.BacnetInput4?.Value;
            particleDataPoints.b5 = particleDataPoint.BacnetInput5?.Value;
            particleDataPoints.b6 = particleDataPoint.BacnetInput6?.Value;
            particleDataPoints.b7 = particleDataPoint.BacnetInput7?.Value;
            particleDataPoints.b8 = particleDataPoint.BacnetInput8?.Value;

            // Metrics of the eight BACnet inputs go into bm1 to bm8.
            particleDataPoints.bm1 = particleDataPoint.BacnetInput1?.Metric;
            particleDataPoints.bm2 = particleDataPoint.BacnetInput2?.Metric;
            particleDataPoints.bm3 = particleDataPoint.BacnetInput3?.Metric;
            particleDataPoints.bm4 = particleDataPoint.BacnetInput4?.Metric;
            particleDataPoints.bm5 = particleDataPoint.BacnetInput5?.Metric;
            particleDataPoints.bm6 = particleDataPoint.BacnetInput6?.Metric;
            particleDataPoints.bm7 = particleDataPoint.BacnetInput7?.Metric;
            particleDataPoints.bm8 = particleDataPoint.BacnetInput8?.Metric;

            // Units of the eight BACnet inputs go into bu1 to bu8.
            particleDataPoints.bu1 = particleDataPoint.BacnetInput1?.UnitOfMeasure;
            particleDataPoints.bu2 = particleDataPoint.BacnetInput2?.UnitOfMeasure;
            particleDataPoints.bu3 = particleDataPoint.BacnetInput3?.UnitOfMeasure;
            particleDataPoints.bu4 = particleDataPoint.BacnetInput4?.UnitOfMeasure;
            particleDataPoints.bu5 = particleDataPoint.BacnetInput5?.UnitOfMeasure;
            particleDataPoints.bu6 = particleDataPoint.BacnetInput6?.UnitOfMeasure;
            particleDataPoints.bu7 = particleDataPoint.BacnetInput7?.UnitOfMeasure;
            particleDataPoints.bu8 = particleDataPoint.BacnetInput8?.UnitOfMeasure;

            // The method keeps no reference to the result and uses no static state, so each call's
            // output belongs to the caller alone.
            return particleDataPoints;
        }
    }
}
