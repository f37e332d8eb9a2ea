/*
 * xUnit theories pin how units attach to sensor readings and data point metrics: which unit a
 * sensor reports, then that unit's suffix, precision and gauge range. They also check that
 * alternate enum spellings behave as the canonical unit, and that scaling picker descriptions map
 * back to units. Each test calls the extension methods directly and shares no state, so the tests
 * can run in any order.
 */
using System.Linq;
using Elnorex.Models.Operational;
using Xunit;

namespace Elnorex.Tests
{
    // The unit rules a sensor reading goes through before the app shows it: the sensor's unit,
    // then the unit's suffix, precision and gauge range.
    public class UnitOfMeasureTests
    {
        /// <summary>
        /// Each row traces one sensor through the whole chain. For example, SolutionPh maps to pH,
        /// has no suffix, two decimals and a 4 to 7 gauge.
        /// </summary>
        [Theory]
        [InlineData(ParticleSensor.AmbientTemperature, UnitOfMeasure.Fahrenheit, " °F", 1, 60, 100)]
        [InlineData(ParticleSensor.AmbientHumidity, UnitOfMeasure.Percentage, "%", 0, 0, 100)]
        [InlineData(ParticleSensor.SolutionPh, UnitOfMeasure.pH, null, 2, 4, 7)]
        [InlineData(ParticleSensor.SolutionTds, UnitOfMeasure.PartsPerMillion, " ppm", 0, 0, 5000)]
        [InlineData(ParticleSensor.VaporPressureDeficit, UnitOfMeasure.kPa, " kPa", 2, 0, 2)]
        [InlineData(ParticleSensor.Par, UnitOfMeasure.PPFD, " μmol/m²/s", 0, 0, 1000)]
        [InlineData(ParticleSensor.CurrentLoopInput2, UnitOfMeasure.Milliamps, " mA", 1, 4, 20)]
        [InlineData(ParticleSensor.AnalogInput9, UnitOfMeasure.Volts, " V", 1, 0, 10)]
        [InlineData(ParticleSensor.Switch1, UnitOfMeasure.OnOff, null, 0, 0, 1)]
        public void SensorReadingsTakeTheirUnitsSuffixPrecisionAndRange(ParticleSensor sensor, UnitOfMeasure unit,
            string suffix, int precision, int min, int max)
        {
            Assert.Equal(unit, sensor.GetUnitOfMeasure());
            // A null suffix, as for pH and OnOff, means the reading is shown as a bare number.
            Assert.Equal(suffix, unit.GetSuffix());
            // Precision is reached here through a nullable unit; the spelling test calls it on
            // plain units.
            Assert.Equal(precision, ((UnitOfMeasure?)unit).Precision());
            Assert.Equal(min, unit.GetMinRange());
            // The maximum takes the sensor and the minimum does not, because the top of the gauge
            // can differ for the same unit.
            Assert.Equal(max, unit.GetMaxRange(sensor));
        }

        /// <summary>
        /// The same EC unit tops out at 5 on SolutionTds but at 15 on SoilEc1. SolutionTds in ppm
        /// tops out at 5000 instead.
        /// </summary>
        [Theory]
        [InlineData(ParticleSensor.SolutionTds, 5)]
        [InlineData(ParticleSensor.SoilEc1, 15)]
        public void EcGaugeRangeDependsOnTheSensor(ParticleSensor sensor, int max)
            => Assert.Equal(max, UnitOfMeasure.EC.GetMaxRange(sensor));

        // Services and Mobile spell some units otherwise; they convert and format as the unit, and
        // the name the pickers and query strings show is the unit's own.
        [Theory]
        [InlineData(UnitOfMeasure.Kpa, "kPa")]
        [InlineData(UnitOfMeasure.Celcius, "Celsius")]
        [InlineData(UnitOfMeasure.Temperature_FahrenheitDegree, "Fahrenheit")]
        [InlineData(UnitOfMeasure.ParticlesPerMillion, "PartsPerMillion")]
        [InlineData(UnitOfMeasure.PotentialOfHydrogen, "pH")]
        [InlineData(UnitOfMeasure.Siemens, "EC")]
        public void OtherSpellingsFormatAsTheUnit(UnitOfMeasure spelling, string unitName)
        {
            // Parsing the name yields the canonical member to compare against.
            var unit = (UnitOfMeasure)System.Enum.Parse(typeof(UnitOfMeasure), unitName);
            // Enum ToString names a member with the same underlying value, so a match means the
            // spelling shares the canonical member's value.
            Assert.Equal(unitName, spelling.ToString());
            Assert.Equal(unit.GetSuffix(), spelling.GetSuffix());
            Assert.Equal(unit.Precision(), spelling.Precision());
        }

        /// <summary>
        /// The expected lists are ordered, with "None" first, so this theory also fixes picker
        /// order.
        /// </summary>
        [Theory]
        [InlineData(DataPointMetric.TotalDissolvedSolids, new[] { "None", "PPM (Hanna)", "EC" })]
        [InlineData(DataPointMetric.Temperature, new[] { "None", "Celsius", "Fahrenheit" })]
        [InlineData(DataPointMetric.WindSpeed, new[] { "None", "m/s", "mph", "kph" })]
        public void ScalingPickerListsTheMetricsUnitsAndReadsThemBack(DataPointMetric metric, string[] descriptions)
        {
            // Descriptions are compared as arrays, so their order and count must match exactly.
            Assert.Equal(descriptions, UnitOfMeasureExtensions.GetDescriptions(metric).ToArray());
            // Descriptions depend on the metric, so each unit is turned into text and parsed back
            // under the same metric.
            foreach (var unit in metric.GetUnitOfMeasures())
                Assert.Equal(unit, UnitOfMeasureExtensions.GetFromDescription(unit.ToDescription(metric), metric));
        }

        /// <summary>
        /// The false rows show that humidity and TDS readings are not converted between Fahrenheit
        /// and Celsius.
        /// </summary>
        [Theory]
        [InlineData(ParticleSensor.AmbientTemperature, true)]
        [InlineData(ParticleSensor.WaterTemperature, true)]
        [InlineData(ParticleSensor.SoilTemperatureSerial, true)]
        [InlineData(ParticleSensor.AmbientHumidity, false)]
        [InlineData(ParticleSensor.TotalDissolvedSolid, false)]
        public void OnlyTemperatureSensorsConvertBetweenFahrenheitAndCelsius(ParticleSensor sensor, bool isTemperature)
            => Assert.Equal(isTemperature, sensor.IsTemperatureSensor());

        // Current loop inputs 1 to 4 (59 to 62) and 5 of a nutrient module are scaled by the unit the
        // user sets; its pH input is not.
        [Theory]
        [InlineData(ProductType.NutrientModule, ParticleSensor.CurrentLoopInput1, true)]
        [InlineData(ProductType.NutrientModule, ParticleSensor.CurrentLoopInput4, true)]
        [InlineData(ProductType.NutrientModule, ParticleSensor.CurrentLoopInput5, true)]
        [InlineData(ProductType.NutrientModule, ParticleSensor.SolutionPh, false)]
        [InlineData(ProductType.NutrientController, ParticleSensor.CurrentLoopInput1, false)]
        [InlineData(ProductType.EightChannelAnalogExpansionModule, ParticleSensor.AnalogInput1, true)]
        public void CalibrationUnitIsRequiredForScaledInputs(ProductType productType, ParticleSensor sensor, bool required)
            => Assert.Equal(required, productType.RequiresCalibrationUnitOfMeasure(sensor));
    }
}
