/*
 * Holds the lookup tables a blueprint search offers: names mapped to room and template ids, state
 * names mapped to byte codes, and template filters mapped to text flags. The constructor fills
 * State and IsTemplate with fixed entries. It leaves Rooms and Templates empty for the caller to
 * fill.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class BlueprintSearchResponse
    {
        public BlueprintSearchResponse()
        {
            Rooms = new Dictionary<String, Guid>();
            Templates = new Dictionary<String, Guid>();
            State = new Dictionary<String, Byte>();
            State.Add("Template", (Byte)0);
            State.Add("Setup", (Byte)1);
            State.Add("Active", (Byte)2);
            State.Add("Historical", (Byte)4);

            IsTemplate = new Dictionary<string, string>();
            IsTemplate.Add("Runs", "false");
            IsTemplate.Add("Templates", "true");
        }
        public Dictionary<String, Guid> Rooms { get; set; }
        public Dictionary<String, Byte> State { get; set; }
        public Dictionary<String, String> IsTemplate { get; set; }
        public Dictionary<String, Guid> Templates { get; set; }
    }
}
