/*
 * Selectable item for a module awaiting registration, holding the module data, its display, device
 * and controller names, and a select command.
 */
using System.Windows.Input;
using Elnorex.Models.Particle;
using Elnorex.Mobile.Models;

namespace Elnorex.Mobile.Areas.Settings.Models
{
    public class RegisterModuleView : SelectableView
    {
        public NewModule NewModule { get; set; }

        public string DisplayName { get; set; }
        public string DeviceId { get; set; }
        public string ControllerName { get; set; }
        public ICommand SelectCommand { get; set; }
        
        public override string ToString()
        {
            // The item shows as its display name wherever it is turned into a string.
            return DisplayName;
        }
    }
}
