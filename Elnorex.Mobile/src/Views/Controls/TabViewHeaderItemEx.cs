/*
 * A tab header of the home page's tab view (text and icon, drawn by its control template): a tap
 * selects its tab, and IsSelected tells the template whether its tab is the selected one.
 */
using System.ComponentModel;
using System.Linq;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class TabViewHeaderItemEx : TabViewHeaderItem
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItemEx), false);

        private RadTabView _tabView;

        public TabViewHeaderItemEx()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Select) });
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            private set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Makes this header's tab the selected tab of its tab view.
        /// </summary>
        public void Select()
        {
            var item = getTabViewItem();
            if (item != null)
                _tabView.SelectedItem = item;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (_tabView != null)
                _tabView.PropertyChanged -= tabView_PropertyChanged;

            _tabView = null;
            for (var element = Parent; element != null; element = element.Parent)
            {
                if (element is RadTabView tabView)
                {
                    _tabView = tabView;
                    break;
                }
            }

            if (_tabView != null)
                _tabView.PropertyChanged += tabView_PropertyChanged;

            updateIsSelected();
        }

        private TabViewItem getTabViewItem() => _tabView?.Items.FirstOrDefault(i => i.Header == this);

        private void tabView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == RadTabView.SelectedItemProperty.PropertyName)
                updateIsSelected();
        }

        private void updateIsSelected()
        {
            var item = getTabViewItem();
            IsSelected = item != null && _tabView.SelectedItem == item;
        }
    }
}
