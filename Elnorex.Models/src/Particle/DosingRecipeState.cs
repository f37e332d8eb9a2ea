namespace Elnorex.Models.Particle
{
    /// <summary>
    /// A dosing recipe the controller reports as active (its database id), in the controller's wire format.
    /// </summary>
    public class DosingRecipeState
    {
        public int id { get; set; }
    }
}
