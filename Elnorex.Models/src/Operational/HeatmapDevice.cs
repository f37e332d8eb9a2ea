namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A device placed on a heatmap group: its position and the size of its marker.
    /// </summary>
    public class HeatmapDevice : ApiEntity
    {
        public decimal LocationX { get; set; }

        public decimal LocationY { get; set; }

        public decimal Size { get; set; }

        public virtual HeatmapGroup HeatmapGroup { get; set; }

        public virtual Device Device { get; set; }
    }
}
