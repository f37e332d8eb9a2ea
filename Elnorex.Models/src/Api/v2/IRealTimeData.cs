/*
 * Declares a running count and sum, fed by AppendData one value at a time.
 */
namespace Elnorex.Models.Api.v2
{
    public interface IRealTimeData
    {
        int Count { get; set; }
        decimal Sum { get; set; }
        void AppendData(decimal value);
    }
}
