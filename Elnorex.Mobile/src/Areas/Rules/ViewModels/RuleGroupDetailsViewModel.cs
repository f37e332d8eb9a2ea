/*
 * Backs the page that creates, renames, duplicates or deletes one rule group of the selected
 * controller. A null RuleGroupResponse means creating mode, and the first successful save posts
 * the group and switches later saves to updates. Each command calls the cloud API first, then
 * patches the selected controller's in-memory collections and sends "RuleGroupsUpdated" through
 * MessagingCenter. IsSaving and the base view's IsProcessing act as busy flags, so a command
 * started while another is running returns at once.
 */
using Elnorex.Models;
using Elnorex.Models.Api;
using Elnorex.Mobile.Areas.Rules.Resources;
using Elnorex.Mobile.Areas.Rules.Services;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using ErrorMessages = Elnorex.Mobile.Areas.Rules.Resources.ErrorMessages;

namespace Elnorex.Mobile.Areas.Rules.ViewModels
{
    internal class RuleGroupDetailsViewModel : DeletableView
    {
        /// <summary>
        /// Null while creating; after the first save it holds the group whose Id the update, delete
        /// and duplicate calls use.
        /// </summary>
        private RuleGroupResponse _ruleGroupResponse;
        private bool _isSaving;

        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IRulesUpdateService _rulesUpdateService;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;

        public string Name { get; set; }

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (_isSaving == value) return;

                _isSaving = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed with no setter, so code that assigns _ruleGroupResponse must raise this
        /// notification itself, as addRuleGroupToSelectedController does.
        /// </summary>
        public bool IsCreating => _ruleGroupResponse == null;

        public AsyncCommand SaveCommand { get; }
        public AsyncCommand DuplicateCommand { get; }

        public RuleGroupDetailsViewModel(RuleGroupResponse ruleGroupResponse, IApplicationService applicationService, ICloudApiClient cloudApiClient, IRulesUpdateService rulesUpdateService, INavigation navigation, IAlertHandler alertHandler)
        {
            _ruleGroupResponse = ruleGroupResponse;
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _rulesUpdateService = rulesUpdateService;
            _navigation = navigation;
            _alertHandler = alertHandler;

            SaveCommand = new AsyncCommand(saveRuleGroup);
            DuplicateCommand = new AsyncCommand(duplicateRuleGroup);
            DeleteConfirmedCommand = new AsyncCommand(deleteRuleGroup);

            if (ruleGroupResponse == null)
            {
                // Placeholder that is posted as the name if the user saves without editing it.
                Name = "New Group Name";
            }
            else
            {
                Name = ruleGroupResponse.Name;
            }
        }

        /// <summary>
        /// Mirrors the posted group locally instead of reloading the controller: the entry carries
        /// only the server Id and the current Name, and it becomes the selected rule group.
        /// </summary>
        private void addRuleGroupToSelectedController(Guid id)
        {
            var ruleGroup = new RuleGroupResponse
            {
                Id = id,
                Name = Name
            };

            _applicationService.SelectedController.RuleGroups.Add(ruleGroup);
            _applicationService.SelectedRuleGroup = ruleGroup;
            _ruleGroupResponse = ruleGroup;

            OnPropertyChanged(nameof(IsCreating));
        }

        /// <summary>
        /// Uses Guid.Empty as the container id when no controller is selected.
        /// </summary>
        private async Task<Guid> createRuleGroup()
        {
            var ruleGroup = new RuleGroup
            {
                ContainerId = _applicationService.SelectedControllerId ?? Guid.Empty,
                Name = Name
            };

            var responseRuleGroup = await _cloudApiClient.PostRuleGroup(ruleGroup);

            return responseRuleGroup.Id;
        }

        private async Task deleteRuleGroup()
        {
            if (IsSaving || IsProcessing)
                return;

            // Deleting the last remaining rule group is refused with an alert before any
            // confirmation is asked.
            if (_applicationService.SelectedController.RuleGroups.Count == 1)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.CantDeleteOnlyRuleGroup);
                return;
            }

