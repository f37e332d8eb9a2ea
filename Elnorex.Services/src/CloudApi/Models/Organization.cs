/*
 * Pairs an organization Guid with its name, and parses two fixed organization Guids once into
 * static fields.
 */
using System;

namespace Elnorex.Services.CloudApi.Models
{
    public class OrganizationItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public static class Organizations
    {
        public static Guid Elnorex = Guid.Parse("b907e9cd-0484-4234-adbd-95792ae1b13c");
        public static Guid DrataNex = Guid.Parse("a3d9d69f-03e4-4ab7-bbe1-6e319853a02a");
    }
}
