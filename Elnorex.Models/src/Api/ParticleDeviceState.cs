/*
 * Defines the message shapes used for device traffic, plus one translation from a compact
 * device-state payload into a record with long property names. ParticleDeviceState carries short
 * keys, and a few of them are marked [Required]. ToParticleDeviceStates reads it once and fills a
 * new ParticleDeviceStates, keeping on/off and throttle values as nullable types but turning each
 * manual flag into a string. ParticleDeviceTimer, ParticleEvent and ParticleModule are plain
 * shapes with no behaviour here. The [Required] marks do nothing when a property is assigned; they
 * only take effect when a DataAnnotations validator or model binder checks the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// Incoming device-state payload. The property names are the keys exactly as written, so
    /// renaming one changes the name that any reflection-based serializer or binder would look for.
    /// </summary>
    public class ParticleDeviceState
    {
        /// <summary>
        /// With the default RequiredAttribute settings, a null, empty or whitespace-only string
        /// fails validation. ToParticleDeviceStates copies this value to DeviceId without checking
        /// it.
        /// </summary>
        [Required]
        public string id { get; set; }
        /// <summary>
        /// Validated like id: null, empty or whitespace fails. Copied unchanged into
        /// ModuleSerialNumber.
        /// </summary>
        [Required]
        public string sn { get; set; }
        /// <summary>
        /// Copied as is into Timestamp. No time-zone or kind conversion happens anywhere in this
        /// mapping.
        /// </summary>
        [Required]
        public DateTime ts { get; set; }
        /// <summary>
        /// ch goes to ReservoirChiller and stays bool?. chm goes to ReservoirChillerIsManual and
        /// becomes a string: true gives "True", false gives "False", and null stays null.
        /// </summary>
        public bool? ch { get; set; }
        public bool? chm { get; set; }
        /// <summary>
        /// p and pm map to ReservoirPump and ReservoirPumpIsManual, following the same rules as ch
        /// and chm. This pair has no throttle or string value.
        /// </summary>
        public bool? p { get; set; }
        public bool? pm { get; set; }
        /// <summary>
        /// The letters a to h each start a group of four keys. The bare letter maps to AuxX, the m
        /// suffix to AuxXIsManual (turned into a string), the t suffix to AuxXThrottle, and the bv
        /// suffix to AuxXBacnetValue. For example, a, am, at and abv feed AuxA, AuxAIsManual,
        /// AuxAThrottle and AuxABacnetValue.
        /// </summary>
        public bool? a { get; set; }
        public bool? am { get; set; }
        /// <summary>
        /// Throttle values are passed through with no range check. Any int, including a negative
        /// one or zero, reaches the output unchanged, and null stays null.
        /// </summary>
        public int? at { get; set; }
        /// <summary>
        /// The string is assigned as is. Nothing is trimmed or parsed, so an empty string and null
        /// both survive the mapping.
        /// </summary>
        public string abv { get; set; }
        public bool? b { get; set; }
        public bool? bm { get; set; }
        public int? bt { get; set; }
        public string bbv { get; set; }
        public bool? c { get; set; }
        public bool? cm { get; set; }
        public int? ct { get; set; }
        public string cbv { get; set; }
        /// <summary>
        /// d, dm, dt and dbv belong to the AuxD group. They are separate from the numbered d1 to
        /// d24 keys: dt maps to AuxDThrottle, not to any DeviceN property.
        /// </summary>
        public bool? d { get; set; }
        public bool? dm { get; set; }
        public int? dt { get; set; }
        public string dbv { get; set; }
        public bool? e { get; set; }
        public bool? em { get; set; }
        public int? et { get; set; }
        public string ebv { get; set; }
        public bool? f { get; set; }
        public bool? fm { get; set; }
        public int? ft { get; set; }
        public string fbv { get; set; }
        public bool? g { get; set; }
        public bool? gm { get; set; }
        public int? gt { get; set; }
        public string gbv { get; set; }
        public bool? h { get; set; }
        public bool? hm { get; set; }
        public int? ht { get; set; }
        public string hbv { get; set; }

        /// <summary>
        /// pa, pb and pc each form a group of three: a value, an m-suffixed flag and a t-suffixed
        /// throttle. They map to DosingPumpA, DosingPumpB and DosingPumpC with their IsManual and
        /// Throttle partners. Unlike the aux groups, these have no string value.
        /// </summary>
        public bool? pa { get; set; }
        public bool? pam { get; set; }
        public int? pat { get; set; }
        public bool? pb { get; set; }
        public bool? pbm { get; set; }
        public int? pbt { get; set; }
        public bool? pc { get; set; }
        public bool? pcm { get; set; }
        public int? pct { get; set; }

        /// <summary>
        /// d1 to d24 follow the same three-key pattern as the dosing pumps. dN goes to DeviceN, dNm
        /// goes to DeviceNIsManual as a string, and dNt goes to DeviceNThrottle. For example, d7m =
        /// false yields Device7IsManual = "False".
        /// </summary>
        public bool? d1 { get; set; }
        public bool? d1m { get; set; }
        public int? d1t { get; set; }
        public bool? d2 { get; set; }
        public bool? d2m { get; set; }
        public int? d2t { get; set; }
        public bool? d3 { get; set; }
        public bool? d3m { get; set; }
        public int? d3t { get; set; }
        public bool? d4 { get; set; }
        public bool? d4m { get; set; }
        public int? d4t { get; set; }
        public bool? d5 { get; set; }
        public bool? d5m { get; set; }
        public int? d5t { get; set; }
        public bool? d6 { get; set; }
        public bool? d6m { get; set; }
        public int? d6t { get; set; }
        public bool? d7 { get; set; }
        public bool? d7m { get; set; }
        public int? d7t { get; set; }
        public bool? d8 { get; set; }
        public bool? d8m { get; set; }
        public int? d8t { get; set; }
        public bool? d9 { get; set; }
        public bool? d9m { get; set; }
        public int? d9t { get; set; }
        public bool? d10 { get; set; }
        public bool? d10m { get; set; }
        public int? d10t { get; set; }
        public bool? d11 { get; set; }
        public bool? d11m { get; set; }
        public int? d11t { get; set; }
        public bool? d12 { get; set; }
        public bool? d12m { get; set; }
        public int? d12t { get; set; }
        public bool? d13 { get; set; }
        public bool? d13m { get; set; }
        public int? d13t { get; set; }
        public bool? d14 { get; set; }
        public bool? d14m { get; set; }
        public int? d14t { get; set; }
        public bool? d15 { get; set; }
        public bool? d15m { get; set; }
        public int? d15t { get; set; }
        public bool? d16 { get; set; }
        public bool? d16m { get; set; }
        public int? d16t { get; set; }
        public bool? d17 { get; set; }
        public bool? d17m { get; set; }
        public int? d17t { get; set; }
        public bool? d18 { get; set; }
        public bool? d18m { get; set; }
        public int? d18t { get; set; }
        public bool? d19 { get; set; }
        public bool? d19m { get; set; }
        public int? d19t { get; set; }
        public bool? d20 { get; set; }
        public bool? d20m { get; set; }
        public int? d20t { get; set; }
        public bool? d21 { get; set; }
        public bool? d21m { get; set; }
        public int? d21t { get; set; }
        public bool? d22 { get; set; }
        public bool? d22m { get; set; }
        public int? d22t { get; set; }
        public bool? d23 { get; set; }
        public bool? d23m { get; set; }
        public int? d23t { get; set; }
        public bool? d24 { get; set; }
        public bool? d24m { get; set; }
        public int? d24t { get; set; }

        /// <summary>
        /// A string array that is not marked [Required], so it may be null or empty.
        /// </summary>
        public string[] dv { get; set; }
    }

    /// <summary>
    /// Holds the conversion from the compact payload to the long-named record as an extension
    /// method, so it can be called as state.ToParticleDeviceStates().
    /// </summary>
    public static class ParticleDeviceStateExtensions
    {
        /// <summary>
        /// Builds its result with a single object initializer and does not modify the source.
        /// Calling it on a null reference throws NullReferenceException as soon as the first member
        /// is read. A manual flag set to null gives a null string through the ?. operator instead
        /// of throwing.
        /// </summary>
        public static ParticleDeviceStates ToParticleDeviceStates(this ParticleDeviceState particleDeviceState)
        {
            // Each output property is assigned once from its source key. A DateTime for ts is
            // always copied because it is not nullable. Any output property without a matching
            // assignment keeps its default.
            return new ParticleDeviceStates
            {
                DeviceId = particleDeviceState.id,
                ModuleSerialNumber = particleDeviceState.sn,
                Timestamp = particleDeviceState.ts,

                ReservoirChiller = particleDeviceState.ch,
                ReservoirChillerIsManual = particleDeviceState.chm?.ToString(),
                ReservoirPump = particleDeviceState.p,
                ReservoirPumpIsManual = particleDeviceState.pm?.ToString(),

                AuxA = particleDeviceState.a,
                AuxAIsManual = particleDeviceState.am?.ToString(),
                AuxAThrottle = particleDeviceState.at,
                AuxABacnetValue = particleDeviceState.abv,

                AuxB = particleDeviceState.b,
                AuxBIsManual = particleDeviceState.bm?.ToString(),
                AuxBThrottle = particleDeviceState.bt,
                AuxBBacnetValue = particleDeviceState.bbv,

                AuxC = particleDeviceState.c,
                AuxCIsManual = particleDeviceState.cm?.ToString(),
                AuxCThrottle = particleDeviceState.ct,
                AuxCBacnetValue = particleDeviceState.cbv,

                AuxD = particleDeviceState.d,
                AuxDIsManual = particleDeviceState.dm?.ToString(),
                AuxDThrottle = particleDeviceState.dt,
                AuxDBacnetValue = particleDeviceState.dbv,

                AuxE = particleDeviceState.e,
                AuxEIsManual = particleDeviceState.em?.ToString(),
                AuxEThrottle = particleDeviceState.et,
                AuxEBacnetValue = particleDeviceState.ebv,

                AuxF = particleDeviceState.f,
                AuxFIsManual = particleDeviceState.fm?.ToString(),
                AuxFThrottle = particleDeviceState.ft,
                AuxFBacnetValue = particleDeviceState.fbv,

                AuxG = particleDeviceState.g,
                AuxGIsManual = particleDeviceState.gm?.ToString(),
                AuxGThrottle = particleDeviceState.gt,
                AuxGBacnetValue = particleDeviceState.gbv,

                AuxH = particleDeviceState.h,
                AuxHIsManual = particleDeviceState.hm?.ToString(),
                AuxHThrottle = particleDeviceState.ht,
                AuxHBacnetValue = particleDeviceState.hbv,

                DosingPumpA = particleDeviceState.pa,
                DosingPumpAIsManual = particleDeviceState.pam?.ToString(),
                DosingPumpAThrottle = particleDeviceState.pat,

                DosingPumpB = particleDeviceState.pb,
                DosingPumpBIsManual = particleDeviceState.pbm?.ToString(),
                DosingPumpBThrottle = particleDeviceState.pbt,

                DosingPumpC = particleDeviceState.pc,
                DosingPumpCIsManual = particleDeviceState.pcm?.ToString(),
                DosingPumpCThrottle = particleDeviceState.pct,

                Device1 = particleDeviceState.d1,
                Device1IsManual = particleDeviceState.d1m?.ToString(),
                Device1Throttle = particleDeviceState.d1t,

                Device2 = particleDeviceState.d2,
                Device2IsManual = particleDeviceState.d2m?.ToString(),
                Device2Throttle = particleDeviceState.d2t,

                Device3 = particleDeviceState.d3,
                Device3IsManual = particleDeviceState.d3m?.ToString(),
                Device3Throttle = particleDeviceState.d3t,

                Device4 = particleDeviceState.d4,
                Device4IsManual = particleDeviceState.d4m?.ToString(),
                Device4Throttle = particleDeviceState.d4t,

                Device5 = particleDeviceState.d5,
                Device5IsManual = particleDeviceState.d5m?.ToString(),
                Device5Throttle = particleDeviceState.d5t,

                Device6 = particleDeviceState.d6,
                Device6IsManual = particleDeviceState.d6m?.ToString(),
                Device6Throttle = particleDeviceState.d6t,

                Device7 = particleDeviceState.d7,
                Device7IsManual = particleDeviceState.d7m?.ToString(),
                Device7Throttle = particleDeviceState.d7t,

                Device8 = particleDeviceState.d8,
                Device8IsManual = particleDeviceState.d8m?.ToString(),
                Device8Throttle = particleDeviceState.d8t,

                Device9 = particleDeviceState.d9,
                Device9IsManual = particleDeviceState.d9m?.ToString(),
                Device9Throttle = particleDeviceState.d9t,

                Device10 = particleDeviceState.d10,
                Device10IsManual = particleDeviceState.d10m?.ToString(),
                Device10Throttle = particleDeviceState.d10t,

                Device11 = particleDeviceState.d11,
                Device11IsManual = particleDeviceState.d11m?.ToString(),
                Device11Throttle = particleDeviceState.d11t,

                Device12 = particleDeviceState.d12,
                Device12IsManual = particleDeviceState.d12m?.ToString(),
                Device12Throttle = particleDeviceState.d12t,

                Device13 = particleDeviceState.d13,
                Device13IsManual = particleDeviceState.d13m?.ToString(),
                Device13Throttle = particleDeviceState.d13t,

                Device14 = particleDeviceState.d14,
                Device14IsManual = particleDeviceState.d14m?.ToString(),
                Device14Throttle = particleDeviceState.d14t,

                Device15 = particleDeviceState.d15,
                Device15IsManual = particleDeviceState.d15m?.ToString(),
                Device15Throttle = particleDeviceState.d15t,

                Device16 = particleDeviceState.d16,
                Device16IsManual = particleDeviceState.d16m?.ToString(),
                Device16Throttle = particleDeviceState.d16t,

                Device17 = particleDeviceState.d17,
                Device17IsManual = particleDeviceState.d17m?.ToString(),
                Device17Throttle = particleDeviceState.d17t,

                Device18 = particleDeviceState.d18,
                Device18IsManual = particleDeviceState.d18m?.ToString(),
                Device18Throttle = particleDeviceState.d18t,

                Device19 = particleDeviceState.d19,
                Device19IsManual = particleDeviceState.d19m?.ToString(),
                Device19Throttle = particleDeviceState.d19t,

                Device20 = particleDeviceState.d20,
                Device20IsManual = particleDeviceState.d20m?.ToString(),
                Device20Throttle = particleDeviceState.d20t,

                Device21 = particleDeviceState.d21,
                Device21IsManual = particleDeviceState.d21m?.ToString(),
                Device21Throttle = particleDeviceState.d21t,

                Device22 = particleDeviceState.d22,
                Device22IsManual = particleDeviceState.d22m?.ToString(),
                Device22Throttle = particleDeviceState.d22t,

                Device23 = particleDeviceState.d23,
                Device23IsManual = particleDeviceState.d23m?.ToString(),
                Device23Throttle = particleDeviceState.d23t,

                Device24 = particleDeviceState.d24,
                Device24IsManual = particleDeviceState.d24m?.ToString(),
                Device24Throttle = particleDeviceState.d24t
            };
        }
    }

    /// <summary>
    /// Output of ToParticleDeviceStates, with no validation attributes. Booleans and throttles keep
    /// their nullable types, but every IsManual property is a string.
    /// </summary>
    public class ParticleDeviceStates
    {
        /// <summary>
        /// DeviceId is filled from id and ModuleSerialNumber from sn. Because this type carries no
        /// [Required], null values are kept here if the source was never validated.
        /// </summary>
        public string DeviceId { get; set; }
        public string ModuleSerialNumber { get; set; }

        public bool? ReservoirChiller { get; set; }
        /// <summary>
        /// The IsManual strings hold "True", "False" or null, in bool.ToString casing. Code that
        /// reads them must compare strings with that casing rather than test a bool.
        /// </summary>
        public string ReservoirChillerIsManual { get; set; }
        public bool? ReservoirPump { get; set; }
        public string ReservoirPumpIsManual { get; set; }

        public bool? AuxA { get; set; }
        public string AuxAIsManual { get; set; }
        /// <summary>
        /// Filled from the matching t key. Null means the source did not supply a throttle, which
        /// is different from 0.
        /// </summary>
        public int? AuxAThrottle { get; set; }
        /// <summary>
        /// Filled from the matching bv key and kept as the same string.
        /// </summary>
        public string AuxABacnetValue { get; set; }

        public bool? AuxB { get; set; }
        public string AuxBIsManual { get; set; }
        public int? AuxBThrottle { get; set; }
        public string AuxBBacnetValue { get; set; }

        public bool? AuxC { get; set; }
        public string AuxCIsManual { get; set; }
        public int? AuxCThrottle { get; set; }
        public string AuxCBacnetValue { get; set; }

        public bool? AuxD { get; set; }
        public string AuxDIsManual { get; set; }
        public int? AuxDThrottle { get; set; }
        public string AuxDBacnetValue { get; set; }

        public bool? AuxE { get; set; }
        public string AuxEIsManual { get; set; }
        public int? AuxEThrottle { get; set; }
        public string AuxEBacnetValue { get; set; }

        public bool? AuxF { get; set; }
        public string AuxFIsManual { get; set; }
        public int? AuxFThrottle { get; set; }
        public string AuxFBacnetValue { get; set; }

        public bool? AuxG { get; set; }
        public string AuxGIsManual { get; set; }
        public int? AuxGThrottle { get; set; }
        public string AuxGBacnetValue { get; set; }

        public bool? AuxH { get; set; }
        public string AuxHIsManual { get; set; }
        public int? AuxHThrottle { get; set; }
        public string AuxHBacnetValue { get; set; }

        /// <summary>
        /// The dosing pump groups have no BacnetValue property, matching the three-key groups in
        /// the source.
        /// </summary>
        public bool? DosingPumpA { get; set; }
        public string DosingPumpAIsManual { get; set; }
        public int? DosingPumpAThrottle { get; set; }

        public bool? DosingPumpB { get; set; }
        public string DosingPumpBIsManual { get; set; }
        public int? DosingPumpBThrottle { get; set; }

        public bool? DosingPumpC { get; set; }
        public string DosingPumpCIsManual { get; set; }
        public int? DosingPumpCThrottle { get; set; }

        /// <summary>
        /// Device1 to Device24 take their values from d1 to d24. Each IsManual and Throttle pair
        /// follows the same rules as the aux groups.
        /// </summary>
        public bool? Device1 { get; set; }
        public string Device1IsManual { get; set; }
        public int? Device1Throttle { get; set; }

        public bool? Device2 { get; set; }
        public string Device2IsManual { get; set; }
        public int? Device2Throttle { get; set; }

        public bool? Device3 { get; set; }
        public string Device3IsManual { get; set; }
        public int? Device3Throttle { get; set; }

        public bool? Device4 { get; set; }
        public string Device4IsManual { get; set; }
        public int? Device4Throttle { get; set; }

        public bool? Device5 { get; set; }
        public string Device5IsManual { get; set; }
        public int? Device5Throttle { get; set; }

        public bool? Device6 { get; set; }
        public string Device6IsManual { get; set; }
        public int? Device6Throttle { get; set; }

        public bool? Device7 { get; set; }
        public string Device7IsManual { get; set; }
        public int? Device7Throttle { get; set; }

        public bool? Device8 { get; set; }
        public string Device8IsManual { get; set; }
        public int? Device8Throttle { get; set; }

        public bool? Device9 { get; set; }
        public string Device9IsManual { get; set; }
        public int? Device9Throttle { get; set; }

        public bool? Device10 { get; set; }
        public string Device10IsManual { get; set; }
        public int? Device10Throttle { get; set; }

        public bool? Device11 { get; set; }
        public string Device11IsManual { get; set; }
        public int? Device11Throttle { get; set; }

        public bool? Device12 { get; set; }
        public string Device12IsManual { get; set; }
        public int? Device12Throttle { get; set; }

        public bool? Device13 { get; set; }
        public string Device13IsManual { get; set; }
        public int? Device13Throttle { get; set; }

        public bool? Device14 { get; set; }
        public string Device14IsManual { get; set; }
        public int? Device14Throttle { get; set; }

        public bool? Device15 { get; set; }
        public string Device15IsManual { get; set; }
        public int? Device15Throttle { get; set; }

        public bool? Device16 { get; set; }
        public string Device16IsManual { get; set; }
        public int? Device16Throttle { get; set; }

        public bool? Device17 { get; set; }
        public string Device17IsManual { get; set; }
        public int? Device17Throttle { get; set; }

        public bool? Device18 { get; set; }
        public string Device18IsManual { get; set; }
        public int? Device18Throttle { get; set; }

        public bool? Device19 { get; set; }
        public string Device19IsManual { get; set; }
        public int? Device19Throttle { get; set; }

        public bool? Device20 { get; set; }
        public string Device20IsManual { get; set; }
        public int? Device20Throttle { get; set; }

        public bool? Device21 { get; set; }
        public string Device21IsManual { get; set; }
        public int? Device21Throttle { get; set; }

        public bool? Device22 { get; set; }
        public string Device22IsManual { get; set; }
        public int? Device22Throttle { get; set; }

        public bool? Device23 { get; set; }
        public string Device23IsManual { get; set; }
        public int? Device23Throttle { get; set; }

        public bool? Device24 { get; set; }
        public string Device24IsManual { get; set; }
        public int? Device24Throttle { get; set; }

        /// <summary>
        /// Set from ts. Its position at the end of the class has no effect on the initializer,
        /// which assigns it first.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// Timer payload. No method in this file converts or reads it, so its keys are only a shape for
    /// binding and validation.
    /// </summary>
    public class ParticleDeviceTimer
    {
        /// <summary>
        /// The type is qualified through the Models.Operational namespace.
        /// </summary>
        [Required]
        public Models.Operational.DayNightOption o { get; set; }
        /// <summary>
        /// An unsigned type, so any value it holds falls between 0 and 4,294,967,295.
        /// </summary>
        [Required]
        public uint s { get; set; }
        /// <summary>
        /// st and et are optional and null when not supplied, unlike f, d and t, which are plain
        /// ints. This et is a separate member from the et key on ParticleDeviceState.
        /// </summary>
        public int? st { get; set; }
        public int? et { get; set; }
        [Required]
        public int f { get; set; }
        [Required]
        public int d { get; set; }
        [Required]
        public int t { get; set; }
        /// <summary>
        /// Optional decimal; null when not supplied.
        /// </summary>
        public decimal? mlpg { get; set; }

        /// <summary>
        /// ad, at and am are sequences of int, int and float. [Required] rejects a null sequence
        /// but accepts an empty one, and nothing here checks that the three have the same length.
        /// </summary>
        [Required]
        public IEnumerable<int> ad { get; set; }
        [Required]
        public IEnumerable<int> at { get; set; }
        [Required]
        public IEnumerable<float> am { get; set; }
    }

    /// <summary>
    /// Event envelope with no validation attributes. Every property is optional, and a property
    /// that is never set keeps its default.
    /// </summary>
    public class ParticleEvent
    {
        /// <summary>
        /// The @ prefix lets the C# keywords event and public be used as identifiers. The property
        /// names themselves are event and public, so reflection sees them without the prefix.
        /// </summary>
        public string @event { get; set; }
        public string data { get; set; }
        public string coreid { get; set; }
        /// <summary>
        /// A non-nullable DateTime. If it is never set, it holds default(DateTime) rather than
        /// null.
        /// </summary>
        public DateTime published_at { get; set; }
        public string userid { get; set; }
        /// <summary>
        /// Nullable, so an absent firmware number stays null instead of becoming 0.
        /// </summary>
        public int? fw_version { get; set; }
        /// <summary>
        /// Non-nullable bool, so an unset value reads as false.
        /// </summary>
        public bool @public { get; set; }
    }

    /// <summary>
    /// Module payload whose nested sequences use the ParticleSensor and ParticleDevice types.
    /// </summary>
    public class ParticleModule
    {
        /// <summary>
        /// The type comes from the Operational namespace.
        /// </summary>
        [Required]
        public Operational.ProductType t { get; set; }
        [Required]
        public string sn { get; set; }
        /// <summary>
        /// Optional byte. When present it is in the range 0 to 255; otherwise it is null.
        /// </summary>
        public Byte? ei { get; set; }
        /// <summary>
        /// s and d are required sequences. Validation fails only when they are null, so empty
        /// sequences pass.
        /// </summary>
        [Required]
        public IEnumerable<ParticleSensor> s { get; set; }
        [Required]
        public IEnumerable<ParticleDevice> d { get; set; }
    }
}
