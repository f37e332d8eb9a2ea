namespace Elnorex.Models.Operational
{
    public enum CropSteeringUnitOfMeasure : byte
    {
        AbsoluteVWC = 0,
        RelativeVWC = 1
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
