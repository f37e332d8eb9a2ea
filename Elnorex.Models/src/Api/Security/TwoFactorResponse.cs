/*
 * Shapes second-factor data for API responses: an option with name, context and provider, and a
 * session summary built from an operational MultiFactorAuthSession.
 */
using System;

namespace Elnorex.Models.Api.Security
{
    public class TwoFactorOption
    {
        public string Name { get; set; }

        public string Context { get; set; }

        public string Provider { get; set; }

        /// <summary>
        /// Sets the three properties in argument order and does not check any of them.
        /// </summary>
        public static TwoFactorOption Create(string name, string context, string provider)
        {
            return new TwoFactorOption()
            {
                Name = name,
                Context = context,
                Provider = provider
            };
        }
    }

    public class TwoFactorSessionResponse
    {
        public string SessionKey { get; set; }

        public string IPAddress { get; set; }

        public string UserAgent { get; set; }

        public DateTime ExpireDateTimeUtc { get; set; }

        public DateTime AuthorizedDateTimeUtc { get; set; }

        /// <summary>
        /// Copies the session field by field, and AuthorizedDateTimeUtc takes the session's
        /// CreateTimestamp, the time the session record was made. A null session throws
        /// NullReferenceException on the first field read.
        /// </summary>
        public static TwoFactorSessionResponse Generate(Operational.MultiFactorAuthSession session)
        {
            return new TwoFactorSessionResponse()
            {
                SessionKey = session.SessionKey,
                IPAddress = session.IpAddress,
                UserAgent = session.UserAgent,
                ExpireDateTimeUtc = session.ExpireDateTimeUtc,
                AuthorizedDateTimeUtc = session.CreateTimestamp
            };
        }
    }
}
