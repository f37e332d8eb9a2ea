/*
 * Defines the notification search request with its paging, filter arrays and unit-of-measure
 * choices. It also defines the response that lists filter options for rooms, notification types
 * and statuses, and a summary linking a notification to customers by id and user name. The
 * request's units default to Fahrenheit, parts per million, millibars and lux. The response fills
 * its fixed type and status options in its constructor. Those two dictionaries have private
 * setters, so callers can read and add to them but cannot swap them for other instances.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api.v2
{
    public class NotificationSearchRequest
    {
        public NotificationSearchRequest()
        {
            TempUnitOfMeasure = UnitOfMeasure.Fahrenheit;
            TdsUnitOfMeasure = UnitOfMeasure.PartsPerMillion;
            VpdUnitOfMeasure = UnitOfMeasure.Millibars;
            LightLevelUnitOfMeasure = UnitOfMeasure.Lux;
        }
        public bool Seen { get; set; }
        public UnitOfMeasure TempUnitOfMeasure { get; set; }
        public UnitOfMeasure TdsUnitOfMeasure { get; set; }
        public UnitOfMeasure VpdUnitOfMeasure { get; set; }
        public UnitOfMeasure LightLevelUnitOfMeasure { get; set; }

        /// <summary>
        /// Page and Limit have no defaults here, so both are 0 unless the caller sets them. The
        /// filter arrays, Status and OrgId likewise stay null until assigned.
        /// </summary>
        public int Page { get; set; }
        public int Limit { get; set; }
        public Guid[] ControllerId { get; set; }
        public NotificationType[] NotificationType { get; set; }
        public IEnumerable<string> Status { get; set; }
        public Guid[] Guids { get; set; }
        public Guid? OrgId { get; set; }
    }
    public class NotificationSearchResponse
    {
        public NotificationSearchResponse()
        {
            // Each option maps a display label to a value. Status maps labels to lowercase
            // strings, and NotificationType maps labels to the enum's integer value, so the
            // options follow the enum's numbering. Rooms starts empty for callers to fill. Because
            // Dictionary.Add throws on a repeated key, each label here must stay distinct.
            Rooms = new Dictionary<string, Guid>();
            NotificationType = new Dictionary<string, int>();
            Status = new Dictionary<string, string>();
            Status.Add("Active", "active");
            Status.Add("Resolved", "resolved");
            NotificationType.Add("Sensor Alert", (int)Models.Operational.NotificationType.SensorAlert);
            NotificationType.Add("Module Alert", (int)Models.Operational.NotificationType.ModuleAlert);
            NotificationType.Add("Particle Event", (int)Models.Operational.NotificationType.ParticleEvent);
            NotificationType.Add("User Task Created", (int)Models.Operational.NotificationType.UserTaskCreated);
            NotificationType.Add("User Task Expired", (int)Models.Operational.NotificationType.UserTaskExpired);
            NotificationType.Add("Crop Steering Program Suggestion", (int)Models.Operational.NotificationType.CropSteeringProgramSuggestion);
            NotificationType.Add("Crop Steering Program Alert", (int)Models.Operational.NotificationType.CropSteeringProgramAlert);
        }
        public Dictionary<string, Guid> Rooms { get; set; }
        public Dictionary<string, int> NotificationType { get; private set; }
        public Dictionary<string, string> Status { get; private set; }
    }

    public class NotificationSummaryCollection
    {
        public NotificationSummaryCollection() { }
        public Guid NotificationGuid { get; set; }
        public NotificationType NotificationType { get; set; }
        public Guid OrganizationGuid { get; set; }
        public ICollection<NotificationSummary> CustomerMetadata { get; set; }
    }
    public class NotificationSummary
    {
        public Guid CustomerGuid { get; set; }
        public string UserName { get; set; }
    }
}
