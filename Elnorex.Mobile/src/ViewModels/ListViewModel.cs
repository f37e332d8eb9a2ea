/*
 * The items of a multi-select list page, each wrapped in a selectable View, and the views the
 * user has selected.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Elnorex.Mobile.Models;

namespace Elnorex.Mobile.ViewModels
{
    public class ListViewModel<T> : BaseViewModel
    {
        private IList<View<T>> _items;
        /// <summary>
        /// Starts as an empty collection, so a view can bind to it before any item is selected.
        /// </summary>
        private ObservableCollection<View<T>> _selectedItems = new ObservableCollection<View<T>>();

        public IList<View<T>> Items
        {
            get => _items;
            set
            {
                // Notifies even when the same list is assigned again, which makes the bound list
                // redraw.
                _items = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<View<T>> SelectedItems
        {
            get => _selectedItems;
            set
            {
                // Replacing the collection notifies the binding; adding to or removing from it is
                // reported by the ObservableCollection itself.
                _selectedItems = value;
                OnPropertyChanged();
            }
        }

#pragma warning disable CS0693 // the callers name it ListViewModel<T>.View<T>
        /// <summary>
        /// The nested T hides the class's T; only this one is used for Item.
        /// </summary>
        public class View<T> : SelectableView
        {
            public T Item { get; set; }

            /// <summary>
            /// The list shows the wrapped item's text, and null when Item is null.
            /// </summary>
            public override string ToString() => Item?.ToString();
        }
#pragma warning restore CS0693
    }
}
