using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI.Components;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.SQLite;

namespace Ixdelia.BendMaster.Infrastructure.Repositories
{
    public class OrderRepository
    {
        private const string ConnectionString = "Data Source=orders.db;Version=3;";
        public OrderRepository()
        {

        }

        #region ftp数据处理方法表格增加

        public void CleanupOldAlarms()
        {
            // Opens a separate connection. It is called after InitializeDatabase's connection has
            // finished its work, while that connection is still open.
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            string deleteSql = @"
                    DELETE FROM AlarmParameters
                    WHERE DateTime < datetime('now', '-1 year')";

            using var command = new SQLiteCommand(deleteSql, connection);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 获取每月完成的订单数量统计数据（按型号）
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>

        public Dictionary<DateTime, Dictionary<string, int>> GetOrderCountByProductAndMonth(DateTime startDate, DateTime endDate)
        {
            var result = new Dictionary<DateTime, Dictionary<string, int>>();

            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string query = @"
            SELECT
                ProductName,
                strftime('%Y-%m', CreatedDate) as Month,
                SUM(ProducedQuantity) as TotalProduced
            FROM Orders
            WHERE CreatedDate BETWEEN @StartDate AND @EndDate
            GROUP BY strftime('%Y-%m', CreatedDate), ProductName";

            using var command = new SQLiteCommand(query, connection);
            command.Parameters.AddWithValue("@StartDate", startDate);
            command.Parameters.AddWithValue("@EndDate", endDate);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                string productName = reader["ProductName"].ToString();
                // Month comes back as 'yyyy-MM', so '-01' is appended to key each bucket by the
                // first day of its month. ConvertToMonthlyStackedSeries looks up these exact keys.
                DateTime monthDate = DateTime.Parse(reader["Month"].ToString() + "-01");
                int totalProduced = Convert.ToInt32(reader["TotalProduced"]);

                if (!result.ContainsKey(monthDate))
                {
                    result[monthDate] = new Dictionary<string, int>();
                }

                result[monthDate][productName] = totalProduced;
            }

            return result;
        }

        /// <summary>
        /// 获取每个月日期
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        public List<DateTime> GetAllMonthsBetween(DateTime startDate, DateTime endDate)
        {
            var months = new List<DateTime>();
            // Starts from the first of startDate's month so that each entry matches the keys built
            // by GetOrderCountByProductAndMonth. For 2024-03-15 to 2024-05-02 this gives Mar 1,
            // Apr 1 and May 1.
            var current = new DateTime(startDate.Year, startDate.Month, 1);

            while (current <= endDate)
            {
                months.Add(current);
                current = current.AddMonths(1);
            }

            return months;
        }
        public ISeries[] ConvertToMonthlyStackedSeries(
            Dictionary<DateTime, Dictionary<string, int>> data,
            DateTime startDate,
            DateTime endDate)
        {
            var series = new List<ISeries>();

            var months = GetAllMonthsBetween(startDate, endDate);

            for (int i = 0; i < months.Count; i++)
            {
                var month = months[i];
                // Giving each month its own StackGroup stops columns of different months from
                // stacking on one another. Products of the same month share index i and stack
                // within one column.
                int stackGroup = i; // 每个月一个StackGroup

                // Months with no data add no series but still use up index i, so the X axis keeps
                // a gap at that month.
                if (data.TryGetValue(month, out var products))
                {
                    foreach (var kvp in products)
                    {
                        string productName = kvp.Key;
                        int count = kvp.Value;

                        // Each product-month pair becomes its own one-point series, so a product
                        // that shows up in several months appears as several legend entries with
                        // the same name.
                        series.Add(new StackedColumnSeries<ObservablePoint>
                        {
                            Name = productName,
                            Values = new List<ObservablePoint>
                            {
                                // 使用连续的 X 坐标
                                new ObservablePoint(i, count)
                            },
                            StackGroup = stackGroup, // 每个月一个独立堆叠组
                            MaxBarWidth = 40,
                            IgnoresBarPosition = true,
                            DataLabelsPaint = new SolidColorPaint(SKColors.White),
                            DataLabelsSize = 14,
                            DataLabelsPosition = DataLabelsPosition.Middle,
                            YToolTipLabelFormatter = (p) => p.Coordinate.PrimaryValue == 0 ? "" : $"{p.Coordinate.PrimaryValue:N} ({p.StackedValue?.Share:P})"
                        });
                    }
                }
            }

            return series.ToArray();
        }

