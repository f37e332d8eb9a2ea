/*
 * Groups BlueprintState values into three yes/no tests: valid to start, has started, and valid to
 * stop. Each test returns false for any state not named in it. Activating is a valid start state
 * but does not count as started, and Closed is a valid stop state but does not count as started.
 */
namespace Elnorex.Models.Operational
{
    public static class BlueprintStateExtentions
    {
        public static bool IsValidStartState(this BlueprintState state)
        {
            if (state == BlueprintState.Activating || state == BlueprintState.Active)
            {
                return true;
            }

            return false;
        }

        public static bool HasStarted(this BlueprintState state)
        {
            if (state == BlueprintState.Active ||
                state == BlueprintState.Paused ||
                state == BlueprintState.Archiving ||
                state == BlueprintState.Archived)
            {
                return true;
            }

            return false;
        }

        public static bool IsValidStopState(this BlueprintState state)
        {
            if (state == BlueprintState.Deactivating || state == BlueprintState.Closed)
            {
                return true;
            }

            return false;
        }
    }
}
