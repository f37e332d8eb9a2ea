/*
 * Maps an operational email group to its API response, using Guids as the exposed identifiers.
 */
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using EmailGroup = Elnorex.Models.Operational.EmailGroup;

namespace Elnorex.Services.ObjectMapping
{
    public class EmailGroupsModelFactory : IEmailGroupsModelFactory
    {
        public EmailGroupResponse CreateEmailGroup(EmailGroup emailGroup)
        {
            // The group's Organization must be loaded, because its Guid is read with no null
            // check.
            return new EmailGroupResponse
            {
                Id = emailGroup.Guid,
                OrganizationId = emailGroup.Organization.Guid,
                Name = emailGroup.Name,
                EmailAddresses = emailGroup.EmailAddresses
            };
        }
    }
}
