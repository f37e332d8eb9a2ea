namespace Elnorex.Models.Operational
{
    public static class HeAndersonPumpHeadExtensions
    {
        /// <summary>
        /// Flow of a pump head at dial position 10, in gallons per hour, as its model name gives it
        /// (A3 runs 3 gallons an hour). Null where the name carries no flow (the 5100 to 5700 heads)
        /// or no head is set: the flow is then entered by hand.
        /// </summary>
        public static decimal? GetMaxGallonsPerHour(this HeAndersonPumpHead pumpHead)
        {
            switch (pumpHead)
            {
                case HeAndersonPumpHead.P1:
                    return 1m;
                case HeAndersonPumpHead.P2:
                    return 2m;
                case HeAndersonPumpHead.A3:
                    return 3m;
                case HeAndersonPumpHead.H4:
                    return 4m;
                case HeAndersonPumpHead.H8:
                    return 8m;
                case HeAndersonPumpHead.A10:
                    return 10m;
                case HeAndersonPumpHead.A20:
                    return 20m;
                default:
                    return null;
            }
        }
    }
}
