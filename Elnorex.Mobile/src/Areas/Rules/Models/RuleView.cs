/*
 * One entry in a deletable rule list, holding up to six kinds of rule response plus a display
 * name, a description, an active flag and a selection command.
 */
using System.Windows.Input;
using Elnorex.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Models
{
    public class RuleView : DeletableView
    {
        /// <summary>
        /// Each rule kind has its own response property, and this class requires none of them to be
        /// set.
        /// </summary>
        public Elnorex.Models.Api.DeviceScheduleResponse DeviceSchedule { get; set; }

        public Elnorex.Models.Api.DeviceSensorTriggerResponse DeviceSensorTrigger { get; set; }

        public Elnorex.Models.Api.DeviceTimerResponse DeviceTimer { get; set; }

        public Elnorex.Models.Api.ManualTaskResponse ManualTask { get; set; }

        public Elnorex.Models.Api.SensorAlertResponse SensorAlert { get; set; }

        public Elnorex.Models.Api.CropSteeringProgramResponse CropSteeringProgram { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; }

        public ICommand SelectCommand { get; set; }
    }
}
