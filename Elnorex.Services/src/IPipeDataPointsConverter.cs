/*
 * Turns an array of string fields for a device and product type into either a sequence of data
 * points or a single device state.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using System.Collections.Generic;

namespace Elnorex.Services
{
    public interface IPipeDataPointsConverter
    {
        IEnumerable<ParticleDataPoint> processPipeDataPoints(string deviceId, ProductType productType, string[] data);
        ParticleDeviceState processPipeDeviceStates(string deviceId, ProductType productType, string[] data);
    }
}
