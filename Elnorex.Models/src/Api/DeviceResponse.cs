/*
 * Full device payload returned by the API. It extends the slim device shape with throttling and
 * control capabilities, measurement units, BACnet options and module details. It also carries the
 * device's attached rules as lists of schedule, sensor trigger, timer and manual task responses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
  public class DeviceResponse : DeviceSlimResponse
  {
    /// <summary>
    /// Range bounds only apply to values that are present: a null DosingRatio or MaxGallonsPerHour
    /// passes the check, while a value of 150 fails it.
    /// </summary>
    [Range(0, 100)]
    public byte? DosingRatio { get; set; }

    [Range(0, 100)]
    public decimal? MaxGallonsPerHour { get; set; }

    // if this is a h-e anderson pump, which head option is physically installed
    public HeAndersonPumpHead? HeAndersonPumpHead { get; set; }

    [Range(1, 10)]
    public byte? HeAndersonDialPosition { get; set; }

    /// <summary>
    /// gets or sets a value indicating whether the device supports sharing.
    /// </summary>
    [Required]
    public bool IsShared { get; set; }

    public bool AllowsManualThrottling { get; set; }

    public bool AllowsRuleThrottling { get; set; }

    public bool AllowsProportionalControl { get; set; }

    public DataPointMetric? DataPointMetric { get; set; }

    public UnitOfMeasure? UnitOfMeasure { get; set; }

    public UnitOfMeasure? ConvertedUnitOfMeasure { get; set; }

    public string BacnetValueSuffix { get; set; }

    /// <summary>
    /// Required on these lists makes validation reject a null list but accept an empty one.
    /// </summary>
    [Required]
    public IList<DeviceScheduleResponse> Schedules { get; set; }

    [Required]
    public IList<DeviceSensorTriggerResponse> SensorTriggers { get; set; }

    [Required]
    public IList<DeviceTimerResponse> Timers { get; set; }

    [Required]
    public IList<ManualTaskResponse> ManualTasks { get; set; }

    [Required]
    public IEnumerable<byte> AvailableDeviceTypes { get; set; }
    public Guid? sourceSensorId { get; set; }
    public TimeSpan? sourceSensorUpdateFrequency { get; set; }

    public InterfaceType InterfaceType { get; set; }
    public byte? SliderStepSize { get; set; }
    public string BacnetInterfaceOptions { get; set; }
    public SolutionType SolutionType { get; set; }

    public decimal? MinimumLightingVoltage { get; set; }
    public decimal? InactiveLightingVoltage { get; set; }

    // module fields
    public Guid? ModuleId { get; set; }
    public string ModuleSerialNumber { get; set; }
    public ProductType? ModuleProductType { get; set; }
    public bool ModuleIsShared { get; set; }

    public int SortId { get; set; }
  }
}
