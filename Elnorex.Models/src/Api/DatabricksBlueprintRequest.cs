/*
 * Asks for blueprints by id, with Slim false unless set.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class DatabricksBlueprintRequest
    {
        public List<Guid> Ids { get; set; }
        public bool Slim { get; set; } = false;
    }
}
