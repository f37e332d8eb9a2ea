/*
 * Request naming a module group and its container; both fields are required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class ModuleGroup
    {
        [Required]
        public Guid ContainerId { get; set; }

        [Required]
        public string Name { get; set; }
    }
}
