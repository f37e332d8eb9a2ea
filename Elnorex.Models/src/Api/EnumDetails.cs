using System;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// One value of an enum as a picker shows it: its number, name, description and sort position.
    /// </summary>
    public class EnumDetails
    {
        public EnumDetails(Int32 id, String name, String description, Int32 sortId = 0)
        {
            Id = id;
            Name = name;
            Description = description;
            SortId = sortId;
        }

        public EnumDetails(SoilECType soilECType)
            : this((Int32)soilECType, soilECType.ToString(), soilECType.ToDescription(), soilECType.GetSortId())
        {
        }

        public EnumDetails(SensorType sensorType)
            : this((Int32)sensorType, sensorType.ToString(), sensorType.ToDescription(), sensorType.GetSortId())
        {
        }

        public Int32 Id { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public Int32 SortId { get; set; }
    }
}
