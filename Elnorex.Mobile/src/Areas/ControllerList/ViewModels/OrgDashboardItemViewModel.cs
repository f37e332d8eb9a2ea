/*
 * Holds one controller's dashboard card: its title, controller id and sensor groups. CopyFrom
 * refreshes a card in place, so views bound to it keep the same object.
 */
using System;
using System.Collections.ObjectModel;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
    public class OrgDashboardItemViewModel : BaseViewModel
    {
        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public ObservableCollection<OrgDashboardGroupViewModel> Groups { get; private set; }

        public Guid ControllerId { get; private set; }

        public OrgDashboardItemViewModel(Guid controllerId)
        {
            ControllerId = controllerId;
            Groups = new ObservableCollection<OrgDashboardGroupViewModel>();
        }

        /// <summary>
        /// Takes the other card's title, id and the very same Groups collection instance, writing
        /// the fields directly, then passes null to OnPropertyChanged so one notice stands for all
        /// properties instead of one per setter.
        /// </summary>
        public void CopyFrom(OrgDashboardItemViewModel toCopy)
        {
            title = toCopy.Title;
            ControllerId = toCopy.ControllerId;
            Groups = toCopy.Groups;

            OnPropertyChanged(null);
        }
    }
}
