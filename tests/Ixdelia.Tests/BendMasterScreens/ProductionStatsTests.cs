/*
 * Tests the production statistics view model over the orders database resolved from the container.
 * The database is seeded with three orders in March 1999: two finished, and one unfinished created
 * on 11 March. SeededRepository deletes the three order numbers before adding them again, so every
 * run starts from the same rows. The first test searches by period, then by order number, then
 * resets. The second loads alarms on navigation, then searches the alarm tab over the same period.
 */
using System;
using System.Linq;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Module.ProductionStates.ViewModels;
using Ixdelia.BendMaster.UI.Components;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using Prism.Regions;
using Xunit;

namespace Ixdelia.Tests.BendMasterScreens
{
    /// <summary>Over the real orders database; the orders sit in March 1999, a window no other test uses.</summary>
    public class ProductionStatsTests
    {
        static readonly DateTime Day1 = new DateTime(1999, 3, 10), Day3 = new DateTime(1999, 3, 12);

        static OrderRepository SeededRepository(ScreensContainer screens)
        {
            var orders = screens.Resolve<OrderRepository>();
            // Creates the schema before the deletes and adds run against it.
            orders.InitializeDatabase();
            foreach (var number in new[] { "BMS-STAT-1", "BMS-STAT-2", "BMS-STAT-3" }) orders.Delete(number);
            orders.Add(new Order { OrderNumber = "BMS-STAT-1", ProductName = "BMS_P1", OrderQuantity = 100, ProducedQuantity = 100, CreatedDate = Day1.AddHours(8), FinishedDate = Day1.AddHours(10), AverageOneCostTime = 12, RobotAverageProductionRate = 10, GoodRate = 98 });
            orders.Add(new Order { OrderNumber = "BMS-STAT-2", ProductName = "BMS_P2", OrderQuantity = 60, ProducedQuantity = 50, CreatedDate = Day3.AddHours(8), FinishedDate = Day3.AddHours(15), AverageOneCostTime = 14, RobotAverageProductionRate = 11, GoodRate = 90 });
            // Order 3 has no finish: FinishedDate is DateTime.MinValue, with 20 of 80 produced.
            orders.Add(new Order { OrderNumber = "BMS-STAT-3", ProductName = "BMS_P1", OrderQuantity = 80, ProducedQuantity = 20, CreatedDate = Day1.AddDays(1).AddHours(8), FinishedDate = DateTime.MinValue, GoodRate = 95 });
            return orders;
        }

        [Fact]
        public void SearchByPeriodThenByOrderGivesTotalsAndChartThenResets()
        {
            using var screens = new ScreensContainer();
            SeededRepository(screens);
            var stats = screens.Resolve<ProductionStatsViewModel>();

            stats.StartDate = Day1;
            stats.EndDate = Day3;
            // Setting both dates switches the range to Custom by itself.
            Assert.Equal(TimeRange.Custom, stats.SelectedTimeRange);
            Assert.Contains("BMS-STAT-2", stats.RecentOrderIDList);
            stats.SearchCommand.Execute(null);
            // The totals match orders 1 and 2 alone: 100+50 produced, and (98+90)/2 = 94 good
            // rate.
            Assert.Equal(150, stats.OrderStatistics.TotalProduced);
            Assert.Equal(94, stats.OrderStatistics.GoodRate, 3);
            // There is one label per day of the period, 11 March included.
            Assert.Equal(new[] { "03-10", "03-11", "03-12" }, stats.XAxisLabels);
            Assert.Equal(2, stats.Series2.Length);

            // The dates stay set, so this search narrows to order 3 alone: its one day, 03-11, and
            // one point with its 20 produced.
            stats.OrderNumber = "BMS-STAT-3";
            stats.SearchCommand.Execute(null);
            Assert.Equal(20, stats.OrderStatistics.TotalProduced);
            Assert.Equal(new[] { "03-11" }, stats.XAxisLabels);
            var point = Assert.Single(((StackedColumnSeries<ObservablePoint>)Assert.Single(stats.Series2)).Values);
            Assert.Equal(20, point.Y);

            // Reset returns to the default month range, clears the custom dates and disables
            // custom entry.
            stats.ResetCommand.Execute(null);
            Assert.Equal(TimeRange.ThisMonth, stats.SelectedTimeRange);
            Assert.Null(stats.StartDate);
            Assert.False(stats.IsCustomRangeEnable);
        }

        [Fact]
        public void RecentAlarmsOnArrivalAndAlarmSearchIncludesTheLastDay()
        {
            using var screens = new ScreensContainer();
            var orders = SeededRepository(screens);
            // Guid suffixes keep the names unique, because alarm rows are not deleted between
            // runs.
            string recent = "BMS-recent-" + Guid.NewGuid(), old = "BMS-old-" + Guid.NewGuid();
            orders.AddAlarmParameter(new AlarmParameter { AlarmId = 901, AlarmLevel = 1, Device = DeviceType.Robot, DateTime = DateTime.Now, NameKey = recent });
            // The alarm is stamped 16:00 on the end day. The period's EndDate is midnight of that
            // day, so finding this alarm shows the search covers the whole last day.
            orders.AddAlarmParameter(new AlarmParameter { AlarmId = 902, AlarmLevel = 2, Device = DeviceType.Robot, DateTime = Day3.AddHours(16), NameKey = old });
            var stats = screens.Resolve<ProductionStatsViewModel>();

            // Arrival loads recent alarms and the robot pie chart without any search.
            stats.OnNavigatedTo(new NavigationContext(null));
            Assert.Contains(stats.RecentAlarms, a => a.NameKey == recent);
            Assert.Equal(4, stats.RobotPieSeries.Count);

            // Tab 1 makes the search apply to alarms. The period then excludes the alarm stamped
            // now.
            stats.TabIndex = 1;
            stats.StartDate = Day1;
            stats.EndDate = Day3;
            stats.SearchCommand.Execute(null);
            Assert.Contains(stats.RecentAlarms, a => a.NameKey == old);
            Assert.DoesNotContain(stats.RecentAlarms, a => a.NameKey == recent);
        }
    }
}
