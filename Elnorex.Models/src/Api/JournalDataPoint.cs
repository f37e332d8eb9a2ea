using System;
using System.Collections.Generic;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// One day of a controller's journal: its sensors' statistics and the notes written for it.
    /// </summary>
    public class JournalDataPoint
    {
        public DateTime Date { get; set; }
        public IEnumerable<SensorStatistics> SensorStatisticses { get; set; }
        public IEnumerable<JournalNoteResponse> Notes { get; set; }
    }
}
