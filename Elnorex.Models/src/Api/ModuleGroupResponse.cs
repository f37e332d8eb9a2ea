/*
 * Module group as returned to clients. ToString yields Name, so the object displays by its name.
 */
using System;

namespace Elnorex.Models.Api
{
    public class ModuleGroupResponse
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public override string ToString() => Name;
    }
}
