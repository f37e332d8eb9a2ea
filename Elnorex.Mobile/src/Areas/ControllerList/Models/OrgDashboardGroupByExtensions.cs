/*
 * Maps OrgDashboardGroupBy values to display text and back. GetDescriptions lists the
 * ToDescription text in Enum.GetValues order. FromDescription scans that same order, matches text
 * case-insensitively and returns null when nothing matches, so an index into the text list
 * converts back to its enum value.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Mobile.Areas.ControllerList.Models
{
	public static class OrgDashboardGroupByExtensions
	{
		public static string ToDescription(this OrgDashboardGroupBy groupBy)
		{
			switch (groupBy)
			{
				case OrgDashboardGroupBy.Module:
					return "Module";
				case OrgDashboardGroupBy.SensorType:
					return "Sensor Type";
				// Values without their own case show their enum name.
				default:
					return groupBy.ToString();
			}
		}

		public static OrgDashboardGroupBy? FromDescription(string description)
		{
			var values = Enum.GetValues(typeof(OrgDashboardGroupBy));

			foreach (OrgDashboardGroupBy value in values)
			{
				var valueDescription = value.ToDescription();
				if (string.Equals(valueDescription, description, StringComparison.OrdinalIgnoreCase))
				{
					return value;
				}
			}

			return null;
		}

		public static IList<string> GetDescriptions()
		{
			var values = Enum.GetValues(typeof(OrgDashboardGroupBy));
			var descriptions = new List<string>();

			foreach (OrgDashboardGroupBy value in values)
			{
				descriptions.Add(value.ToDescription());
			}

			return descriptions;
		}
	}
}
