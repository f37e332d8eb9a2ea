/*
 * Pairs an id and name with an optional last-recorded time; Generate builds one and stores its
 * lastReported argument in LastRecorded.
 */
using System;

namespace Elnorex.Models.Api
{
    public class InstanceDetails
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime? LastRecorded { get; set; }
        public static InstanceDetails Generate(Guid id, string name, DateTime? lastReported)
        {
            return new InstanceDetails
            {
                Id = id,
                Name = name,
                LastRecorded = lastReported
            };
        }
    }
}
