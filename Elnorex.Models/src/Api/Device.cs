using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class Device
  {
    [Required]
    public Guid ModuleId { get; set; }

    [Required]
    public Operational.ParticleDevice ParticleDevice { get; set; }

    [Required]
    public DeviceType DeviceType { get; set; }

    [Required]
    [StringLength(100)]
    public string Name { get; set; }

    [Range(0, 100)]
    public decimal? MaxGallonsPerHour { get; set; }

    // if this is a h-e anderson pump, which head option is physically installed
    public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }

    [Range(1, 10)]
    public byte? HeAndersonDialPosition { get; set; }

    public bool? IsShared { get; set; }

    public SolutionType SolutionType { get; set; }

    /// <summary>
    /// device wattage (per hour)
    /// </summary>
    public decimal? Wattage { get; set; }

    /// <summary>
    /// average cost to dose one gallon of nutrient across all parts in the recipe
    /// was calculated at time of config
    /// </summary>
    public decimal? NutrientCostPerGallon { get; set; }

    [Range(0, 10)]
    public decimal? MinimumLightingVoltage { get; set; }

    [Range(0, 10)]
    public decimal? InactiveLightingVoltage { get; set; }

    public int? SortId { get; set; }
  }
}
