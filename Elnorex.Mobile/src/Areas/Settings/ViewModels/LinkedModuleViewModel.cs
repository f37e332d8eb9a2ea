/*
 * Represents one serial number linked to a module and lets the user delete that link after a
 * confirmation prompt. The deletion is wrapped in "LinkedModulesUpdating" messages: true before
 * the service call and false after it. ModuleDetailsViewModel subscribes to these messages; it
 * turns true into its busy flag and false into a rebuild of its linked-module list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.Settings.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
	[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated by Ioc Container")]
	internal class LinkedModuleViewModel : BaseViewModel
	{
		private readonly ModuleResponse _linkedToModule;
		private readonly IApplicationService _applicationService;
		private readonly IModulesService _modulesService;
		private readonly IAlertHandler _alertHandler;

		public string SerialNumber { get; }
		public AsyncCommand DeleteCommand { get; }

		public LinkedModuleViewModel(ModuleResponse linkedToModule, string serialNumber, IApplicationService applicationService, IModulesService modulesService, IAlertHandler alertHandler)
		{
			_linkedToModule = linkedToModule;
			_applicationService = applicationService;
			_modulesService = modulesService;
			_alertHandler = alertHandler;
			SerialNumber = serialNumber;
			DeleteCommand = new AsyncCommand(delete);
		}

		/// <summary>
		/// If the user declines the prompt, the method returns before any message is sent, so the
		/// details screen never enters its busy state.
		/// </summary>
		private async Task delete()
		{
			if (!await _alertHandler.Confirm(DialogPrompts.ConfirmDelete))
			{
				return;
			}

			_applicationService.SendMessage<LinkedModuleViewModel, bool>(this, "LinkedModulesUpdating", true);
			// The device id is looked up from the linked-to module's container and passed to the
			// service with the module and the serial number.
			var deviceId = _applicationService.SelectedController.GetControllerDeviceId(_linkedToModule.ContainerGuid);
			await _modulesService.DeleteLinkedModule(_linkedToModule, SerialNumber, deviceId);
			_applicationService.SendMessage<LinkedModuleViewModel, bool>(this, "LinkedModulesUpdating", false);
		}
	}
}
