/*
 * A named string value at a page index, tied to one controller through ContainerId.
 */
namespace Elnorex.Models.Operational
{
  public class ControllerVariable : Entity
  {
    // Public properties
    public int ContainerId { get; set; }
    public string Name { get; set; }
    public int PageIndex { get; set; }
    public string Value { get; set; }

    // Navigation properties
    public virtual Container Container { get; set; }
  }
}
