/*
 * Declares two mappings: from warehouse sensor statistics, device state changes, journal notes and
 * controllers into journal controllers, and from sensor statistics with notes into journal data
 * points.
 */
using System.Collections.Generic;

namespace Elnorex.Models
{
    public interface IJournalDataMapper
    {
        ICollection<Api.JournalController> GetJournalControllers(IEnumerable<DataWarehouse.SensorStatistics> sensorStatisticses, IEnumerable<Operational.DeviceStateChange> deviceStateChanges, IEnumerable<Operational.JournalNote> journalNotes, IEnumerable<Operational.Container> controllers);

        IEnumerable<Api.JournalDataPoint> GetJournalDataPointsForSensorStatisticses(IEnumerable<DataWarehouse.SensorStatistics> dwSensorStatisticses, ICollection<Operational.JournalNote> notes);
    }
}
