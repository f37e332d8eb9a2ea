/*
 * Records one field change on an entity: the old and new values as strings, who made it, from
 * which IP address, and when.
 */
using System;

namespace Elnorex.Models.Api
{
  public class EntityUpdateResponse
  {
    /// <summary>
    /// Copies each argument into the matching property with no checks, so nulls and any DateTime
    /// kind pass through as given.
    /// </summary>
    public static EntityUpdateResponse Create(string fieldName, string oldValue, string newValue, string userName, string ipAddress,
      DateTime timestamp)
    {
      return new EntityUpdateResponse
               {
                 FieldName = fieldName,
                 OldValue = oldValue,
                 NewValue = newValue,
                 UserName = userName,
                 IpAddress = ipAddress,
                 Timestamp = timestamp,
               };
    }
    public string FieldName { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public string UserName { get; set; }
    public string IpAddress { get; set; }
    public DateTime Timestamp { get; set; }
  }
}
