/*
 * Lists the device types that apply to one device.
 */
using Elnorex.Models.Operational;
using System.Collections.Generic;

namespace Elnorex.Services
{
    public interface IDeviceTypeService
    {
        /// <summary>
        /// vendorName defaults to null and isShared defaults to false, so callers can omit both.
        /// </summary>
        IEnumerable<DeviceType> GetTypesForDevice(ProductType productType, bool hasNutrientModule, bool inlineDosingEnabled, ParticleDevice particleDevice, InterfaceType interfaceType, string vendorName = null, bool isShared = false);
    }
}
