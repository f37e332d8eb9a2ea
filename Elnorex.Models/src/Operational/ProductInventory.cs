/*
 * Records one physical unit of a product held by a retailer: identifiers, network credentials,
 * factory calibration values, and links to a parent unit, child units, a linked module and its own
 * modules. Barcode is computed from SerialNumber and PhotonSsid on each read.
 * SetWirelessModuleDefaults writes the wireless module limit and permission flags from a product
 * type, and each case writes only some of them.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Represents specific products in a retailer's inventory
    /// </summary>
    public class ProductInventory : Entity
    {
        /// <summary>
        /// Only Modules starts as an empty list here, so modules can be added at once;
        /// ChildProductInventories is not set and stays null until assigned.
        /// </summary>
        public ProductInventory()
        {
            this.Modules = new List<Module>();
        }

        public int ProductId { get; set; }
        public string SerialNumber { get; set; }
        public string PhotonSsid { get; set; }
        public string AzureEdgeDeviceId { get; set; }
        public string Hostname { get; set; }
        public string Password { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// Each calibration value is nullable, so a unit may carry any subset; ambient temperature
        /// and humidity have only intercepts, and soil moisture has two slopes.
        /// </summary>
        public float? FactoryPhSlope { get; set; }
        public float? FactoryPhIntercept { get; set; }
        public float? FactoryTdsSlope { get; set; }
        public float? FactoryTdsIntercept { get; set; }
        public float? FactoryAmbientTempIntercept { get; set; }
        public float? FactoryAmbientHumidityIntercept { get; set; }
        public float? FactoryCo2Slope { get; set; }
        public float? FactoryCo2Intercept { get; set; }
        public float? FactorySoilMoistureSlope1 { get; set; }
        public float? FactorySoilMoistureSlope2 { get; set; }
        public float? FactorySoilMoistureIntercept { get; set; }
        public string RetailerId { get; set; }
        public int? ParentProductInventoryId { get; set; }
        public int? LinkedToModuleId { get; set; }
        /// <summary>
        /// Nullable, and SetWirelessModuleDefaults assigns it only for Ec1,
        /// PrecisionIrrigationController and LightingControllerIluminar.
        /// </summary>
        public int? MaxWirelessModuleQty { get; set; }
        public bool AllowWirelessSensorModules { get; set; }
        public bool AllowWirelessDeviceModules { get; set; }
        public int? DefaultExpansionIndex { get; set; }

        public ProductSubtype ProductSubtype { get; set; }

        /// <summary>
        /// With a non-blank PhotonSsid the result is the first 8 characters of SerialNumber, a
        /// dash, then the SSID: serial "ABCD1234XYZ" with SSID "P42" gives "ABCD1234-P42".
        /// Otherwise SerialNumber is returned as is. With an SSID set, a serial shorter than 8
        /// characters makes Substring throw, and a null serial throws.
        /// </summary>
        public string Barcode => !string.IsNullOrWhiteSpace(this.PhotonSsid) ? this.SerialNumber.Substring(0, 8) + "-" + this.PhotonSsid : this.SerialNumber;

        /// <summary>
        /// Fields a case does not name keep their earlier values, so calling this on a unit that
        /// already has settings can leave a mix of old and new values.
        /// </summary>
        public void SetWirelessModuleDefaults(ProductType productType, bool isQuest = false)
        {
            switch (productType)
            {
                case ProductType.Ec1:
                    // isQuest is read only for Ec1. With it, only the limit is set to 6 and both
                    // Allow flags are left untouched. Without it, the limit is 12, sensor modules
                    // are allowed and device modules are not.
                    if (isQuest)
                    {
                        this.MaxWirelessModuleQty = 6;
                        break;
                    }
                    this.MaxWirelessModuleQty = 12;
                    this.AllowWirelessSensorModules = true;
                    this.AllowWirelessDeviceModules = false;
                    break;

                case ProductType.GrowlinkCore:
                case ProductType.DraginoGateway:
                    this.AllowWirelessSensorModules = true;
                    this.AllowWirelessDeviceModules = false;
                    break;

                // These controllers disallow both kinds of wireless module, and their limit is
                // left unchanged.
                case ProductType.NutrientController:
                case ProductType.NutrientControllerWithMultiSwitch:
                case ProductType.NutrientControllerWithTwoStageFloat:
                case ProductType.IrrigationController:
                case ProductType.IrrigationControllerEc5:
                case ProductType.IrrigationControllerGs3:
                case ProductType.IrrigationControllerTeros12:
                case ProductType.NutrientController006:
                case ProductType.IrrigationControllerTeros10:
                case ProductType.NutrientController008:
                case ProductType.BatchTankController001:
                case ProductType.BatchTankControllerAsModule001:
                    this.AllowWirelessSensorModules = false;
                    this.AllowWirelessDeviceModules = false;
                    break;

                case ProductType.PrecisionIrrigationController:
                    this.AllowWirelessSensorModules = true;
                    this.AllowWirelessDeviceModules = false;
                    this.MaxWirelessModuleQty = 2;
                    break;

                // Only the limit changes; both Allow flags keep whatever they held before.
                case ProductType.LightingControllerIluminar:
                    this.MaxWirelessModuleQty = 6;
                    break;

                // Every other type allows both sensor and device modules and leaves
                // MaxWirelessModuleQty as it was.
                default:
                    this.AllowWirelessSensorModules = true;
                    this.AllowWirelessDeviceModules = true;
                    break;
            }
        }

        #region Navigation Properties

        public virtual Product Product { get; set; }
        public virtual ProductInventory ParentProductInventory { get; set; }
        public virtual ICollection<ProductInventory> ChildProductInventories { get; set; }
        public virtual ICollection<Module> Modules { get; set; }
        public virtual Module LinkedToModule { get; set; }

        #endregion
    }
}
