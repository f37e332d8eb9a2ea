/*
 * Holds a display name and the cloud ModuleResponse for a motor control entry, on top of
 * BaseViewModel.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Constants;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services;
using Elnorex.Mobile.Views.ContentViews;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Settings.Models
{
    internal class MotorControlViewModel : BaseViewModel
    {
        public string Name { get; set; }
        public Elnorex.Services.CloudApi.Models.ModuleResponse Module { get; set; }
    }
}
