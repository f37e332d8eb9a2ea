/*
 * Holds one sensor row's name, value text and unit text, each raising a change notice only when it
 * changes.
 */
using Elnorex.Mobile.ViewModels;

namespace Elnorex.Mobile.Areas.ControllerList.ViewModels
{
	public class OrgDashboardSensorViewModel : BaseViewModel
	{
		private string name;
		private string sensorValue;
		private string sensorUnits;

		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					OnPropertyChanged(nameof(Name));
				}
			}
		}

		public string SensorValue
		{
			get { return sensorValue; }
			set
			{
				if (sensorValue != value)
				{
					sensorValue = value;
					OnPropertyChanged(nameof(SensorValue));
				}
			}
		}

		public string SensorUnits
		{
			get { return sensorUnits; }
			set
			{
				if (sensorUnits != value)
				{
					sensorUnits = value;
					OnPropertyChanged(nameof(SensorUnits));
					// HasSensorUnit is derived from SensorUnits, so a unit change must also
					// announce it; null or whitespace-only units count as none.
					OnPropertyChanged(nameof(HasSensorUnit));
				}
			}
		}

		public bool HasSensorUnit => !string.IsNullOrWhiteSpace(SensorUnits);
	}
}
