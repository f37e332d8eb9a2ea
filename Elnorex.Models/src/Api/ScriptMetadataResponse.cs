namespace Elnorex.Models.Api
{
    /// <summary>
    /// The metadata of a rule script (see v2.ScriptMetadataRequest).
    /// </summary>
    public class ScriptMetadataResponse
    {
    }
}
