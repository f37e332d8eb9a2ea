/*
 * Response models for a dashboard and its items. They mirror the request models, add each stored
 * Id, and carry no validation attributes.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class DashboardResponse
    {
        public Guid Id { get; set; }
        public Guid? OrganizationId { get; set; }
        public Guid? ContainerId { get; set; }
        public string Name { get; set; }
        public int ChartDuration { get; set; }

        /// <summary>
        /// Items is an IEnumerable rather than the request's array, and it is null unless filled.
        /// </summary>
        public IEnumerable<DashboardItemResponse> Items { get; set; }
    }

    public class DashboardItemResponse
    {
        public Guid Id { get; set; }
        public Guid DashboardId { get; set; }
        public string Type { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int? W { get; set; }

        public int? H { get; set; }

        public int Layer { get; set; }

        public Guid? SensorId { get; set; }

        public Guid? DeviceId { get; set; }

        public Guid? TaskId { get; set; }

        public string CustomName { get; set; }

        /// <summary>
        /// Options is kept as an untyped object, so its content passes through this class
        /// unchanged.
        /// </summary>
        public object Options { get; set; }
    }
}
