// Stands in for Telerik.XamarinForms.Chart.ChartBehavior, ChartPanAndZoomBehavior and ChartPanZoomMode: how the
// user may pan and zoom a chart (no touch reaches it on this machine).
namespace Telerik.XamarinForms.Chart
{
    public abstract class ChartBehavior
    {
    }

    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        public bool HandleDoubleTap { get; set; }

        public ChartPanZoomMode ZoomMode { get; set; }

        public ChartPanZoomMode PanMode { get; set; }
    }

    public enum ChartPanZoomMode
    {
        None,
        Horizontal
    }
}
