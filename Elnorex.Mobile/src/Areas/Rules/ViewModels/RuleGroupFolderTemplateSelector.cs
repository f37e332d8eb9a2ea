/*
 * Picks a row template: RuleGroupViewModel items get RuleGroupItemTemplate, and any other item,
 * including null, gets RuleGroupFolderHeaderTemplate.
 */
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    public class RuleGroupFolderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RuleGroupFolderHeaderTemplate { get; set; }
        public DataTemplate RuleGroupItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is RuleGroupViewModel) return RuleGroupItemTemplate;
            return RuleGroupFolderHeaderTemplate;
        }
    }
}
