/*
 * Maps a stored email group entity to the response model the API returns.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using EmailGroup = Elnorex.Models.Operational.EmailGroup;

namespace Elnorex.Services.ObjectMapping
{
    public interface IEmailGroupsModelFactory
    {
        EmailGroupResponse CreateEmailGroup(EmailGroup emailGroup);
    }
}
