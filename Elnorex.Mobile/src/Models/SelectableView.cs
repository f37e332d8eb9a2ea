/*
 * A list row that can be selected. DisableSelect marks a row that only shows information (a
 * "nothing found" row), which list views leave unselected.
 */
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Models
{
    public class SelectableView : BaseViewModel
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value && DisableSelect)
                    value = false;

                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public bool DisableSelect { get; set; }
    }
}
