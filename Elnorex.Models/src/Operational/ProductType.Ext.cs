/*
 * Maps ProductType values to capabilities, display text, companion product types and BACnet child
 * points through stateless extension methods that can be called in any order. Most members are
 * membership tests: a switch or comparison that returns true for a listed set of types and false
 * for anything else, so a newly added type gets false from those tests until it is added to each
 * relevant list. Some answers also depend on a vendor product name, a device type, an interface
 * type or an expansion index supplied by the caller. The BACnet part turns a vendor product name
 * into lists of AddBacnetDeviceModel or AddBacnetSensorModel entries through private helpers that
 * all funnel into addChildDevice and addChildSensor. Several checks compare raw enum offsets
 * instead of named members, so renumbering ProductType or ParticleSensor changes their results.
 */
using Elnorex.Models.Vendors.Bacnet;
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
	/// <summary>
	/// Some methods come in pairs for ProductType and ProductType?, so callers holding a nullable
	/// value get false back instead of needing their own null check.
	/// </summary>
	public static class ProductTypeExtensions
	{

		public static bool AllowsAggregation(this ProductType productType, string? vendorProductName = null)
		{
			// The cast is what selects the nullable overload; without it the call would bind to
			// this same method again and recurse without end. Both forms therefore share one list
			// of rules.
			return AllowsAggregation((ProductType?)productType, vendorProductName);
		}

		/// <summary>
		/// Six product types allow aggregation outright. Hub-module and BACnet types allow it only
		/// for specific vendor product names. A null productType, a null vendorProductName or any
		/// unlisted name falls through to false.
		/// </summary>
		public static bool AllowsAggregation(this ProductType? productType, string? vendorProductName = null)
		{
			if (productType != null)
			{
				switch (productType)
				{
					case ProductType.EnvironmentModule002:
					case ProductType.IrrigationControllerTeros12:
					case ProductType.IrrigationControllerAsModuleTeros12:
					case ProductType.CanopyModule:
					case ProductType.PrecisionIrrigationController:
					case ProductType.PrecisionIrrigationControllerAsModule:
						return true;
					case ProductType.NorrorexModule:
						// A null name matches no case in a string switch, so it reaches break and
						// ends in false. Matching is exact and case-sensitive, so "hxt" is
						// rejected while "HXT" is accepted.
						switch (vendorProductName)
						{
							case "HXT":
							case "SXC":
							case "SXE":
							case "SXG":
							case "SXQ":
							case "SXIR":
							case "SXCR":
								return true;
						};
						break;
					// The vendor names for this type follow the same pattern as the module case
					// above: an exact string match, and false for any other name.
					case ProductType.TrolmasterModule:
						switch (vendorProductName)
						{
							case "MBS-TH":
							case "MBS-S8":
							case "MBS-SD":
							case "MBS-K30":
							case "MBS-PAR":
							case "MBS-PRO":
							case "WCS-1":
							case "WCS-2":
								return true;
						};
						break;
					case ProductType.LinkModule:
						// Only these two exact names qualify for this module type. Any other
						// value, including null, breaks out of the switch and returns false.
						if (vendorProductName == "HXG" || vendorProductName == "ESM3")
						{
							return true;
						}
						break;
					case ProductType.BacnetGateway:
					case ProductType.BacnetMstp:
						// Both BACnet product types accept the same two names. These are also the
						// two names for which ToBacnetChildSensors builds fixed sensor sets
						// numbered by moduleNumber.
						if (vendorProductName == "EE872O" || vendorProductName == "AQ2")
						{
							return true;
						}
						break;
				};
			}
			return false;
		}

		/// <summary>
		/// Decides whether a device of this product type may be throttled by hand. Expansion and
		/// relay outputs always qualify. Motor types depend on the positioning flag the caller
		/// passes in. The Iluminar lighting controller depends on the device type. Every other type
		/// returns false.
		/// </summary>
		public static bool AllowsManualThrottling(this ProductType productType, DeviceType deviceType, bool supportsMotorControlPositioning)
		{
			switch (productType)
			{
				case ProductType.RemoteLightRelay:
				case ProductType.LightingController002:
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.RoomControllerAnalogOutputModule:
					return true;
				case ProductType.MotorControl:
				case ProductType.MotorController:
					return supportsMotorControlPositioning;
				case ProductType.LightingControllerIluminar:
					// For this one controller the answer rests entirely on the device type's
					// IsAnalogLighting check, so the same controller can answer differently for
					// different devices.
					return deviceType.IsAnalogLighting();

				default:
					return false;
			}
		}

		/// <summary>
		/// Only these two module types may be registered more than once; every other type,
		/// including the other environment module variants, returns false.
		/// </summary>
		public static bool AllowsMultipleRegistrations(this ProductType productType)
		{
			if (productType == ProductType.EnvironmentModule002 || productType == ProductType.WeatherStationModule)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Close to AllowsManualThrottling, but RemoteLightRelay, LightingController002 and
		/// LightingControllerIluminar are left out, and the two BACnet types are added.
		/// </summary>
		public static bool AllowsProportionalControl(this ProductType productType, bool supportsMotorControlPositioning, string? bacnetVendorProduct = null)
		{
			switch (productType)
			{
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.RoomControllerAnalogOutputModule:
					return true;
				case ProductType.MotorControl:
				case ProductType.MotorController:
					// Motor types get proportional control only when the caller reports
					// positioning support, so the same product type can answer either way.
					return supportsMotorControlPositioning;
				case ProductType.BacnetGateway:
				case ProductType.BacnetMstp:
					// The BACnet types defer to the VendorProducts check on the vendor product
					// string. The default null argument is passed to that check as it is.
					return VendorProducts.IsMetzAnalogOutput(bacnetVendorProduct);

				default:
					return false;
			}
		}

		/// <summary>
		/// Derives hasNutrientModule from the device's module container. A missing Module or
		/// Container gives false rather than throwing, but device itself is dereferenced and must
		/// not be null. The device's own DeviceType and InterfaceType are then forwarded to the
		/// full overload.
		/// </summary>
		public static bool AllowsRuleThrottling(this ProductType productType, Device device, bool supportsMotorControlPositioning)
		{
			bool result = device.Module?.Container?.HasNutrientModule ?? false;

			return AllowsRuleThrottling(productType, result, supportsMotorControlPositioning, device.DeviceType, device.InterfaceType);
		}

		/// <summary>
		/// Works in three tiers. A PercentageSlider interface always allows throttling. A Default
		/// interface is judged by product type and, for unlisted types, by nutrient module presence
		/// and dosing device type. Any other interface type is refused.
		/// </summary>
		public static bool AllowsRuleThrottling(this ProductType productType, bool hasNutrientModule, bool supportsMotorControlPositioning, DeviceType deviceType, InterfaceType interfaceType = InterfaceType.Default)
		{
			// This check runs before the product type is looked at. A BACnet TO4 output built by
			// addBmtTo4ChildDevices carries this interface, so it passes even though the BACnet
			// types are absent from the switch below.
			if (interfaceType == InterfaceType.PercentageSlider)
			{
				return true;
			}
			// Interface types other than PercentageSlider and Default skip the switch entirely and
			// fall to the final false.
			if (interfaceType == InterfaceType.Default)
			{
				switch (productType)
				{
					case ProductType.DosingPumpSingle:
					case ProductType.RemoteLightRelay:
					case ProductType.LightingController002:
					case ProductType.LightingControllerTwoChannelExpansion:
					case ProductType.LightingControllerFourChannelExpansion:
					case ProductType.DosingPumpEightChannelExpansion:
					case ProductType.CurrentLoopExpansionModule:
					case ProductType.EightChannelAnalogExpansionModule:
					case ProductType.RoomControllerAnalogOutputModule:
						return true;
					case ProductType.MotorControl:
					case ProductType.MotorController:
						// Motor types follow the positioning flag here as well, the same way
						// AllowsManualThrottling and AllowsProportionalControl treat them.
						return supportsMotorControlPositioning;
					case ProductType.LightingControllerIluminar:
						return deviceType.IsAnalogLighting();
					default:
						// Unlisted product types can only qualify through a nutrient module in the
						// same container. Without one the answer is false whatever the device
						// type.
						if (!hasNutrientModule)
						{
							return false;
						}
						// Only dosing devices pass on to the product type test. Any other device
						// type leaves the switch and returns false.
						switch (deviceType)
						{
							case DeviceType.DosingPump:
							case DeviceType.DosingPumpInline:
								// Subtracting 32 and casting to uint maps enum values 32 and 33 to
								// 0 and 1. Every other value gives a larger number, and values
								// below 32 wrap to huge ones. For example, value 34 gives 2, which
								// is greater than 1, so unless the type is one of the two named
								// modules the code breaks and returns false. Values 32 and 33, or
								// the two named modules, skip the break and return true.
								if ((uint)(productType - 32) > 1u && productType != ProductType.SixteenChannelOutputExpansionModule && productType != ProductType.RoomControllerDigitalOutputModule)
								{
									break;
								}
								return true;
						}
						return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Suggests a starting name for a new controller. It returns null for every type it has no
		/// default for, so callers must supply their own name in that case.
		/// </summary>
		public static string? GetDefaultControllerName(this ProductType productType, ProductSubtype productSubtype)
		{
			switch (productType)
			{
				case ProductType.PrecisionIrrigationController:
					return "My PIC";
				case ProductType.NorrorexHub:
				case ProductType.TrolmasterHub:
					return "My Integration Hub";
				case ProductType.LinkHub:
					if (productSubtype == ProductSubtype.None)
					{
						return "My HUB";
					}
					// A LinkHub with any subtype other than None is named from that subtype's
					// description, for example "My " followed by the subtype text.
					return "My " + productSubtype.ToDescription();
				default:
					return null;
			}
		}

		/// <summary>
		/// Lists the types that can act as the ESP controller. It includes both the controller and
		/// the as-module forms of the irrigation and batch tank products, whereas IsEspModule
		/// accepts only the two as-module forms.
		/// </summary>
		public static bool CanBeEspController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.BatchTankController001:
				case ProductType.BatchTankControllerAsModule001:
				case ProductType.NorrorexHub:
				case ProductType.TrolmasterHub:
				case ProductType.PowerLinkMoko:
				case ProductType.LinkHub:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Returns the partner type in a controller and module pair. The mapping is not symmetric
		/// for nutrient products: NutrientController006 maps to NutrientModule, but NutrientModule
		/// maps back to NutrientController008. Types without a partner return ProductType.None.
		/// </summary>
		public static ProductType GetModuleProductType(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.PrecisionIrrigationController:
					return ProductType.PrecisionIrrigationControllerAsModule;
				case ProductType.PrecisionIrrigationControllerAsModule:
					return ProductType.PrecisionIrrigationController;
				case ProductType.BatchTankController001:
					return ProductType.BatchTankControllerAsModule001;
				case ProductType.BatchTankControllerAsModule001:
					return ProductType.BatchTankController001;
				case ProductType.NutrientController006:
				case ProductType.NutrientController008:
					return ProductType.NutrientModule;
				case ProductType.NutrientModule:
					return ProductType.NutrientController008;
				default:
					return ProductType.None;
			}
		}

		/// <summary>
		/// Returns a fixed numeric module id for nutrient controllers 006 and 008 and for the
		/// precision irrigation controller. Every other type returns 0, which callers have to treat
		/// as no id.
		/// </summary>
		public static int GetParticleModuleProductId(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController006:
				case ProductType.NutrientController008:
					return 11412;
				case ProductType.PrecisionIrrigationController:
					return 8393;
			}
			return 0;
		}

		/// <summary>
		/// This is the companion to GetParticleModuleProductId and covers the same three types with
		/// different fixed ids. Every other type returns 0.
		/// </summary>
		public static int GetParticleProductId(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController006:
				case ProductType.NutrientController008:
					return 9565;
				case ProductType.PrecisionIrrigationController:
					return 10892;
			}
			return 0;
		}

		public static bool IsEspModule(this ProductType productType)
		{
			if (productType == ProductType.PrecisionIrrigationControllerAsModule || productType == ProductType.BatchTankControllerAsModule001)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only IrrigationControllerTeros12 and PrecisionIrrigationController map to their
		/// as-module forms. The remaining branches assign the input unchanged, so every other type,
		/// listed or not, comes back as itself.
		/// </summary>
		public static ProductType GetAggregateProductType(this ProductType productType)
		{
			var result = productType;

			if (productType == ProductType.IrrigationControllerTeros12)
			{
				result = ProductType.IrrigationControllerAsModuleTeros12;
			}
			else if (productType == ProductType.PrecisionIrrigationController)
			{
				result = ProductType.PrecisionIrrigationControllerAsModule;
			}
			else if (productType == ProductType.EnvironmentModule002)
			{
				result = ProductType.EnvironmentModule002;
			}
			else if (productType == ProductType.CanopyModule)
			{
				result = ProductType.CanopyModule;
			}
			else if (productType == ProductType.NorrorexModule)
			{
				result = ProductType.NorrorexModule;
			}
			else if (productType == ProductType.TrolmasterModule)
			{
				result = ProductType.TrolmasterModule;
			}
			else if (productType == ProductType.LinkModule)
			{
				result = ProductType.LinkModule;
			}

			return result;
		}

		/// <summary>
		/// Builds the product picker list in a fixed display order. Each key is the numeric enum
		/// value as text and each value is its description plus an optional suffix.
		/// </summary>
		public static List<KeyValuePair<string, string>> GetProductTypesForInventory()
		{
			// The suffixes keep entries apart that would otherwise show the same text.
			// NutrientController, NutrientControllerWithTwoStageFloat and
			// NutrientControllerWithMultiSwitch all describe as "Nutrient Controller v001", so the
			// last two become "Nutrient Controller v001 w/ Two-Stage Float" and "Nutrient
			// Controller v001 w/ Multi-Switch".
			var result = new List<KeyValuePair<string, string>>()
			{
				getProductTypeSelectListItem(ProductType.Ec1),
				getProductTypeSelectListItem(ProductType.Ec3),
				getProductTypeSelectListItem(ProductType.Ec6),
				getProductTypeSelectListItem(ProductType.DortadexCore),
				getProductTypeSelectListItem(ProductType.EnvironmentModule002, " v2"),
				getProductTypeSelectListItem(ProductType.CanopyModule),
				getProductTypeSelectListItem(ProductType.WeatherStationModule),
				getProductTypeSelectListItem(ProductType.NutrientController),
				getProductTypeSelectListItem(ProductType.NutrientControllerWithTwoStageFloat, " w/ Two-Stage Float"),
				getProductTypeSelectListItem(ProductType.NutrientControllerWithMultiSwitch, " w/ Multi-Switch"),
				getProductTypeSelectListItem(ProductType.NutrientController006),
				getProductTypeSelectListItem(ProductType.NutrientController008),
				getProductTypeSelectListItem(ProductType.BatchTankController001),
				getProductTypeSelectListItem(ProductType.BatchTankControllerAsModule001),
				getProductTypeSelectListItem(ProductType.NutrientModule),
				getProductTypeSelectListItem(ProductType.NutrientModuleWithMultiSwitch, " w/ Multi-Switch"),
				getProductTypeSelectListItem(ProductType.IrrigationControllerEc5),
				getProductTypeSelectListItem(ProductType.IrrigationControllerGs3),
				getProductTypeSelectListItem(ProductType.IrrigationControllerTeros10),
				getProductTypeSelectListItem(ProductType.IrrigationControllerTeros12),
				getProductTypeSelectListItem(ProductType.PrecisionIrrigationController),
				getProductTypeSelectListItem(ProductType.IrrigationControllerAsModuleEc5),
				getProductTypeSelectListItem(ProductType.IrrigationControllerAsModuleGs3),
				getProductTypeSelectListItem(ProductType.IrrigationControllerAsModuleTeros12),
				getProductTypeSelectListItem(ProductType.PrecisionIrrigationControllerAsModule),
				getProductTypeSelectListItem(ProductType.LightingController002, " v2"),
				getProductTypeSelectListItem(ProductType.LightingControllerIluminar),
				getProductTypeSelectListItem(ProductType.FourChannelInputOutputController),
				getProductTypeSelectListItem(ProductType.FourChannelInputModule),
				getProductTypeSelectListItem(ProductType.MotorController),
				getProductTypeSelectListItem(ProductType.PowerLink),
				getProductTypeSelectListItem(ProductType.PowerLinkDehumidifier),
				getProductTypeSelectListItem(ProductType.PowerLinkThreeChannel),
				getProductTypeSelectListItem(ProductType.PowerLinkMoko),
				getProductTypeSelectListItem(ProductType.PowerBank),
				getProductTypeSelectListItem(ProductType.DosingPumpSingle),
				getProductTypeSelectListItem(ProductType.NorrorexGcx),
				getProductTypeSelectListItem(ProductType.NorrorexHub),
				getProductTypeSelectListItem(ProductType.TrolmasterHub),
				getProductTypeSelectListItem(ProductType.AranetBaseStation),
				getProductTypeSelectListItem(ProductType.LinkHub)
			};
			return result;
		}

		/// <summary>
		/// Returns a per-type threshold for stale readings. Any unlisted type gets 60, which
		/// includes EnvironmentModule002: it falls to the default 60, not the 600 given to
		/// EnvironmentModule.
		/// </summary>
		public static int GetStaleReadingThreshold(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.EnvironmentModule:
				case ProductType.CanopyModule:
					return 600;
				case ProductType.WeatherStationModule:
					return 300;
				case ProductType.DraginoLhtTeros12:
					return 3600;
			}
			return 60;
		}

		/// <summary>
		/// Lists the types that carry controllable devices, including the BACnet types whose
		/// devices come from ToBacnetChildDevices. Every unlisted type returns false.
		/// </summary>
		public static bool HasDevices(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.DosingPumpSingle:
				case ProductType.PowerBlockSingle:
				case ProductType.PowerBank:
				case ProductType.RemoteLightRelay:
				case ProductType.PowerLink:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.Ec3:
				case ProductType.Ec6:
				case ProductType.IrrigationControllerGs3:
				case ProductType.LightingController002:
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.PowerLinkThreeChannel:
				case ProductType.PowerLinkDehumidifier:
				case ProductType.DosingPumpEightChannelExpansion:
				case ProductType.TwentyFourChannelOutputExpansionModule:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.SixteenChannelOutputExpansionModule:
				case ProductType.MotorControl:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.EightChannelOutputExpansionModule:
				case ProductType.SharedControllerModule:
				case ProductType.BacnetGateway:
				case ProductType.FourChannelInputOutputController:
				case ProductType.LightingControllerIluminar:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.MotorController:
				case ProductType.BacnetMstp:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.RoomControllerDigitalOutputModule:
				case ProductType.RoomControllerAnalogOutputModule:
				case ProductType.PowerLinkMoko:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only the MotorControl expansion counts here. MotorController returns false even though
		/// other methods treat the two motor types alike.
		/// </summary>
		public static bool HasMotorControlDevices(this ProductType productType)
		{
			if (productType == ProductType.MotorControl)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the types that report sensors. It overlaps with HasDevices for types that do both,
		/// such as CurrentLoopExpansionModule and MotorController.
		/// </summary>
		public static bool HasSensors(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.NutrientController:
				case ProductType.EnvironmentController:
				case ProductType.EnvironmentModule:
				case ProductType.EnvironmentControllerWithoutCo2:
				case ProductType.EnvironmentController003:
				case ProductType.EnvironmentControllerWithoutCo2003:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.EnvironmentController004:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.EnvironmentModule002:
				case ProductType.IrrigationControllerGs3:
				case ProductType.InputExpansionModule:
				case ProductType.NutrientControllerExpansion:
				case ProductType.IrrigationControllerAsModuleEc5:
				case ProductType.WeatherStationModule:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.NutrientController006:
				case ProductType.TwentyFourChannelOutputExpansionModule:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.CanopyModule:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.EnvironmentExpansionModule:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.CurrentLoopInputExpansionModule:
				case ProductType.FourChannelInputOutputController:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.FourChannelInputModule:
				case ProductType.MotorController:
				case ProductType.NutrientControllerExpansion005:
				case ProductType.NutrientController008:
				case ProductType.DraginoLhtTeros12:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.BatchTankController001:
				case ProductType.BatchTankControllerAsModule001:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only TrolmasterHub qualifies. The matching module type returns false.
		/// </summary>
		public static bool IsTrolmasterController(this ProductType productType)
		{
			if (productType == ProductType.TrolmasterHub)
			{
				return true;
			}
			return false;
		}

		public static bool IsNorrorexController(this ProductType productType)
		{
			// The unsigned range test is true only for enum values 82 and 83. Any other value,
			// including those below 82, fails because the subtraction wraps to a large uint.
			// ImplementsEquipmentList uses the same two values.
			if ((uint)(productType - 82) <= 1u)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists every type treated as a top-level controller. SupportsDayRangeSettings reuses this
		/// list, so adding a type here also enables day range settings for it.
		/// </summary>
		public static bool IsController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController:
				case ProductType.EnvironmentController:
				case ProductType.EnvironmentControllerWithoutCo2:
				case ProductType.EnvironmentController003:
				case ProductType.EnvironmentControllerWithoutCo2003:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.EnvironmentController004:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.Ec1:
				case ProductType.Ec3:
				case ProductType.Ec6:
				case ProductType.IrrigationControllerGs3:
				case ProductType.LightingController002:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.NutrientController006:
				case ProductType.FourChannelInputOutputController:
				case ProductType.LightingControllerIluminar:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.MotorController:
				case ProductType.DortadexCore:
				case ProductType.NutrientController008:
				case ProductType.DraginoGateway:
				case ProductType.PrecisionIrrigationController:
				case ProductType.BatchTankController001:
				case ProductType.NorrorexGcx:
				case ProductType.NorrorexHub:
				case ProductType.TrolmasterHub:
				case ProductType.AranetBaseStation:
				case ProductType.LinkHub:
					return true;

			}
			return false;
		}

		/// <summary>
		/// The parameter holds a module's product type. Only the single and eight-channel dosing
		/// pumps qualify.
		/// </summary>
		public static bool IsDosingPump(this ProductType moduleProductType)
		{
			if (moduleProductType == ProductType.DosingPumpSingle || moduleProductType == ProductType.DosingPumpEightChannelExpansion)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Includes the expansion form as well as both stand-alone environment module versions.
		/// </summary>
		public static bool IsEnvironmentModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.EnvironmentModule:
				case ProductType.EnvironmentModule002:
				case ProductType.EnvironmentExpansionModule:
					return true;
			}
			return false;
		}

		/// <summary>
		/// For PrecisionIrrigationControllerAsModule the answer depends on the expansion slot. For
		/// every other type it depends on whether the type falls in the enum range 79 to 81.
		/// </summary>
		public static bool IsFixedConnectModule(this ProductType productType, byte? expansionIndex)
		{
			if (productType != ProductType.PrecisionIrrigationControllerAsModule)
			{
				// The range 79 to 81 is the same one IsRoomControllerModule tests, so every room
				// controller module type counts as fixed-connect whatever expansionIndex holds.
				if ((uint)(productType - 79) <= 2u)
				{
					return true;
				}
			}
			else
			{
				// This is a lifted nullable comparison: a null expansionIndex gives false, and
				// only a value of exactly 1 gives true.
				return expansionIndex == 1;
			}
			return false;
		}

		/// <summary>
		/// Decides whether a device position is fixed. Dosing pumps are fixed only while inline
		/// dosing is off. Relay and dehumidifier types are always fixed. Iluminar lighting is fixed
		/// only on the two auxiliary channels.
		/// </summary>
		public static bool IsFixedDevice(this ProductType productType, bool inlineDosingEnabled, ParticleDevice particleDevice)
		{
			switch (productType)
			{
				case ProductType.DosingPumpSingle:
				case ProductType.DosingPumpEightChannelExpansion:
					return !inlineDosingEnabled;

				case ProductType.RemoteLightRelay:
				case ProductType.PowerLinkDehumidifier:
					return true;

				case ProductType.LightingControllerIluminar:
					// On LightingControllerIluminar only AuxC and AuxD count as fixed. The other
					// channels of that controller return false.
					return particleDevice == ParticleDevice.AuxC || particleDevice == ParticleDevice.AuxD;
			}
			return false;
		}

		/// <summary>
		/// These three types return true, which keeps them out of the configure modules list; every
		/// other type returns false.
		/// </summary>
		public static bool IsHiddenFromConfigureModulesList(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.MotorControl:
				case ProductType.DortadexCore:
				case ProductType.NorrorexGcx:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true for the two integration hub types. LinkHub is not included here, although
		/// IsSingleRoomOnly and RequiresRoomToRegister treat it alongside them.
		/// </summary>
		public static bool IsIntegrationHub(this ProductType productType)
		{
			if (productType == ProductType.NorrorexHub || productType == ProductType.TrolmasterHub)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists only the stand-alone irrigation controllers. The as-module forms return false.
		/// </summary>
		public static bool IsIrrigationController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.IrrigationControllerGs3:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.PrecisionIrrigationController:
					return true;
			}
			return false;
		}

		/// <summary>
		/// IrrigationControllerTeros10 is grouped with the EC-5 variants here, and the EC-5 module
		/// form is included.
		/// </summary>
		public static bool IsIrrigationControllerWithEc5(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.IrrigationControllerAsModuleEc5:
				case ProductType.IrrigationControllerTeros10:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts both the controller and the module form of the GS3 variant.
		/// </summary>
		public static bool IsIrrigationControllerWithGs3(this ProductType productType)
		{
			if (productType == ProductType.IrrigationControllerGs3 || productType == ProductType.IrrigationControllerAsModuleGs3)
			{
				return true;
			}
			return false;
		}

		public static bool IsPrecisionIrrigationController(this ProductType productType)
		{
			// True only for enum values 75 and 76, using the same unsigned wraparound test as the
			// other range checks.
			if ((uint)(productType - 75) <= 1u)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the nine earliest controller types. SupportsLedSettings uses the same set minus
		/// IrrigationController.
		/// </summary>
		public static bool IsLegacyController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController:
				case ProductType.EnvironmentController:
				case ProductType.EnvironmentControllerWithoutCo2:
				case ProductType.EnvironmentController003:
				case ProductType.EnvironmentControllerWithoutCo2003:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.EnvironmentController004:
				case ProductType.IrrigationController:
					return true;
			}
			return false;
		}

		public static bool IsLightingController(this ProductType productType)
		{
			// Combines two named members with the range 38 to 39. For example, enum value 38 gives
			// 0 after the subtraction and passes, while 40 gives 2 and fails.
			if (productType == ProductType.LightingController002 || (uint)(productType - 38) <= 1u || productType == ProductType.LightingControllerIluminar)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only RemoteLightRelay counts as a light fixture.
		/// </summary>
		public static bool IsLightFixture(this ProductType productType)
		{
			if (productType == ProductType.RemoteLightRelay)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the types that hold several devices. It is the counterpart of IsSingleDevice, but
		/// the two lists do not cover every type between them, so a type can return false from
		/// both.
		/// </summary>
		public static bool IsMultiDevice(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.PowerBank:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.Ec3:
				case ProductType.Ec6:
				case ProductType.IrrigationControllerGs3:
				case ProductType.LightingController002:
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.PowerLinkThreeChannel:
				case ProductType.DosingPumpEightChannelExpansion:
				case ProductType.TwentyFourChannelOutputExpansionModule:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.SixteenChannelOutputExpansionModule:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.EightChannelOutputExpansionModule:
				case ProductType.FourChannelInputOutputController:
				case ProductType.LightingControllerIluminar:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.MotorController:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.RoomControllerDigitalOutputModule:
				case ProductType.RoomControllerAnalogOutputModule:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the types returning true here. It mixes controllers, nutrient modules and the two
		/// lighting expansions.
		/// </summary>
		public static bool IsPhotonController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.NutrientController:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.Ec1:
				case ProductType.Ec3:
				case ProductType.Ec6:
				case ProductType.IrrigationControllerGs3:
				case ProductType.LightingController002:
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.NutrientControllerExpansion:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.NutrientController006:
				case ProductType.LightingControllerIluminar:
				case ProductType.NutrientController008:
				case ProductType.PrecisionIrrigationController:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Billing test for modules. IsProBillableController is a separate test, and a type can
		/// pass either one, both or neither.
		/// </summary>
		public static bool IsProBillableModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.NutrientController:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.IrrigationController:
				case ProductType.IrrigationControllerEc5:
				case ProductType.Ec1:
				case ProductType.IrrigationControllerGs3:
				case ProductType.IrrigationControllerAsModuleEc5:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.NutrientController006:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.IrrigationControllerTeros10:
				case ProductType.FourChannelInputModule:
				case ProductType.NutrientController008:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.BatchTankController001:
				case ProductType.BatchTankControllerAsModule001:
					return true;
			}
			return false;
		}

		public static bool IsProBillableController(this ProductType productType)
		{
			// True for enum values 32 and 33 and for DortadexCore. Values 32 and 33 are also the
			// two that AllowsRuleThrottling accepts for dosing devices.
			if ((uint)(productType - 32) <= 1u || productType == ProductType.DortadexCore)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Single-output types. Unlike IsMultiDevice, this list includes MotorControl and
		/// PowerLinkMoko.
		/// </summary>
		public static bool IsSingleDevice(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.DosingPumpSingle:
				case ProductType.PowerBlockSingle:
				case ProductType.RemoteLightRelay:
				case ProductType.PowerLink:
				case ProductType.PowerLinkDehumidifier:
				case ProductType.MotorControl:
				case ProductType.PowerLinkMoko:
					return true;
			}
			return false;
		}

		public static bool IsRoomControllerModule(this ProductType productType)
		{
			// True only for enum values 79, 80 and 81: the subtraction gives 0 to 2, and
			// everything else exceeds 2 as an unsigned value.
			if ((uint)(productType - 79) <= 2u)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the as-module and nutrient module types. Each of them also returns true from
		/// IsWirelessModule.
		/// </summary>
		public static bool IsWirelessPhotonModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.IrrigationControllerAsModuleEc5:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.PrecisionIrrigationControllerAsModule:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Most listed types are wireless whatever the expansion slot. EnvironmentModule002 depends
		/// on the slot it occupies.
		/// </summary>
		public static bool IsWirelessModule(this ProductType productType, byte? expansionIndex = null)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.DosingPumpSingle:
				case ProductType.PowerBlockSingle:
				case ProductType.EnvironmentModule:
				case ProductType.PowerBank:
				case ProductType.RemoteLightRelay:
				case ProductType.PowerLink:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.IrrigationControllerAsModuleEc5:
				case ProductType.WeatherStationModule:
				case ProductType.PowerLinkThreeChannel:
				case ProductType.PowerLinkDehumidifier:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.CanopyModule:
				case ProductType.FourChannelInputModule:
				case ProductType.DraginoLhtTeros12:
				case ProductType.PrecisionIrrigationControllerAsModule:
				case ProductType.BatchTankControllerAsModule001:
					return true;
				case ProductType.EnvironmentModule002:
					// With no index given, EnvironmentModule002 counts as wireless. With an index,
					// only slot 0 does; for example, expansionIndex 2 returns false.
					if (expansionIndex.HasValue)
					{
						return expansionIndex == 0;
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// This simply delegates, so the result changes whenever the IsController list changes.
		/// </summary>
		public static bool SupportsDayRangeSettings(this ProductType productType)
		{
			return productType.IsController();
		}

		/// <summary>
		/// Only the dehumidifier power link supports linking.
		/// </summary>
		public static bool SupportsLinking(this ProductType productType)
		{
			if (productType == ProductType.PowerLinkDehumidifier)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Lists the eight legacy nutrient and environment controller types, and no others.
		/// </summary>
		public static bool SupportsLedSettings(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController:
				case ProductType.EnvironmentController:
				case ProductType.EnvironmentControllerWithoutCo2:
				case ProductType.EnvironmentController003:
				case ProductType.EnvironmentControllerWithoutCo2003:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.EnvironmentController004:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Only EnvironmentModule002 returns true. The older EnvironmentModule returns false.
		/// </summary>
		public static bool SupportsOfflineAlerts(this ProductType productType)
		{
			if (productType == ProductType.EnvironmentModule002)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// This list is currently identical to the one in SupportsSoilSubstrateAndEcConfig. The two
		/// are kept as separate methods, so a change to one does not carry over to the other.
		/// </summary>
		public static bool SupportsPerProbeSubstrateConfig(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.IrrigationControllerTeros12:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
					return true;
			}
			return false;
		}

		public static bool SupportsSoilSubstrateAndEcConfig(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.IrrigationControllerTeros12:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the display name in two steps. First, the plain description is replaced by
		/// vendor-specific text for hub and link modules when a vendor name is given. Second, "
		/// (Aggregate)" is appended when isAggregate is set.
		/// </summary>
		public static string ToDescription(this ProductType productType, bool isAggregate, string? vendorProductName = null)
		{
			string result = productType.ToDescription();
			// A null or empty vendor name keeps the plain description. For NorrorexModule with
			// "HXT" and isAggregate true, the result is "Norrorex HXT (Aggregate)".
			if (!string.IsNullOrEmpty(vendorProductName))
			{
				switch (productType)
				{
					case ProductType.NorrorexModule:
						result = "Norrorex " + vendorProductName;
						break;
					case ProductType.TrolmasterModule:
						result = "TrolMaster " + vendorProductName;
						break;
					case ProductType.LinkModule:
						// For LinkModule the vendor text comes wholly from
						// VendorProducts.ToDescription, so the enum description is replaced rather
						// than prefixed.
						result = VendorProducts.ToDescription(vendorProductName);
						break;
				}
			}
			if (!isAggregate)
			{
				return result;
			}
			return result + " (Aggregate)";
		}

		/// <summary>
		/// Several enum members share one label, such as every environment controller version. Text
		/// alone cannot recover the exact type, which is why the inventory list adds suffixes.
		/// </summary>
		public static string ToDescription(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
					return "Nutrient Controller v001";
				case ProductType.NutrientController006:
					return "Nutrient Controller v006";
				case ProductType.NutrientController008:
					return "Nutrient Controller v008";
				case ProductType.BatchTankController001:
					return "Batch Tank Controller v001";
				case ProductType.NutrientControllerExpansion:
					return "Nutrient Controller Expansion";
				case ProductType.NutrientControllerExpansion005:
					return "Nutrient Controller Expansion v005";
				case ProductType.EnvironmentController:
				case ProductType.EnvironmentControllerWithoutCo2:
				case ProductType.EnvironmentController003:
				case ProductType.EnvironmentControllerWithoutCo2003:
				case ProductType.EnvironmentController004:
					return "Environment Controller";
				case ProductType.EnvironmentModule:
				case ProductType.EnvironmentModule002:
					return "Environment Module";
				case ProductType.EnvironmentExpansionModule:
					return "Environment Expansion Module";
				case ProductType.CanopyModule:
					return "Canopy Sensor Module";
				case ProductType.WeatherStationModule:
					return "Weather Station Module";
				case ProductType.Ec1:
					return "EC-1 Environment Controller";
				case ProductType.Ec3:
					return "EC-3 Environment Controller";
				case ProductType.Ec6:
					return "EC-6 Environment Controller";
				case ProductType.DortadexCore:
					return "Dortadex Core";
				case ProductType.IrrigationController:
					return "Irrigation Controller v001";
				case ProductType.IrrigationControllerEc5:
					return "Irrigation Controller w/ EC-5";
				case ProductType.IrrigationControllerGs3:
					return "Irrigation Controller w/ GS3";
				case ProductType.IrrigationControllerTeros10:
					return "Irrigation Controller w/ TEROS 10";
				case ProductType.IrrigationControllerTeros12:
					return "Irrigation Controller w/ TEROS 12";
				case ProductType.PrecisionIrrigationController:
					return "Precision Irrigation Controller";
				case ProductType.IrrigationControllerAsModuleEc5:
					return "Irrigation Module w/ EC-5";
				case ProductType.IrrigationControllerAsModuleGs3:
					return "Irrigation Module w/ GS3";
				case ProductType.IrrigationControllerAsModuleTeros12:
					return "Irrigation Module w/ TEROS 12";
				case ProductType.PrecisionIrrigationControllerAsModule:
					return "Precision Irrigation Module";
				case ProductType.LightingController002:
					return "Lighting Controller";
				case ProductType.LightingControllerIluminar:
					return "Iluminar Lighting Controller";
				case ProductType.LightingControllerTwoChannelExpansion:
					return "Lighting Controller Expansion (2 ch)";
				case ProductType.LightingControllerFourChannelExpansion:
					return "Lighting Controller Expansion (4 ch)";
				case ProductType.FourChannelInputOutputController:
					return "4-channel I/O Controller";
				case ProductType.FourChannelInputModule:
					return "4-channel Input Module";
				case ProductType.NutrientModule:
				case ProductType.NutrientModuleWithMultiSwitch:
					return "Nutrient Module";
				case ProductType.BatchTankControllerAsModule001:
					return "Batch Tank Module v001";
				case ProductType.PowerBlockSingle:
					return "Power Block";
				case ProductType.PowerLink:
					return "Power Link";
				case ProductType.PowerLinkDehumidifier:
					return "Dehum Module";
				case ProductType.PowerLinkThreeChannel:
					return "Power Link (3 ch, 24 volts)";
				case ProductType.PowerLinkMoko:
					return "powerLINK";
				case ProductType.PowerBank:
					return "Power Bank";
				case ProductType.RemoteLightRelay:
					return "Remote Light Relay";
				case ProductType.DosingPumpSingle:
					return "Dosing Pump";
				case ProductType.DosingPumpEightChannelExpansion:
					return "Dosing Pump Expansion (8 ch)";
				case ProductType.InputExpansionModule:
					return "Input Expansion Module";
				case ProductType.EightChannelOutputExpansionModule:
					return "Output Expansion (8 ch)";
				case ProductType.SixteenChannelOutputExpansionModule:
					return "Output Expansion (16 ch)";
				case ProductType.TwentyFourChannelOutputExpansionModule:
					return "Output Expansion (24 ch)";
				case ProductType.CurrentLoopExpansionModule:
					return "4-20 mA Current Loop Output Expansion (8 ch)";
				case ProductType.EightChannelAnalogExpansionModule:
					return "Analog I/O Expansion (8 ch)";
				case ProductType.CurrentLoopInputExpansionModule:
					return "4-20 mA Current Loop Input Expansion (4 ch)";
				case ProductType.MotorController:
					return "Motor Controller";
				case ProductType.MotorControl:
					return "Motor Control";
				case ProductType.BacnetGateway:
					return "BACnet IP Gateway";
				case ProductType.BacnetMstp:
					return "BACnet MS/TP Module";
				case ProductType.DraginoGateway:
					return "High-Density Gateway";
				case ProductType.DraginoLhtTeros12:
					return "High-Density LHT + TEROS 12";
				case ProductType.RoomControllerDigitalOutputModule:
					return "Digital Outputs (16 + 4 ch)";
				case ProductType.RoomControllerInputModule:
					return "Universal Inputs (8 ch)";
				case ProductType.RoomControllerAnalogOutputModule:
					return "Analog Outputs (8 ch)";
				case ProductType.NorrorexGcx:
					return "Norrorex GCX";
				case ProductType.NorrorexHub:
					return "Integration Hub (AGT)";
				case ProductType.NorrorexModule:
					return "Integration Hub Module (AGT)";
				case ProductType.TrolmasterHub:
					return "Integration Hub (TM)";
				case ProductType.TrolmasterModule:
					return "Integration Hub Module (TM)";
				case ProductType.AranetBaseStation:
					return "ARANET Base Station";
				case ProductType.AranetSensorModule:
					return "ARANET Sensor Module";
				case ProductType.LinkHub:
					return "LINKS HUB";
				case ProductType.LinkModule:
					return "Link Module";
				// Any type without its own case shows its enum member name as returned by
				// ToString, so new members get a fallback label automatically.
				default:
					return productType.ToString();
			}
		}

		/// <summary>
		/// This covers the same two types that ToBacnetChildDevices and ToBacnetChildSensors accept
		/// before building anything.
		/// </summary>
		public static bool IsBacNetProduct(this ProductType productType)
		{
			if (productType == ProductType.BacnetGateway || productType == ProductType.BacnetMstp)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// MotorControl is counted as an expansion module here, while MotorController is not.
		/// </summary>
		public static bool IsExpansionModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.InputExpansionModule:
				case ProductType.LightingControllerTwoChannelExpansion:
				case ProductType.LightingControllerFourChannelExpansion:
				case ProductType.NutrientControllerExpansion:
				case ProductType.DosingPumpEightChannelExpansion:
				case ProductType.TwentyFourChannelOutputExpansionModule:
				case ProductType.CurrentLoopExpansionModule:
				case ProductType.EnvironmentExpansionModule:
				case ProductType.SixteenChannelOutputExpansionModule:
				case ProductType.MotorControl:
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.EightChannelOutputExpansionModule:
				case ProductType.CurrentLoopInputExpansionModule:
				case ProductType.NutrientControllerExpansion005:
					return true;
			}
			return false;
		}

		/// <summary>
		/// A null value returns false; otherwise the call is forwarded to the non-nullable
		/// overload.
		/// </summary>
		public static bool IsExpansionModule(this ProductType? productType)
		{
			if (productType != null)
			{
				return productType.Value.IsExpansionModule();
			}
			return false;
		}

		/// <summary>
		/// True for both the controller and the module form of the TEROS 12 irrigation product.
		/// </summary>
		public static bool IsIrrigationControllerTeros12(this ProductType productType)
		{
			if (productType != ProductType.IrrigationControllerTeros12)
			{
				return productType == ProductType.IrrigationControllerAsModuleTeros12;
			}
			return true;
		}

		/// <summary>
		/// Lists the GS3, TEROS 12 and precision irrigation variants in both forms. The EC-5 and
		/// TEROS 10 variants return false.
		/// </summary>
		public static bool IsMultiSoilSensorModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.IrrigationControllerGs3:
				case ProductType.IrrigationControllerTeros12:
				case ProductType.IrrigationControllerAsModuleGs3:
				case ProductType.IrrigationControllerAsModuleTeros12:
				case ProductType.PrecisionIrrigationController:
				case ProductType.PrecisionIrrigationControllerAsModule:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Includes the nutrient controller expansions and the batch tank module as well as both
		/// nutrient module types.
		/// </summary>
		public static bool IsNutrientModule(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientModule:
				case ProductType.NutrientModuleWithMultiSwitch:
				case ProductType.NutrientControllerExpansion:
				case ProductType.NutrientControllerExpansion005:
				case ProductType.BatchTankControllerAsModule001:
					return true;
			}
			return false;
		}

		public static bool IsOnBoardExpansion(this ProductType productType)
		{
			// True for enum values 37 to 39 and for NutrientControllerExpansion. This range
			// overlaps the 38 to 39 range used by IsLightingController.
			if ((uint)(productType - 37) <= 2u || productType == ProductType.NutrientControllerExpansion)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only for PowerBlockSingle and PowerLink. The three-channel, dehumidifier and Moko
		/// power link types return false.
		/// </summary>
		public static bool IsPowerLink(this ProductType productType)
		{
			if (productType != ProductType.PowerBlockSingle)
			{
				return productType == ProductType.PowerLink;
			}
			return true;
		}

		/// <summary>
		/// Integration and BACnet input types always need a calibration unit of measure. Nutrient
		/// and batch tank types need one only for certain current loop inputs.
		/// </summary>
		public static bool RequiresCalibrationUnitOfMeasure(this ProductType productType, ParticleSensor particleSensor)
		{
			switch (productType)
			{
				case ProductType.EightChannelAnalogExpansionModule:
				case ProductType.BacnetGateway:
				case ProductType.CurrentLoopInputExpansionModule:
				case ProductType.BacnetMstp:
				case ProductType.RoomControllerInputModule:
				case ProductType.NorrorexModule:
				case ProductType.TrolmasterModule:
				case ProductType.LinkModule:
					return true;
				case ProductType.NutrientModule:
				case ProductType.NutrientControllerExpansion005:
				case ProductType.NutrientController008:
				case ProductType.BatchTankController001:
				case ProductType.BatchTankControllerAsModule001:
					// The sensor test passes for ParticleSensor values 59 to 62 and for
					// CurrentLoopInput5. For example, value 63 gives 4 after the subtraction,
					// which exceeds 3, so it fails unless it is CurrentLoopInput5.
					if ((uint)(particleSensor - 59) <= 3u || particleSensor == ParticleSensor.CurrentLoopInput5)
					{
						return true;
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// Builds one inventory entry. The suffix defaults to empty, so most entries show the bare
		/// description.
		/// </summary>
		private static KeyValuePair<string, string> getProductTypeSelectListItem(ProductType productType, string suffix = "")
		{
			// The enum is converted to byte, then widened to int, so the key is the decimal text
			// of that byte value.
			int hexVal = (byte)productType;
			return new KeyValuePair<string, string>(hexVal.ToString(), productType.ToDescription() + suffix);
		}

		/// <summary>
		/// Returns controllable BACnet outputs for a module. Non-BACnet types and unknown vendor
		/// names give an empty list, never null. Each vendor name has a plain form and an "F-" form
		/// that build the same devices.
		/// </summary>
		public static IEnumerable<AddBacnetDeviceModel> ToBacnetChildDevices(this ProductType productType, int moduleId, string vendorProductName, int existingDeviceQty, string? commonName, DeviceType deviceType = DeviceType.None)
		{
			var children = new List<AddBacnetDeviceModel>();
			if (productType != ProductType.BacnetMstp && productType != ProductType.BacnetGateway)
			{
				return children;
			}
			switch (vendorProductName)
			{
				case "BMT-F-DIO4/2":
				case "BMT-DIO4/2":
					// This module type ignores existingDeviceQty and commonName and always
					// produces two outputs with fixed names.
					addBmtDio4ChildDevices(moduleId, deviceType, children);
					break;
				case "BMT-F-DO4":
				case "BMT-DO4":
					// Binary outputs are numbered after the devices the module already has. With
					// commonName "Fan" and existingDeviceQty 2, the names are "Fan 3" to "Fan 6",
					// on instances 1 to 4.
					addBmtDo4ChildDevices(moduleId, deviceType, children, existingDeviceQty, commonName);
					break;
				case "BMT-F-TO4":
				case "BMT-TO4":
					addBmtTo4ChildDevices(moduleId, deviceType, children, existingDeviceQty, commonName);
					break;
				case "BMT-F-AOP2":
				case "BMT-AOP2":
					// Both AOP variants share one helper, and the count argument decides whether
					// two or four analog outputs are created.
					addBmtAop4ChildDevices(moduleId, deviceType, children, existingDeviceQty, commonName, 2);
					break;
				case "BMT-F-AOP4":
				case "BMT-AOP4":
					addBmtAop4ChildDevices(moduleId, deviceType, children, existingDeviceQty, commonName, 4);
					break;
				case "BMT-F-AO4":
				case "BMT-AO4":
					addBmtAo4ChildDevices(moduleId, deviceType, children, existingDeviceQty, commonName);
					break;
			}
			return children;
		}

		/// <summary>
		/// These four types are limited to a single room. RequiresRoomToRegister has the same list
		/// plus AranetBaseStation.
		/// </summary>
		public static bool IsSingleRoomOnly(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.PrecisionIrrigationController:
				case ProductType.NorrorexHub:
				case ProductType.TrolmasterHub:
				case ProductType.LinkHub:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Creates binary output instances 1 and 2 with the on/off interface. These are the output
		/// half of the DIO4/2 module; addBmtDio4ChildSensors creates the four inputs.
		/// </summary>
		private static void addBmtDio4ChildDevices(int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children)
		{
			addChildDevice("BMT-DIO4/2 DO 1", BacnetObjectType.Binary_Output, 1u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
			addChildDevice("BMT-DIO4/2 DO 2", BacnetObjectType.Binary_Output, 2u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
		}

		/// <summary>
		/// Creates binary input instances 1 to 4 with change-of-value subscription enabled. They
		/// are named after commonName and numbered on from existingSensorQty.
		/// </summary>
		private static void addBmtDio4ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int existingSensorQty, string? commonName)
		{
			// When commonName is null, string concatenation treats it as empty, so names come out
			// as a leading space followed by the number, such as " 1".
			addChildSensor("" + commonName + " " + (existingSensorQty + 1) + "", BacnetObjectType.Binary_Input, 1u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 2) + "", BacnetObjectType.Binary_Input, 2u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 3) + "", BacnetObjectType.Binary_Input, 3u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 4) + "", BacnetObjectType.Binary_Input, 4u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
		}

		/// <summary>
		/// The deviceType argument is not used here. Every output is forced to DosingPumpInline
		/// with a percentage slider, so AllowsRuleThrottling returns true for these devices at its
		/// first check.
		/// </summary>
		private static void addBmtTo4ChildDevices(int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children, int existingDeviceQty, string? commonName)
		{
			addChildDevice("" + commonName + " " + (existingDeviceQty + 1) + "", BacnetObjectType.Analog_Output, 1u, moduleId, DeviceType.DosingPumpInline, children, InterfaceType.PercentageSlider, DataPointMetric.SwitchState, UnitOfMeasure.Percentage);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 2) + "", BacnetObjectType.Analog_Output, 2u, moduleId, DeviceType.DosingPumpInline, children, InterfaceType.PercentageSlider, DataPointMetric.SwitchState, UnitOfMeasure.Percentage);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 3) + "", BacnetObjectType.Analog_Output, 3u, moduleId, DeviceType.DosingPumpInline, children, InterfaceType.PercentageSlider, DataPointMetric.SwitchState, UnitOfMeasure.Percentage);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 4) + "", BacnetObjectType.Analog_Output, 4u, moduleId, DeviceType.DosingPumpInline, children, InterfaceType.PercentageSlider, DataPointMetric.SwitchState, UnitOfMeasure.Percentage);
		}

		private static void addBmtAop4ChildDevices(int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children, int existingDeviceQty, string? commonName, int outputDeviceQty)
		{
			// The loop runs from 1 to outputDeviceQty inclusive, so the count is both the number
			// of devices and the highest instance number. A count of 2 creates instances 1 and 2,
			// named existingDeviceQty + 1 and + 2.
			for (int i = 1; i <= outputDeviceQty; i++)
			{
				addChildDevice("" + commonName + " " + (existingDeviceQty + i) + "", BacnetObjectType.Analog_Output, (uint)i, moduleId, deviceType, children, InterfaceType.PercentageSlider, DataPointMetric.Voltage, UnitOfMeasure.Volts);
			}
		}

		/// <summary>
		/// Builds the same four volt-rated analog outputs as addBmtAop4ChildDevices does with a
		/// count of 4, written out one call per instance.
		/// </summary>
		private static void addBmtAo4ChildDevices(int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children, int existingDeviceQty, string? commonName)
		{
			addChildDevice("" + commonName + " " + (existingDeviceQty + 1) + "", BacnetObjectType.Analog_Output, 1u, moduleId, deviceType, children, InterfaceType.PercentageSlider, DataPointMetric.Voltage, UnitOfMeasure.Volts);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 2) + "", BacnetObjectType.Analog_Output, 2u, moduleId, deviceType, children, InterfaceType.PercentageSlider, DataPointMetric.Voltage, UnitOfMeasure.Volts);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 3) + "", BacnetObjectType.Analog_Output, 3u, moduleId, deviceType, children, InterfaceType.PercentageSlider, DataPointMetric.Voltage, UnitOfMeasure.Volts);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 4) + "", BacnetObjectType.Analog_Output, 4u, moduleId, deviceType, children, InterfaceType.PercentageSlider, DataPointMetric.Voltage, UnitOfMeasure.Volts);
		}

		/// <summary>
		/// Creates analog input instances 1 to 4 with the Voltage metric and a Percentage unit, all
		/// with change-of-value subscription enabled.
		/// </summary>
		private static void addBmtCi4ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int existingDeviceQty, string? commonName)
		{
			addChildSensor("" + commonName + " " + (existingDeviceQty + 1) + "", BacnetObjectType.Analog_Input, 1u, moduleId, children, DataPointMetric.Voltage, UnitOfMeasure.Percentage, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingDeviceQty + 2) + "", BacnetObjectType.Analog_Input, 2u, moduleId, children, DataPointMetric.Voltage, UnitOfMeasure.Percentage, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingDeviceQty + 3) + "", BacnetObjectType.Analog_Input, 3u, moduleId, children, DataPointMetric.Voltage, UnitOfMeasure.Percentage, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingDeviceQty + 4) + "", BacnetObjectType.Analog_Input, 4u, moduleId, children, DataPointMetric.Voltage, UnitOfMeasure.Percentage, SupportCovSubscription: true);
		}

		/// <summary>
		/// Builds four on/off binary outputs on instances 1 to 4, passing the caller's deviceType
		/// through unchanged.
		/// </summary>
		private static void addBmtDo4ChildDevices(int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children, int existingDeviceQty, string? commonName)
		{
			addChildDevice("" + commonName + " " + (existingDeviceQty + 1) + "", BacnetObjectType.Binary_Output, 1u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 2) + "", BacnetObjectType.Binary_Output, 2u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 3) + "", BacnetObjectType.Binary_Output, 3u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
			addChildDevice("" + commonName + " " + (existingDeviceQty + 4) + "", BacnetObjectType.Binary_Output, 4u, moduleId, deviceType, children, InterfaceType.OnOff, DataPointMetric.SwitchState, UnitOfMeasure.OnOff);
		}

		/// <summary>
		/// Builds the same four binary inputs as the sensor half of the DIO4/2 module.
		/// </summary>
		private static void addBmtDi4ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int existingSensorQty, string? commonName)
		{
			addChildSensor("" + commonName + " " + (existingSensorQty + 1) + "", BacnetObjectType.Binary_Input, 1u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 2) + "", BacnetObjectType.Binary_Input, 2u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 3) + "", BacnetObjectType.Binary_Input, 3u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
			addChildSensor("" + commonName + " " + (existingSensorQty + 4) + "", BacnetObjectType.Binary_Input, 4u, moduleId, children, DataPointMetric.SwitchState, UnitOfMeasure.OnOff, SupportCovSubscription: true);
		}

		/// <summary>
		/// Creates a single pulse converter point on instance 1, reported as a flow rate in gallons
		/// per minute.
		/// </summary>
		private static void addBmtSi4ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int existingSensorQty, string? commonName)
		{
			addChildSensor("" + commonName + " " + (existingSensorQty + 1) + "", BacnetObjectType.PulseConverter, 1u, moduleId, children, DataPointMetric.FlowRate, UnitOfMeasure.GallonsPerMinute, SupportCovSubscription: true);
		}

		/// <summary>
		/// Names carry moduleNumber rather than a running count, so two such modules give
		/// "Temperature 1" and "Temperature 2". The analog inputs sit on instances 0, 1 and 5, and
		/// VPD is a Virtual point on instance 0. Change-of-value subscription stays off.
		/// </summary>
		private static void addEe8720ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int moduleNumber)
		{
			addChildSensor("Temperature " + moduleNumber + "", BacnetObjectType.Analog_Input, 0u, moduleId, children, DataPointMetric.Temperature, UnitOfMeasure.Fahrenheit);
			addChildSensor("Relative Humidity " + moduleNumber + "", BacnetObjectType.Analog_Input, 1u, moduleId, children, DataPointMetric.Humidity, UnitOfMeasure.Percentage);
			addChildSensor("CO2 " + moduleNumber + "", BacnetObjectType.Analog_Input, 5u, moduleId, children, DataPointMetric.CarbonDioxideLevel, UnitOfMeasure.PartsPerMillion);
			addChildSensor("VPD " + moduleNumber + "", BacnetObjectType.Virtual, 0u, moduleId, children, DataPointMetric.VaporPressureDeficit, UnitOfMeasure.kPa);
		}

		/// <summary>
		/// Builds the same four named points as addEe8720ChildSensors, but the analog inputs sit on
		/// instances 1, 2 and 3. VPD is again a Virtual point on instance 0.
		/// </summary>
		private static void addSenvaTotalSenseAq2ChildSensors(int moduleId, List<AddBacnetSensorModel> children, int moduleNumber)
		{
			addChildSensor("Temperature " + moduleNumber + "", BacnetObjectType.Analog_Input, 1u, moduleId, children, DataPointMetric.Temperature, UnitOfMeasure.Fahrenheit);
			addChildSensor("Relative Humidity " + moduleNumber + "", BacnetObjectType.Analog_Input, 2u, moduleId, children, DataPointMetric.Humidity, UnitOfMeasure.Percentage);
			addChildSensor("CO2 " + moduleNumber + "", BacnetObjectType.Analog_Input, 3u, moduleId, children, DataPointMetric.CarbonDioxideLevel, UnitOfMeasure.PartsPerMillion);
			addChildSensor("VPD " + moduleNumber + "", BacnetObjectType.Virtual, 0u, moduleId, children, DataPointMetric.VaporPressureDeficit, UnitOfMeasure.kPa);
		}

		/// <summary>
		/// Every BACnet output ends up here. The object type and instance pair identify the point
		/// on the module, and the remaining arguments are copied onto the new model as given. The
		/// metric and unit default to an on/off switch state.
		/// </summary>
		private static void addChildDevice(string name, BacnetObjectType bacnetObjectType, uint instance, int moduleId, DeviceType deviceType, List<AddBacnetDeviceModel> children, InterfaceType interfaceType, DataPointMetric dataPointMetric = DataPointMetric.SwitchState, UnitOfMeasure unitOfMeasure = UnitOfMeasure.OnOff)
		{
			children.Add(new AddBacnetDeviceModel
			{
				BacnetName = bacnetObjectType,
				Instance = instance,
				Name = name,
				DataPointMetric = dataPointMetric,
				DeviceType = deviceType,
				ModuleId = moduleId,
				UnitOfMeasure = unitOfMeasure,
				InterfaceType = interfaceType
			});
		}

		/// <summary>
		/// Every BACnet input ends up here. Change-of-value subscription defaults to off, so only
		/// helpers that pass true enable it.
		/// </summary>
		private static void addChildSensor(string name, BacnetObjectType bacnetObjectType, uint instance, int moduleId, List<AddBacnetSensorModel> children, DataPointMetric dataPointMetric = DataPointMetric.SwitchState, UnitOfMeasure unitOfMeasure = UnitOfMeasure.OnOff, bool SupportCovSubscription = false)
		{
			children.Add(new AddBacnetSensorModel
			{
				BacnetName = bacnetObjectType,
				Instance = instance,
				Name = name,
				DataPointMetric = dataPointMetric,
				ModuleId = moduleId,
				UnitOfMeasure = unitOfMeasure,
				SupportsCovSubscription = SupportCovSubscription
			});
		}

		/// <summary>
		/// Returns the BACnet input points for a module, following the same rules as
		/// ToBacnetChildDevices: non-BACnet types and unknown names give an empty list. EE872O and
		/// AQ2 are numbered by moduleNumber; the other names are numbered from existingSensorQty.
		/// </summary>
		public static IEnumerable<AddBacnetSensorModel> ToBacnetChildSensors(this ProductType productType, int moduleId, string vendorProductName, int existingSensorQty, int moduleNumber, string? commonName)
		{
			var children = new List<AddBacnetSensorModel>();
			if (productType != ProductType.BacnetMstp && productType != ProductType.BacnetGateway)
			{
				return children;
			}
			switch (vendorProductName)
			{
				case "BMT-F-DIO4/2":
				case "BMT-DIO4/2":
					// The DIO4/2 module appears in both builders. Its outputs come from
					// ToBacnetChildDevices and its inputs from here, so a caller has to call both
					// to get the whole module.
					addBmtDio4ChildSensors(moduleId, children, existingSensorQty, commonName);
					break;
				case "BMT-F-DI4":
				case "BMT-DI4":
					addBmtDi4ChildSensors(moduleId, children, existingSensorQty, commonName);
					break;
				case "BMT-F-CI4":
				case "BMT-CI4":
					addBmtCi4ChildSensors(moduleId, children, existingSensorQty, commonName);
					break;
				case "EE872O":
					addEe8720ChildSensors(moduleId, children, moduleNumber);
					break;
				case "AQ2":
					addSenvaTotalSenseAq2ChildSensors(moduleId, children, moduleNumber);
					break;
				case "BMT-F-SI4":
				case "BMT-SI4":
					addBmtSi4ChildSensors(moduleId, children, existingSensorQty, commonName);
					break;
			}
			return children;
		}

		/// <summary>
		/// Lists the nutrient controllers, including BatchTankController001. The as-module and
		/// expansion forms return false.
		/// </summary>
		public static bool IsNutrientController(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NutrientController:
				case ProductType.NutrientControllerWithMultiSwitch:
				case ProductType.NutrientControllerWithTwoStageFloat:
				case ProductType.NutrientController006:
				case ProductType.NutrientController008:
				case ProductType.BatchTankController001:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Registration of these types needs a room. It is the same set as IsSingleRoomOnly plus
		/// AranetBaseStation.
		/// </summary>
		public static bool RequiresRoomToRegister(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.PrecisionIrrigationController:
				case ProductType.NorrorexHub:
				case ProductType.TrolmasterHub:
				case ProductType.AranetBaseStation:
				case ProductType.LinkHub:
					return true;
			}
			return false;
		}

		public static bool ImplementsEquipmentList(this ProductType productType)
		{
			// True for enum values 82 and 83, the same range IsNorrorexController tests, and for
			// TrolmasterHub and LinkHub.
			if ((uint)(productType - 82) <= 1u || productType == ProductType.TrolmasterHub || productType == ProductType.LinkHub)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every type outside the integration vendor groups returns Vendor.Dortadex.
		/// ProductType.None is the only type that returns Vendor.None.
		/// </summary>
		public static Vendor GetVendor(this ProductType productType)
		{
			switch (productType)
			{
				case ProductType.NorrorexGcx:
				case ProductType.NorrorexHub:
				case ProductType.NorrorexModule:
					return Vendor.Norrorex;
				case ProductType.TrolmasterHub:
				case ProductType.TrolmasterModule:
					return Vendor.TrolMaster;
				case ProductType.AranetBaseStation:
				case ProductType.AranetSensorModule:
					return Vendor.Aranet;
				case ProductType.LinkHub:
				case ProductType.LinkModule:
					// LinkHub and LinkModule are named explicitly, but they get the same value as
					// the default branch.
					return Vendor.Dortadex;
				case ProductType.None:
					return Vendor.None;
				default:
					return Vendor.Dortadex;
			}
		}
	}
}