        public void InitializeDatabase()
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string createTableSql = @"
                    CREATE TABLE IF NOT EXISTS Orders (
                        Id INTEGER PRIMARY KEY AUTOINCREMENT,
                        OrderNumber TEXT NOT NULL,
                        ProductName TEXT NOT NULL,
                        OrderQuantity INTEGER NOT NULL,
                        ProducedQuantity INTEGER NOT NULL,
                        DefectiveQuantity INTEGER NOT NULL,
                        CreatedDate DATETIME,
                        FinishedDate DATETIME,
                        AverageOneCostTime REAL,
                        RobotAverageProductionRate REAL,
                        ProductionRate REAL,
                        GoodRate REAL,
                        GoodQuantity INTEGER
                    );

                    CREATE TABLE IF NOT EXISTS AlarmParameters (
                        Id INTEGER PRIMARY KEY AUTOINCREMENT,
                        AlarmId INTEGER NOT NULL,
                        AlarmLevel INTEGER NOT NULL,
                        Device INTEGER NOT NULL,
                        DateTime DATETIME NOT NULL,
                        NameKey TEXT NOT NULL
                    );

                    CREATE TABLE IF NOT EXISTS AreaRemainingPlates (
                        Id INTEGER PRIMARY KEY AUTOINCREMENT,
                        AreaA_Remain INTEGER NOT NULL,
                        AreaB_Remain INTEGER NOT NULL,
                        AreaC_Remain INTEGER NOT NULL,
                        AreaD_Remain INTEGER NOT NULL
                    );
                ";

            using var command = new SQLiteCommand(createTableSql, connection);
            command.ExecuteNonQuery();
            // Old alarms are pruned every time the database starts up, and this runs only after
            // the tables are known to exist.
            CleanupOldAlarms();

        }

        #endregion

        #region order行数据方法

