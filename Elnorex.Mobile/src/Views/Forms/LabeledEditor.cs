/*
 * Builds a titled multi-line field by handing a fixed-height Editor to LabeledControl. Editor
 * edits are copied into Text, and setting Text writes the editor back; the echo stops because an
 * unchanged value raises no further change. Completing the editor runs CompletedCommand.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
	class LabeledEditor : LabeledControl
	{
        public static BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(LabeledEditor), default(string), BindingMode.TwoWay, null, onTextChanged);

        public static BindableProperty CompletedCommandProperty =
            BindableProperty.Create("CompletedCommand", typeof(ICommand), typeof(LabeledEditor), null, BindingMode.TwoWay);

        private readonly Editor _extendedEditor;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand CompletedCommand {
            get => (ICommand)GetValue(CompletedCommandProperty);
            set => SetValue(CompletedCommandProperty, value);
        }

        /// <summary>
        /// The editor comes from a static factory because it is passed to the base constructor,
        /// before any instance state exists.
        /// </summary>
        public LabeledEditor() : base(getNewExtendedEditor())
        {
            // Control was set by the base constructor's Initialize call, so this cast finds the
            // editor built by getNewExtendedEditor.
            _extendedEditor = (Editor)Control;
            _extendedEditor.TextChanged += extendedEditor_OnTextChanged;
            _extendedEditor.Completed += extendedEditor_OnCompleted;
        }

        void extendedEditor_OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {         
            Text = _extendedEditor.Text;
        }

        void extendedEditor_OnCompleted(object sender, EventArgs eventArgs)
        {
            // Nothing happens when no command is bound; the parameter is always null.
            CompletedCommand?.Execute(null);
        }

        static Editor getNewExtendedEditor()
        {
            var editor = new Editor
            {
                FontSize = Styles.FormItemFontSize,
                TextColor = Styles.TextColor,
            };

            // A fixed height of 200 keeps the notes field the same size however much text it
            // holds.
            editor.HeightRequest = 200;
            editor.VerticalOptions = LayoutOptions.Center;
            editor.HorizontalOptions = LayoutOptions.FillAndExpand;

            return editor;
        }

        static void onTextChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            if (!(bindableObject is LabeledEditor labeledEditor))
            {
                return;
            }
            labeledEditor._extendedEditor.Text = (string)newValue;
        }
    }
}
