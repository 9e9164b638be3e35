/*
 * Holds one zone's X and Y offsets, Z height, height interval and plate counts as bindable values;
 * each setter goes through Prism's SetProperty, so bound views are notified only when a value
 * really changes. GetPlateCount uses the current ZHeight and HInterval to work out how many plates
 * of a given thickness fit in that height.
 */
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class MaterialPickingData : BindableBase
    {
        /// <summary>
        /// X偏移量
        /// </summary>
        private double _xOffset;
        public double XOffset
        {
            get
            {
                return _xOffset;
            }

            set
            {
                SetProperty(ref _xOffset, value);
            }
        }
        /// <summary>
        /// Y偏移量
        /// </summary>
        private double _yOffset;
        public double YOffset
        {
            get
            {
                return _yOffset;
            }

            set
            {
                SetProperty(ref _yOffset, value);
            }
        }
        /// <summary>
        /// Z高度
        /// </summary>
        private double _zHeight;
        public double ZHeight
        {
            get
            {
                return _zHeight;
            }

            set
            {
                SetProperty(ref _zHeight, value);
            }
        }
        /// <summary>
        /// 高度间隔
        /// </summary>
        private double _hInterval;
        public double HInterval
        {
            get
            {
                return _hInterval;
            }

            set
            {
                SetProperty(ref _hInterval, value);
            }
        }

        /// <summary>
        /// 剩余板材量
        /// </summary>
        private int _restPlateCount;
        public int RestPlateCount
        {
            get
            {
                return _restPlateCount;
            }

            set
            {
                SetProperty(ref _restPlateCount, value);
            }
        }

        /// <summary>
        /// 未加工板材数
        /// </summary>
        private int _plateCount;
        public int PlateCount
        {
            get
            {
                return _plateCount;
            }

            set
            {
                SetProperty(ref _plateCount, value);
            }
        }
        /// <summary>
        /// Returns 0 unless thickness is positive and HInterval is not negative. Otherwise n plates
        /// with n-1 gaps fit when n*(t+h) &lt;= Z+h, so one interval is added to the height before
        /// dividing. The cast truncates toward zero. For example, Z=100, h=2, t=8 gives 102/10 =
        /// 10.2, which becomes 10.
        /// </summary>
        public int GetPlateCount(double thickness)
        {
            int value = 0;
            if (thickness > 0 && HInterval >= 0)
            {
                value = (int)((ZHeight + HInterval) / (thickness + HInterval));
            }
            return value;
        }
        /// <summary>
        /// Sets every value to zero through the setters. The fields already default to zero, so
        /// SetProperty sees no change and raises no notifications.
        /// </summary>
        public MaterialPickingData()
        {
            XOffset = 0;
            YOffset = 0;
            ZHeight = 0;
            HInterval = 0;
            HInterval = 0;
            PlateCount = 0;
            RestPlateCount = 0;
        }
    }
}