        /// <summary>
        /// 添加一行数据
        /// </summary>
        /// <param name="order"></param>
        public void Add(Order order)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = @"
                   INSERT INTO Orders
                    (OrderNumber, ProductName, OrderQuantity, ProducedQuantity, DefectiveQuantity,
                    CreatedDate, FinishedDate, AverageOneCostTime, RobotAverageProductionRate, ProductionRate, GoodRate, GoodQuantity)
                    VALUES (@OrderNumber, @ProductName, @OrderQuantity, @ProducedQuantity, @DefectiveQuantity,
                    @CreatedDate, @FinishedDate, @AverageOneCostTime, @RobotAverageProductionRate, @ProductionRate, @GoodRate, @GoodQuantity)
                    ";

            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@OrderNumber", order.OrderNumber);
            command.Parameters.AddWithValue("@ProductName", order.ProductName);
            command.Parameters.AddWithValue("@OrderQuantity", order.OrderQuantity);
            command.Parameters.AddWithValue("@ProducedQuantity", order.ProducedQuantity);
            command.Parameters.AddWithValue("@DefectiveQuantity", order.DefectiveQuantity);
            command.Parameters.AddWithValue("@CreatedDate", order.CreatedDate);
            command.Parameters.AddWithValue("@FinishedDate", order.FinishedDate);
            command.Parameters.AddWithValue("@AverageOneCostTime", order.AverageOneCostTime);
            command.Parameters.AddWithValue("@RobotAverageProductionRate", order.RobotAverageProductionRate);
            command.Parameters.AddWithValue("@ProductionRate", order.ProductionRate);
            command.Parameters.AddWithValue("@GoodRate", order.GoodRate);
            command.Parameters.AddWithValue("@GoodQuantity", order.GoodQuantity);
            command.ExecuteNonQuery();
        }

        public List<Order> GetAll()
        {
            var orders = new List<Order>();
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = "SELECT * FROM Orders";
            using var command = new SQLiteCommand(sql, connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                orders.Add(new Order
                {
                    OrderNumber = reader["OrderNumber"].ToString(),
                    ProductName = reader["ProductName"].ToString(),
                    OrderQuantity = Convert.ToInt32(reader["OrderQuantity"]),
                    ProducedQuantity = Convert.ToInt32(reader["ProducedQuantity"]),
                    DefectiveQuantity = Convert.ToInt32(reader["DefectiveQuantity"]),
                    CreatedDate = Convert.ToDateTime(reader["CreatedDate"]),
                    FinishedDate = reader["FinishedDate"] != DBNull.Value
                        ? (DateTime.TryParse(reader["FinishedDate"].ToString(), out DateTime date) ? date : DateTime.MinValue)
                        : DateTime.MinValue,

                    AverageOneCostTime = Convert.ToDouble(reader["AverageOneCostTime"]),
                    RobotAverageProductionRate = Convert.ToDouble(reader["RobotAverageProductionRate"]),
                    ProductionRate = Convert.ToDouble(reader["ProductionRate"]),
                    GoodRate = Convert.ToDouble(reader["GoodRate"]),
                    GoodQuantity = Convert.ToInt32(reader["GoodQuantity"])
                });
            }
            return orders;
        }

        public Order GetByOrderNumber(string orderNumber)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = "SELECT * FROM Orders WHERE OrderNumber = @OrderNumber";
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@OrderNumber", orderNumber);
            using var reader = command.ExecuteReader();
            // Only the first row that matches is read. OrderNumber has no UNIQUE constraint, so
            // duplicate rows are ignored.
            if (reader.Read())
            {
                // 检查是否有null值
                if (reader["OrderNumber"] == null || reader["ProductName"] == null)
                {
                    return null;
                }

                return new Order
                {
                    OrderNumber = reader["OrderNumber"].ToString(),
                    ProductName = reader["ProductName"].ToString(),
                    OrderQuantity = Convert.ToInt32(reader["OrderQuantity"]),
                    ProducedQuantity = Convert.ToInt32(reader["ProducedQuantity"]),
                    DefectiveQuantity = Convert.ToInt32(reader["DefectiveQuantity"]),
                    CreatedDate = Convert.ToDateTime(reader["CreatedDate"]),
                    FinishedDate = reader["FinishedDate"] != DBNull.Value ? Convert.ToDateTime(reader["FinishedDate"]) : DateTime.MinValue,
                    AverageOneCostTime = Convert.ToDouble(reader["AverageOneCostTime"]),
                    RobotAverageProductionRate = Convert.ToDouble(reader["RobotAverageProductionRate"]),
                    ProductionRate = Convert.ToDouble(reader["ProductionRate"]),
                    GoodRate = Convert.ToDouble(reader["GoodRate"]),
                    GoodQuantity = Convert.ToInt32(reader["GoodQuantity"]),
                };
            }
            return null;
        }

        public void Update(Order order)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            // CreatedDate is not updated. Every row that shares the OrderNumber is updated.
            string sql = @"
                    UPDATE Orders SET
                    ProductName = @ProductName,
                    OrderQuantity = @OrderQuantity,
                    ProducedQuantity = @ProducedQuantity,
                    DefectiveQuantity = @DefectiveQuantity,
                    FinishedDate = @FinishedDate,
                    AverageOneCostTime = @AverageOneCostTime,
                    RobotAverageProductionRate = @RobotAverageProductionRate,
                    ProductionRate = @ProductionRate,
                    GoodRate = @GoodRate,
                    GoodQuantity = @GoodQuantity
                    WHERE OrderNumber = @OrderNumber";

            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@OrderNumber", order.OrderNumber);
            command.Parameters.AddWithValue("@ProductName", order.ProductName);
            command.Parameters.AddWithValue("@OrderQuantity", order.OrderQuantity);
            command.Parameters.AddWithValue("@ProducedQuantity", order.ProducedQuantity);
            command.Parameters.AddWithValue("@DefectiveQuantity", order.DefectiveQuantity);
            command.Parameters.AddWithValue("@FinishedDate", order.FinishedDate);
            command.Parameters.AddWithValue("@AverageOneCostTime", order.AverageOneCostTime);
            command.Parameters.AddWithValue("@RobotAverageProductionRate", order.RobotAverageProductionRate);
            command.Parameters.AddWithValue("@ProductionRate", order.ProductionRate);
            command.Parameters.AddWithValue("@GoodRate", order.GoodRate);
            command.Parameters.AddWithValue("@GoodQuantity", order.GoodQuantity);
            command.ExecuteNonQuery();
        }

        public void Delete(string orderNumber)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = "DELETE FROM Orders WHERE OrderNumber = @OrderNumber";
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@OrderNumber", orderNumber);
            command.ExecuteNonQuery();
        }
        #endregion

        #region alarm行数据方法
        /// <summary>
        /// 获取指定时间范围的报警记录
        /// </summary>
        public List<AlarmParameter> GetAlarmsBetween(DateTime startDate, DateTime endDate)
        {
            var alarms = new List<AlarmParameter>();
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            // The range is half-open: it includes the start and excludes the end. The callers pass
            // the first instant of the next period as the end.
            string sql = "SELECT * FROM AlarmParameters WHERE DateTime >= @StartDate AND DateTime < @EndDate ORDER BY DateTime DESC;";
            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@StartDate", startDate);
            command.Parameters.AddWithValue("@EndDate", endDate);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                alarms.Add(new AlarmParameter
                {
                    AlarmId = Convert.ToInt32(reader["AlarmId"]),
                    AlarmLevel = Convert.ToInt32(reader["AlarmLevel"]),
                    Device = (DeviceType)Convert.ToInt32(reader["Device"]),
                    DateTime = Convert.ToDateTime(reader["DateTime"]),
                    NameKey = reader["NameKey"].ToString()
                });
            }

            return alarms;
        }

        public List<AlarmParameter> GetTodayAlarms()
        {
            DateTime today = DateTime.Today;
            return GetAlarmsBetween(today, today.AddDays(1)); // 今天 00:00:00 到明天 00:00:00
        }
        public List<AlarmParameter> GetThisMonthAlarms()
        {
            DateTime today = DateTime.Today;
            DateTime firstDayOfMonth = new DateTime(today.Year, today.Month, 1);
            DateTime nextMonthFirstDay = firstDayOfMonth.AddMonths(1); // 下月1号
            return GetAlarmsBetween(firstDayOfMonth, nextMonthFirstDay);
        }
        public List<AlarmParameter> GetThisYearAlarms()
        {
            DateTime today = DateTime.Today;
            DateTime firstDayOfYear = new DateTime(today.Year, 1, 1);
            DateTime nextYearFirstDay = firstDayOfYear.AddYears(1); // 下一年的1月1号
            return GetAlarmsBetween(firstDayOfYear, nextYearFirstDay);
        }

        /// <summary>
        /// 添加报警记录
        /// </summary>
        public void AddAlarmParameter(AlarmParameter alarm)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = @"
                    INSERT INTO AlarmParameters
                    (AlarmId, AlarmLevel, Device, DateTime, NameKey)
                    VALUES (@AlarmId, @AlarmLevel, @Device, @DateTime, @NameKey)";

            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@AlarmId", alarm.AlarmId);
            command.Parameters.AddWithValue("@AlarmLevel", alarm.AlarmLevel);
            command.Parameters.AddWithValue("@Device", (int)alarm.Device);
            command.Parameters.AddWithValue("@DateTime", alarm.DateTime);
            command.Parameters.AddWithValue("@NameKey", alarm.NameKey);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 获取所有报警记录
        /// </summary>
        public List<AlarmParameter> GetAllAlarmParameters()
        {
            var alarms = new List<AlarmParameter>();
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = "SELECT * FROM AlarmParameters";
            using var command = new SQLiteCommand(sql, connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                alarms.Add(new AlarmParameter
                {
                    AlarmId = Convert.ToInt32(reader["AlarmId"]),
                    AlarmLevel = Convert.ToInt32(reader["AlarmLevel"]),
                    Device = (DeviceType)Convert.ToInt32(reader["Device"]),
                    DateTime = Convert.ToDateTime(reader["DateTime"]),
                    NameKey = reader["NameKey"].ToString()
                });
            }
            return alarms;
        }
        public List<AlarmParameter> GetRecentAlarmParameters(int count = 1000)
        {
            var alarms = new List<AlarmParameter>();
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string sql = @"
                    SELECT * FROM AlarmParameters
                    ORDER BY DateTime DESC
                    LIMIT @Count";

            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@Count", count);

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                alarms.Add(new AlarmParameter
                {
                    AlarmId = Convert.ToInt32(reader["AlarmId"]),
                    AlarmLevel = Convert.ToInt32(reader["AlarmLevel"]),
                    Device = (DeviceType)Convert.ToInt32(reader["Device"]),
                    DateTime = Convert.ToDateTime(reader["DateTime"]),
                    NameKey = reader["NameKey"].ToString()
                });
            }
            return alarms;
        }
        #endregion

        #region 时间订单相关方法
        /// <summary>
        /// 获取今天完成的订单信息
        /// </summary>
        /// <returns>今天完成的订单号列表</returns>
        public List<string> GetTodayOrderNumbers()
        {
            DateTime today = DateTime.Today;
            // The end is 23:59:59 of today, while the query uses FinishedDate < end, so orders
            // finished during the last second of the day are left out. The other ranges pass the
            // next period's first instant instead.
            return GetOrderNumbersBetween(today, today.AddDays(1).AddSeconds(-1));
        }

        /// <summary>
        /// 获取本周完成的订单信息
        /// </summary>
        /// <returns>本周完成的订单号列表</returns>
        public List<string> GetThisWeekOrderNumbers()
        {
            DateTime today = DateTime.Today;
            // (DayOfWeek + 6) % 7 maps Monday to 0 and Sunday to 6, so the week always starts on
            // Monday. For a Sunday: (0 + 6) % 7 = 6, so it steps back six days to that Monday.
            DateTime startOfWeek = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            DateTime endOfWeek = startOfWeek.AddDays(7);
            return GetOrderNumbersBetween(startOfWeek, endOfWeek);
        }

        /// <summary>
        /// 获取本月完成的订单信息
        /// </summary>
        /// <returns>本月完成的订单号列表</returns>
        public List<string> GetThisMonthOrderNumbers()
        {
            DateTime today = DateTime.Today;
            DateTime firstDayOfMonth = new DateTime(today.Year, today.Month, 1);
            DateTime nextMonthFirstDay = firstDayOfMonth.AddMonths(1);
            return GetOrderNumbersBetween(firstDayOfMonth, nextMonthFirstDay);
        }

        /// <summary>
        /// 获取本年完成的订单信息
        /// </summary>
        /// <returns>本年完成的订单号列表</returns>
        public List<string> GetThisYearOrderNumbers()
        {
            DateTime firstDayOfYear = new DateTime(DateTime.Today.Year, 1, 1);
            DateTime nextYearFirstDay = firstDayOfYear.AddYears(1);
            return GetOrderNumbersBetween(firstDayOfYear, nextYearFirstDay);
        }

        /// <summary>
        /// 获取指定时间范围内完成的订单号
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns>订单号列表</returns>
        public List<string> GetOrderNumbersBetween(DateTime startDate, DateTime endDate)
        {
            List<string> orderNumbers = new List<string>();

            using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(
                    @"
                                    SELECT OrderNumber
                                    FROM Orders
                                    WHERE FinishedDate >= @StartDate
                                    AND FinishedDate < @EndDate
                                    AND FinishedDate != datetime('0001-01-01 00:00:00')",
                    connection))
                {
                    command.Parameters.AddWithValue("@StartDate", startDate);
                    command.Parameters.AddWithValue("@EndDate", endDate);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            orderNumbers.Add(reader["OrderNumber"].ToString());
                        }
                    }
                }
            }

            return orderNumbers;
        }
        #endregion
        #region 加工面板余料信息
        /// <summary>
        /// 获取板材剩余数量
        /// </summary>
        /// <returns>剩余数量列表</returns>
        public List<int> GetRemainingPlateCount()
        {
            List<int> remainingCounts = new List<int>();
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            string sql = @"
                SELECT AreaA_Remain, AreaB_Remain, AreaC_Remain, AreaD_Remain
                FROM AreaRemainingPlates
             ";
            using var command = new SQLiteCommand(sql, connection);
            using var reader = command.ExecuteReader();
            // Only the first row is read. If the table is empty, an empty list comes back instead
            // of four values, so callers must check Count before indexing.
            if (reader.Read())
            {
                remainingCounts.Add(reader.GetInt32(0));
                remainingCounts.Add(reader.GetInt32(1));
                remainingCounts.Add(reader.GetInt32(2));
                remainingCounts.Add(reader.GetInt32(3));
            }
            return remainingCounts;
        }
        /// <summary>
        /// 更新板材剩余数量
        /// </summary>
        /// <param name="areaA">区域A</param>
        /// <param name="areaB">区域B</param>
        /// <param name="areaC">区域C</param>
        /// <param name="areaD">区域D</param>
        public void UpdateRemainingPlateCount(int areaA, int areaB, int areaC, int areaD)
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            string sql = @"
                    UPDATE AreaRemainingPlates
                    SET AreaA_Remain = @AreaA,
                        AreaB_Remain = @AreaB,
                        AreaC_Remain = @AreaC,
                        AreaD_Remain = @AreaD
                    WHERE Id = 1";

            using var command = new SQLiteCommand(sql, connection);
            command.Parameters.AddWithValue("@AreaA", areaA);
            command.Parameters.AddWithValue("@AreaB", areaB);
            command.Parameters.AddWithValue("@AreaC", areaC);
            command.Parameters.AddWithValue("@AreaD", areaD);

            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts one all-zero row when the table is empty. With AUTOINCREMENT on a fresh table
        /// that row receives Id 1, which UpdateRemainingPlateCount depends on.
        /// </summary>
        public void EnsureInitialPlateCount()
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string checkSql = "SELECT COUNT(*) FROM AreaRemainingPlates";
            using var checkCmd = new SQLiteCommand(checkSql, connection);
            int count = Convert.ToInt32(checkCmd.ExecuteScalar());
            if (count == 0)
            {
                // 插入默认记录
                string sql = @"
                        INSERT INTO AreaRemainingPlates
                        (AreaA_Remain, AreaB_Remain, AreaC_Remain, AreaD_Remain)
                        VALUES (0, 0, 0, 0)";
                using var cmd = new SQLiteCommand(sql, connection);
                cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region dashboard订单确认上报数据

        private string BuildTimeCondition(TimeRange range, DateTime? start, DateTime? end)
        {
            // The week here starts on Sunday (DayOfWeek 0), unlike the Monday-based week of
            // GetThisWeekOrderNumbers, so the two "this week" results can differ. Day, Month and
            // Year compare against SQLite 'now' taken as local time, as the stored finish times and
            // the Week and Custom bounds are. Custom throws when either bound is null.
            return range switch
            {
                TimeRange.ThisYear => "strftime('%Y', FinishedDate) = strftime('%Y', 'now', 'localtime')",
                TimeRange.ThisMonth => "strftime('%Y-%m', FinishedDate) = strftime('%Y-%m', 'now', 'localtime')",
                TimeRange.ThisWeek => $"date(FinishedDate) BETWEEN date('{DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek):yyyy-MM-dd}') AND date('{DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek + 6):yyyy-MM-dd}')",
                TimeRange.Today => "date(FinishedDate) = date('now', 'localtime')",
                TimeRange.Custom when start.HasValue && end.HasValue =>
                    $"FinishedDate BETWEEN '{start:yyyy-MM-dd HH:mm:ss}' AND '{end:yyyy-MM-dd HH:mm:ss}'",
                TimeRange.Custom => throw new ArgumentException("Custom range requires both start and end dates."),
                _ => throw new ArgumentException("Invalid time range.")
            };
        }



        public OrderStatistics GetStatistics(TimeRange range, DateTime? start = null, DateTime? end = null)
        {
            var statistics = new OrderStatistics();

            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string condition = BuildTimeCondition(range, start, end);
            string sql = $@"
            SELECT
                SUM(ProducedQuantity) AS TotalProduced,
                AVG(AverageOneCostTime) AS AvgCostTime,
                AVG(RobotAverageProductionRate) AS AvgCycleTime,
                AVG(GoodRate) AS AvgGoodRate
            FROM Orders
            WHERE {condition}";

            using var command = new SQLiteCommand(sql, connection);

            using var reader = command.ExecuteReader();
            if (reader.Read())
            {
                // SUM and AVG return NULL when no rows match, so each value falls back to 0.
                statistics.TotalProduced = reader["TotalProduced"] != DBNull.Value
                    ? Convert.ToInt32(reader["TotalProduced"])
                    : 0;

                statistics.AverageOneCostTime = reader["AvgCostTime"] != DBNull.Value
                    ? Convert.ToDouble(reader["AvgCostTime"])
                    : 0;

                statistics.RobotAverageCycleTime = reader["AvgCycleTime"] != DBNull.Value
                    ? Convert.ToDouble(reader["AvgCycleTime"])
                    : 0;

                statistics.GoodRate = reader["AvgGoodRate"] != DBNull.Value
                    ? Convert.ToDouble(reader["AvgGoodRate"])
                    : 0;
            }

            return statistics;
        }
        #endregion

        #region 曲线数据上报
        public Dictionary<string, Dictionary<DateTime, int>> GetOrderDataForChartByOrderNumber(string orderNumber)
        {
            var result = new Dictionary<string, Dictionary<DateTime, int>>();

            // Returns an empty dictionary when the order does not exist.
            Order order = GetByOrderNumber(orderNumber);

            if (order != null)
            {
                var productData = new Dictionary<DateTime, int>();
                // 这里我们使用订单完成日期（FinishedDate）作为数据点时间，如果没有完成日期则使用创建日期
                DateTime dataDate = order.FinishedDate != DateTime.MinValue ? order.FinishedDate.Date : order.CreatedDate.Date;

                // 将已生产数量作为当天数据
                productData[dataDate] = order.ProducedQuantity;

                result[order.ProductName] = productData;
            }

            return result;
        }

        // 获取日期范围内的订单数据按产品和日期分组
        public Dictionary<DateTime, Dictionary<string, int>> GetOrderCountByDate(DateTime startDate, DateTime endDate)
        {
            var result = new Dictionary<DateTime, Dictionary<string, int>>();

            using SQLiteConnection connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            string query = @"
                    SELECT
                       ProductName,
                       DATE(FinishedDate) AS Date,
                       SUM(ProducedQuantity)  AS Count
                    FROM Orders
                    WHERE FinishedDate >= @StartDate  AND FinishedDate < @EndDate
                    GROUP BY ProductName, DATE(FinishedDate)
                    ORDER BY ProductName, DATE(FinishedDate)";

            using SQLiteCommand command = new SQLiteCommand(query, connection);
            command.Parameters.AddWithValue("@StartDate", startDate);
            command.Parameters.AddWithValue("@EndDate", endDate);

            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DateTime date = Convert.ToDateTime(reader["Date"]);
                    string productName = reader["ProductName"].ToString();
                    int count = Convert.ToInt32(reader["Count"]);

                    if (!result.ContainsKey(date))
                    {
                        result[date] = new Dictionary<string, int>();
                    }

                    result[date][productName] = count;
                }
            }

            return result;
        }

        // 转换为可堆叠系列
        public ISeries[] ConvertToStackedSeries(Dictionary<DateTime, Dictionary<string, int>> data, DateTime startDate, DateTime endDate)
        {
            var series = new List<ISeries>();

            var dates = GetAllDatesBetween(startDate, endDate); // 获取连续日期

            for (int i = 0; i < dates.Count; i++)
            {
                var date = dates[i];
                // One StackGroup per date keeps each day's products in a separate column at X = i.
                // Dates with no data leave a gap.
                int stackGroup = i; // 每个日期一个StackGroup

                if (data.TryGetValue(date, out var products))
                {
                    foreach (var kvp in products)
                    {
                        string productName = kvp.Key;
                        int count = kvp.Value;

                        series.Add(new StackedColumnSeries<ObservablePoint>
                        {
                            Name = productName,
                            Values = new List<ObservablePoint>
                            {
                                // 使用连续的 X 坐标
                                new ObservablePoint(i, count)
                            },
                            StackGroup = stackGroup, // 每个日期一个独立堆叠组
                            MaxBarWidth = 40,
                            IgnoresBarPosition = true,
                            DataLabelsPaint = new SolidColorPaint(SKColors.White),
                            DataLabelsSize = 14,
                            DataLabelsPosition = DataLabelsPosition.Middle,
                            YToolTipLabelFormatter = (p) => p.Coordinate.PrimaryValue == 0 ? "" : $"{p.Coordinate.PrimaryValue:N} ({p.StackedValue?.Share:P})"
                        });
                    }
                }
            }

            return series.ToArray();
        }

        // 获取连续日期
        public List<DateTime> GetAllDatesBetween(DateTime startDate, DateTime endDate)
        {
            var dates = new List<DateTime>();
            // Both ends are cut to midnight and both are included, so the same start and end give
            // one date. If start is later than end, the list is empty.
            for (DateTime date = startDate.Date; date <= endDate.Date; date = date.AddDays(1))
            {
                dates.Add(date);
            }
            return dates;
        }
        #endregion
        #region 测试订单数据生成
        /// <summary>
        /// 生成测试订单数据
        /// </summary>
        public void GenerateTestOrderData()
        {
            using var connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            Random random = new();

            string[] productNames = [
                "Product_Data1", "Product_Data2", "Product_Data3", "Product_Data4", "Product_Data5",
                "Product_Data6", "Product_Data7", "Product_Data8", "Product_Data9", "Product_Data10", "Product_Data11"
            ];

            // Builds 30 days going back from today, 08:00 to 17:00 each. A day with 0 products
            // picked is skipped.
            for (int i = 0; i < 30; i++)
            {
                var dateTime = DateTime.Today.AddDays(-i);
                var createdDate = dateTime.AddHours(8); // 早上8点
                var finishedDate = dateTime.AddHours(17); // 下午5点

                // Next(0, 12) gives 0 to 11, so at most all 11 names are used and Take never runs
                // short.
                int productsToday = random.Next(0, 12);
                if (productsToday == 0) continue;

                var selectedProducts = productNames
                    .OrderBy(x => random.Next())
                    .Take(productsToday)
                    .ToList()
                    .Select((p, idx) => (Product: p, Index: idx));

                foreach (var (product, index) in selectedProducts)
                {
                    // The numbers are unique only within a day. Running the method again inserts
                    // duplicate order numbers because the column is not unique.
                    string orderNumber = $"ORD-{dateTime:yyyyMMdd}-{index + 1:00}";

                    int orderQty = random.Next(300, 601);
                    // The produced count is 95–99% of the order and defects are 2–5% of produced.
                    // For example, 400 × 0.97 = 388 produced and 388 × 0.03 = 11 defective,
                    // leaving 377 good, a good rate of 97.2.
                    int producedQty = (int)(orderQty * (0.95 + (random.NextDouble() * 0.04)));
                    int defective = (int)(producedQty * (0.02 + (random.NextDouble() * 0.03)));
                    int goodQty = producedQty - defective;
                    // producedQty is at least 285, so the division never divides by zero.
                    double goodRate = Math.Round(((double)goodQty / producedQty) * 100, 1);
                    double productionRate = Math.Round(((double)producedQty / orderQty) * 100, 1);
                    double cycleTime = Math.Round(12.0 + (random.NextDouble() * 6.0), 1);
                    double costTime = Math.Round(10.0 + (random.NextDouble() * 5.0), 1);

                    string sql = @"
            INSERT INTO Orders
            (OrderNumber, ProductName, OrderQuantity, ProducedQuantity, DefectiveQuantity,
             CreatedDate, FinishedDate, AverageOneCostTime, RobotAverageProductionRate,
             ProductionRate, GoodRate, GoodQuantity)
            VALUES
            (@OrderNumber, @ProductName, @OrderQuantity, @ProducedQuantity, @DefectiveQuantity,
             @CreatedDate, @FinishedDate, @AverageOneCostTime, @RobotAverageProductionRate,
             @ProductionRate, @GoodRate, @GoodQuantity);";

                    using var command = new SQLiteCommand(sql, connection);
                    command.Parameters.AddWithValue("@OrderNumber", orderNumber);
                    command.Parameters.AddWithValue("@ProductName", product);
                    command.Parameters.AddWithValue("@OrderQuantity", orderQty);
                    command.Parameters.AddWithValue("@ProducedQuantity", producedQty);
                    command.Parameters.AddWithValue("@DefectiveQuantity", defective);
                    command.Parameters.AddWithValue("@CreatedDate", createdDate);
                    command.Parameters.AddWithValue("@FinishedDate", finishedDate);
                    // cycleTime (12–18) is written to AverageOneCostTime and costTime (10–15) to
                    // RobotAverageProductionRate, so each column holds the other variable's range.
                    command.Parameters.AddWithValue("@AverageOneCostTime", cycleTime);
                    command.Parameters.AddWithValue("@RobotAverageProductionRate", costTime);
                    command.Parameters.AddWithValue("@ProductionRate", productionRate);
                    command.Parameters.AddWithValue("@GoodRate", goodRate);
                    command.Parameters.AddWithValue("@GoodQuantity", goodQty);

                    command.ExecuteNonQuery();
                }
            }
        }
        #endregion
    }
}
