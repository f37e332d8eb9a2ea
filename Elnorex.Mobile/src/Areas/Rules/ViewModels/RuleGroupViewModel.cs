/*
 * Wraps one rule group as a list row whose IsActive toggle is written straight to the cloud API.
 * The row listens to its own PropertyChanged event. When IsActive flips, it asks the user to
 * confirm, turns off the other active groups in the same folder, puts the group and pushes the
 * controller configuration. It rolls back every change if the user declines or a call fails. The
 * parent's IsUpdating flag, shared by all rows, makes their handlers ignore the IsActive changes
 * this process makes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class RuleGroupViewModel : BaseViewModel
    {
        private readonly RuleGroupsViewModel _ruleGroupsViewModel;
        private readonly IApplicationService _applicationService;
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly IAlertHandler _alertHandler;
        private readonly ICloudApiClient _cloudApiClient;
        private bool _isUpdating;

        public RuleGroupResponse RuleGroup { get; }

        public string Name => RuleGroup.Name;

        /// <summary>
        /// Writes through to the RuleGroupResponse this row wraps, and the notification fires the
        /// handler registered in the constructor.
        /// </summary>
        public bool IsActive
        {
            get => RuleGroup.IsActive;
            set
            {
                if (RuleGroup.IsActive == value)
                    return;

                RuleGroup.IsActive = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set on every row while any one toggle is in progress.
        /// </summary>
        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                if (_isUpdating == value)
                    return;

                _isUpdating = value;

                OnPropertyChanged();
            }
        }

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public AsyncCommand DetailsCommand { get; }

        public RuleGroupViewModel(RuleGroupResponse ruleGroup, RuleGroupsViewModel ruleGroupsViewModel, IApplicationService applicationService, IRulesUpdateService rulesUpdateService, INavigation navigation, IAlertHandler alertHandler, ICloudApiClient cloudApiClient)
        {
            RuleGroup = ruleGroup;
            _ruleGroupsViewModel = ruleGroupsViewModel;
            _applicationService = applicationService;
            _rulesUpdateService = rulesUpdateService;
            _alertHandler = alertHandler;
            _cloudApiClient = cloudApiClient;

            DetailsCommand = new AsyncCommand(async () => await navigation.PushAsync(new RuleGroupDetailsPage(RuleGroup)));
            PropertyChanged += propertyChanged;
        }

        /// <summary>
        /// Example: activating B in a folder where A is active sets A inactive and returns [A], so
        /// A can be restored if the update fails. Groups in other folders are untouched.
        /// </summary>
        private List<RuleGroupViewModel> deactivateOtherRuleGroups()
        {
            var deactivated = new List<RuleGroupViewModel>();
            foreach (var ruleGroupViewModel in _ruleGroupsViewModel.RuleGroups)
            {
                if (ruleGroupViewModel.IsActive
                    && ruleGroupViewModel.RuleGroup.RuleGroupFolderId == RuleGroup.RuleGroupFolderId
                    && ruleGroupViewModel != this)
                {
                    ruleGroupViewModel.IsActive = false;
                    deactivated.Add(ruleGroupViewModel);
                }
            }
            return deactivated;
        }

        private async void propertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reversals and deactivations made below come back through this handler while the
            // parent is updating, and this check ignores them so they don't start a second
            // confirmation.
            if (e.PropertyName != nameof(ViewModels.RuleGroupViewModel.IsActive) || _ruleGroupsViewModel.IsUpdating)
                return;

            setRuleGroupsUpdating(true);

            // The prompt follows the new value, because IsActive has already changed by the time
            // this handler runs.
            if (!await _alertHandler.Confirm(IsActive ? DialogPrompts.ConfirmActivateRuleGroup : DialogPrompts.ConfirmDeactivateRuleGroup))
            {
                // Declining reverts the toggle; the resulting notification is ignored because the
                // rows are still marked as updating.
                IsActive = !IsActive;
                setRuleGroupsUpdating(false);
                return;
            }

            var previouslyActive = deactivateOtherRuleGroups();
            try
            {
                await updateRuleGroup();
            }
            catch (Exception exception)
            {
                // Restores the deactivated groups and the toggled group itself before the error is
                // shown.
                foreach (var ruleGroupViewModel in previouslyActive)
                    ruleGroupViewModel.IsActive = true;
                IsActive = !IsActive;
                await _alertHandler.DisplayAlert(exception);
            }
            setRuleGroupsUpdating(false);
        }

        private void setRuleGroupsUpdating(bool isUpdating)
        {
            _ruleGroupsViewModel.IsUpdating = isUpdating;

            foreach (RuleGroupViewModel ruleGroupViewModel in _ruleGroupsViewModel.RuleGroups)
            {
                ruleGroupViewModel.IsUpdating = isUpdating;
            }
        }

        /// <summary>
        /// Sends the group's current name, activity and folder. The device ids are null when no
        /// controller is selected. The configuration push runs only after the put succeeds, and
        /// "ManualTasksUpdated" is sent only after both.
        /// </summary>
        private async Task updateRuleGroup()
        {
            var containerId = _applicationService.SelectedControllerId ?? Guid.Empty;
            var ids = _applicationService.SelectedController?.GetDeviceIds();

            var ruleGroup = new RuleGroup
            {
                ContainerId = containerId,
                Name = Name,
                IsActive = IsActive,
                RuleGroupFolderId = this.RuleGroup.RuleGroupFolderId
            };

            await _cloudApiClient.PutRuleGroup(RuleGroup.Id, ruleGroup);
            await _rulesUpdateService.UpdateControllerConfig(ids);

            _applicationService.SendMessage(this, "ManualTasksUpdated");
        }
    }
}
