/*
 * Response form of a recipe part; ExcludeFromScale is a plain bool here and reads false when never
 * set.
 */
using System;

namespace Elnorex.Models.Api
{
  public class DosingRecipePartResponse
  {
    public Guid DeviceId { get; set; }
    public decimal MillilitersPerGallon { get; set; }
    public bool ExcludeFromScale { get; set; }
    public decimal? NutrientCostPerGallon { get; set; }
  }
}
