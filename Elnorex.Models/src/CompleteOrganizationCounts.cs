/*
 * Plain data holder of integer tallies for one organization, such as users, rooms, controllers,
 * modules and sensor points, with no logic of its own; every count is zero until set.
 */
namespace Elnorex.Models
{
    using System.ComponentModel;

    public class CompleteOrganizationCounts
    {
        public int Users { get; set; }

        public int Rooms { get; set; }

        /// <summary>
        /// DisplayName supplies the label shown by consumers that read DisplayNameAttribute;
        /// properties without it fall back to their own name.
        /// </summary>
        [DisplayName("Copilot Programs")]
        public int CopilotPrograms { get; set; }

        public int Controllers { get; set; }

        [DisplayName("Panel Controllers")]
        public int PanelControllers { get; set; }

        [DisplayName("Irrigation Controllers")]
        public int IrrigationControllers { get; set; }

        public int Modules { get; set; }

        [DisplayName("Substrate Modules")]
        public int SubstrateModules { get; set; }

        [DisplayName("ESM-1s")]
        public int ESM { get; set; }

        [DisplayName("ESM-2s")]
        public int ESM2 { get; set; }

        [DisplayName("ESM-3s")]
        public int ESM3 { get; set; }

        [DisplayName("Substrate Probes")]
        public int SubstrateProbes { get; set; }

        [DisplayName("Add'l Modules")]
        public int AdditionalModules { get; set; }

        [DisplayName("BACnet Sensors (excl. ESM-2)")]
        public int BacnetSensors { get; set; }

        /// <summary>
        /// The label and the property name differ here, so code that binds by name must use
        /// PricingPoints, not the displayed text.
        /// </summary>
        [DisplayName("Legacy Points (v1)")]
        public int PricingPoints { get; set; }

        [DisplayName("Active Points (v2/v3)")]
        public int ActivePoints { get; set; }

        [DisplayName("Configured Sensors (v4/v5)")]
        public int ConfiguredSensors { get; set; }
    }
}
