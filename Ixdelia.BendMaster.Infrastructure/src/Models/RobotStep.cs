/*
 * Holds a bindable X1 and X2 pair that raises change notifications through SetProperty. Product
 * keeps these in its RobotSteps collection, and they are copied when a Product is cloned.
 */
using Prism.Mvvm;


namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class RobotStep : BindableBase
    {
        /// <summary>
        /// 按钮X1
        /// </summary>
        private double _x1;

        public double X1
        {
            get
            {
                return _x1;
            }

            set
            {
                SetProperty(ref _x1, value);
            }
        }
        /// <summary>
        /// 按钮X2
        /// </summary>
        private double _x2;

        public double X2
        {
            get
            {
                return _x2;
            }

            set
            {
                SetProperty(ref _x2, value);
            }
        }
    }
}
