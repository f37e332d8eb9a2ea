/*
 * Stored dosing recipe as returned: a Guid Id plus an integer DatabaseId, a non-null ScaleFactor,
 * the controller device id as a string, and its parts.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
  public class DosingRecipeResponse
  {
    public Guid Id { get; set; }
    public int DatabaseId { get; set; }
    public string Name { get; set; }
    public decimal? TargetTds { get; set; }
    public decimal? TargetPh { get; set; }
    public decimal ScaleFactor { get; set; }

    public string ControllerDeviceId { get; set; }

    public ICollection<DosingRecipePartResponse> Parts { get; set; }

    /// <summary>
    /// Returns Name unchanged, so a recipe with no name shows as null.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }
}
