/*
 * Display data for one schedule row: the schedule response, its name and formatted text, and a
 * selection command, built on DeletableView.
 */
using Elnorex.Mobile.Models;
using Elnorex.Models.Api;

namespace Elnorex.Mobile.Areas.Cameras.Views
{
    internal class NestScheduleView : DeletableView
    {
        public NestCameraScheduleResponse NestCameraSchedule { get; set; }

        public string Name {get; set;}

        public string FormattedSchedule { get; set; }

        public System.Windows.Input.ICommand SelectCommand { get; set; }
    }
}
