namespace Elnorex.Models.Operational
{
    /// <summary>
    /// One part of a dosing recipe: the dosing device and the milliliters per gallon it adds.
    /// </summary>
    public class DosingRecipePart : Entity
    {
        public int DeviceId { get; set; }

        public decimal MillilitersPerGallon { get; set; }

        public bool ExcludeFromScale { get; set; }

        public decimal? NutrientCostPerGallon { get; set; }

        public virtual DosingRecipe DosingRecipe { get; set; }

        public virtual Device Device { get; set; }
    }
}
