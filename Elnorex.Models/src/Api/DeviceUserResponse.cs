/*
 * User account data: username, password hash and two admin flags.
 */
namespace Elnorex.Models.Api
{
  public class DeviceUserResponse
  {
    public string Username { get; set; }
    public string PasswordHash { get; set; }
    public bool OrgAdmin { get; set; }
    public bool ReadOnlyAdmin { get; set; }
  }
}
