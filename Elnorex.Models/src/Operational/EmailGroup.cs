namespace Elnorex.Models.Operational
{
    /// <summary>
    /// An organization's named list of e-mail addresses that alerts and offline notices are sent to.
    /// </summary>
    public class EmailGroup : ApiEntity
    {
        public string Name { get; set; }

        /// <summary>
        /// semicolon delimited email addresses
        /// </summary>
        public string EmailAddresses { get; set; }

        public virtual Organization Organization { get; set; }
    }
}
