/*
 * Planned plant count and wet and dry weights for one variety in a blueprint.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api.v2
{
    public class BlueprintCultivarData
    {
        public BlueprintCultivarData() { }

        public Guid? Id { get; set; }

        public string Name { get; set; }

        public int StartCount { get; set; }

        public int Count { get; set; }

        public decimal WetWeight { get; set; }

        public decimal DryWeight { get; set; }

        /// <summary>
        /// Sets Id, Name, Count and both weights. StartCount is not assigned and stays 0, and Id is
        /// never null on this path.
        /// </summary>
        public static BlueprintCultivarData Generate(Guid guid, string name, int count, decimal wet, decimal dry)
        {
            return new BlueprintCultivarData()
            {
                Id = guid,
                Name = name,
                Count = count,
                WetWeight = wet,
                DryWeight = dry
            };
        }
    }
}
