using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// A device (browser or phone) that passed a customer's second login factor; valid until it expires or is deleted.
    /// </summary>
    public class MultiFactorAuthSession : Entity
    {
        public string SessionKey { get; set; }

        public string IpAddress { get; set; }

        public string UserAgent { get; set; }

        public DateTime ExpireDateTimeUtc { get; set; }
    }
}
