/*
 * Lists the serial numbers of the modules registered to a room.
 */
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class RoomEquipmentRegistrationResponse
    {
        public List<string> RegisteredModuleSerialNumbers { get; set; }
    }
}
