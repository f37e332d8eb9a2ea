/*
 * Carries a reordering in which each item pairs an entity id with its new Order position.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    public class ChangeOrderRequestItem
    {
        public Guid Id { get; set; }
        public int Order { get; set; }
    }
    public class ChangeOrderRequest
    {
        public IEnumerable<ChangeOrderRequestItem> Items { get; set; }
    }
}
