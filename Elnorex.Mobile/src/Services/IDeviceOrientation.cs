namespace Elnorex.Mobile.Services
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }
    
    public interface IDeviceOrientation
    {
        bool SupportsSensorRotation();
        
        DeviceOrientations GetOrientation();
        void LockPortrait(); // Every device should support this
        void LockLandscape(); // iPhone does not support this
        void SetAutoRotateMode();
        bool IsAutoRotateMode();
    }
}
