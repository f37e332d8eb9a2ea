/*
 * The states of the devices of one module as a controller reports them (its "devicesJson"
 * variable): per device whether it is on or off and forced or automatic, its throttle and its
 * BACnet value, under the short names of the controller's JSON.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Api;
using ParticleDevice = Elnorex.Models.Operational.ParticleDevice;

namespace Elnorex.Models.Particle
{
    /// <summary>
    /// Holds each device's state as one nullable property, so a device the report leaves out stays
    /// null rather than reading as off. GetThrottle and GetExtendedValue translate a ParticleDevice
    /// into these short property names.
    /// </summary>
    public class DeviceStates
    {
        /// <summary>
        /// Leaves every property at its default (null states, throttles and strings, default ts),
        /// so the properties can be set one by one afterwards.
        /// </summary>
        public DeviceStates()
        {
        }

        /// <summary>
        /// Converts a ParticleDeviceState, which reports each device's on flag and manual flag
        /// separately (ch with chm, a with am and so on), into one DeviceState per device.
        /// Throttles and BACnet strings are copied over, and ev is left unset.
        /// </summary>
        public DeviceStates(ParticleDeviceState state)
        {
            // sn and ts are copied unchanged.
            sn = state.sn;
            ts = state.ts;
            // Each pair collapses to one value through getState. For example, a = true with am =
            // null gives AutoOn, and a missing a gives null whatever am holds.
            ch = getState(state.ch, state.chm);
            p = getState(state.p, state.pm);
            a = getState(state.a, state.am);
            b = getState(state.b, state.bm);
            c = getState(state.c, state.cm);
            d = getState(state.d, state.dm);
            e = getState(state.e, state.em);
            f = getState(state.f, state.fm);
            g = getState(state.g, state.gm);
            h = getState(state.h, state.hm);
            // pa, pb and pc follow the same pairing with pam, pbm and pcm.
            pa = getState(state.pa, state.pam);
            pb = getState(state.pb, state.pbm);
            pc = getState(state.pc, state.pcm);
            // d1 to d24 pair with d1m to d24m.
            d1 = getState(state.d1, state.d1m);
            d2 = getState(state.d2, state.d2m);
            d3 = getState(state.d3, state.d3m);
            d4 = getState(state.d4, state.d4m);
            d5 = getState(state.d5, state.d5m);
            d6 = getState(state.d6, state.d6m);
            d7 = getState(state.d7, state.d7m);
            d8 = getState(state.d8, state.d8m);
            d9 = getState(state.d9, state.d9m);
            d10 = getState(state.d10, state.d10m);
            d11 = getState(state.d11, state.d11m);
            d12 = getState(state.d12, state.d12m);
            d13 = getState(state.d13, state.d13m);
            d14 = getState(state.d14, state.d14m);
            d15 = getState(state.d15, state.d15m);
            d16 = getState(state.d16, state.d16m);
            d17 = getState(state.d17, state.d17m);
            d18 = getState(state.d18, state.d18m);
            d19 = getState(state.d19, state.d19m);
            d20 = getState(state.d20, state.d20m);
            d21 = getState(state.d21, state.d21m);
            d22 = getState(state.d22, state.d22m);
            d23 = getState(state.d23, state.d23m);
            d24 = getState(state.d24, state.d24m);
            // Throttles are copied by explicit cast to byte?, so a missing throttle stays null. ch
            // and p have no throttle property.
            at = (byte?)state.at;
            bt = (byte?)state.bt;
            ct = (byte?)state.ct;
            dt = (byte?)state.dt;
            et = (byte?)state.et;
            ft = (byte?)state.ft;
            gt = (byte?)state.gt;
            ht = (byte?)state.ht;
            pat = (byte?)state.pat;
            pbt = (byte?)state.pbt;
            pct = (byte?)state.pct;
            // The numbered devices carry throttles d1t to d24t, one for each state property.
            d1t = (byte?)state.d1t;
            d2t = (byte?)state.d2t;
            d3t = (byte?)state.d3t;
            d4t = (byte?)state.d4t;
            d5t = (byte?)state.d5t;
            d6t = (byte?)state.d6t;
            d7t = (byte?)state.d7t;
            d8t = (byte?)state.d8t;
            d9t = (byte?)state.d9t;
            d10t = (byte?)state.d10t;
            d11t = (byte?)state.d11t;
            d12t = (byte?)state.d12t;
            d13t = (byte?)state.d13t;
            d14t = (byte?)state.d14t;
            d15t = (byte?)state.d15t;
            d16t = (byte?)state.d16t;
            d17t = (byte?)state.d17t;
            d18t = (byte?)state.d18t;
            d19t = (byte?)state.d19t;
            d20t = (byte?)state.d20t;
            d21t = (byte?)state.d21t;
            d22t = (byte?)state.d22t;
            d23t = (byte?)state.d23t;
            d24t = (byte?)state.d24t;
            // Only the eight devices a to h keep a BACnet string.
            abv = state.abv;
            bbv = state.bbv;
            cbv = state.cbv;
            dbv = state.dbv;
            ebv = state.ebv;
            fbv = state.fbv;
            gbv = state.gbv;
            hbv = state.hbv;
        }

        public string sn { get; set; }
        public DateTime ts { get; set; }

        /// <summary>
        /// Nullable so that a device absent from the report is told apart from one reported off.
        /// </summary>
        public DeviceState? ch { get; set; }
        public DeviceState? p { get; set; }
        public DeviceState? a { get; set; }
        public DeviceState? b { get; set; }
        public DeviceState? c { get; set; }
        public DeviceState? d { get; set; }
        public DeviceState? e { get; set; }
        public DeviceState? f { get; set; }
        public DeviceState? g { get; set; }
        public DeviceState? h { get; set; }
        public DeviceState? pa { get; set; }
        public DeviceState? pb { get; set; }
        public DeviceState? pc { get; set; }
        /// <summary>
        /// d1 to d24 are the devices GetThrottle reaches as Device1 to Device24.
        /// </summary>
        public DeviceState? d1 { get; set; }
        public DeviceState? d2 { get; set; }
        public DeviceState? d3 { get; set; }
        public DeviceState? d4 { get; set; }
        public DeviceState? d5 { get; set; }
        public DeviceState? d6 { get; set; }
        public DeviceState? d7 { get; set; }
        public DeviceState? d8 { get; set; }
        public DeviceState? d9 { get; set; }
        public DeviceState? d10 { get; set; }
        public DeviceState? d11 { get; set; }
        public DeviceState? d12 { get; set; }
        public DeviceState? d13 { get; set; }
        public DeviceState? d14 { get; set; }
        public DeviceState? d15 { get; set; }
        public DeviceState? d16 { get; set; }
        public DeviceState? d17 { get; set; }
        public DeviceState? d18 { get; set; }
        public DeviceState? d19 { get; set; }
        public DeviceState? d20 { get; set; }
        public DeviceState? d21 { get; set; }
        public DeviceState? d22 { get; set; }
        public DeviceState? d23 { get; set; }
        public DeviceState? d24 { get; set; }
        /// <summary>
        /// Throttles for a to h, which GetThrottle reaches as AuxA to AuxH.
        /// </summary>
        public byte? at { get; set; }
        public byte? bt { get; set; }
        public byte? ct { get; set; }
        public byte? dt { get; set; }
        public byte? et { get; set; }
        public byte? ft { get; set; }
        public byte? gt { get; set; }
        public byte? ht { get; set; }
        public byte? pat { get; set; }
        public byte? pbt { get; set; }
        public byte? pct { get; set; }
        public byte? d1t { get; set; }
        public byte? d2t { get; set; }
        public byte? d3t { get; set; }
        public byte? d4t { get; set; }
        public byte? d5t { get; set; }
        public byte? d6t { get; set; }
        public byte? d7t { get; set; }
        public byte? d8t { get; set; }
        public byte? d9t { get; set; }
        public byte? d10t { get; set; }
        public byte? d11t { get; set; }
        public byte? d12t { get; set; }
        public byte? d13t { get; set; }
        public byte? d14t { get; set; }
        public byte? d15t { get; set; }
        public byte? d16t { get; set; }
        public byte? d17t { get; set; }
        public byte? d18t { get; set; }
        public byte? d19t { get; set; }
        public byte? d20t { get; set; }
        public byte? d21t { get; set; }
        public byte? d22t { get; set; }
        public byte? d23t { get; set; }
        public byte? d24t { get; set; }
        /// <summary>
        /// BACnet values as strings, copied from the report without parsing.
        /// </summary>
        public string abv { get; set; }
        public string bbv { get; set; }
        public string cbv { get; set; }
        public string dbv { get; set; }
        public string ebv { get; set; }
        public string fbv { get; set; }
        public string gbv { get; set; }
        public string hbv { get; set; }

        /// <summary>
        /// BACnet values of devices other than the Aux ones, by device.
        /// </summary>
        public IDictionary<ParticleDevice, string> ev { get; set; }

        /// <summary>
        /// Looks up the throttle property that belongs to a device through a switch. ch and p have
        /// no case here.
        /// </summary>
        public byte? GetThrottle(ParticleDevice particleDevice)
        {
            switch (particleDevice)
            {
                case ParticleDevice.AuxA: return at;
                case ParticleDevice.AuxB: return bt;
                case ParticleDevice.AuxC: return ct;
                case ParticleDevice.AuxD: return dt;
                case ParticleDevice.AuxE: return et;
                case ParticleDevice.AuxF: return ft;
                case ParticleDevice.AuxG: return gt;
                case ParticleDevice.AuxH: return ht;
                // The dosing pumps' throttles sit in pat, pbt and pct.
                case ParticleDevice.DosingPumpA: return pat;
                case ParticleDevice.DosingPumpB: return pbt;
                case ParticleDevice.DosingPumpC: return pct;
                // DeviceN maps to dNt; for example, Device7 returns d7t.
                case ParticleDevice.Device1: return d1t;
                case ParticleDevice.Device2: return d2t;
                case ParticleDevice.Device3: return d3t;
                case ParticleDevice.Device4: return d4t;
                case ParticleDevice.Device5: return d5t;
                case ParticleDevice.Device6: return d6t;
                case ParticleDevice.Device7: return d7t;
                case ParticleDevice.Device8: return d8t;
                case ParticleDevice.Device9: return d9t;
                case ParticleDevice.Device10: return d10t;
                case ParticleDevice.Device11: return d11t;
                case ParticleDevice.Device12: return d12t;
                case ParticleDevice.Device13: return d13t;
                case ParticleDevice.Device14: return d14t;
                case ParticleDevice.Device15: return d15t;
                case ParticleDevice.Device16: return d16t;
                case ParticleDevice.Device17: return d17t;
                case ParticleDevice.Device18: return d18t;
                case ParticleDevice.Device19: return d19t;
                case ParticleDevice.Device20: return d20t;
                case ParticleDevice.Device21: return d21t;
                case ParticleDevice.Device22: return d22t;
                case ParticleDevice.Device23: return d23t;
                case ParticleDevice.Device24: return d24t;
                // Any ParticleDevice without a throttle property lands here, and it gives the same
                // null as an unreported throttle.
                default: return null;
            }
        }

        /// <summary>
        /// Returns the value held in ev for the device, or null when ev is unset or has no entry
        /// for it. The a to h strings in abv to hbv are not consulted, so after the converting
        /// constructor this returns null until ev is set.
        /// </summary>
        public string GetExtendedValue(ParticleDevice particleDevice)
        {
            // TryGetValue keeps a missing key from throwing as the indexer would.
            return ev != null && ev.TryGetValue(particleDevice, out var value) ? value : null;
        }

        /// <summary>
        /// Folds an on flag and a manual flag into one DeviceState: the on flag decides on or off,
        /// and the manual flag decides forced or automatic.
        /// </summary>
        private static DeviceState? getState(bool? isOn, bool? isManual)
        {
            // With no on flag there is no state to report, even if a manual flag is present.
            if (!isOn.HasValue)
            {
                return null;
            }

            // Only an explicit true counts as manual. A null manual flag is treated as automatic;
            // for example, (false, null) gives AutoOff.
            if (isManual == true)
            {
                return isOn.Value ? DeviceState.ForcedOn : DeviceState.ForcedOff;
            }

            return isOn.Value ? DeviceState.AutoOn : DeviceState.AutoOff;
        }
    }
}
