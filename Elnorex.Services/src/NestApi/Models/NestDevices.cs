/*
 * Cameras keyed by string, as returned under the devices branch.
 */
namespace Elnorex.Services.NestApi.Models
{
    using System.Collections.Generic;

    public class NestDevices
    {
        public IDictionary<string, NestCamera> cameras { get; set; }
    }
}
