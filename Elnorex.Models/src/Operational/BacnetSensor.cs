/*
 * Entity pairing a BACnet object name, labelled "BACnet Object", with a flag for change-of-value
 * subscription support and its related Sensor records.
 */
namespace Elnorex.Models.Operational
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class BacnetSensor : Entity
    {
        [Display(Name = "BACnet Object")]
        public string Name { get; set; }

        public bool SupportsCovSubscription { get; set; }

        public virtual ICollection<Sensor> Sensors { get; set; }
    }
}
