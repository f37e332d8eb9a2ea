/*
 * Message body carrying one optional sensor Guid, which may be null.
 */
using Elnorex.Models.Json;
using System;

namespace Elnorex.Models.Json
{
  public class CacheUpdateMessage
  {
    public Guid? SensorId { get; set; }
  }
}
