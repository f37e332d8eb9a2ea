/*
 * Places one element on a Dashboard by grid position, optional size and a Layer number, with
 * optional Guid links to a sensor, device or task. Type and Options are plain strings that nothing
 * here interprets.
 */
using System;

namespace Elnorex.Models.Operational
{
    public class DashboardItem : ApiEntity
    {
        public int DashboardId { get; set; }
        public string Type { get; set; }
        public int XPosition { get; set; }
        public int YPosition { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int Layer { get; set; }
        public Guid? SensorId { get; set; }
        public Guid? DeviceId { get; set; }
        public Guid? TaskId { get; set; }
        public string CustomName { get; set; }
        public string Options { get; set; }

        public virtual Dashboard Dashboard { get; set; }
    }
}
