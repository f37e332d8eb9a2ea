/*
 * A selectable list row that can be deleted: the list runs DeleteConfirmedCommand once the user
 * has confirmed, and IsProcessing is true while the deletion runs. IsDisabled shows the row
 * greyed out.
 */
using System.Windows.Input;

namespace Elnorex.Mobile.Models
{
    public class DeletableView : SelectableView
    {
        private bool _isProcessing;
        private bool _isDisabled;

        public ICommand DeleteConfirmedCommand { get; set; }

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (_isProcessing == value)
                    return;

                _isProcessing = value;
                OnPropertyChanged();
            }
        }

        public bool IsDisabled
        {
            get => _isDisabled;
            set
            {
                if (_isDisabled == value)
                    return;

                _isDisabled = value;
                OnPropertyChanged();
            }
        }
    }
}
