/*
 * Holds one named group of sensor rows for a dashboard card; GroupName raises a change notice only
 * when its text actually changes.
 */
using System.Collections.ObjectModel;
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
    public class OrgDashboardGroupViewModel : BaseViewModel
    {
        private string groupName;

        public string GroupName
        {
            get { return groupName; }
            set
            {
                if (groupName != value)
                {
                    groupName = value;
                    OnPropertyChanged(nameof(GroupName));
                }
            }
        }

        public ObservableCollection<OrgDashboardSensorViewModel> Sensors { get; private set; }

        public OrgDashboardGroupViewModel()
        {
            // Created once here; callers fill it by adding rows rather than by replacing the
            // collection.
            Sensors = new ObservableCollection<OrgDashboardSensorViewModel>();
        }
    }
}
