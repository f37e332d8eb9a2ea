/*
 * A flat, behavior-free record that brings together a controller's identifiers, product type,
 * settings and feature flags with the user, company, organization and subscription details tied to
 * it. It has no navigation properties and no methods, so it only carries values that have already
 * been filled in.
 */
namespace Elnorex.Models.Operational
{
  using System;

  public class ControllerCustomerDetails
  {
    public int Id { get; set; }
    public Guid Guid { get; set; }
    public Guid OrganizationGuid { get; set; }
    public string DeviceId { get; set; }
    public string AzureEdgeDeviceId { get; set; }
    public ProductType ProductType { get; set; }
    public ProductSubtype ProductSubtype { get; set; }
    public string GroupName { get; set; }
    public string Name { get; set; }
    public string TimeZoneId { get; set; }
    public bool EnableInlineDosing { get; set; }
    public bool EnableMotorControls { get; set; }
    public int? FirmwareVersion { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Company { get; set; }
    public bool IsReadOnly { get; set; }
    public bool HasPaidSubscription { get; set; }
    public bool ShowProSupportNumber { get; set; }
    public bool EnableHighFrequencyJournalData { get; set; }
    /// <summary>
    /// The dashboard is identified by its Guid here rather than by a numeric id, and the value may
    /// be null.
    /// </summary>
    public Guid? DefaultDashboardGuid { get; set; }
    public bool SupportsCropSteering { get; set; }
    public bool EnableCropSteeringRecipes { get; set; }
    public bool ConvertedToRoom { get; set; }
    public bool EnableRooms { get; set; }
  }
}
