namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Numbering makes AbsoluteVWC (0) the default value. PercentVWC is another name of
    /// AbsoluteVWC: a VWC in percent, which CropSteeringProgramTargets converts to and from
    /// RelativeVWC (percent of field capacity).
    /// </summary>
    public enum CropSteeringUnitOfMeasure : byte
    {
        AbsoluteVWC = 0,
        PercentVWC = AbsoluteVWC,
        RelativeVWC = 1,
    }

    public static class CropSteeringUnitOfMeasureExtensions
    {
        public static string ToDescription(this CropSteeringUnitOfMeasure cspUoM)
        {
            switch(cspUoM)
            {
                case CropSteeringUnitOfMeasure.AbsoluteVWC:
                    return "Absolute VWC";
                case CropSteeringUnitOfMeasure.RelativeVWC:
                    return "Relative VWC";
                default:
                    return cspUoM.ToString();
            }
        }
    }
}
