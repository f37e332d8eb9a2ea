/*
 * Plain data row pairing a user name with an integer NoOfPts value.
 */
namespace Elnorex.Models.StoredProcedureResults
{
    public class CustomerForOrganizationSubscriptions
    {
        public string UserName { get; set; }

        public int NoOfPts  { get; set; }
    }
}
