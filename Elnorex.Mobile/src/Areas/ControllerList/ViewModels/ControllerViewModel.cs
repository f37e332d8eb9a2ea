/*
 * Wraps one controller response for the list and flags whether its user name matches the signed-in
 * email address, ignoring case.
 */
using Elnorex.Mobile.Extensions;
using Elnorex.Mobile.Models;
using Elnorex.Models.Api;
using System;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
    internal class ControllerViewModel : SelectableView
    {
        public ControllerResponse Controller { get; set; }
        public bool IsUserController => Controller.UserName.Equals(App.ApplicationService.EmailAddress, StringComparison.OrdinalIgnoreCase);
    }
}
