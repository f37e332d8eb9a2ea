/*
 * Extension and helper methods around the ParticleDevice enum: they turn members into display
 * labels, convert between Aux or Device members and zero-based slot indexes, give a fixed sort
 * position, and step back to the previous member among those whose names share a leading string.
 * GetAux and GetDevice undo GetAuxIndex and GetDeviceIndex, with None and -1 marking out-of-range
 * input on each side. The Device index arithmetic relies on Device1 to Device16 and Device17 to
 * Device24 each having consecutive underlying values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public static class ParticleDeviceExtensions
    {
        /// <summary>
        /// Members without a case here, such as None and SharedDosingRecipe, fall through to the
        /// default branch and come back as their enum name; an undefined numeric value comes back
        /// as its number.
        /// </summary>
        public static string ToDescription(this ParticleDevice particleDevice)
        {
            switch (particleDevice)
            {
                case ParticleDevice.ReservoirChiller:
                    return "Reservoir Chiller";
                case ParticleDevice.ReservoirPump:
                    return "Reservoir Pump";
                case ParticleDevice.AuxA:
                    return "Aux A";
                case ParticleDevice.AuxB:
                    return "Aux B";
                case ParticleDevice.AuxC:
                    return "Aux C";
                case ParticleDevice.AuxD:
                    return "Aux D";
                case ParticleDevice.AuxE:
                    return "Aux E";
                case ParticleDevice.AuxF:
                    return "Aux F";
                case ParticleDevice.AuxG:
                    return "Aux G";
                case ParticleDevice.AuxH:
                    return "Aux H";
                case ParticleDevice.DosingPumpA:
                    return "Dosing Pump A";
                case ParticleDevice.DosingPumpB:
                    return "Dosing Pump B";
                case ParticleDevice.DosingPumpC:
                    return "Dosing Pump C";
                case ParticleDevice.Device1:
                    return "Device 1";
                case ParticleDevice.Device2:
                    return "Device 2";
                case ParticleDevice.Device3:
                    return "Device 3";
                case ParticleDevice.Device4:
                    return "Device 4";
                case ParticleDevice.Device5:
                    return "Device 5";
                case ParticleDevice.Device6:
                    return "Device 6";
                case ParticleDevice.Device7:
                    return "Device 7";
                case ParticleDevice.Device8:
                    return "Device 8";
                case ParticleDevice.Device9:
                    return "Device 9";
                case ParticleDevice.Device10:
                    return "Device 10";
                case ParticleDevice.Device11:
                    return "Device 11";
                case ParticleDevice.Device12:
                    return "Device 12";
                case ParticleDevice.Device13:
                    return "Device 13";
                case ParticleDevice.Device14:
                    return "Device 14";
                case ParticleDevice.Device15:
                    return "Device 15";
                case ParticleDevice.Device16:
                    return "Device 16";
                case ParticleDevice.Device17:
                    return "Device 17";
                case ParticleDevice.Device18:
                    return "Device 18";
                case ParticleDevice.Device19:
                    return "Device 19";
                case ParticleDevice.Device20:
                    return "Device 20";
                case ParticleDevice.Device21:
                    return "Device 21";
                case ParticleDevice.Device22:
                    return "Device 22";
                case ParticleDevice.Device23:
                    return "Device 23";
                case ParticleDevice.Device24:
                    return "Device 24";
                default:
                    return particleDevice.ToString();
            }
        }

        /// <summary>
        /// Enum.GetValues returns members sorted by underlying value, not declaration order, so the
        /// labels follow that ordering; a new list is built on every call.
        /// </summary>
        public static IList<string> GetDescriptions()
        {
            var deviceValues = Enum.GetValues(typeof(ParticleDevice));
            var deviceDescriptions = new List<string>();
            foreach (ParticleDevice currDevice in deviceValues)
                deviceDescriptions.Add(currDevice.ToDescription());

            return deviceDescriptions;
        }

        /// <summary>
        /// Maps a zero-based slot 0 to 7 onto AuxA to AuxH; 8 or more gives None, so callers must
        /// check for None rather than expect an exception.
        /// </summary>
        public static ParticleDevice GetAux(byte index)
        {
            switch (index)
            {
                case 0:
                    return ParticleDevice.AuxA;
                case 1:
                    return ParticleDevice.AuxB;
                case 2:
                    return ParticleDevice.AuxC;
                case 3:
                    return ParticleDevice.AuxD;
                case 4:
                    return ParticleDevice.AuxE;
                case 5:
                    return ParticleDevice.AuxF;
                case 6:
                    return ParticleDevice.AuxG;
                case 7:
                    return ParticleDevice.AuxH;
                default:
                    return ParticleDevice.None;
            }
        }

        public static ParticleDevice GetDevice(byte index)
        {
            // Enum arithmetic on the underlying value: index 5 gives Device1 + 5, which is Device6
            // when the block is consecutive.
            if (index < 16)
                return ParticleDevice.Device1 + index;
            // Indexes 16 to 23 are rebased onto the second block, so the two blocks need not be
            // numerically adjacent: index 20 gives Device17 + 4, Device21; 24 and above give None.
            if (index < 24)
                return ParticleDevice.Device17 + index - 16;
            return ParticleDevice.None;
        }

        /// <summary>
        /// Undoes GetAux: AuxA to AuxH give 0 to 7 and every other member gives -1.
        /// </summary>
        public static int GetAuxIndex(this ParticleDevice particleDevice)
        {
            switch (particleDevice)
            {
                case ParticleDevice.AuxA:
                    return 0;
                case ParticleDevice.AuxB:
                    return 1;
                case ParticleDevice.AuxC:
                    return 2;
                case ParticleDevice.AuxD:
                    return 3;
                case ParticleDevice.AuxE:
                    return 4;
                case ParticleDevice.AuxF:
                    return 5;
                case ParticleDevice.AuxG:
                    return 6;
                case ParticleDevice.AuxH:
                    return 7;
                default:
                    return -1;
            }
        }

        public static int GetDeviceIndex(this ParticleDevice particleDevice)
        {
            // The checks compare underlying values, so any member numbered between Device1 and
            // Device16 would also count as a device slot; Device5 gives 4.
            if (particleDevice >= ParticleDevice.Device1
                && particleDevice <= ParticleDevice.Device16)
                return particleDevice - ParticleDevice.Device1;
            // The second block resumes at 16: Device20 gives 3 + 16 = 19, matching GetDevice(19).
            if (particleDevice >= ParticleDevice.Device17
                && particleDevice <= ParticleDevice.Device24)
                return particleDevice - ParticleDevice.Device17 + 16;
            return -1;
        }

        public static int GetSortId(this ParticleDevice particleDevice)
        {
            // The list is rebuilt on every call and a member's position is its sort id: None is 0,
            // then reservoir and dosing devices, AuxA to AuxH at 6 to 13, Device1 to Device24 at
            // 14 to 37, and SharedDosingRecipe last at 38.
            var sortList = new List<ParticleDevice>()
            {
                ParticleDevice.None,
                ParticleDevice.ReservoirChiller,
                ParticleDevice.ReservoirPump,
                ParticleDevice.DosingPumpA,
                ParticleDevice.DosingPumpB,
                ParticleDevice.DosingPumpC,
                ParticleDevice.AuxA,
                ParticleDevice.AuxB,
                ParticleDevice.AuxC,
                ParticleDevice.AuxD,
                ParticleDevice.AuxE,
                ParticleDevice.AuxF,
                ParticleDevice.AuxG,
                ParticleDevice.AuxH,
                ParticleDevice.Device1,
                ParticleDevice.Device2,
                ParticleDevice.Device3,
                ParticleDevice.Device4,
                ParticleDevice.Device5,
                ParticleDevice.Device6,
                ParticleDevice.Device7,
                ParticleDevice.Device8,
                ParticleDevice.Device9,
                ParticleDevice.Device10,
                ParticleDevice.Device11,
                ParticleDevice.Device12,
                ParticleDevice.Device13,
                ParticleDevice.Device14,
                ParticleDevice.Device15,
                ParticleDevice.Device16,
                ParticleDevice.Device17,
                ParticleDevice.Device18,
                ParticleDevice.Device19,
                ParticleDevice.Device20,
                ParticleDevice.Device21,
                ParticleDevice.Device22,
                ParticleDevice.Device23,
                ParticleDevice.Device24,
                ParticleDevice.SharedDosingRecipe
            };

            var sortId = sortList.IndexOf(particleDevice);
            // IndexOf gives -1 for a member not in the list; mapping that to Int32.MaxValue makes
            // such members sort after all listed ones.
            if (sortId <= -1)
                return Int32.MaxValue;
            return sortId;
        }

        /// <summary>
        /// Returns the member just before the given one in Enum.GetValues order (by underlying
        /// value) among members whose names start with suffix. T must be an enum type, otherwise
        /// Enum.GetValues throws.
        /// </summary>
        public static T Previous_withSuffix<T>(this T particleDevice, string suffix)
        {
            // One default(T) is appended and the sequence reversed, so it sits first; SkipWhile
            // walks to the input and Skip(1) takes what follows. With AuxA, AuxB, AuxC matching
            // "Aux", the reversed sequence is default, AuxC, AuxB, AuxA: AuxB gives AuxA, while
            // AuxA or a non-matching input gives default(T) because nothing follows. When the
            // input equals default(T), the walk stops at the appended element and the result is
            // the last matching member.
            return Enum.GetValues(particleDevice.GetType())
              .Cast<T>()
              .Where(x => x.ToString().StartsWith(suffix))
              .Concat(new T[1])
              .Reverse()
              .SkipWhile(e => !particleDevice.Equals(e))
              .Skip(1)
              .FirstOrDefault();
        }
    }
}
