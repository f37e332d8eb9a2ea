namespace Elnorex.Models.Api
{
    /// <summary>
    /// The minimum, average and maximum reading of a sensor over one interval of a day, starting at Hour:Minute.
    /// </summary>
    public class JournalDataPointHourly
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public decimal MinValue { get; set; }
        public decimal AvgValue { get; set; }
        public decimal MaxValue { get; set; }
    }
}
