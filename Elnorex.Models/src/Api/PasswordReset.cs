/*
 * Carries the username, token and new password for a reset. Required makes any null or empty value
 * fail validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class PasswordReset
    {
        [Required]
        public String Username { get; set; }

        [Required]
        public String Token { get; set; }

        [Required]
        public String NewPassword { get; set; }
    }
}
