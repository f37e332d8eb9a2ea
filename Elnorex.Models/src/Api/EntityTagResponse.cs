/*
 * One text tag attached to a parent entity identified by an integer type and id.
 */
using System;

namespace Elnorex.Models.Api
{
  public class EntityTagResponse
  {
    public Guid Id { get; set; }

    public int ParentEntityType { get; set; }
    public int ParentEntityId { get; set; }

    public string Tag { get; set; }
  }
}
