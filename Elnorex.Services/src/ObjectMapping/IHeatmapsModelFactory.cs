/*
 * Maps heatmap entities, meaning the heatmap, its groups, sensors and devices, to API responses,
 * and builds one HeatmapHistory from sensor and device history rows together.
 */
using System.Collections.Generic;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Operational = Elnorex.Models.Operational;

namespace Elnorex.Services.ObjectMapping
{
    public interface IHeatmapsModelFactory
    {
        HeatmapResponse CreateHeatmap(Heatmap heatmap);

        HeatmapDeviceResponse CreateHeatmapDevice(HeatmapDevice heatmapDevice);

        HeatmapGroupResponse CreateHeatmapGroup(HeatmapGroup heatmapGroup);

        HeatmapHistory CreateHeatmapHistory(IEnumerable<Operational.HeatmapHistorySensor> sensors, IEnumerable<Operational.HeatmapHistoryDevice> devices);

        HeatmapSensorResponse CreateHeatmapSensor(HeatmapSensor heatmapSensor);
    }
}
