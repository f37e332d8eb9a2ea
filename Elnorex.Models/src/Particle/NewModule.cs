/*
 * A module a controller has found but that is not registered yet (its "newModules" variable): the
 * module's serial number and its type, under the short names of the controller's JSON.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Particle
{
    public class NewModule
    {
        public string sn { get; set; }

        public ModuleType t { get; set; }
    }
}
