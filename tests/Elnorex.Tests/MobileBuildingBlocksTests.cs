/*
 * Unit tests, run without the app host, of small mobile pieces: `AsyncCommand`'s one-run-at-a-time
 * behaviour, the serial number read from Bluetooth bytes, the emptiness and negation converters,
 * and how `StyledDateTimeChart` sets its vertical axis. `points` supplies chart data one minute
 * apart.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Converters;
using Elnorex.Mobile.Helpers;
using Elnorex.Mobile.Views.Controls;
using Telerik.XamarinForms.Chart;
using Xunit;
using ChartDataPoint = Elnorex.Mobile.Models.ChartDataPoint;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;

namespace Elnorex.Tests
{
    public class MobileBuildingBlocksTests
    {
        [Fact]
        public async Task AsyncCommandRunsItsTaskOnceWhileBusy()
        {
            var runs = 0;
            var release = new TaskCompletionSource<bool>();
            // The task waits on `release`, so the command stays busy until the test sets it.
            var command = new AsyncCommand(async () =>
            {
                runs++;
                await release.Task;
            });

            // Three starts while busy: typed, through `ICommand` with a null parameter, and typed
            // again.
            var first = command.Execute();
            ((ICommand)command).Execute(null);
            var second = command.Execute();

            // A start made while busy returns the task already running rather than a new one.
            Assert.Same(first, second);
            Assert.False(command.CanExecute(null));

            release.SetResult(true);
            await first;

            // Only the first start ran the body, and once the task ends the command can run again.
            Assert.Equal(1, runs);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void BluetoothControllerIsNamedFromTheSerialNumberItSends()
        {
            // The serial number is padded with trailing NUL bytes, which the parser must drop.
            var data = Encoding.ASCII.GetBytes("E00FCE68\0\0");

            var serialNumber = data.GetSerialNumberFromBytes();

            Assert.Equal("E00FCE68", serialNumber);
            Assert.Equal("Dortadex-E00FCE68", serialNumber.GetDisplayName());
            // An empty array yields null, not an empty string.
            Assert.Null(new byte[0].GetSerialNumberFromBytes());
        }

        [Fact]
        public void DashboardListsShowOnlyWhenTheyHaveItems()
        {
            var isEmpty = new EnumerableIsEmptyConverter();
            var isNotEmpty = new EnumerableIsNotEmptyConverter();

            // Null counts as empty, so an absent list hides like an empty one.
            Assert.Equal(true, isEmpty.Convert(null, typeof(bool), null, null));
            Assert.Equal(true, isEmpty.Convert(new List<string>(), typeof(bool), null, null));
            Assert.Equal(true, isNotEmpty.Convert(new[] { "module" }, typeof(bool), null, null));
            Assert.Equal(false, new BooleanNegationConverter().Convert(true, typeof(bool), null, null));
        }

        [Fact]
        public void ChartFitsItsVerticalAxisToTheReadings()
        {
            // The chart is built with the argument false, and its axis is fitted to the series.
            var chart = new StyledDateTimeChart(false);
            chart.Series.Add(new AreaSeries { ItemsSource = points(20, 30) });

            chart.UpdateVerticalAxisScale();

            // Readings 20 and 30 give an axis of 19 to 31, one unit past each end.
            Assert.Equal(19, chart.VerticalNumericalAxis.Minimum);
            Assert.Equal(31, chart.VerticalNumericalAxis.Maximum);
        }

        [Fact]
        public void ChartKeepsFixedLimitsAndOnOffRange()
        {
            // A fixed maximum of 100 keeps the axis at 0 to 100 whatever the readings are.
            var lighting = new StyledDateTimeChart { VerticalAxisMaximum = 100 };
            lighting.Series.Add(new AreaSeries { ItemsSource = points(20, 30) });
            lighting.UpdateVerticalAxisScale();

            // The float sensor's axis is 0 to 1 with no series at all.
            var floatSwitch = new StyledDateTimeChart { ParticleSensor = ParticleSensor.SolutionFloat };

            Assert.Equal(0, lighting.VerticalNumericalAxis.Minimum);
            Assert.Equal(100, lighting.VerticalNumericalAxis.Maximum);
            Assert.Equal(0, floatSwitch.VerticalNumericalAxis.Minimum);
            Assert.Equal(1, floatSwitch.VerticalNumericalAxis.Maximum);
        }


        private static ObservableCollection<ChartDataPoint> points(params double[] values)
        {
            var result = new ObservableCollection<ChartDataPoint>();
            var time = new System.DateTime(2024, 1, 1, 12, 0, 0);
            foreach (var value in values)
            {
                result.Add(new ChartDataPoint(time, value));
                time = time.AddMinutes(1);
            }
            return result;
        }
    }
}
