/*
 * Request model for a controller's dosing recipe, with its optional targets and scale factor and
 * its device parts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
  public class DosingRecipe
  {
    [Required]
    public Guid ControllerId { get; set; }

    [Required]
    public string Name { get; set; }

    public decimal? TargetTds { get; set; }

    /// <summary>
    /// A null ScaleFactor passes, while a value such as 150 fails the 0 to 100 check.
    /// </summary>
    [Range(0d, 100d)]
    public decimal? ScaleFactor { get; set; }

    public decimal? targetPh { get; set; }

    [Required]
    public ICollection<DosingRecipePart> Parts { get; set; }
  }
}
