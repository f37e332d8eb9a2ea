/*
 * Defines blueprint payloads: a template request, a full blueprint response with its setpoint
 * lists, and a request that places a blueprint in a room. Only the constructors hold logic, and
 * they set defaults so that a value left unset keeps a known state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Api.v2;

namespace Elnorex.Models.Api
{
    public class BlueprintTemplateRequest
    {
        public string Name { get; set; }
        public int Ordinal { get; set; }
        public String Description { get; set; }
        public int Rating { get; set; }
        public BlueprintTemplateRequest()
        {
            // Rating starts at -1, so a request that never sets it keeps -1 rather than the int
            // default of 0.
            Rating = -1;
        }
    }

    public class BlueprintTemplateResponse
    {
        public BlueprintTemplateResponse()
        {
            // Every list starts empty, so callers can add setpoints or read Count without a null
            // check, unless a setter later replaces a list with null.
            Alerts = new List<AlertSetpointResponse>();
            Environment = new List<EnvironmentSetpointResponse>();
            Lights = new List<LightSetPointResponse>();
            Irrigation = new List<IrrigationSetpointResponse>();
            UserTasks = new List<UserTaskSetpointResponse>();

            Cultivars = new List<ValueResponse>();
        }

        public Guid Id { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public String State { get; set; }
        public DateTime? StartTimestamp { get; set; }
        public Int32? DurationMinutes { get; set; }
        public DateTime? EndTimestamp { get; set; }
        public bool IsTemplate { get; set; }
        public Guid? BlueprintTemplateId { get; set; }
        public String BlueprintTemplateName { get; set; }

        public List<AlertSetpointResponse> Alerts { get; set; }
        public List<EnvironmentSetpointResponse> Environment { get; set; }
        public List<LightSetPointResponse> Lights { get; set; }
        public List<IrrigationSetpointResponse> Irrigation { get; set; }
        public List<UserTaskSetpointResponse> UserTasks { get; set; }

        public List<ValueResponse> Cultivars { get; set; }
        public Guid? RoomId { get; set; }
        public RoomResponse Room { get; set; }
        
    }

    public class BlueprintRequest
    {
        public Guid Id { get; set; }
        public DateTime? StartTimestamp { get; set; }
        public DateTime? EndTimestamp { get; set; }
        /// <summary>
        /// RoomId and BlueprintTemplateId are not nullable, so an omitted value arrives as
        /// Guid.Empty, not null.
        /// </summary>
        public Guid RoomId { get; set; }
        public Guid BlueprintTemplateId { get; set; }
        public String Name { get; set; }
    }
}
