/*
 * Carries the manual-task view models that come with an update of manual tasks, exposed as the
 * same sequence the constructor received.
 */
using System;
using System.Collections.Generic;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;

namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class ManualTasksUpdatedEventArgs : EventArgs
    {
        public IEnumerable<ManualTaskViewModel> ManualTasks { get; }

        public ManualTasksUpdatedEventArgs(IEnumerable<ManualTaskViewModel> manualTasks)
        {
            ManualTasks = manualTasks;
        }
    }
}
