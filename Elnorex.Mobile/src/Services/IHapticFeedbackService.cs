/*
 * A contract for vibrating the device for a given number of milliseconds.
 */
namespace Elnorex.Mobile.Services
{
    public interface IHapticFeedbackService
    {
        void Vibrate(int milliseconds);
    }
}
