/*
 * Response shapes for a sensor journal. Each JournalSensor carries the sensor's identity, hardware
 * kind, metric and unit. It also holds a collection of JournalSensorStatistics rows, each giving
 * min, max and average values for one timestamp and time-of-day option.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class JournalSensor
    {
        /// <summary>
        /// Echoed from the request, for use by the client to disambiguate
        /// requests if sensor names are duplicated across modules.
        /// </summary>
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Operational.ParticleSensor ParticleSensor { get; set; }

        public DataPointMetric Metric { get; set; }

        public UnitOfMeasure UnitOfMeasure { get; set; }

        public DataPointMetric DataPointMetric { get; set; }

        public ICollection<JournalSensorStatistics> Statistics { get; set; }
    }

    public class JournalSensorStatistics
    {
        public DateTime DateTime { get; set; }
        public DayNightOption TimeOfDay { get; set; }
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public decimal Avg { get; set; }
        /// <summary>
        /// Day and night figures are nullable, unlike Min, Max and Avg, so a row can leave the
        /// split absent.
        /// </summary>
        public decimal? DayMin { get; set; }
        public decimal? DayMax { get; set; }
        public decimal? DayAvg { get; set; }
        public decimal? NightMin { get; set; }
        public decimal? NightMax { get; set; }
        public decimal? NightAvg { get; set; }
    }
}
