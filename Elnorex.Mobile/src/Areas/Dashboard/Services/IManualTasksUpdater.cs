/*
 * A contract for refreshing manual tasks for a set of controllers while enabled, reporting results
 * through the success and failure events declared on ManualTasksUpdater.
 */
using System.Collections.Generic;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public interface IManualTasksUpdater
    {
        IEnumerable<Container> Controllers { get; set; }
        bool Enabled { get; set; }

        event ManualTasksUpdater.ManualTasksUpdatedHandler ManualTasksUpdated;
        event ManualTasksUpdater.ManualTasksUpdateFailedHandler ManualTasksUpdateFailed;
    }
}
