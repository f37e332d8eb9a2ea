/*
 * Tests for the sensor-reading services: unit conversion, formatting for display, the round trip
 * of an edited value, and the parsing of a weather-station report. Conversion is checked through
 * SensorReadingConverter alone. Formatting goes through a SensorReadingFormatter wrapped around a
 * converter whose constructor arguments set the user's preferred units. The formatting tests set
 * the invariant culture first, so the expected strings always use "." as the decimal separator.
 */
using System.Globalization;
using System.Linq;
using Elnorex.Models.Operational;
using Elnorex.Services;
using Xunit;

namespace Elnorex.Tests
{
    public class ServicesReadingsTests
    {
        /// <summary>
        /// The expected values follow fixed factors. Example: 77 °F is (77 − 32) × 5 / 9 = 25 °C;
        /// 1.2 kPa is 12 mbar at 10 mbar per kPa; 1.5 EC is 750 ppm at 500 ppm per unit, and the
        /// reverse case divides by the same factor.
        /// </summary>
        [Theory]
        [InlineData(UnitOfMeasure.Fahrenheit, UnitOfMeasure.Celsius, DataPointMetric.Temperature, 77, 25)]
        [InlineData(UnitOfMeasure.Celsius, UnitOfMeasure.Fahrenheit, DataPointMetric.Temperature, 25, 77)]
        [InlineData(UnitOfMeasure.Kpa, UnitOfMeasure.Millibars, DataPointMetric.VaporPressureDifficit, 1.2, 12)]
        [InlineData(UnitOfMeasure.ElectricalConductivity, UnitOfMeasure.ParticlesPerMillion, DataPointMetric.TotalDissolvedSolids, 1.5, 750)]
        [InlineData(UnitOfMeasure.ParticlesPerMillion, UnitOfMeasure.ElectricalConductivity, DataPointMetric.TotalDissolvedSolids, 750, 1.5)]
        [InlineData(UnitOfMeasure.Lux, UnitOfMeasure.LyonLED450W, DataPointMetric.LightLevel, 20000, 330)]
        public void ReadingsConvertBetweenTheDashboardUnits(UnitOfMeasure from, UnitOfMeasure to, DataPointMetric metric, double value, double expected)
        {
            // Both sides are decimals compared exactly, so a conversion that came out as 24.999…
            // instead of 25 would fail.
            Assert.Equal((decimal)expected, new SensorReadingConverter().GetConvertedValue((decimal)value, from, to, metric));
        }

        [Theory]
        [InlineData(UnitOfMeasure.Celsius, 77, "25.0 °C")]
        [InlineData(UnitOfMeasure.Fahrenheit, 77, "77.0 °F")]
        public void TemperatureSensorShowsInTheUsersUnit(UnitOfMeasure userUnit, double reading, string shown)
        {
            // The culture is set before formatting so the decimal separator does not depend on the
            // machine running the test.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The converter's first argument is the user's temperature unit. Both cases read 77,
            // so the raw temperature is taken as Fahrenheit: in Celsius it becomes 25.0, and in
            // Fahrenheit it stays 77.0, each shown with one decimal and the unit's suffix.
            var formatter = new SensorReadingFormatter(new SensorReadingConverter(userUnit));

            // ConvertAndFormat takes the sensor kind rather than a unit, so the user's unit comes
            // from the converter, not from the call.
            Assert.Equal(shown, formatter.ConvertAndFormat((decimal)reading, ParticleSensor.Temperature));
        }

        [Theory]
        [InlineData(UnitOfMeasure.kPa, 1.234, "1.23 kPa")]
        [InlineData(UnitOfMeasure.Binary, 1, "FULL")]
        [InlineData(UnitOfMeasure.OnOff, 0, "OFF")]
        public void ReadingIsRoundedToItsUnitOrNamedWhenOnOff(UnitOfMeasure unit, double reading, string shown)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // The converter gets no arguments here, because Format takes the unit directly. kPa is
            // rounded to two decimals (1.234 → "1.23 kPa"), while the binary and on/off units are
            // shown as words rather than numbers.
            Assert.Equal(shown, new SensorReadingFormatter(new SensorReadingConverter()).Format((decimal)reading, unit));
        }

        [Theory]
        [InlineData(UnitOfMeasure.ParticlesPerMillion, UnitOfMeasure.MicrosiemensPerCentimeter, 500)]
        [InlineData(UnitOfMeasure.MicrosiemensPerCentimeter, UnitOfMeasure.ParticlesPerMillion, 1000)]
        public void TdsValueEditedInTheUsersUnitIsStoredInTheSensorsUnit(UnitOfMeasure sensorUnit, UnitOfMeasure userUnit, double stored)
        {
            // Only the user's TDS unit is set, through the named argument; every other preference
            // stays at its default.
            var converter = new SensorReadingConverter(tdsUnitOfMeasure: userUnit);
            // The stored value is converted from the sensor's unit into the user's unit, which is
            // what an edit field would show.
            var shown = converter.GetConvertedValue((decimal)stored, sensorUnit, DataPointMetric.TotalDissolvedSolids);

            // This guard proves a real conversion took place, so the round trip below cannot pass
            // merely because both steps do nothing.
            Assert.NotEqual((decimal)stored, shown);
            // GetUnconvertedValue has to undo GetConvertedValue exactly, so the edited value is
            // saved in the sensor's own unit.
            Assert.Equal((decimal)stored, converter.GetUnconvertedValue(shown, sensorUnit, DataPointMetric.TotalDissolvedSolids));
        }

        [Fact]
        public void LightSensorCalibratedInPpfdShowsItsReadingInPpfd()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var converter = new SensorReadingConverter();

            // A light-level reading from a sensor calibrated in PPFD keeps the PPFD suffix instead
            // of taking the user's light unit.
            Assert.Equal(converter.GetSuffix(UnitOfMeasure.PPFD),
                converter.GetSuffix(ParticleSensor.None, UnitOfMeasure.PPFD, DataPointMetric.LightLevel));
            // The value passes through unchanged: 500 in, 500 out.
            Assert.Equal(500m, converter.GetConvertedValue(500m, UnitOfMeasure.PPFD, DataPointMetric.LightLevel));
        }

        [Fact]
        public void WeatherStationReportKeepsItsParApartFromItsPrecipitation()
        {
            // One report of ten fields. The last two are the values checked below: "3" ends up as
            // precipitation and "850" as PAR.
            var data = new[] { "00001234", "1700000000", "21", "60", "1", "1013", "90", "12", "3", "850" };

            // Single requires the report to yield exactly one data point.
            var point = new PipeDataPointsConverter().processPipeDataPoints("weather", ProductType.WeatherStationController, data).Single();

            // Metric, unit and value are compared as one tuple, so a field read from the wrong
            // position or tagged with the wrong unit fails the same assertion.
            Assert.Equal((DataPointMetric.Precipitation, UnitOfMeasure.MillimetersPerHour, 3m), (point.Precipitation.Metric.Value, point.Precipitation.UnitOfMeasure.Value, point.Precipitation.Value.Value));
            Assert.Equal((DataPointMetric.Par, UnitOfMeasure.PPFD, 850m), (point.Par.Metric.Value, point.Par.UnitOfMeasure.Value, point.Par.Value.Value));
        }
    }
}
