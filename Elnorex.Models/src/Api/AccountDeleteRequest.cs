namespace Elnorex.Models.Api
{
    /// <summary>
    /// Asks the cloud service to delete the account of the user who sends it.
    /// </summary>
    public class AccountDeleteRequest
    {
        public string UserName { get; set; }
    }
}
