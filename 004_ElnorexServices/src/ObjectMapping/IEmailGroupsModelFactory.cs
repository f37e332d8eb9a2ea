using Elnorex.Models.Api;
using Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping
{
    public interface IEmailGroupsModelFactory
    {
        EmailGroupResponse CreateEmailGroup(EmailGroup emailGroup);
    }
}
