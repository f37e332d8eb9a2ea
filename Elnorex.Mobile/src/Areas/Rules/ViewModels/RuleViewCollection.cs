/*
 * Holds a named group of rule views for UI binding, where the Name setter reports through the
 * collection's own PropertyChanged notifier and stays silent when the name is set to the value it
 * already has.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Elnorex.Mobile.Areas.Rules.Models;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    public class RuleViewCollection : ObservableCollection<RuleView>, INotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }
    }
}
