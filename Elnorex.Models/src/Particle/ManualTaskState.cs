/*
 * A manual task a controller is running (its "manualTasks" variable): the task's id, when it ends
 * (d) and the controller's time when it reported (ts), both in Unix seconds, under the short names
 * of the controller's JSON.
 */
namespace Elnorex.Models.Particle
{
    public class ManualTaskState
    {
        public int id { get; set; }

        public long d { get; set; }

        public long? ts { get; set; }
    }
}
