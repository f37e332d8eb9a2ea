/*
 * Turns controller dashboard stored-procedure rows into JSON strings, with one method for readings
 * and one for device states.
 */
using Elnorex.Models.StoredProcedureResults;
using System.Collections.Generic;

namespace Elnorex.Services
{
    public interface IDatabaseToJsonConverter
    {
        string processDBDataPoints(IEnumerable<ControllerDashboardReadingsSql> controllerDashboardReadingsSql);
        string processDBDeviceStates(IEnumerable<ControllerDashboardDeviceStateSql> controllerDashboardDeviceStateSql);
    }
}
