using System;
using Elnorex.Models.Operational;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    // Use to alert admins of issues with modules
    public class ModuleError
    {
        [Required]
        public Guid ModuleId { get; set; }
        [Required]
        public ModuleErrorFlags ErrorFlags { get; set; }
        [Required]
        public DateTime Timestamp { get; set; }
    }
}
