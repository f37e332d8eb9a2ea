/*
 * Gathers a room's sensors and devices, together with those of its direct child rooms, into two
 * lists, then removes duplicates. Only one level of children is read, so grandchildren's
 * components are not included.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Api
{
    public class RoomComponentCollection
    {
        public RoomComponentCollection(Room room)
        {
            Name = room.Name;
            Guid = room.Guid;
            // The room's own Sensors and Devices are enumerated without a null check, so the room
            // must supply both collections. A child's collections may be null and are then
            // skipped.
            Sensors = room.Sensors.ToList();
            Devices = room.Devices.ToList();

            if (room.ChildRooms != null)
            {
                foreach (var child in room.ChildRooms)
                {
                    if (child.Sensors != null)
                    {
                        Sensors.AddRange(child.Sensors.ToList());
                    }

                    if (child.Devices != null)
                    {
                        Devices.AddRange(child.Devices.ToList());
                    }
                }
            }

            if (Sensors.Count > 0)
            {
                // Distinct uses the entity types' default equality, so an item listed under both
                // parent and child appears once. The Count check only skips the call on empty
                // lists.
                Sensors = Sensors.Distinct().ToList();
            }

            if (Devices.Count > 0)
            {
                Devices = Devices.Distinct().ToList();
            }
        }

        public String Name { get; set; }
        public Guid Guid { get; set; }
        public List<Operational.Sensor> Sensors { get; set; }
        public List<Operational.Device> Devices { get; set; }
    }
}
