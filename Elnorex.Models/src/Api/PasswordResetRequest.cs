/*
 * Requests a password reset by username. A null or empty username fails validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class PasswordResetRequest
    {
        [Required]
        public String Username { get; set; }
    }
}
