/*
 * A deletable list row holding one alert recipient address; every row except the last gets the
 * standard bottom margin as padding.
 */
using Elnorex.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.Models
{
    public class EmailAddressView : DeletableView
    {
        public string EmailAddress { get; set; }

        public bool IsLast { get; set; }

        public Thickness Padding
        {
            get
            {
                if ( IsLast )
                    return new Thickness();

                return Styles.ListViewRowBottomMargin;
            }
        }
    }
}
