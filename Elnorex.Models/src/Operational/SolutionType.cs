/*
 * Solution kinds numbered 0 to 3, with the nonzero members naming a nutrient or one of two pH
 * adjusters.
 */
namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Solution Types available for <see cref="Elnorex.Models.Operational.FeedRecipe" />s, Fertilizer <see cref="Elnorex.Models.Operational.SolutionTank" />s and Resolution <see cref="Elnorex.Models.Operational.SingleFeedRecipeModuleMap" />s. 
    /// </summary>
    public enum SolutionType
    {
        /// <summary>
        /// None = 0 is what an unset field holds.
        /// </summary>
        None = 0,
        Nutrient = 1,
        PhUp = 2,
        PhDown  = 3
    }
}
