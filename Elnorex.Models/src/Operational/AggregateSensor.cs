namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Links a sensor of an aggregate module to one of the sensors it aggregates (AggregateFromSensor).
    /// </summary>
    public class AggregateSensor : ApiEntity
    {
        public virtual Sensor Sensor { get; set; }

        public virtual Sensor AggregateFromSensor { get; set; }
    }
}
