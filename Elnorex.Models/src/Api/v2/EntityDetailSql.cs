/*
 * Holds an entity's name together with its integer id and Guid.
 */
using System;

namespace Elnorex.Models.Api.v2
{
    public sealed class EntityDetailSql
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public Guid Guid { get; set; }
    }
}
