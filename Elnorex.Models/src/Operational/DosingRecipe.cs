using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A controller's nutrient recipe: the parts (a dosing device and its mL per gallon) mixed to reach a target TDS and pH.
    /// </summary>
    public class DosingRecipe : ApiEntity
    {
        public DosingRecipe()
        {
            DosingRecipeParts = new List<DosingRecipePart>();
        }

        public int ContainerId { get; set; }

        public string Name { get; set; }

        public decimal? TargetTds { get; set; }

        public decimal? targetPh { get; set; }

        public decimal? ScaleFactor { get; set; }

        public virtual Container Container { get; set; }

        public virtual ICollection<DosingRecipePart> DosingRecipeParts { get; set; }
    }
}
