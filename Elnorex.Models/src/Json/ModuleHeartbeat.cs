/*
 * Records when a module, identified by Guid, was last seen.
 */
using System;

namespace Elnorex.Models.Json
{
  public class ModuleHeartbeat
  {
    public Guid ModuleId { get; set; }
    public DateTime LastSeenTimestamp { get; set; }
  }
}
