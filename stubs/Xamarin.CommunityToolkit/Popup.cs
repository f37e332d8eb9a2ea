// Stands in for Xamarin.CommunityToolkit.UI.Views.Popup and PopupDismissedEventArgs, and the toolkit's xmlns
// (XAML in 001 names Popup through it). A popup holds its content; Dismiss ends it once, with a result that
// NavigationExtensions.ShowPopupAsync hands back, and raises Dismissed.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
            propertyChanged: (bindable, oldValue, newValue) => ((Popup)bindable).adopt((View)newValue));

        /// <summary>
        /// In this stub only Dismiss completes this task. In the toolkit, a tap outside the popup
        /// also dismisses it while IsLightDismissEnabled is true, which is its default.
        /// </summary>
        readonly TaskCompletionSource<object> _result = new TaskCompletionSource<object>();

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Size Size { get; set; }

        public event EventHandler<PopupDismissedEventArgs> Dismissed;

        internal Task<object> Result => _result.Task;

        public void Dismiss(object result = null)
        {
            if (!_result.TrySetResult(result))
            {
                return;
            }
            Dismissed?.Invoke(this, new PopupDismissedEventArgs(result));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
            {
                SetInheritedBindingContext(Content, BindingContext);
            }
        }

        void adopt(View content)
        {
            if (content == null)
            {
                return;
            }
            content.Parent = this;
            SetInheritedBindingContext(content, BindingContext);
        }
    }

    public class PopupDismissedEventArgs : EventArgs
    {
        public PopupDismissedEventArgs(object result)
        {
            Result = result;
        }

        public object Result { get; }
    }
}
