/*
 * Collects a name for a new aggregate module and registers it with the cloud API. The constructor
 * stores the source module, container and vendor identifiers and derives the aggregate product
 * type from the source type. The save command posts a registration built from these and the
 * entered Name, refreshes the selected controller, broadcasts an update message and closes the
 * page. IsSaving is raised for the whole save and reset only when it fails.
 */
using Elnorex.Mobile.Commands;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class CreateAggregateModuleViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;

        private readonly ProductType _sourceProductType;
        private readonly ProductType _aggregateProductType;
        private readonly string _vendorProductName;

        private readonly Guid? _containerGuid;
        private readonly Guid? _moduleGuid;

        private bool _isSaving;

        public string ProductTypeDescription => _aggregateProductType.ToDescription();

        public string Name { get; set; }

        public AsyncCommand SaveCommand { get; }

        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                // Equal values return early, so bindings get no change notification for an
                // assignment that changes nothing.
                if (value == _isSaving) return;

                _isSaving = value;

                OnPropertyChanged(nameof(IsSaving));
            }
        }

        public CreateAggregateModuleViewModel(
            Guid? moduleGuid, Guid? containerGuid, ProductType productType, string vendorProductName,
            IApplicationService applicationService, ICloudApiClient cloudApiClient, INavigation navigation, 
            IAlertHandler alertHandler
            )
        {
            _moduleGuid = moduleGuid;
            _containerGuid = containerGuid;

            _sourceProductType = productType;
            _vendorProductName = vendorProductName;

            // The registration and ProductTypeDescription both use this derived type, not the
            // product type passed in.
            _aggregateProductType = productType.GetAggregateProductType();

            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _navigation = navigation;
            _alertHandler = alertHandler;

            SaveCommand = new AsyncCommand(save);
        }

        private async Task save()
        {
            IsSaving = true;

            var controller = _applicationService.SelectedController;
            // A missing selected controller counts as not a room, so the later controller.Guid
            // read only runs when controller is non-null.
            var isRoom = controller?.IsRoom ?? false;

            var productRegistration = new ProductRegistration
            {
                ContainerId = _containerGuid,
                SourceModuleId = _moduleGuid,
                ProductType = _aggregateProductType,
                Name = Name,
                VendorProductName = _vendorProductName,
                IsAggregate = true,
                RoomId = isRoom ? controller.Guid : (Guid?)null
            };

            // Posting and refreshing share one try. A failure in either shows the error, clears
            // IsSaving so the user can retry, and keeps the page open without sending the update
            // message.
            try
            {
                await _cloudApiClient.PostProductRegistration(productRegistration);
                await _applicationService.RefreshController();
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
                IsSaving = false;
                return;
            }

            // Reached only after both calls succeed; IsSaving stays true here because the page is
            // popped next.
            _applicationService.SendMessage(this, "CurrentControllerUpdated");
            await _navigation.PopAsync();
        }
    }
}
