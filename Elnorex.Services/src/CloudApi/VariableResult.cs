/*
 * One controller's value of a variable read from several controllers at once, with the controller
 * (device id) it came from.
 */
namespace Elnorex.Services.CloudApi
{
    public class VariableResult<T>
    {
        public VariableResult(string deviceId, T value)
        {
            DeviceId = deviceId;
            Value = value;
        }

        public string DeviceId { get; }

        public T Value { get; }
    }
}
