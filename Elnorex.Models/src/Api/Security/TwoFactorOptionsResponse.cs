/*
 * Masks a phone number or e-mail address with asterisks and adds it to Options as a two-factor
 * choice with its code type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Elnorex.Models.Api.Security
{
    public class TwoFactorOptionsResponse
    {
        public List<TwoFactorOption> Options { get; set; } = new List<TwoFactorOption>();

        public void AppendPhone(string phonenumber)
        {
            // Each digit is masked unless only up to three digits follow it before the end, so
            // "555-123-4567" becomes "***-***-4567".
            string pattern = @"\d(?!\d{0,3}$)";
            var regex = Regex.Replace(phonenumber, pattern, m => new string('*', m.Length));
            this.Options.Add(TwoFactorOption.Create("Phone Number", regex, "PhoneCode"));
        }

        public void AppendEmail(string email)
        {
            string pattern = @"(?<=[\w]{1})[\w\-._\+%]*(?=[\w]{1}@)";
            var regex = Regex.Replace(email, pattern, m => new string('*', m.Length));
            this.Options.Add(TwoFactorOption.Create("E-mail Address", regex, "EmailCode"));
        }
    }
}
