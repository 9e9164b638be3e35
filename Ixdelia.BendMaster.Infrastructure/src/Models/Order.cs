/*
 * Bindable production order that keeps its derived figures in step with its counts. Changing the
 * order, produced or defective quantity recomputes the production rate, good rate and good
 * quantity. The other properties, including the dates and timing averages, are only stored.
 */
using Prism.Mvvm;
using System;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class Order : BindableBase
    {
        private string _orderNumber;
        private string _productName;
        private int _orderQuantity;
        private int _producedQuantity;
        private int _defectiveQuantity;
        private DateTime _createdDate;
        private DateTime _finishedDate;
        private double _avarageOneCostTime;
        private double _robotAverageCycleTime;
        private double _productionRate;
        private double _goodRate;
        private int _goodQuantity;

        // 工单号
        public string OrderNumber
        {
            get => _orderNumber;
            set => SetProperty(ref _orderNumber, value);
        }

        // 产品名称
        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value);
        }

        // 生产数量
        public int OrderQuantity
        {
            get => _orderQuantity;
            set
            {
                // SetProperty returns true only when the value actually changed, so assigning the
                // same quantity again does not recompute anything.
                if (SetProperty(ref _orderQuantity, value))
                {
                    UpdateCalculatedValues();
                }
            }
        }

        // 当前产量
        public int ProducedQuantity
        {
            get => _producedQuantity;
            set
            {
                if (SetProperty(ref _producedQuantity, value))
                {
                    UpdateCalculatedValues();
                }
            }
        }

        // 缺陷数
        public int DefectiveQuantity
        {
            get => _defectiveQuantity;
            set
            {
                if (SetProperty(ref _defectiveQuantity, value))
                {
                    UpdateCalculatedValues();
                }
            }
        }

        // 开工时间
        public DateTime CreatedDate
        {
            get => _createdDate;
            set => SetProperty(ref _createdDate, value);
        }

        // 完工时间
        public DateTime FinishedDate
        {
            get => _finishedDate;
            set => SetProperty(ref _finishedDate, value);
        }

        // 平均一件耗时
        public double AverageOneCostTime
        {
            get => _avarageOneCostTime;
            set => SetProperty(ref _avarageOneCostTime, value);
        }

        // 机器人平均节拍
        public double RobotAverageProductionRate
        {
            get => _robotAverageCycleTime;
            set => SetProperty(ref _robotAverageCycleTime, value);
        }

        // 生产比例
        public double ProductionRate
        {
            get => _productionRate;
            set => SetProperty(ref _productionRate, value);
        }

        // 合格率
        public double GoodRate
        {
            get => _goodRate;
            set => SetProperty(ref _goodRate, value);
        }

        /// <summary>
        /// Derived as produced minus defective on each quantity change; a direct assignment is
        /// overwritten by the next recalculation.
        /// </summary>
        public int GoodQuantity
        {
            get => _goodQuantity;
            set => SetProperty(ref _goodQuantity, value);
        }

        // 默认构造函数
        public Order()
        {
            // All three quantities already hold 0, so these assignments change nothing and
            // UpdateCalculatedValues does not run. GoodRate therefore keeps the 100 set below
            // until the first real quantity change.
            OrderNumber = string.Empty;
            ProductName = string.Empty;
            OrderQuantity = 0;
            ProducedQuantity = 0;
            DefectiveQuantity = 0;
            GoodRate = 100;
            // The start time is the local clock when the object is created; deserialized or
            // assigned values replace it.
            CreatedDate = DateTime.Now;
        }

        /// <summary>
        /// For example, with an order of 200, 50 produced and 2 defective: ProductionRate = 50 /
        /// 200 * 100 = 25, GoodRate = 48 / 50 * 100 = 96, GoodQuantity = 48. With an order quantity
        /// of 0, both rates are 0 even if pieces were produced. Defects above the produced count
        /// give a negative rate and quantity.
        /// </summary>
        private void UpdateCalculatedValues()
        {
            ProductionRate = OrderQuantity > 0 ? (double)ProducedQuantity / OrderQuantity * 100 : 0;
            GoodRate = OrderQuantity > 0 && ProducedQuantity > 0 ? (double)(ProducedQuantity - DefectiveQuantity) / ProducedQuantity * 100 : 0;
            GoodQuantity = ProducedQuantity - DefectiveQuantity;
        }
    }
}
