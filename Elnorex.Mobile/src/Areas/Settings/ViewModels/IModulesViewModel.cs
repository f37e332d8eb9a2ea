/*
 * Contracts for a modules list view model with one selected module, and for the module items it
 * holds.
 */
using System.Threading.Tasks;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    public interface IModulesViewModel
    {
        IModuleViewModel SelectedModule { get; set; }
        Task AddModule();

        void RefreshModules();
    }

    public interface IModuleViewModel
    {
        ModuleResponse Module { get; }
        bool IsSelected { get; set; }
    }
}
