/*
 * A label shown greyed out while IsDisabled is true (an inactive rule, a stale reading): it swaps
 * between the enabled and the disabled label style.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Controls
{
    public class DisableLabel : Label
    {
        public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(
            nameof(IsDisabled), typeof(bool), typeof(DisableLabel), false, propertyChanged: onIsDisabledChanged);

        public DisableLabel()
        {
            Style = Styles.EnabledLabelStyle;
        }

        public bool IsDisabled
        {
            get => (bool)GetValue(IsDisabledProperty);
            set => SetValue(IsDisabledProperty, value);
        }

        private static void onIsDisabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is DisableLabel label)
                label.Style = (bool)newValue ? Styles.DisabledLabelStyle : Styles.EnabledLabelStyle;
        }
    }
}
