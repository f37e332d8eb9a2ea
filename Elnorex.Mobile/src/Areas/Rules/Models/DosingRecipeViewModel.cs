/*
 * Wraps a dosing recipe response so that pickers display it by its name through ToString.
 */
using Elnorex.Models.Api;

namespace Elnorex.Mobile.Areas.Rules.Models
{
    class DosingRecipeViewModel
    {
        public DosingRecipeResponse DosingRecipe { get; set; }

        public override string ToString()
        {
            return DosingRecipe.Name;
        }
    }
}