            if (_ruleGroupResponse.IsActive)
            {
                if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDeleteActiveRuleGroup))
                    return;
            }
            else if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDeleteRuleGroup))
                return;

            IsProcessing = true;

            try
            {
                await _cloudApiClient.DeleteRuleGroup(_ruleGroupResponse.Id);

                var ruleGroups = _applicationService.SelectedController.RuleGroups;
                ruleGroups.Remove(ruleGroups.FirstOrDefault(g => g.Id == _ruleGroupResponse.Id));

                // Only deleting an active group triggers a configuration update for the selected
                // controller's device ids.
                if (_ruleGroupResponse.IsActive)
                {
                    var ids = _applicationService.SelectedController.GetDeviceIds();
                    await _rulesUpdateService.UpdateControllerConfig(ids);
                }
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                IsProcessing = false;
                return;
            }

            MessagingCenter.Send(this, "RuleGroupsUpdated");

            await _navigation.PopAsync();
        }

        private async Task duplicateRuleGroup()
        {
            if (IsSaving || IsProcessing)
                return;

            if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDuplicateRuleGroup))
                return;

            IsSaving = true;

            RuleGroupResponse ruleGroup;
            Container container;

            try
            {
                // If either the duplication or the container reload throws, the controller's
                // collections are left as they were.
                ruleGroup = await _cloudApiClient.PostRuleGroupDuplication(new RuleGroupDuplication { SourceRuleGroupId = _ruleGroupResponse.Id });

                container = await _cloudApiClient.GetContainer(_applicationService.SelectedControllerId ?? Guid.Empty);
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                IsSaving = false;
                return;
            }

            // Replacing all five collections from the reloaded container brings in the duplicate
            // along with anything else the server changed.
            _applicationService.SelectedController.Modules = container.Modules;
            _applicationService.SelectedController.RuleGroups = container.RuleGroups;
            _applicationService.SelectedController.Schedules = container.Schedules;
            _applicationService.SelectedController.SensorTriggers = container.SensorTriggers;
            _applicationService.SelectedController.Timers = container.Timers;

            // Swaps the current page for the copy's details: the stack [list, details A] becomes
            // [list, copy, details A] after the insert, then [list, copy] after the pop.
            _navigation.InsertPageBefore(new RuleGroupDetailsPage(container.RuleGroups.SingleOrDefault(g => g.Id == ruleGroup.Id)), _navigation.NavigationStack.Last());
            await _navigation.PopAsync();
        }

        private async Task saveRuleGroup()
        {
            if (IsSaving || IsProcessing)
                return;

            IsSaving = true;


            try
            {
                // After the creating branch has run, _ruleGroupResponse is set, so the next save
                // takes the update branch with the new Id.
                if (_ruleGroupResponse == null)
                {
                    var id = await createRuleGroup();
                    addRuleGroupToSelectedController(id);
                }
                else
                {
                    // IsActive and RuleGroupFolderId are copied from the current group so the put
                    // changes only the name.
                    var ruleGroup = new RuleGroup
                    {
                        ContainerId = _applicationService?.SelectedControllerId ?? Guid.Empty,
                        Name = Name,
                        IsActive = _ruleGroupResponse.IsActive,
                        RuleGroupFolderId = _ruleGroupResponse.RuleGroupFolderId
                    };

                    await _cloudApiClient.PutRuleGroup(_ruleGroupResponse.Id, ruleGroup);

                    // Renames the matching entry in the controller's list, falling back to the
                    // current object when no entry has this Id, so views that read that list show
                    // the new name without a reload.
                    _ruleGroupResponse = _applicationService.SelectedController.RuleGroups.FirstOrDefault(g => g.Id == _ruleGroupResponse.Id) ?? _ruleGroupResponse;
                    _ruleGroupResponse.Name = Name;
                }
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                IsSaving = false;
                return;
            }

            // Sent only on success; every failure above returns before reaching it.
            MessagingCenter.Send(this, "RuleGroupsUpdated");
            IsSaving = false;
        }
    }
}
