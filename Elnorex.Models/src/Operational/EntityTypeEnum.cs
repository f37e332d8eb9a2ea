/*
 * Int codes that name the kinds of entities in the operational model.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Operational
{
	/// <summary>
	/// Numbers are explicit and start at 1, so 0 (the default) and the gaps 59 and 86 have no
	/// member. A cast of those values still succeeds, but Enum.IsDefined returns false. Members are
	/// alphabetical up to VendorProducts (110), and later kinds are appended from 111. Add new
	/// kinds after Room with 114, and never renumber existing members.
	/// </summary>
	public enum EntityTypeEnum : int
	{
		AddBacnetDeviceModel = 1,
		AddBacnetSensorModel = 2,
		AggregateSensor = 3,
		AgrilystApiKey = 4,
		AgrilystEntity = 5,
		ApiEntity = 6,
		BacnetDevice = 7,
		BacnetGateway = 8,
		BacnetSensor = 9,
		ComparisonType = 10,
		Controller = Container,
		Container = 11,
		ControllerCustomerDetails = 12,
		ControllerEvent = 13,
		ControllerFunctionCall = 14,
		ControllerGroup = 15,
		ControllerVariable = 16,
		CropSteeringProgram = 17,
		Customer = 18,
		CustomerDetails = 19,
		CustomerNotification = 20,
		Dashboard = 21,
		DashboardItem = 22,
		DataPointForEtl = 23,
		DataPointLong = 24,
		DataPointMetric = 25,
		DayNightOption = 26,
		DayNightOptionExtensions = 27,
		DayOfWeek = 28,
		DayOfWeekExtensions = 29,
		Device = 30,
		DeviceSchedule = 31,
		DeviceSensorTrigger = 32,
		DeviceStateChange = 33,
		DeviceStateLong = 34,
		DeviceTimer = 35,
		DeviceType = 36,
		DeviceTypeExtensions = 37,
		Domain = 38,
		DosingRecipe = 39,
		DosingRecipePart = 40,
		DosingRecipeState = 41,
		EmailGroup = 42,
		EmailGroupAssignment = 43,
		Entity = 44,
		EntityTag = 45,
		EntityType = 46,

		EntityUpdate = 47,
		GrowMedium = 48,
		GrowMediumExtensions = 49,
		HeAndersonPumpHead = 50,
		HeAndersonPumpHeadExtensions = 51,
		Heatmap = 52,
		HeatmapDevice = 53,
		HeatmapGroup = 54,
		HeatmapHistoryDateRange = 55,
		HeatmapHistoryDevice = 56,
		HeatmapHistorySensor = 57,
		HeatmapSensor = 58,
		/// <summary>
		/// InterfaceType is 60 because 59 is skipped.
		/// </summary>
		InterfaceType = 60,
		JournalControllerDevice = 61,
		JournalImage = 62,
		JournalNote = 63,
		LatestControllerDataPointSql = 64,
		ManualTask = 65,
		MobilePlatform = 66,
		Module = 67,
		ModuleAlertActivation = 68,
		ModuleError = 69,
		ModuleErrorFlags = 70,
		ModuleErrorFlagsExtensions = 71,
		ModuleGroup = 72,
		ModuleGroupRule = 73,
		ModuleStatus = 74,
		ModuleType = 75,
		ModuleTypeExtensions = 76,
		MotorControl = 77,
		NestAccessToken = 78,
		NestCameraSchedule = 79,
		Notification = 80,
		NotificationType = 81,
		Organization = 82,
		OrganizationCounts = 83,
		OrganizationSubscriptionTerms = 84,
		OrgDashboardDeviceStateSql = 85,

		/// <summary>
		/// ParticleDevice is 87 because 86 is skipped.
		/// </summary>
		ParticleDevice = 87,
		ParticleDeviceExtensions = 88,
		ParticleEvent = 89,
		ParticleSensor = 90,
		ParticleSensorExtensions = 91,
		Product = 92,
		ProductInventory = 93,
		ProductType = 94,
		ProductTypeExtensions = 95,
		PumpType = 96,
		PushNotification = 97,
		RegisterBacnetGatewayModel = 98,
		RuleDevice = 99,
		RuleGroup = 100,
		RuleGroupFolder = 101,
		Sensor = 102,
		SensorAlert = 103,
		SensorAlertActivation = 104,
		SensorAlertStatus = 105,
		SoilECType = 106,
		SoilECTypeExtensions = 107,
		UnitOfMeasure = 108,
		UnitOfMeasureExtensions = 109,
		VendorProducts = 110,
		/// <summary>
		/// EntityTask, Blue and Room break the alphabetical order because they take the next free
		/// numbers.
		/// </summary>
		EntityTask = 111,
		Blue = 112,
		Room = 113,
	}
}
