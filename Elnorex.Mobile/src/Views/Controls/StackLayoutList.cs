/*
 * A short list laid out without scrolling: one view per item of ItemsSource, made from
 * ItemTemplate (a bindable layout; the list follows changes of an observable collection).
 */
using System.Collections;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class StackLayoutList : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(StackLayoutList), null,
            propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource((StackLayoutList)bindable, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(StackLayoutList), null,
            propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemTemplate((StackLayoutList)bindable, (DataTemplate)newValue));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
    }

    /// <summary>
    /// A StackLayoutList whose rows can be tapped: the tapped item becomes SelectedItem (two-way).
    /// </summary>
    public class StackLayoutListView : StackLayoutList
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(StackLayoutListView), null, BindingMode.TwoWay);

        public StackLayoutListView()
        {
            ChildAdded += (sender, args) =>
            {
                if (!(args.Element is View view))
                    return;

                view.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => SelectedItem = view.BindingContext)
                });
            };
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }
}
