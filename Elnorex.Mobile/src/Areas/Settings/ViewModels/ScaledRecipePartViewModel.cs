/*
 * Plain data holder for one device's share of a scaled recipe: its id and name, a scale factor, an
 * exclude flag and milliliters per gallon.
 */
using System;
using System.Net.Http;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    class ScaledRecipePartViewModel
    {
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public decimal ScaleFactor { get; set; }
        public bool ExcludeFromScale { get; set; }
        public decimal MillilitersPerGallon { get; set; }
    }
}
