/*
 * Minimal device shape that DeviceResponse extends: identity, name, ParticleDevice, type and
 * optional cost figures.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class DeviceSlimResponse
  {
    [Required]
    public Guid? Guid { get; set; }

    /// <summary>
    /// StringLength caps Name at 100 characters, and Required also rejects empty or whitespace-only
    /// names.
    /// </summary>
    [Required]
    [StringLength(100)]
    public string Name { get; set; }

    [Required]
    public Operational.ParticleDevice ParticleDevice { get; set; }

    [Required]
    public DeviceType DeviceType { get; set; }

    /// <summary>
    /// nullable during db migration
    /// </summary>
    public decimal? Wattage { get; set; }

    public decimal? NutrientCostPerGallon { get; set; }
  }
}
