/*
 * Numbers are explicit, 0 to 2, so reordering the members keeps the stored values. The default
 * value, 0, is SensorBased.
 */
namespace Elnorex.Models.Operational
{
	/// <summary>
	/// SensorBased - This program relies on dry-backs as a statistic for delivery moments
	/// TimerBased - This program relies on timers for irrigation moments.In short, more light equals more irrigation.
	/// </summary>
	public enum CropSteeringType
	{
		SensorBased = 0,
		TimerBased = 1,
		CustomTimerBased = 2
	}
}
