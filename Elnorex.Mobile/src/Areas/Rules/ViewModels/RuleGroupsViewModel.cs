/*
 * Builds the list of rule group rows for the selected controller. It also holds the IsUpdating
 * flag that each row sets and checks while an activation change is in progress.
 */
using Elnorex.Models.Api;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class RuleGroupsViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly IAlertHandler _alertHandler;
        private readonly INavigation _navigation;
        private readonly ICloudApiClient _cloudApiClient;

        private ICollection<RuleGroupViewModel> _ruleGroups;

        /// <summary>
        /// Raises a change notification on every assignment, so Initialize rebinds the list even
        /// when its contents are unchanged.
        /// </summary>
        public ICollection<RuleGroupViewModel> RuleGroups
        {
            get => _ruleGroups;
            set
            {
                _ruleGroups = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Plain auto-property with no notification; RuleGroupViewModel sets and reads it to
        /// suppress its own IsActive handler.
        /// </summary>
        public bool IsUpdating { get; set; }

        public RuleGroupsViewModel(IApplicationService applicationService, IRulesUpdateService rulesUpdateService, INavigation navigation, IAlertHandler alertHandler, ICloudApiClient cloudApiClient)
        {
            _applicationService = applicationService;
            _rulesUpdateService = rulesUpdateService;
            _alertHandler = alertHandler;
            _navigation = navigation;
            _cloudApiClient = cloudApiClient;
        }

        /// <summary>
        /// Rows are sorted by name and each gets this instance as its parent. With no selected
        /// controller the null-conditional chain yields null, and the list becomes empty.
        /// </summary>
        public void Initialize()
        {
            RuleGroups =
                _applicationService
                .SelectedController
                ?.RuleGroups
                .OrderBy(g => g.Name)
                .Select(g => new RuleGroupViewModel(g, this, _applicationService, _rulesUpdateService, _navigation, _alertHandler, _cloudApiClient))
                .ToArray()
            ?? new RuleGroupViewModel[] { };
        }
    }
}
