/*
 * Backs a production statistics page with two tabs: tab 0 shows order statistics with a stacked
 * production bar chart, and tab 1 lists alarms. The selected time range, the custom start and end
 * dates and the order number are the shared inputs. Choosing a range reloads the order number
 * list, and setting both dates switches the range to Custom. OnSearch turns those inputs into a
 * time window, asks OrderRepository for counts, statistics or alarms, and rebuilds either Series2,
 * XAxisLabels and XAxis2 or RecentAlarms. OnReset restores the current tab's defaults, and
 * OnNavigatedTo reloads the recent alarms, this month's order numbers and the device time pie on
 * every navigation to the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Ixdelia.BendMaster.Infrastructure.Infrastructures;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using SkiaSharp;
using static System.Collections.Specialized.BitVector32;

namespace Ixdelia.BendMaster.Module.ProductionStates.ViewModels
{
    /// <summary>
    /// Every query goes through the injected OrderRepository, and each result replaces a whole
    /// property value instead of editing the old collection or array in place.
    /// </summary>
    public class ProductionStatsViewModel : ViewModelBase, INavigationAware
    {
        #region 变量

        /// <summary>
        /// 图表序列
        /// </summary>
        private ISeries[] _productionSeries;




        /// <summary>
        /// 日期标签列表
        /// </summary>
        private List<string> _dayLabels;

        // 选择的时间范围
        private TimeRange _selectedTimeRange;

        // 自定义日期范围启用标志
        private bool _isCustomRangeEnable;

        // 开始日期绑定
        private DateTime? _startDate;

        // 结束日期绑定
        private DateTime? _endDate;

        //订单号
        private string _orderNumber;

        //订单数据
        private OrderStatistics _orderStatistics;

        // 最近的报警列表
        private ObservableCollection<AlarmParameter> _recentAlarms;

        // 查询订单号集
        private ObservableCollection<string> _recentOrderID;

        //是否订单统计
        private bool _isOrderTab;

        //当前界面index
        private int _tabIndex;

        #endregion

        #region 属性

        /// <summary>
        /// 选择的时间范围
        /// </summary>
        public TimeRange SelectedTimeRange
        {
            get => _selectedTimeRange;
            set
            {
                // The result of SetProperty is not checked, so assigning the same range again
                // still recomputes IsCustomRangeEnable and reloads the order numbers.
                // UpdateTimeRange relies on this to refresh the list when a date changes while the
                // range is already Custom.
                SetProperty(ref _selectedTimeRange, value);

                // 如果选择自定义范围，启用日期选择
                IsCustomRangeEnable = value == TimeRange.Custom;
                // None has no case in this method, so selecting it leaves the previous order
                // number list as it was.
                UpdateComboxOrderNumberSource();
            }
        }

        // 自定义日期范围启用标志
        public bool IsCustomRangeEnable
        {
            get => _isCustomRangeEnable;
            // This is derived from SelectedTimeRange, so a value set directly is overwritten on
            // the next range assignment.
            set => SetProperty(ref _isCustomRangeEnable, value);
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                // Only a real change reaches UpdateTimeRange, so picking the same start date again
                // does nothing.
                if (SetProperty(ref _startDate, value))
                {
                    UpdateTimeRange();
                }
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? EndDate
        {
            get => _endDate;
            set
            {
                // Same rule as StartDate: an unchanged end date does not touch the range.
                if (SetProperty(ref _endDate, value))
                {
                    UpdateTimeRange();
                }
            }
        }

        /// <summary>
        /// 更新时间范围
        /// </summary>
        private void UpdateTimeRange()
        {
            // Both dates must be set. Once they are, any later change to either one goes through
            // the range setter and reloads the order numbers for the new span. Clearing a date
            // leaves the range as it was.
            if (StartDate.HasValue && EndDate.HasValue)
            {
                SelectedTimeRange = TimeRange.Custom;
            }
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderNumber
        {
            // When this is non-empty, OnSearch reports this one order and ignores the selected
            // range.
            get => _orderNumber;
            set => SetProperty(ref _orderNumber, value);
        }

        /// <summary>
        /// 订单统计数据
        /// </summary>
        public OrderStatistics OrderStatistics
        {
            // OnSearch replaces this as a whole. A search that finds nothing leaves an
            // OrderStatistics with default values rather than null.
            get => _orderStatistics;
            set => SetProperty(ref _orderStatistics, value);
        }

        /// <summary>
        /// 最近的报警列表   
        /// </summary>
        public ObservableCollection<AlarmParameter> RecentAlarms
        {
            // Each load assigns a new collection and fills it, so the change is announced once
            // through this setter.
            get => _recentAlarms;
            set => SetProperty(ref _recentAlarms, value);
        }

        /// <summary>
        /// 最近的查询订单号   
        /// </summary>
        public ObservableCollection<string> RecentOrderIDList
        {
            // These are the choices for the order number picker, rebuilt from the repository for
            // the current range.
            get => _recentOrderID;
            set => SetProperty(ref _recentOrderID, value);
        }

        /// <summary>
        /// 是否订单统计   
        /// </summary>
        public bool IsOrderTab
        {
            get => _isOrderTab;
            set => SetProperty(ref _isOrderTab, value);
        }

        /// <summary>
        /// 当前界面Index 
        /// </summary>
        public int TabIndex
        {
            get => _tabIndex;
            set 
            { 
                SetProperty(ref _tabIndex, value);
                // Index 0 is the order tab and 1 the alarm tab, the same numbers OnSearch and
                // OnReset branch on. For any other index IsOrderTab is false and both methods do
                // nothing.
                if(value == 0)
                {
                    IsOrderTab = true;
                }
                else
                {
                    IsOrderTab = false;
                }
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void OnReset()
        {
            // Clears the previous chart and statistics, falls back to this month and searches
            // again so the page shows month totals. OrderNumber is not cleared, so if one is still
            // entered, OnSearch reports that order rather than the month.
            if (TabIndex == 0)
            {
                OrderStatistics = null;
                Series2 = null;
                X_Labels = null;
                // Clearing the dates one at a time never makes UpdateTimeRange switch to Custom,
                // because it needs both dates set.
                StartDate = null;
                EndDate = null;
                SelectedTimeRange = TimeRange.ThisMonth;
                UpdateComboxOrderNumberSource();
                OnSearch(); 
            }
            else if(TabIndex == 1)
            {
                StartDate = null;
                EndDate = null;
                // None matches the fixed 30-entry recent alarm query made just below, not a
                // date window.
                SelectedTimeRange = TimeRange.None;
                // Loads the 30 most recent alarms, the same list OnNavigatedTo shows, instead of
                // running a ranged alarm search.
                List<AlarmParameter> alarmParameters = _orderRepository.GetRecentAlarmParameters(30);
                RecentAlarms = new ObservableCollection<AlarmParameter>();
                foreach (AlarmParameter alarm in alarmParameters)
                {
                    RecentAlarms.Add(alarm);
                }
            }
        }


        /// <summary>
        /// 图表数据系列
        /// </summary>
        public ISeries[] ProductionSeries
        {
            get => _productionSeries;
            set => SetProperty(ref _productionSeries, value);
        }


        /// <summary>
        /// These are "MM-dd" labels written by InitializeChartData, one per daily entry, in the
        /// same order as the line points.
        /// </summary>
        public List<string> X_Labels
        {
            get => _dayLabels;
            set => SetProperty(ref _dayLabels, value);
        }

        /// <summary>
        /// These axes belong to the line chart built by InitializeChartData; they are separate from
        /// XAxis2 and YAxis2 used by the stacked chart.
        /// </summary>
        public List<Axis> XAxes { get => _xAxes; set => SetProperty(ref _xAxes, value); }
        public List<Axis> YAxes { get => _yAxes; set => SetProperty(ref _yAxes, value); }
        private List<Axis> _xAxes;
        private List<Axis> _yAxes;



        /// <summary>
        /// Holds the stacked series drawn on the order tab. Each tab-0 OnSearch that has data
        /// rebuilds it, and OnReset sets it to null.
        /// </summary>
        public ISeries[] Series2
        {
            get => _series2;
            set => SetProperty(ref _series2, value);
        }

        private ISeries[] _series2;

        /// <summary>
        /// Label i names bar position i: "MM-dd" for daily buckets and "yyyy-MM" for the yearly
        /// monthly buckets.
        /// </summary>
        public List<string> XAxisLabels
        {
            get => _xAxisLabels;
            set => SetProperty(ref _xAxisLabels, value);
        }

        private List<string> _xAxisLabels;

        /// <summary>
        /// OnSearch replaces the whole array, with new limits sized to the label count, for every
        /// chart it draws.
        /// </summary>
        public Axis[] _xAxis2;
        public Axis[] XAxis2
        {
            get => _xAxis2;
            set => SetProperty(ref _xAxis2, value);
        }
        /// <summary>
        /// Set once in the constructor and never rebuilt, so the count axis always starts at zero
        /// whatever range is shown.
        /// </summary>
        public Axis[] YAxis2 { get; set; }
        /// <summary>
        /// Both paints are assigned once in the constructor: white for legend text and black for
        /// tooltip text.
        /// </summary>
        public SolidColorPaint LegendTextPaint;
        public SolidColorPaint TooltipTextPaint;

        private int _statisticsPeriod;

        /// <summary>
        /// 统计周期
        /// </summary>
        public int StatisticsPeriod
        {
            get => _statisticsPeriod;
            set => SetProperty(ref _statisticsPeriod, value);
        }

        private string _statisticsTimeUnit;

        /// <summary>
        /// 统计周期时间单位
        /// </summary>
        public string StatisticsTimeUnit
        {
            get => _statisticsTimeUnit;
            set => SetProperty(ref _statisticsTimeUnit, value);
        }

        /// <summary>
        /// The four device times only reach the pie when OnNavigatedTo runs; their setters raise a
        /// change but do not rebuild RobotPieSeries.
        /// </summary>
        private double _deviceRunningTime;

        /// <summary>
        /// 设备运行时间
        /// </summary>
        public double DeviceRunningTime
        {
            get => _deviceRunningTime;
            set => SetProperty(ref _deviceRunningTime, value);
        }

        private double _deviceIdleTime;

        /// <summary>
        /// 设备空闲时间
        /// </summary>
        public double DeviceIdleTime
        {
            get => _deviceIdleTime;
            set => SetProperty(ref _deviceIdleTime, value);
        }

        private double _deviceAlarmTime;

        /// <summary>
        /// 设备报警时间
        /// </summary>
        public double DeviceAlarmTime
        {
            get => _deviceAlarmTime;
            set => SetProperty(ref _deviceAlarmTime, value);
        }

        private double _deviceOffTime;

        /// <summary>
        /// 设备关闭时间
        /// </summary>
        public double DeviceOffTime
        {
            get => _deviceOffTime;
            set => SetProperty(ref _deviceOffTime, value);
        }

        /// <summary>
        /// InitializeTimePie builds four single-value PieSeries with inner radius 25, coloured from
        /// stateColors by the same index as the run, idle, alarm and stop values. When the run,
        /// alarm and stop times are all zero, every slice gets weight 1, so the ring shows four
        /// equal quarters.
        /// </summary>
        private ObservableCollection<ISeries> _robotPieSeries;

        public ObservableCollection<ISeries> RobotPieSeries
        {
            get => _robotPieSeries;
            set => SetProperty(ref _robotPieSeries, value);
        }

        #endregion

        #region 命令

        // 搜索命令
        public ICommand SearchCommand { get; set; }

        // 重置命令
        public ICommand ResetCommand { get; set; }
        #endregion


        #region 方法
        /// <summary>
        /// The order of the assignments matters: _orderRepository is set first because the
        /// SelectedTimeRange setter at the end already queries it to fill the order number list.
        /// </summary>
        public ProductionStatsViewModel(IContainerProvider provider, OrderRepository orderRepository) : base(provider)
        {
            _orderRepository = orderRepository;
            SearchCommand = new DelegateCommand(OnSearch);
            ResetCommand = new DelegateCommand(OnReset);
            // Names and colours are parallel arrays indexed 0 to 3 as run, idle, alarm, stop, the
            // same order in which InitializeTimePie places the times.
            stateNames = new[] { "运行", "空闲", "报警", "停止" };
            stateColors = new[] { SKColors.LimeGreen, SKColors.Gold, SKColors.Red, SKColors.Gray };
            LegendTextPaint = new SolidColorPaint(SKColors.White);
            TooltipTextPaint = new SolidColorPaint(SKColors.Black);
            YAxis2 = new Axis[] { new Axis { MinLimit = 0, LabelsPaint = new SolidColorPaint(SKColors.White), TextSize = 12 } };
            // Setting TabIndex makes IsOrderTab true. Setting the range then loads this month's
            // order numbers through the setter.
            TabIndex = 0;
            SelectedTimeRange = TimeRange.ThisMonth;
        }

        /// <summary>
        /// This is the only data source; every list, statistic and series on the page comes from
        /// it.
        /// </summary>
        private readonly OrderRepository _orderRepository;

        /// <summary>
        /// 初始化图表数据
        /// </summary>
        private void InitializeChartData(List<OrderStatistics> dailyStats)
        {
            // 生成X轴标签（日期）
            X_Labels = dailyStats
                .Select(stat => stat.Date.ToString("MM-dd"))
                .ToList();

            // 生成Y轴数据（产品数量）
            List<int> productions = dailyStats
                .Select(stat => stat.TotalProduced)
                .ToList();

            // 设置图表数据系列（折线图）
            ProductionSeries = new ISeries[]
            {
        new LineSeries<int>
        {
            // There is one point per dailyStats entry, in list order, so point i pairs with
            // X_Labels[i]; nothing here sorts by date.
            Values = productions,
            Name = "Production Count",
            GeometrySize = 8,
            LineSmoothness=0.5,
            Stroke=new SolidColorPaint(SKColors.Blue){ StrokeThickness = 2f },
            Fill=null
        }
            };

            // 设置X轴
            XAxes = new List<Axis>
            {
               new Axis
               {
                   // Uses the same list as X_Labels, so labels and points match by index.
                   Labels=X_Labels
               }
            };

            YAxes = new List<Axis>
            {
                new Axis
                {
                    // A minimum of 0 keeps the count axis from dipping below zero when all values
                    // are equal.
                    Name="Produced Quantity",
                    MinLimit=0
                    
                }
            };
        }


        /// <summary>
        /// The labels are Chinese for run, idle, alarm and stop, matching the colours green, gold,
        /// red and gray.
        /// </summary>
        public string[] stateNames;
        SKColor[] stateColors;

        /// <summary>
        /// 根据时间范围刷新订单号下拉列表
        /// </summary>
        public void UpdateComboxOrderNumberSource()
        {
            // None and any other value have no case, so they leave the current list untouched.
            switch (SelectedTimeRange)
            {
                case TimeRange.Today:
                    RecentOrderIDList = new ObservableCollection<string>();
                    RecentOrderIDList.AddRange(_orderRepository.GetTodayOrderNumbers());
                    break;
                case TimeRange.ThisWeek:
                    RecentOrderIDList = new ObservableCollection<string>();
                    RecentOrderIDList.AddRange(_orderRepository.GetThisWeekOrderNumbers());
                    break;
                case TimeRange.ThisMonth:
                    RecentOrderIDList = new ObservableCollection<string>();
                    RecentOrderIDList.AddRange(_orderRepository.GetThisMonthOrderNumbers());
                    break;
                case TimeRange.ThisYear:
                    RecentOrderIDList = new ObservableCollection<string>();
                    RecentOrderIDList.AddRange(_orderRepository.GetThisYearOrderNumbers());
                    break;
                case TimeRange.Custom:
                    RecentOrderIDList = new ObservableCollection<string>();
                    // StartDate defaults to today. The end is the midnight after the end day, so
                    // an end of 5 May passes 6 May 00:00 and orders from all of 5 May can fall
                    // inside.
                    RecentOrderIDList.AddRange(_orderRepository.GetOrderNumbersBetween(StartDate ?? DateTime.Today, (EndDate ?? DateTime.Today).Date.AddDays(1)));
                    break;

            }
        }

        /// <summary>
        /// On tab 0 an order number takes precedence over the range. With neither, only
        /// OrderStatistics is reset and the chart keeps whatever the last search drew.
        /// </summary>
        public void OnSearch()
        {
            if (TabIndex == 0)
            {
                // This starts empty and stays empty (all defaults) when the order number is
                // unknown or the range is None.
                OrderStatistics orderStatistics = new OrderStatistics();
                if (!string.IsNullOrEmpty(OrderNumber))
                {
                    // When no order matches, the statistics stay at their defaults, and Series2
                    // and XAxis2 keep the previous search's chart.
                    Order order = _orderRepository.GetByOrderNumber(OrderNumber);
                    if (order != null)
                    {
                        orderStatistics.TotalProduced = order.ProducedQuantity;
                        orderStatistics.AverageOneCostTime = order.AverageOneCostTime;
                        orderStatistics.RobotAverageCycleTime = order.RobotAverageProductionRate;
                        orderStatistics.GoodRate = order.GoodRate;
                    }

                    // An unfinished order (no finish date) is charted on its creation day, as the
                    // repository dates its data point.
                    if (order != null)
                    {
                        DateTime CreatedDate_ = order.CreatedDate;
                        DateTime FinishDate_ = order.FinishedDate != DateTime.MinValue ? order.FinishedDate : CreatedDate_;

                        //获取数据
                        List<OrderDailyCount> dailyCounts_Order = _orderRepository.GetOrderDataForChartByOrderNumber(order.OrderNumber)
                            .SelectMany(p => p.Value.Select(d => new OrderDailyCount(p.Key, d.Key, d.Value))).ToList();
                        // Flattens the repository's nested result into OrderDailyCount records,
                        // then regroups them by date into date → product name → count, the shape
                        // ConvertToStackedSeries takes. Two records with the same date and product
                        // name would make ToDictionary throw.
                        Series2 = _orderRepository.ConvertToStackedSeries(dailyCounts_Order.GroupBy(c => c.Date)
                            .ToDictionary(g => g.Key, g => g.ToDictionary(c => c.ProductName, c => c.Count)), CreatedDate_, FinishDate_);
                        //成型时间 X轴 该名称
                        XAxisLabels = _orderRepository.GetAllDatesBetween(CreatedDate_, FinishDate_)
                                              .Select(d => d.ToString("MM-dd"))
                                              .ToList(); ;

                        // Bars sit on integer positions 0..Count-1 with half a unit of margin. For
                        // 5 labels the axis runs from -0.5 to 4.5. With 0 or 1 label, Count-0.5 is
                        // below 1, so the maximum becomes 1.5 and a single bar is not stretched
                        // across the chart.
                        XAxis2 = new Axis[]
                        {
                        new Axis()
                        {
                            LabelsRotation=-15,
                            Labels=XAxisLabels,
                            MinLimit=-0.5,
                            MaxLimit= XAxisLabels.Count-0.5<1? 1.5:XAxisLabels.Count-0.5,
                            UnitWidth=0.8,
                            ForceStepToMin=true,
                            LabelsPaint=new SolidColorPaint(SKColors.White),
                            TextSize=14,
                            Name="日期",
                            NamePaint=new SolidColorPaint(SKColors.White)
                        }
                        };
                    }
                }
                else if (SelectedTimeRange != TimeRange.None)
                {

                    // These start as the current time only as a default; every range except
                    // None overwrites them below.
                    DateTime RangeStartTime = DateTime.Now; //范围开始时间
                    DateTime RangeEndTime = DateTime.Now;  //范围结束时间


                    // The window is inclusive, from the first instant to the last second, so each
                    // end is one second before the next period begins.
                    switch (SelectedTimeRange)
                    {
                        case TimeRange.Today:
                            RangeStartTime = DateTime.Today;
                            RangeEndTime = DateTime.Today.AddDays(1).AddSeconds(-1);
                            break;
                        case TimeRange.ThisWeek:
                            // DayOfWeek counts Sunday as 0, so weeks start on Sunday. On a
                            // Wednesday (3) the range runs from the Sunday three days back at
                            // 00:00 to Saturday 23:59:59.
                            RangeStartTime = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
                            RangeEndTime = RangeStartTime.AddDays(7).AddSeconds(-1);
                            break;
                        case TimeRange.ThisMonth:
                            RangeStartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                            // Adding one month and subtracting one second gives the last second of
                            // the month whatever its length; 1 February gives 28 or 29 February
                            // 23:59:59.
                            RangeEndTime = RangeStartTime.AddMonths(1).AddSeconds(-1);
                            break;
                        case TimeRange.ThisYear:
                            RangeStartTime = new DateTime(DateTime.Today.Year, 1, 1);
                            RangeEndTime = RangeStartTime.AddYears(1).AddSeconds(-1);
                            break;
                        case TimeRange.Custom:
                            RangeStartTime = StartDate ?? DateTime.Today;
                            // The end date is picked as a day, so the range runs to its last second.
                            RangeEndTime = (EndDate ?? DateTime.Today).Date.AddDays(1).AddSeconds(-1);
                            break;
                    }

                    // A year is charted in monthly buckets, giving twelve bars instead of one per
                    // day.
                    if (SelectedTimeRange == TimeRange.ThisYear)
                    {
                        Dictionary<DateTime, Dictionary<string, int>> monthlyCounts = _orderRepository.GetOrderCountByProductAndMonth(RangeStartTime, RangeEndTime);
                        Series2 = _orderRepository.ConvertToMonthlyStackedSeries(monthlyCounts, RangeStartTime, RangeEndTime);


                        XAxisLabels = _orderRepository.GetAllMonthsBetween(RangeStartTime, RangeEndTime)
                               .Select(d => d.ToString("yyyy-MM"))
                               .ToList();

                        // The limits follow the same half-unit rule as the order chart, sized for
                        // twelve month labels.
                        XAxis2 = new Axis[]
                        {
                    new Axis()
                    {
                        LabelsRotation=-15,
                        Labels=XAxisLabels,
                        MinLimit=-0.5,
                        MaxLimit=  XAxisLabels.Count-0.5<1? 1.5:XAxisLabels.Count-0.5,
                        UnitWidth=0.8,
                        ForceStepToMin=true,
                        LabelsPaint=new SolidColorPaint(SKColors.White),
                        TextSize=12,
                        Name="月份",
                        NamePaint=new SolidColorPaint(SKColors.White)
                    }
                        };
                    }
                    else
                    {
                        Dictionary<DateTime, Dictionary<string, int>> dailyCounts = _orderRepository.GetOrderCountByDate(RangeStartTime, RangeEndTime);
                        Series2 = _orderRepository.ConvertToStackedSeries(dailyCounts, RangeStartTime, RangeEndTime);

                        XAxisLabels = _orderRepository.GetAllDatesBetween(RangeStartTime, RangeEndTime)
                               .Select(d => d.ToString("MM-dd"))
                               .ToList();

                        // With exactly one daily label the axis spans -1 to 1, which centres the
                        // single bar. Otherwise it runs from -0.5 to Count-0.5, and MinStep 1 with
                        // ForceStepToMin shows one label per day.
                        XAxis2 = new Axis[]
                        {
                    new Axis()
                    {
                        LabelsRotation=-15,
                        Labels=XAxisLabels,
                        MinLimit=XAxisLabels.Count==1? -1:-0.5,
                        MaxLimit=  XAxisLabels.Count==1?1:XAxisLabels.Count-0.5,
                        UnitWidth=XAxisLabels.Count==1?1:1,
                        MinStep=1,
                        ForceStepToMin=true,
                        LabelsPaint=new SolidColorPaint(SKColors.White),
                        TextSize=12,
                        Name="日期",
                        NamePaint=new SolidColorPaint(SKColors.White)
                    }
                        };
                    }
                    //制作 X轴时间 日期  每一天 如果是月本就查月份  柱形图按时间
                    orderStatistics = _orderRepository.GetStatistics(SelectedTimeRange, RangeStartTime, RangeEndTime);

                }

                //得到 已生产  平均节拍时间 机器人平均节拍时间 完成率

                OrderStatistics = orderStatistics;

            }
            else if (TabIndex == 1)
            {
                // Same window rules as the order tab. With None no case matches, so both ends stay
                // at the current instant.
                DateTime RangeStartTime = DateTime.Now; //范围开始时间
                DateTime RangeEndTime = DateTime.Now;  //范围结束时间
                switch (SelectedTimeRange)
                {
                    case TimeRange.Today:
                        RangeStartTime = DateTime.Today;
                        RangeEndTime = DateTime.Today.AddDays(1).AddSeconds(-1);
                        break;
                    case TimeRange.ThisWeek:
                        RangeStartTime = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
                        RangeEndTime = RangeStartTime.AddDays(7).AddSeconds(-1);
                        break;
                    case TimeRange.ThisMonth:
                        RangeStartTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                        RangeEndTime = RangeStartTime.AddMonths(1).AddSeconds(-1);
                        break;
                    case TimeRange.ThisYear:
                        RangeStartTime = new DateTime(DateTime.Today.Year, 1, 1);
                        RangeEndTime = RangeStartTime.AddYears(1).AddSeconds(-1);
                        break;
                    case TimeRange.Custom:
                        RangeStartTime = StartDate ?? DateTime.Today;
                        RangeEndTime = (EndDate ?? DateTime.Today).Date.AddDays(1).AddSeconds(-1);
                        break;
                }


                // The alarm list is replaced by a new collection holding only the alarms the
                // repository returns for the window.
                List<AlarmParameter> alarmParameters = _orderRepository.GetAlarmsBetween(RangeStartTime, RangeEndTime);
                RecentAlarms = new ObservableCollection<AlarmParameter>();
                foreach (AlarmParameter alarm in alarmParameters)
                {
                    RecentAlarms.Add(alarm);
                }
            }
        }

        /// <summary>
        /// Runs on every navigation to the page, so the alarms, this month's order numbers and the
        /// pie are reloaded each time. The selected range and tab are left as they were.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            List<AlarmParameter> alarmParameters = _orderRepository.GetRecentAlarmParameters(30);
            RecentAlarms = new ObservableCollection<AlarmParameter>();
            foreach (AlarmParameter alarm in alarmParameters)
            {
                RecentAlarms.Add(alarm);
            }

            //订单界面 默认获取当月查询订单 
            RecentOrderIDList = new ObservableCollection<string>();
            RecentOrderIDList.AddRange(_orderRepository.GetThisMonthOrderNumbers());

            //机器人 时间饼图加载
            RobotPieSeries = InitializeTimePie(DeviceRunningTime, DeviceIdleTime, DeviceAlarmTime, DeviceOffTime, stateNames, stateColors);
        }

        /// <summary>
        /// Always returning true tells Prism to reuse this instance, so its state survives
        /// navigating away and back.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Nothing is released or saved on leaving. The instance keeps its inputs and results for
        /// the next visit.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// 初始化时间饼图配置
        /// </summary>
        private ObservableCollection<ISeries> InitializeTimePie(double runTime, double idleTime, double alarmTime, double stopTime, string[] stateNames, SKColor[] stateColors)
        {
            // 准备数据
            double[] stateValues = runTime == 0 && alarmTime == 0 && stopTime == 0 ? new double[] { 1, 1, 1, 1 } : new double[]
            {
                runTime,    // 运行
                idleTime,   // 空闲
                alarmTime,  // 报警
                stopTime    // 停止
            };

            // 创建环绕饼图系列
            return new ObservableCollection<ISeries>(
                Enumerable.Range(0, stateValues.Length)
                    .Select(i => new PieSeries<ObservableValue>
                    {
                        Values = new ObservableCollection<ObservableValue> { new ObservableValue(stateValues[i]) },

                        // 内半径（环绕宽度）
                        InnerRadius = 25,

                        // 颜色配置
                        Fill = new SolidColorPaint(stateColors[i]),
                    })
            );
        }
        #endregion
    }
}
