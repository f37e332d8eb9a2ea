/*
 * Row model for a controller group header: it holds a display name and an expanded flag that
 * raises a change notification only when the value actually differs.
 */
using Elnorex.Mobile.Models;
using Elnorex.Models.Api;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
    internal class ControllerGroupViewModel : SelectableView
    {
        public string Name { get; set; }

        private bool _isExpanded;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }

                _isExpanded = value;
                OnPropertyChanged();
            }
        }
    }
}
