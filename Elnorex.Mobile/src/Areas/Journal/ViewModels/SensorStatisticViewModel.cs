/*
 * Carries one sensor's journal display data (identity, name, icon, sort position and preformatted
 * min, average and max text) as plain properties that raise no change notifications.
 */
using Elnorex.Mobile.ViewModels;
using Elnorex.Models.Operational;

using System;

using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Journal.ViewModels
{
    public class SensorStatisticViewModel : BaseViewModel
    {
        public Guid SensorId { get; set; }

        public string SensorName { get; set; }

        public ParticleSensor ParticleSensor { get; set; }

        /// <summary>
        /// If set, charts convert readings by this unit and DataPointMetric; otherwise they convert
        /// through ParticleSensor.
        /// </summary>
        public UnitOfMeasure? UnitOfMeasure { get; set; }
        public DataPointMetric? DataPointMetric { get; set; }

        public int SensorSortId { get; set; }

        public FileImageSource IconImageSource { get; set; }

        public string FormattedMin { get; set; }

        public string FormattedAvg { get; set; }

        public string FormattedMax { get; set; }
    }
}
