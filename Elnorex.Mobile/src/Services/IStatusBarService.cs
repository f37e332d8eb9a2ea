namespace Elnorex.Mobile.Services
{
    /// <summary>
    /// A custom way to hide and show the status bar.
    /// </summary>
    public interface IStatusBarService
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
