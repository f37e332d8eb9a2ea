/*
 * Pairs a linked module's identifier with its serial number.
 */
using System;

namespace Elnorex.Models.Api
{
    public class LinkedModule
    {
        public Guid LinkedToModuleId { get; set; }
        public string SerialNumber { get; set; }
    }
}
