/*
 * Client-facing description of one unit of measure: its enum identity plus range, step, suffix and
 * precision.
 */
using System.ComponentModel.DataAnnotations;

using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class UnitOfMeasureDetails
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        public decimal Increment { get; set; }

        public string Suffix { get; set; }

        public int Precision { get; set; }


        public UnitOfMeasureDetails() { }

        /// <summary>
        /// Fills only Id (the enum's numeric value), Name and Description. Min, Max, Increment and
        /// Precision stay 0 and Suffix stays null unless they are set later.
        /// </summary>
        public UnitOfMeasureDetails(UnitOfMeasure unitOfMeasure)
        {
            Id = (int) unitOfMeasure;
            Name = unitOfMeasure.ToString();
            Description = unitOfMeasure.ToDescription(DataPointMetric.None);
        }
    }
}
