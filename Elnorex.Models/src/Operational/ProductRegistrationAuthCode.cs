/*
 * Holds a code issued to a customer for registering a product of one type, with an expiration
 * time. The nullable RegisteredContainerId and RegisteredTimestamp, together with the Customer and
 * RegisteredContainer navigation properties, complete the record.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class ProductRegistrationAuthCode : Entity
    {
        public string Code { get; set; }
        public ProductType ProductType { get; set; }
        public int CustomerId { get; set; }
        public DateTime ExpirationTimestamp { get; set; }
        public int? RegisteredContainerId { get; set; }
        public DateTime? RegisteredTimestamp { get; set; }

        #region Navigation Properties

        public virtual Customer Customer { get; set; }
        public virtual Container RegisteredContainer { get; set; }

        #endregion
    }
}
