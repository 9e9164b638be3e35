/*
 * Holds machine status for data binding: axis positions, visibility flags for optional axes, part
 * counts, search state, connection state and SPM. Every setter goes through Prism's SetProperty,
 * so bound views are notified when a value changes.
 */
using Prism.Mvvm;
namespace Ixdelia.E300T.Infrastructure.Models {
    /// <summary>
    /// SetProperty stores the value and raises PropertyChanged only when it differs from the stored
    /// one, so assigning the same position repeatedly produces no notifications.
    /// </summary>
    public class StateModel : BindableBase {
        #region Property

        /// <summary>
        /// Positions have no range checks here; any value, including negatives, is stored as given.
        /// </summary>
        private double _yPosition;
        public double YPosition {
            get { return _yPosition; }
            set { SetProperty(ref _yPosition, value); }
        }
        private bool _showY2; //是否显示Y2
        public bool ShowY2 {
            get { return _showY2; }
            set { SetProperty(ref _showY2, value); }
        }
        private double _rPosition;
        public double RPosition {
            get { return _rPosition; }
            set { SetProperty(ref _rPosition, value); }
        }
        private double _z1Position;
        public double Z1Position {
            get { return _z1Position; }
            set { SetProperty(ref _z1Position, value); }
        }
        private double _z2Position;
        public double Z2Position {
            get { return _z2Position; }
            set { SetProperty(ref _z2Position, value); }
        }
        private bool _showR;
        public bool ShowR {
            get { return _showR; }
            set { SetProperty(ref _showR, value); }
        }
        private bool _showZ; //是否显示Z轴
        public bool ShowZ {
            get { return _showZ; }
            set { SetProperty(ref _showZ, value); }
        }
        private double _cPosition;
        public double CPosition {
            get { return _cPosition; }
            set { SetProperty(ref _cPosition, value); }
        }
        private bool _showC; //是否显示C轴
        public bool ShowC {
            get { return _showC; }
            set { SetProperty(ref _showC, value); }
        }
        private double _xPosition;
        public double XPosition {
            get { return _xPosition; }
            set { SetProperty(ref _xPosition, value); }
        }
        /// <summary>
        /// The two counts are independent, and nothing here keeps CurrentQuantity at or below
        /// TotalQuantity.
        /// </summary>
        private int _currentQuantity;
        public int CurrentQuantity {
            get { return _currentQuantity; }
            set { SetProperty(ref _currentQuantity, value); }
        }
        private int _totalQuantity;
        public int TotalQuantity {
            get { return _totalQuantity; }
            set { SetProperty(ref _totalQuantity, value); }
        }
        private int _searchParamState;
        /// <summary>
        /// 查找参数状态；-1，初始状态，0查找成功，1查找失败
        /// </summary>
        public int SearchParamState {
            get { return _searchParamState; }
            set { SetProperty(ref _searchParamState, value); }
        }

        /// <summary>
        /// Plain flag; changing it does not touch the other properties, which keep their last
        /// values.
        /// </summary>
        private bool _isConnected;
        public bool IsConnected {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        private int _spm;
        public int SPM {
            get { return _spm; }
            set { SetProperty(ref _spm, value); }
        }

        #endregion
    }
}
