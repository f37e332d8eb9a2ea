namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A sensor placed on a heatmap group: the rectangle (X0, Y0)-(X1, Y1) its reading colours.
    /// </summary>
    public class HeatmapSensor : ApiEntity
    {
        public decimal LocationX0 { get; set; }

        public decimal LocationY0 { get; set; }

        public decimal LocationX1 { get; set; }

        public decimal LocationY1 { get; set; }

        public virtual HeatmapGroup HeatmapGroup { get; set; }

        public virtual Sensor Sensor { get; set; }
    }
}
