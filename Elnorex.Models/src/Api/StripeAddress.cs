namespace Elnorex.Models.Api
{
    /// <summary>
    /// The postal address of a billing customer, as the Stripe registration sends it.
    /// </summary>
    public class StripeAddress
    {
    }
}
