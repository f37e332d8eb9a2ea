using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A floor plan of an organization on which groups of sensors and devices are placed.
    /// </summary>
    public class Heatmap : ApiEntity
    {
        public string Name { get; set; }

        public virtual Organization Organization { get; set; }

        public virtual ICollection<HeatmapGroup> HeatmapGroups { get; set; }
    }

    /// <summary>
    /// One layer of a heatmap: the sensors of one kind and the devices shown on it, with the reading range of its colour scale.
    /// </summary>
    public class HeatmapGroup : ApiEntity
    {
        public string Name { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        public decimal MinReading { get; set; }

        public decimal MaxReading { get; set; }

        public virtual Heatmap Heatmap { get; set; }

        public virtual ICollection<HeatmapDevice> HeatmapDevices { get; set; }

        public virtual ICollection<HeatmapSensor> HeatmapSensors { get; set; }
    }
}
