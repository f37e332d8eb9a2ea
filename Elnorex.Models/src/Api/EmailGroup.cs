/*
 * Request model naming a group of email addresses within an organization.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
  public class EmailGroup
  {
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// Required on a string also rejects empty or whitespace-only text by default.
    /// </summary>
    [Required]
    public string Name { get; set; }

    /// <summary>
    /// semicolon delimited email addresses
    /// </summary>
    [Required]
    public string EmailAddresses { get; set; }
  }
}
