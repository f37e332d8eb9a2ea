/*
 * Stored email group as returned, adding its Id to the organization, name and address list.
 */
using System;

namespace Elnorex.Models.Api
{
  public class EmailGroupResponse
  {
    public Guid Id { get; set; }
    public Guid OrganizationId { get; set; }
    public string Name { get; set; }

    /// <summary>
    /// semicolon delimited email addresses
    /// </summary>
    public string EmailAddresses { get; set; }
  }
}
