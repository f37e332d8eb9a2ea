/*
 * Builds journal controllers for the API from warehouse data in one of three ways: from journal
 * sensor and device lists, from device state changes, or from sensor statistics, with hourly
 * values optional.
 */
using System.Collections.Generic;
using Elnorex.Models.Api.v2;
using Elnorex.Models.DataWarehouse;
using Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping
{
    public interface IJournalDataMapper
    {
        ICollection<JournalController> GetControllers(IEnumerable<JournalControllerSensor> sensors, IEnumerable<JournalControllerDevice> devices);

        ICollection<JournalController> GetDeviceData(IEnumerable<DeviceStateChange> deviceStateChanges);

        ICollection<JournalController> GetSensorData(IEnumerable<SensorStatistics> sensorStatisticses, bool includeHourly);
    }
}
