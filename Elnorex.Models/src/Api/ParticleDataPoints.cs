using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class ParticleDataPoints
    {
        [Required] public string id { get; set; }
        [Required] public string sn { get; set; }
        public string ssn { get; set; }

        /// <summary>
        /// AT in PP.
        /// </summary>
        public decimal? at { get; set; }

        /// <summary>
        /// AT2 in PP.
        /// </summary>
        public decimal? at2 { get; set; }

        /// <summary>
        /// AH in PP.
        /// </summary>
        public decimal? ah { get; set; }

        /// <summary>
        /// VPD in PP. http://www.omnicalculator.com/physics/vpd
        /// </summary>
        public decimal? vpd { get; set; }

        /// <summary>
        /// C in PP.
        /// </summary>
        public decimal? c { get; set; }

        /// <summary>
        /// ST in PP.
        /// </summary>
        public decimal? st { get; set; }

        /// <summary>
        /// P in PP.
        /// </summary>
        public decimal? p { get; set; }

        /// <summary>
        /// PA in PP.
        /// </summary>
        public int? pa { get; set; }

        /// <summary>
        /// P2 in PP.
        /// </summary>
        public decimal? p2 { get; set; }

        /// <summary>
        /// P2A in PP.
        /// </summary>
        public int? p2a { get; set; }

        /// <summary>
        /// TTDS in PP.
        /// </summary>
        public decimal? t { get; set; }

        /// <summary>
        /// TA in PP.
        /// </summary>
        public int? ta { get; set; }

        /// <summary>
        /// DO in PP.
        /// </summary>
        public decimal? @do { get; set; }

        /// <summary>
        /// FR in PP.
        /// </summary>
        public decimal? fr { get; set; }

        /// <summary>
        /// F in PP.
        /// </summary>
        public decimal? f { get; set; }

        /// <summary>
        /// S1 in PP.
        /// </summary>
        public decimal? sw1 { get; set; }

        /// <summary>
        /// S2 in PP.
        /// </summary>
        public decimal? sw2 { get; set; }

        /// <summary>
        /// S3 in PP.
        /// </summary>
        public decimal? sw3 { get; set; }

        /// <summary>
        /// BL in PP.
        /// </summary>
        public decimal? bl { get; set; }

        /// <summary>
        /// LL in PP.
        /// </summary>
        public decimal? ll { get; set; }

        /// <summary>
        /// OT in PP.
        /// </summary>
        public decimal? ot { get; set; }

        /// <summary>
        /// OH in PP.
        /// </summary>
        public decimal? oh { get; set; }

        /// <summary>
        /// OV in PP.
        /// </summary>
        public decimal? ov { get; set; }

        /// <summary>
        /// OA in PP.
        /// </summary>
        public decimal? oa { get; set; }

        /// <summary>
        /// WD in PP.
        /// </summary>
        public decimal? wd { get; set; }

        /// <summary>
        /// WS in PP.
        /// </summary>
        public decimal? ws { get; set; }

        /// <summary>
        /// PC in PP.
        /// </summary>
        public decimal? pc { get; set; }

        /// <summary>
        /// PR in PP.
        /// </summary>
        public int? pr { get; set; }

        /// <summary>
        /// Soil moisture 1 in PP.
        /// </summary>
        public decimal? sm1 { get; set; }

        /// <summary>
        /// Soil moisture 2 in PP.
        /// </summary>
        public decimal? sm2 { get; set; }

        /// <summary>
        /// Soil moisture 3 in PP.
        /// </summary>
        public decimal? sm3 { get; set; }

        /// <summary>
        /// Soil moisture 4 in PP.
        /// </summary>
        public decimal? sm4 { get; set; }

        /// <summary>
        /// Soil moisture 5 in PP.
        /// </summary>
        public decimal? sm5 { get; set; }

        /// <summary>
        /// Soil moisture serial in PP.
        /// </summary>
        public decimal? sms { get; set; }

        /// <summary>
        /// Soil temperature 1 in PP.
        /// </summary>
        public decimal? st1 { get; set; }

        /// <summary>
        /// Soil temperature 2 in PP.
        /// </summary>
        public decimal? st2 { get; set; }

        /// <summary>
        /// Soil temperature 3 in PP.
        /// </summary>
        public decimal? st3 { get; set; }

        /// <summary>
        /// Soil temperature 4 in PP.
        /// </summary>
        public decimal? st4 { get; set; }

        /// <summary>
        /// Soil temperature serial in PP.
        /// </summary>
        public decimal? sts { get; set; }

        /// <summary>
        /// Soil EC 1 in PP.
        /// </summary>
        public decimal? se1 { get; set; }

        /// <summary>
        /// Soil EC 2 in PP.
        /// </summary>
        public decimal? se2 { get; set; }

        /// <summary>
        /// Soil EC 3 in PP.
        /// </summary>
        public decimal? se3 { get; set; }

        /// <summary>
        /// Soil EC 4 in PP.
        /// </summary>
        public decimal? se4 { get; set; }

        /// <summary>
        /// Soil EC serial in PP.
        /// </summary>
        public decimal? ses { get; set; }

        /// <summary>
        /// BV in PP.
        /// </summary>
        public decimal? bv { get; set; }

        /// <summary>
        /// V in PP.
        /// </summary>
        public decimal? v { get; set; }

        /// <summary>
        /// BA in PP.
        /// </summary>
        public decimal? ba { get; set; }

        /// <summary>
        /// A in PP.
        /// </summary>
        public decimal? a { get; set; }

        /// <summary>
        /// GP1 in PP.
        /// </summary>
        public decimal? gp1 { get; set; }

        /// <summary>
        /// GP2 in PP.
        /// </summary>
        public decimal? gp2 { get; set; }

        /// <summary>
        /// GP3 in PP.
        /// </summary>
        public decimal? gp3 { get; set; }

        /// <summary>
        /// GP4 in PP.
        /// </summary>
        public decimal? gp4 { get; set; }

        /// <summary>
        /// GP5 in PP.
        /// </summary>
        public decimal? gp5 { get; set; }

        /// <summary>
        /// GP6 in PP.
        /// </summary>
        public decimal? gp6 { get; set; }

        /// <summary>
        /// GP7 in PP.
        /// </summary>
        public decimal? gp7 { get; set; }

        /// <summary>
        /// GP8 in PP.
        /// </summary>
        public decimal? gp8 { get; set; }

        /// <summary>
        /// A1 in PP.
        /// </summary>
        public decimal? a1 { get; set; }

        /// <summary>
        /// A2 in PP.
        /// </summary>
        public decimal? a2 { get; set; }

        /// <summary>
        /// A3 in PP.
        /// </summary>
        public decimal? a3 { get; set; }

        /// <summary>
        /// A4 in PP.
        /// </summary>
        public decimal? a4 { get; set; }

        /// <summary>
        /// A5 in PP.
        /// </summary>
        public decimal? a5 { get; set; }

        /// <summary>
        /// A6 in PP.
        /// </summary>
        public decimal? a6 { get; set; }

        /// <summary>
        /// A7 in PP.
        /// </summary>
        public decimal? a7 { get; set; }

        /// <summary>
        /// A8 in PP.
        /// </summary>
        public decimal? a8 { get; set; }

        /// <summary>
        /// A9 in PP.
        /// </summary>
        public decimal? a9 { get; set; }

        /// <summary>
        /// A10 in PP.
        /// </summary>
        public decimal? a10 { get; set; }

        /// <summary>
        /// A11 in PP.
        /// </summary>
        public decimal? a11 { get; set; }

        /// <summary>
        /// A12 in PP.
        /// </summary>
        public decimal? a12 { get; set; }

        /// <summary>
        /// A13 in PP.
        /// </summary>
        public decimal? a13 { get; set; }

        /// <summary>
        /// A14 in PP.
        /// </summary>
        public decimal? a14 { get; set; }

        /// <summary>
        /// A15 in PP.
        /// </summary>
        public decimal? a15 { get; set; }

        /// <summary>
        /// A16 in PP.
        /// </summary>
        public decimal? a16 { get; set; }

        /// <summary>
        /// A17 in PP.
        /// </summary>
        public decimal? a17 { get; set; }

        /// <summary>
        /// A18 in PP.
        /// </summary>
        public decimal? a18 { get; set; }

        /// <summary>
        /// A19 in PP.
        /// </summary>
        public decimal? a19 { get; set; }

        /// <summary>
        /// A20 in PP.
        /// </summary>
        public decimal? a20 { get; set; }

        /// <summary>
        /// A21 in PP.
        /// </summary>
        public decimal? a21 { get; set; }

        /// <summary>
        /// A22 in PP.
        /// </summary>
        public decimal? a22 { get; set; }

        /// <summary>
        /// A23 in PP.
        /// </summary>
        public decimal? a23 { get; set; }

        /// <summary>
        /// A24 in PP.
        /// </summary>
        public decimal? a24 { get; set; }

        /// <summary>
        /// CL1 in PP.
        /// </summary>
        public decimal? cl1 { get; set; }

        /// <summary>
        /// CL2 in PP.
        /// </summary>
        public decimal? cl2 { get; set; }

        /// <summary>
        /// CL3 in PP.
        /// </summary>
        public decimal? cl3 { get; set; }

        /// <summary>
        /// CL4 in PP.
        /// </summary>
        public decimal? cl4 { get; set; }

        /// <summary>
        /// CL5 in PP.
        /// </summary>
        public decimal? cl5 { get; set; }

        /// <summary>
        /// AM1 in PP.
        /// </summary>
        public DataPointMetric? am1 { get; set; }

        /// <summary>
        /// AM2 in PP.
        /// </summary>
        public DataPointMetric? am2 { get; set; }

        /// <summary>
        /// AM3 in PP.
        /// </summary>
        public DataPointMetric? am3 { get; set; }

        /// <summary>
        /// AM4 in PP.
        /// </summary>
        public DataPointMetric? am4 { get; set; }

        /// <summary>
        /// AM5 in PP.
        /// </summary>
        public DataPointMetric? am5 { get; set; }

        /// <summary>
        /// AM6 in PP.
        /// </summary>
        public DataPointMetric? am6 { get; set; }

        /// <summary>
        /// AM7 in PP.
        /// </summary>
        public DataPointMetric? am7 { get; set; }

        /// <summary>
        /// AM8 in PP.
        /// </summary>
        public DataPointMetric? am8 { get; set; }

        /// <summary>
        /// AM9 in PP.
        /// </summary>
        public DataPointMetric? am9 { get; set; }

        /// <summary>
        /// AM10 in PP.
        /// </summary>
        public DataPointMetric? am10 { get; set; }

        /// <summary>
        /// AM11 in PP.
        /// </summary>
        public DataPointMetric? am11 { get; set; }

        /// <summary>
        /// AM12 in PP.
        /// </summary>
        public DataPointMetric? am12 { get; set; }

        /// <summary>
        /// AM13 in PP.
        /// </summary>
        public DataPointMetric? am13 { get; set; }

        /// <summary>
        /// AM14 in PP.
        /// </summary>
        public DataPointMetric? am14 { get; set; }

        /// <summary>
        /// AM15 in PP.
        /// </summary>
        public DataPointMetric? am15 { get; set; }

        /// <summary>
        /// AM16 in PP.
        /// </summary>
        public DataPointMetric? am16 { get; set; }

        /// <summary>
        /// AM17 in PP.
        /// </summary>
        public DataPointMetric? am17 { get; set; }

        /// <summary>
        /// AM18 in PP.
        /// </summary>
        public DataPointMetric? am18 { get; set; }

        /// <summary>
        /// AM19 in PP.
        /// </summary>
        public DataPointMetric? am19 { get; set; }

        /// <summary>
        /// AM20 in PP.
        /// </summary>
        public DataPointMetric? am20 { get; set; }

        /// <summary>
        /// AM21 in PP.
        /// </summary>
        public DataPointMetric? am21 { get; set; }

        /// <summary>
        /// AM22 in PP.
        /// </summary>
        public DataPointMetric? am22 { get; set; }

        /// <summary>
        /// AM23 in PP.
        /// </summary>
        public DataPointMetric? am23 { get; set; }

        /// <summary>
        /// AM24 in PP.
        /// </summary>
        public DataPointMetric? am24 { get; set; }

        /// <summary>
        /// AU1 in PP.
        /// </summary>
        public UnitOfMeasure? au1 { get; set; }

        /// <summary>
        /// AU2 in PP.
        /// </summary>
        public UnitOfMeasure? au2 { get; set; }

        /// <summary>
        /// AU3 in PP.
        /// </summary>
        public UnitOfMeasure? au3 { get; set; }

        /// <summary>
        /// AU4 in PP.
        /// </summary>
        public UnitOfMeasure? au4 { get; set; }

        /// <summary>
        /// AU5 in PP.
        /// </summary>
        public UnitOfMeasure? au5 { get; set; }

        /// <summary>
        /// AU6 in PP.
        /// </summary>
        public UnitOfMeasure? au6 { get; set; }

        /// <summary>
        /// AU7 in PP.
        /// </summary>
        public UnitOfMeasure? au7 { get; set; }

        /// <summary>
        /// AU8 in PP.
        /// </summary>
        public UnitOfMeasure? au8 { get; set; }

        /// <summary>
        /// AU9 in PP.
        /// </summary>
        public UnitOfMeasure? au9 { get; set; }

        /// <summary>
        /// AU10 in PP.
        /// </summary>
        public UnitOfMeasure? au10 { get; set; }

        /// <summary>
        /// AU11 in PP.
        /// </summary>
        public UnitOfMeasure? au11 { get; set; }

        /// <summary>
        /// AU12 in PP.
        /// </summary>
        public UnitOfMeasure? au12 { get; set; }

        /// <summary>
        /// AU13 in PP.
        /// </summary>
        public UnitOfMeasure? au13 { get; set; }

        /// <summary>
        /// AU14 in PP.
        /// </summary>
        public UnitOfMeasure? au14 { get; set; }

        /// <summary>
        /// AU15 in PP.
        /// </summary>
        public UnitOfMeasure? au15 { get; set; }

        /// <summary>
        /// AU16 in PP.
        /// </summary>
        public UnitOfMeasure? au16 { get; set; }

        /// <summary>
        /// AU17 in PP.
        /// </summary>
        public UnitOfMeasure? au17 { get; set; }

        /// <summary>
        /// AU18 in PP.
        /// </summary>
        public UnitOfMeasure? au18 { get; set; }

        /// <summary>
        /// AU19 in PP.
        /// </summary>
        public UnitOfMeasure? au19 { get; set; }

        /// <summary>
        /// AU20 in PP.
        /// </summary>
        public UnitOfMeasure? au20 { get; set; }

        /// <summary>
        /// AU21 in PP.
        /// </summary>
        public UnitOfMeasure? au21 { get; set; }

        /// <summary>
        /// AU22 in PP.
        /// </summary>
        public UnitOfMeasure? au22 { get; set; }

        /// <summary>
        /// AU23 in PP.
        /// </summary>
        public UnitOfMeasure? au23 { get; set; }

        /// <summary>
        /// AU24 in PP.
        /// </summary>
        public UnitOfMeasure? au24 { get; set; }

        /// <summary>
        /// CLM1 in PP.
        /// </summary>
        public DataPointMetric? clm1 { get; set; }

        /// <summary>
        /// CLM2 in PP.
        /// </summary>
        public DataPointMetric? clm2 { get; set; }

        /// <summary>
        /// CLM3 in PP.
        /// </summary>
        public DataPointMetric? clm3 { get; set; }

        /// <summary>
        /// CLM4 in PP.
        /// </summary>
        public DataPointMetric? clm4 { get; set; }

        /// <summary>
        /// CLM5 in PP.
        /// </summary>
        public DataPointMetric? clm5 { get; set; }

        /// <summary>
        /// CLU1 in PP.
        /// </summary>
        public UnitOfMeasure? clu1 { get; set; }

        /// <summary>
        /// CLU2 in PP.
        /// </summary>
        public UnitOfMeasure? clu2 { get; set; }

        /// <summary>
        /// CLU3 in PP.
        /// </summary>
        public UnitOfMeasure? clu3 { get; set; }

        /// <summary>
        /// CLU4 in PP.
        /// </summary>
        public UnitOfMeasure? clu4 { get; set; }

        /// <summary>
        /// CLU5 in PP.
        /// </summary>
        public UnitOfMeasure? clu5 { get; set; }

        /// <summary>
        /// B1 in PP.
        /// </summary>
        public decimal? b1 { get; set; }

        /// <summary>
        /// B2 in PP.
        /// </summary>
        public decimal? b2 { get; set; }

        /// <summary>
        /// B3 in PP.
        /// </summary>
        public decimal? b3 { get; set; }

        /// <summary>
        /// B4 in PP.
        /// </summary>
        public decimal? b4 { get; set; }

        /// <summary>
        /// B5 in PP.
        /// </summary>
        public decimal? b5 { get; set; }

        /// <summary>
        /// B6 in PP.
        /// </summary>
        public decimal? b6 { get; set; }

        /// <summary>
        /// B7 in PP.
        /// </summary>
        public decimal? b7 { get; set; }

        /// <summary>
        /// B8 in PP.
        /// </summary>
        public decimal? b8 { get; set; }

        /// <summary>
        /// BM1 in PP.
        /// </summary>
        public DataPointMetric? bm1 { get; set; }

        /// <summary>
        /// BM2 in PP.
        /// </summary>
        public DataPointMetric? bm2 { get; set; }

        /// <summary>
        /// BM3 in PP.
        /// </summary>
        public DataPointMetric? bm3 { get; set; }

        /// <summary>
        /// BM4 in PP.
        /// </summary>
        public DataPointMetric? bm4 { get; set; }

        /// <summary>
        /// BM5 in PP.
        /// </summary>
        public DataPointMetric? bm5 { get; set; }

        /// <summary>
        /// BM6 in PP.
        /// </summary>
        public DataPointMetric? bm6 { get; set; }

        /// <summary>
        /// BM7 in PP.
        /// </summary>
        public DataPointMetric? bm7 { get; set; }

        /// <summary>
        /// BM8 in PP.
        /// </summary>
        public DataPointMetric? bm8 { get; set; }

        /// <summary>
        /// BU1 in PP.
        /// </summary>
        public UnitOfMeasure? bu1 { get; set; }

        /// <summary>
        /// BU2 in PP.
        /// </summary>
        public UnitOfMeasure? bu2 { get; set; }

        /// <summary>
        /// BU3 in PP.
        /// </summary>
        public UnitOfMeasure? bu3 { get; set; }

        /// <summary>
        /// BU4 in PP.
        /// </summary>
        public UnitOfMeasure? bu4 { get; set; }

        /// <summary>
        /// BU5 in PP.
        /// </summary>
        public UnitOfMeasure? bu5 { get; set; }

        /// <summary>
        /// BU6 in PP.
        /// </summary>
        public UnitOfMeasure? bu6 { get; set; }

        /// <summary>
        /// BU7 in PP.
        /// </summary>
        public UnitOfMeasure? bu7 { get; set; }

        /// <summary>
        /// BU8 in PP.
        /// </summary>
        public UnitOfMeasure? bu8 { get; set; }

        /// <summary>
        /// CT in PP.
        /// </summary>
        public ushort? ct { get; set; }

        [Required] public DateTimeOffset ts { get; set; }

        /// <summary>
        /// Find the reading for the given particle sensor. Will also populate the ADC
        /// value for pH and TDS, as relevant.
        /// </summary>
        /// <param name="particleSensor">The particle sensor.</param>
        /// <param name="currentAdc">The current ADC value for this sensor, if applicable.</param>
        public decimal? GetReading(Operational.ParticleSensor particleSensor, out int? currentAdc)
        {
            currentAdc = null;

            switch (particleSensor)
            {
                case Operational.ParticleSensor.AmbientTemperature:
                    return this.at;

                case Operational.ParticleSensor.AmbientTemperature2:
                    return this.at2;

                case Operational.ParticleSensor.AmbientHumidity:
                    return this.ah;

                case Operational.ParticleSensor.VaporPressureDeficit:
                    return this.vpd;

                case Operational.ParticleSensor.AmbientCo2:
                    return this.c;

                case Operational.ParticleSensor.SolutionTemperature:
                    return this.st;

                case Operational.ParticleSensor.SolutionPh:
                    currentAdc = this.pa;
                    return this.p;

                case Operational.ParticleSensor.SolutionPh2:
                    currentAdc = this.p2a;
                    return this.p2;

                case Operational.ParticleSensor.SolutionTds:
                    currentAdc = this.ta;
                    return this.t;

                case Operational.ParticleSensor.DissolvedOxygen:
                    return this.@do;

                case Operational.ParticleSensor.FlowRate:
                    return this.fr;

                case Operational.ParticleSensor.SolutionFloat:
                    return this.f;

                case Operational.ParticleSensor.LightLevel:
                    return this.ll;

                case Operational.ParticleSensor.BatteryLevel:
                    return this.bl;

                case Operational.ParticleSensor.OutsideTemperature:
                    return this.ot;

                case Operational.ParticleSensor.OutsideHumidity:
                    return this.oh;

                case Operational.ParticleSensor.OutsideVaporPressure:
                    return this.ov;

                case Operational.ParticleSensor.OutsideAtmosphericPressure:
                    return this.oa;

                case Operational.ParticleSensor.WindDirection:
                    return this.wd;

                case Operational.ParticleSensor.WindSpeed:
                    return this.ws;

                case Operational.ParticleSensor.Precipitation:
                    return this.pc;

                case Operational.ParticleSensor.Par:
                    return this.pr == null ? default(decimal?) : this.pr.Value;

                case Operational.ParticleSensor.Switch1:
                    return this.sw1;

                case Operational.ParticleSensor.Switch2:
                    return this.sw2;

                case Operational.ParticleSensor.Switch3:
                    return this.sw3;

                case Operational.ParticleSensor.SoilMoisture1:
                    return this.sm1;

                case Operational.ParticleSensor.SoilMoisture2:
                    return this.sm2;

                case Operational.ParticleSensor.SoilMoisture3:
                    return this.sm3;

                case Operational.ParticleSensor.SoilMoisture4:
                    return this.sm4;

                case Operational.ParticleSensor.SoilMoisture5:
                    return this.sm5;

                case Operational.ParticleSensor.SoilMoistureSerial:
                    return this.sms;

                case Operational.ParticleSensor.SoilTemperature1:
                    return this.st1;

                case Operational.ParticleSensor.SoilTemperature2:
                    return this.st2;

                case Operational.ParticleSensor.SoilTemperature3:
                    return this.st3;

                case Operational.ParticleSensor.SoilTemperature4:
                    return this.st4;

                case Operational.ParticleSensor.SoilTemperatureSerial:
                    return this.sts;

                case Operational.ParticleSensor.SoilEc1:
                    return this.se1;

                case Operational.ParticleSensor.SoilEc2:
                    return this.se2;

                case Operational.ParticleSensor.SoilEc3:
                    return this.se3;

                case Operational.ParticleSensor.SoilEc4:
                    return this.se4;

                case Operational.ParticleSensor.SoilEcSerial:
                    return this.ses;

                case Operational.ParticleSensor.Voltage:
                    return this.v;

                case Operational.ParticleSensor.Amperage:
                    return this.a;

                case Operational.ParticleSensor.ExpansionInput1:
                    return this.gp1;

                case Operational.ParticleSensor.ExpansionInput2:
                    return this.gp2;

                case Operational.ParticleSensor.ExpansionInput3:
                    return this.gp3;

                case Operational.ParticleSensor.ExpansionInput4:
                    return this.gp4;

                case Operational.ParticleSensor.ExpansionInput5:
                    return this.gp5;

                case Operational.ParticleSensor.ExpansionInput6:
                    return this.gp6;

                case Operational.ParticleSensor.ExpansionInput7:
                    return this.gp7;

                case Operational.ParticleSensor.ExpansionInput8:
                    return this.gp8;

                case Operational.ParticleSensor.AnalogInput1:
                    return this.a1;

                case Operational.ParticleSensor.AnalogInput2:
                    return this.a2;

                case Operational.ParticleSensor.AnalogInput3:
                    return this.a3;

                case Operational.ParticleSensor.AnalogInput4:
                    return this.a4;

                case Operational.ParticleSensor.AnalogInput5:
                    return this.a5;

                case Operational.ParticleSensor.AnalogInput6:
                    return this.a6;

                case Operational.ParticleSensor.AnalogInput7:
                    return this.a7;

                case Operational.ParticleSensor.AnalogInput8:
                    return this.a8;

                case Operational.ParticleSensor.AnalogInput9:
                    return this.a9;

                case Operational.ParticleSensor.AnalogInput10:
                    return this.a10;

                case Operational.ParticleSensor.AnalogInput11:
                    return this.a11;

                case Operational.ParticleSensor.AnalogInput12:
                    return this.a12;

                case Operational.ParticleSensor.AnalogInput13:
                    return this.a13;

                case Operational.ParticleSensor.AnalogInput14:
                    return this.a14;

                case Operational.ParticleSensor.AnalogInput15:
                    return this.a15;

                case Operational.ParticleSensor.AnalogInput16:
                    return this.a16;

                case Operational.ParticleSensor.AnalogInput17:
                    return this.a17;

                case Operational.ParticleSensor.AnalogInput18:
                    return this.a18;

                case Operational.ParticleSensor.AnalogInput19:
                    return this.a19;

                case Operational.ParticleSensor.AnalogInput20:
                    return this.a20;

                case Operational.ParticleSensor.AnalogInput21:
                    return this.a21;

                case Operational.ParticleSensor.AnalogInput22:
                    return this.a22;

                case Operational.ParticleSensor.AnalogInput23:
                    return this.a23;

                case Operational.ParticleSensor.AnalogInput24:
                    return this.a24;

                case Operational.ParticleSensor.CurrentLoopInput1:
                    return this.cl1;

                case Operational.ParticleSensor.CurrentLoopInput2:
                    return this.cl2;

                case Operational.ParticleSensor.CurrentLoopInput3:
                    return this.cl3;

                case Operational.ParticleSensor.CurrentLoopInput4:
                    return this.cl4;

                case Operational.ParticleSensor.CurrentLoopInput5:
                    return this.cl5;

                case Operational.ParticleSensor.BacnetInput1:
                    return this.b1;

                case Operational.ParticleSensor.BacnetInput2:
                    return this.b2;

                case Operational.ParticleSensor.BacnetInput3:
                    return this.b3;

                case Operational.ParticleSensor.BacnetInput4:
                    return this.b4;

                case Operational.ParticleSensor.BacnetInput5:
                    return this.b5;

                case Operational.ParticleSensor.BacnetInput6:
                    return this.b6;

                case Operational.ParticleSensor.BacnetInput7:
                    return this.b7;

                case Operational.ParticleSensor.BacnetInput8:
                    return this.b8;

                default:
                    throw new ArgumentOutOfRangeException(nameof(particleSensor), particleSensor, null);
            }
        }
    }
}
