/*
 * Numbers controlled outputs from None = 0 to SharedDosingRecipe = 38 without gaps.
 */
using System;

namespace Elnorex.Models.Operational
{
    public enum ParticleDevice : Int32
    {
        None = 0,
        ReservoirChiller = 1,
        ReservoirPump = 2,
        AuxA = 3,
        AuxB = 4,
        AuxC = 5,
        AuxD = 6,
        DosingPumpA = 7,
        DosingPumpB = 8,
        DosingPumpC = 9,
        AuxE = 10,
        AuxF = 11,
        /// <summary>
        /// Device1 to Device16 are 12 to 27, that is N + 11; after AuxG and AuxH at 28 and 29,
        /// Device17 to Device24 are 30 to 37, that is N + 13.
        /// </summary>
        Device1 = 12,
        Device2 = 13,
        Device3 = 14,
        Device4 = 15,
        Device5 = 16,
        Device6 = 17,
        Device7 = 18,
        Device8 = 19,
        Device9 = 20,
        Device10 = 21,
        Device11 = 22,
        Device12 = 23,
        Device13 = 24,
        Device14 = 25,
        Device15 = 26,
        Device16 = 27,
        AuxG = 28,
        AuxH = 29,
        Device17 = 30,
        Device18 = 31,
        Device19 = 32,
        Device20 = 33,
        Device21 = 34,
        Device22 = 35,
        Device23 = 36,
        Device24 = 37,
        SharedDosingRecipe = 38
    }
}
