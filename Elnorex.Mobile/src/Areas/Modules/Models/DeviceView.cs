/*
 * Selectable row model that pairs a device response with a display name and the command to run
 * when the row is picked.
 */
using System.Windows.Input;
using Elnorex.Mobile.Models;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Modules.Models
{
    class DeviceView : SelectableView
    {
        public DeviceResponse Device { get; set; }
        public string Name { get; set; }
        public ICommand SelectCommand { get; set; }
    }
}
