/*
 * Groups controllers under an optional organization or customer; SortId gives each group's
 * position, and Containers lists its members.
 */
namespace Elnorex.Models.Operational
{
  using System.Collections.Generic;

  public class ControllerGroup : ApiEntity
  {
    public int? OrganizationId { get; set; }
    public int? CustomerId { get; set; }
    public string Name { get; set; }
    public int SortId { get; set; }

    // Navigation properties
    public virtual ICollection<Container> Containers { get; set; }
    public virtual Customer Customer { get; set; }
    public virtual Organization Organization { get; set; }
  }
}
