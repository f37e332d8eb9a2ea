using System;

namespace Elnorex.Models.Api
{
    public class CultivarMetrics
    {
        /// <summary>
        /// Name of the cultivar
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// starting population at start of batch cycle
        /// </summary>
        public int? StartingCount { get; set; }

        /// <summary>
        /// population on a specific date of a batch cycle
        /// </summary>
        public int? EndingCount { get; set; }

        /// <summary>
        /// weight of all plants after drying
        /// </summary>
        public double? DryWeight { get; set; }
        /// <summary>
        /// weight of all plants after harvesting
        /// </summary>
        public double? WetWeight { get; set; }
        /// <summary>
        /// area required to support all plants
        /// </summary>
        public double? Area { get; set; }
        /// <summary>
        /// the reference zone to obtain grow settings
        /// This is used for when a zone may have multiple options in the future
        /// </summary>
        public Guid Zone { get; set; }
    }
}
