/*
 * Maps SensorTypeFilter values to display text and back. GetDescriptions yields the ToDescription
 * text in Enum.GetValues order. FromDescription walks that order and returns the first value whose
 * text matches case-insensitively, e.g. "environment sensors" gives ShowEnvironment, or null when
 * none does.
 */
using System;
using System.Collections.Generic;
using Elnorex.Models.Api;

namespace Elnorex.Mobile.Areas.ControllerList.Models
{
	public static class SensorTypeFilterExtensions
	{
		public static string ToDescription(this SensorTypeFilter filter)
		{
			switch (filter)
			{
				case SensorTypeFilter.ShowAll:
					return "Show All";
				case SensorTypeFilter.ShowEnvironment:
					return "Environment Sensors";
				case SensorTypeFilter.ShowNutrients:
					return "Nutrient Sensors";
				// Any value without its own case falls back to its enum name, which
				// FromDescription still maps back.
				default:
					return filter.ToString();
			}
		}

		public static SensorTypeFilter? FromDescription(string description)
		{
			var values = Enum.GetValues(typeof(SensorTypeFilter));

			foreach (SensorTypeFilter value in values)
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
			var values = Enum.GetValues(typeof(SensorTypeFilter));
			var descriptions = new List<string>();

			foreach (SensorTypeFilter value in values)
			{
				descriptions.Add(value.ToDescription());
			}

			return descriptions;
		}
	}
}
