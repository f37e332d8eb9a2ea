/*
 * Returns cameras with a success flag and an error message for failures.
 */
using System.Collections.Generic;
using Elnorex.Models.Api;
using Elnorex.Services.NestApi.Models;

namespace Elnorex.Services.CloudApi.Models
{
    public class NestCamerasResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public IEnumerable<NestCamera> Cameras { get; set; }
    }
}
