/*
 * Lists organization names for a picker and turns a picked name into the application service's
 * selected organization id. A name resolves to the first organization with that name, and a name
 * that matches none clears the id. The message is sent only when the id actually changes.
 */
using System.Linq;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
	public class OrganizationSelectorViewModel : BaseViewModel
	{
		public string[] Organizations { get; private set; }
		private string _selectedOrganization;
		private IApplicationService _applicationService;

		public string SelectedOrganization
		{
			get { return _selectedOrganization; }
			set
			{
				if (_selectedOrganization != value)
				{
					_selectedOrganization = value;
					OnPropertyChanged(nameof(SelectedOrganization));

					var selectedOrgItem = _applicationService.Organizations?.FirstOrDefault(org => org.Name == _selectedOrganization);
					var currentOrgId = _applicationService.SelectedOrganizationId;
					var selectedOrgId = selectedOrgItem?.Id;

					if (currentOrgId != selectedOrgId)
					{
						_applicationService.SelectedOrganizationId = selectedOrgItem?.Id;
						_applicationService.SendMessage(this, "SelectedOrganizationChanged");
					}
				}
			}
		}

		public OrganizationSelectorViewModel(IApplicationService applicationService)
		{
			_applicationService = applicationService;

			var organizations = _applicationService.Organizations;
			Organizations = organizations?.Select(o => o.Name).ToArray();

			var selectedOrgId = _applicationService.SelectedOrganizationId;

			if (organizations != null && selectedOrgId != null)
			{
				// Goes through the property setter; with unique names the resolved id equals the
				// stored one, so no change message is sent here.
				SelectedOrganization = organizations.FirstOrDefault(org => org.Id == selectedOrgId.Value)?.Name;
			}
		}
	}
}
