using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    public class Module : ApiEntity
    {
        public Module()
        {
            Devices = new List<Device>();
            Sensors = new List<Sensor>();
            LinkedModules = new List<Module>();
            ChildAggregateModules = new List<Module>();
        }

        public int ContainerId { get; set; }

        public int ProductInventoryId { get; set; }

        public string Name { get; set; }

        public string SerialNumber { get; set; }

        public ProductType ProductType { get; set; }

        public string VendorProductName { get; set; }

        public byte? ExpansionIndex { get; set; }

        public int SortId { get; set; }

        public bool IsHidden { get; set; }

        public bool IsAggregate { get; set; }

        public bool EnableOfflineAlerts { get; set; }

        public bool SupportsOfflineAlerts { get; set; }

        public GrowMedium GrowMedium { get; set; }

        public SoilECType SoilECType { get; set; }

        public PumpType PumpType { get; set; }

        public LightMakeModel LightMakeModel { get; set; }

        public short? FlowRatePulsesPerGallon { get; set; }

        public int DisplayUnitId { get; set; }

        public bool IsNutrientModule => ProductType.IsNutrientModule();

        /// <summary>
        /// The product type of the controller this module is attached to.
        /// </summary>
        public ProductType? ControllerProductType => Container?.Product?.ProductType;

        public virtual Container Container { get; set; }

        public virtual ProductInventory ProductInventory { get; set; }

        public virtual ModuleGroup ModuleGroup { get; set; }

        public virtual MotorControl MotorControl { get; set; }

        public virtual BacnetGateway BacnetGateway { get; set; }

        public virtual Module AggregateModule { get; set; }

        public virtual ICollection<Module> ChildAggregateModules { get; set; }

        public virtual ICollection<Module> LinkedModules { get; set; }

        public virtual Sensor ThermostatSourceSensor { get; set; }

        public virtual ICollection<Device> Devices { get; set; }

        public virtual ICollection<Sensor> Sensors { get; set; }

        /// <summary>
        /// True if this module can be a child of the given aggregate module: it is no aggregate itself, its product
        /// allows aggregation, and the aggregate has the product type that aggregates of this module's type take.
        /// </summary>
        public bool CanAggregateTo(Module aggregateModule)
        {
            return !IsAggregate
                && ProductType.AllowsAggregation(VendorProductName)
                && ProductType.GetAggregateProductType() == aggregateModule.ProductType;
        }
    }
}
