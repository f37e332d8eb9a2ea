/*
 * A named call with an argument for a controller; only ProcessTimestamp is nullable, unlike
 * CreateTimestamp.
 */
namespace Elnorex.Models.Operational
{
  using System;

  public class ControllerFunctionCall : IEntity<int>
  {
    public int Id { get; set; }
    public int ContainerId { get; set; }
    public string Name { get; set; }
    public string Argument { get; set; }
    public DateTime CreateTimestamp { get; set; }
    public DateTime? ProcessTimestamp { get; set; }

    // Navigation properties
    public virtual Container Container { get; set; }
  }
}
