/*
 * Selectable row model for a sensor response, with a display name, a selection command and a
 * derived serial number label.
 */
using System.Windows.Input;
using Elnorex.Mobile.Models;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Modules.Models
{
    class SensorView : SelectableView
    {
        public SensorResponse Sensor { get; set; }
        public string Name { get; set; }
        public ICommand SelectCommand { get; set; }
        
        /// <summary>
        /// Empty for a missing or blank serial; otherwise, for example, serial 123 gives "Serial
        /// Number: #123".
        /// </summary>
        public string SerialNumberLabel => string.IsNullOrWhiteSpace(Sensor?.SerialNumber)
            ? ""
            : $"Serial Number: #" + Sensor.SerialNumber;

        public bool HasSerialNumber => !string.IsNullOrWhiteSpace(SerialNumberLabel);
    }
}
