/*
 * An entry with a suffix (EntryWithSuffixView) that can head its row with a form title: when its
 * content is a list row (ListItemStackLayout), the title label is placed first in that row, before
 * the entry that AddEntryToStackLayout adds.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Views.Forms
{
    public class DoneEntryView : EntryWithSuffixView
    {
        public DoneEntryView()
        {
            FormTitleLabel = new FormTitleLabel(100);
        }

        public FormTitleLabel FormTitleLabel { get; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ContentProperty.PropertyName
                && Content is ListItemStackLayout row
                && !row.Children.Contains(FormTitleLabel))
            {
                row.Children.Insert(0, FormTitleLabel);
            }
        }
    }
}
