/*
 * Reports whether a multi-factor code verified and whether the account is locked.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class VerifyMFAResponse
    {
        public bool Success { get; set; }
        public bool LockedOut { get; set; }
    }
}
