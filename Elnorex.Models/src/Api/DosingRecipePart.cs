/*
 * One recipe part: a device, its milliliters per gallon, an optional exclude-from-scale flag and
 * an optional nutrient cost.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
  public class DosingRecipePart
  {
    [Required]
    public Guid DeviceId { get; set; }

    [Required]
    public decimal MillilitersPerGallon { get; set; }

    public bool? ExcludeFromScale { get; set; }

    public decimal? NutrientCostPerGallon { get; set; }
  }
}
