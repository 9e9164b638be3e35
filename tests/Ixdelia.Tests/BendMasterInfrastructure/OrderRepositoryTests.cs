/*
 * Runs the order repository against its database, covering order add, read, update and delete,
 * statistics per time range, alarm logging and remaining plates. Repository calls
 * InitializeDatabase before each test uses it. Each test deletes its own order numbers before
 * adding them, so reruns over the same database start from the same rows. Derived rates and
 * averages are checked with worked numbers.
 */
using System;
using System.Linq;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.UI.Components;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    /// <summary>Over the real orders database (orders.db where the tests run); numbers and ids are this file's own.</summary>
    public class OrderRepositoryTests
    {
        static OrderRepository Repository()
        {
            var orders = new OrderRepository();
            orders.InitializeDatabase();
            return orders;
        }

        [Fact]
        public void OrdersAreAddedReadUpdatedAndDeleted()
        {
            var orders = Repository();
            // Deleting first clears a row that an earlier run may have left with the same number.
            orders.Delete("BMI-CRUD-1");
            orders.Add(new Order { OrderNumber = "BMI-CRUD-1", ProductName = "BMI_P", OrderQuantity = 200, ProducedQuantity = 50, DefectiveQuantity = 2 });
            var read = orders.GetByOrderNumber("BMI-CRUD-1");
            Assert.Equal("BMI_P", read.ProductName);
            // 50 produced of 200 ordered gives a production rate of 25. 2 defective of 50 produced
            // gives a good rate of (50-2)/50 = 96.
            Assert.Equal(25, read.ProductionRate);
            Assert.Equal(96, read.GoodRate);
            Assert.Contains(orders.GetAll(), o => o.OrderNumber == "BMI-CRUD-1");

            read.ProducedQuantity = 200;
            read.FinishedDate = DateTime.Now;
            orders.Update(read);
            Assert.Equal(200, orders.GetByOrderNumber("BMI-CRUD-1").ProducedQuantity);
            // Setting FinishedDate to now puts the order among today's order numbers.
            Assert.Contains("BMI-CRUD-1", orders.GetTodayOrderNumbers());

            orders.Delete("BMI-CRUD-1");
            Assert.DoesNotContain(orders.GetAll(), o => o.OrderNumber == "BMI-CRUD-1");
        }

        [Fact]
        public void StatisticsFollowTheTimeRange()
        {
            var orders = Repository();
            var window = new DateTime(1997, 5, 10);
            foreach (var n in new[] { "BMI-STAT-1", "BMI-STAT-2", "BMI-STAT-NOW" }) orders.Delete(n);
            // Two orders finish inside the custom window. BMI-STAT-NOW finishes now, outside it,
            // so it only counts for the named ranges.
            orders.Add(new Order { OrderNumber = "BMI-STAT-1", ProductName = "BMI_S", OrderQuantity = 10, ProducedQuantity = 10, FinishedDate = window.AddHours(9), AverageOneCostTime = 10, GoodRate = 100 });
            orders.Add(new Order { OrderNumber = "BMI-STAT-2", ProductName = "BMI_S", OrderQuantity = 10, ProducedQuantity = 6, FinishedDate = window.AddDays(1), AverageOneCostTime = 20, GoodRate = 90 });
            orders.Add(new Order { OrderNumber = "BMI-STAT-NOW", ProductName = "BMI_S", OrderQuantity = 10, ProducedQuantity = 7, FinishedDate = DateTime.Now });

            var custom = orders.GetStatistics(TimeRange.Custom, window, window.AddDays(2));
            // Produced is 10 + 6 = 16. Average cost time is (10+20)/2 = 15 and good rate
            // (100+90)/2 = 95, each the mean of the two orders in the window.
            Assert.Equal(16, custom.TotalProduced);
            Assert.Equal(15, custom.AverageOneCostTime);
            Assert.Equal(95, custom.GoodRate);
            foreach (var range in new[] { TimeRange.Today, TimeRange.ThisWeek, TimeRange.ThisMonth, TimeRange.ThisYear })
                Assert.True(orders.GetStatistics(range).TotalProduced >= 7, range.ToString());
            // Custom without an end date throws ArgumentException, and so does None.
            Assert.Throws<ArgumentException>(() => orders.GetStatistics(TimeRange.Custom, window));
            Assert.Throws<ArgumentException>(() => orders.GetStatistics(TimeRange.None));
        }

        [Fact]
        public void AlarmsAreLoggedAndReadByPeriod()
        {
            var orders = Repository();
            var now = new AlarmParameter { AlarmId = 987601, AlarmLevel = 2, Device = DeviceType.Robot, DateTime = DateTime.Now, NameKey = "BMI now" };
            // Dated forty days back, this alarm falls outside today and inside the
            // 41-to-39-days-ago window queried below.
            var earlier = new AlarmParameter { AlarmId = 987602, AlarmLevel = 1, Device = DeviceType.E300t, DateTime = DateTime.Now.AddDays(-40), NameKey = "BMI earlier" };
            orders.AddAlarmParameter(now);
            orders.AddAlarmParameter(earlier);

            var today = orders.GetTodayAlarms();
            Assert.Equal(DeviceType.Robot, today.First(a => a.AlarmId == 987601).Device);
            Assert.DoesNotContain(today, a => a.AlarmId == 987602);
            Assert.Contains(orders.GetThisMonthAlarms(), a => a.AlarmId == 987601);
            Assert.Contains(orders.GetAlarmsBetween(DateTime.Now.AddDays(-41), DateTime.Now.AddDays(-39)), a => a.NameKey == "BMI earlier");
            Assert.Contains(orders.GetRecentAlarmParameters(), a => a.AlarmId == 987601);
        }

        [Fact]
        public void RemainingPlatesPerArea()
        {
            var orders = Repository();
            // Ensures the plate count row exists before it is updated.
            orders.EnsureInitialPlateCount();
            orders.UpdateRemainingPlateCount(4, 3, 2, 1);
            // The four counts come back in the order they were passed.
            Assert.Equal(new[] { 4, 3, 2, 1 }, orders.GetRemainingPlateCount());
        }
    }
}
