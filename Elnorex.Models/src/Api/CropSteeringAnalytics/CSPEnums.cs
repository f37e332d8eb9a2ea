/*
 * Defines the group, status and type of a crop steering suggestion and turns each value into
 * display text. Every ToDescription switches over the named members and falls back to ToString, so
 * a member added later without a case shows its bare name, and a cast value with no member shows
 * its number.
 */
namespace Elnorex.Models.Api.CropSteeringAnalytics
{
    public enum CSPSuggestionGroup
    {
        P1,
        P2,
        F

    }

    /// <summary>
    /// None is 0, so a status that was never set reads as None.
    /// </summary>
    public enum CSPSuggestionStatus
    {
        None,
        Accepted,
        Ignored,
        Expired 
    }

    public enum CSPSuggestionType
    { 
        P1StartTime,
        P1StartVWC 
    }

    public static class CSPEnumsExtensions
    {
        public static string ToDescription(this CSPSuggestionGroup cspSuggestionGroup)
        {
            switch (cspSuggestionGroup)
            {
                case CSPSuggestionGroup.P1:
                    return "P1";
                case CSPSuggestionGroup.P2:
                    return "P2";
                case CSPSuggestionGroup.F:
                    return "F";
                default:
                    return cspSuggestionGroup.ToString();
            }
        }

        /// <summary>
        /// Each status text equals its member name, so the output matches ToString.
        /// </summary>
        public static string ToDescription(this CSPSuggestionStatus cspSuggestionStatus)
        {
            switch (cspSuggestionStatus)
            {
                case CSPSuggestionStatus.None:
                    return "None";
                case CSPSuggestionStatus.Accepted:
                    return "Accepted";
                case CSPSuggestionStatus.Ignored:
                    return "Ignored";
                case CSPSuggestionStatus.Expired:
                    return "Expired";
                default:
                    return cspSuggestionStatus.ToString();
            }
        }

        /// <summary>
        /// Only the type texts differ from the member names: P1StartVWC becomes "Prioritize P1
        /// Start VWC".
        /// </summary>
        public static string ToDescription(this CSPSuggestionType cspSuggestionType)
        {
            switch (cspSuggestionType)
            {
                case CSPSuggestionType.P1StartTime:
                    return "Prioritize P1 Start Time";
                case CSPSuggestionType.P1StartVWC:
                    return "Prioritize P1 Start VWC";
                default:
                    return cspSuggestionType.ToString();
            }
        }
    }
}
