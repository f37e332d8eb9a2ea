/*
 * Request models for saving a dashboard and the items placed on it. [Required] marks the fields
 * that model validation checks.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class Dashboard
    {
        public Guid? OrganizationId { get; set; }

        public Guid? ContainerId { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public int ChartDuration { get; set; }

        /// <summary>
        /// Items has no [Required] mark, so a dashboard may arrive with a null or empty item list.
        /// </summary>
        public DashboardItem[] Items { get; set; }
    }

    public class DashboardItem
    {
        [Required]
        public Guid DashboardId { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public int X { get; set; }

        [Required]
        public int Y { get; set; }

        /// <summary>
        /// W and H are nullable, so an item may leave out its size, while X, Y and Layer are
        /// required.
        /// </summary>
        public int? W { get; set; }

        public int? H { get; set; }

        [Required]
        public int Layer { get; set; }

        public Guid? SensorId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? TaskId { get; set; }

        public string CustomName { get; set; }

        /// <summary>
        /// Options is typed as object, so it accepts any value, and the class does not check its
        /// structure.
        /// </summary>
        public Object Options { get; set; }
    }
}
