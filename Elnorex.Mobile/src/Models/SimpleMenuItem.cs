/*
 * One row of a menu page: its name (also what the menu acts on) and its icon glyph.
 */
namespace Elnorex.Mobile.Models
{
    public class SimpleMenuItem : SelectableView
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public override string ToString() => Name;
    }
}
