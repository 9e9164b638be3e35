/*
 * Holds position readings, visibility flags, quantity counters, a search state, a connection flag
 * and an SPM value, and exposes each one as a property for data binding. Every setter goes through
 * Prism's BindableBase.SetProperty, which stores the value and raises PropertyChanged only when it
 * differs from the stored one. Views bound to an instance therefore refresh only on real changes.
 * No property depends on another, so assignments can come in any order.
 */
using Prism.Mvvm;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class StateModel : BindableBase
    {
        private double _yPosition;
        private bool _showY2;
        private double _rPosition;
        private double _z1Position;
        private double _z2Position;
        private bool _showR;
        private bool _showZ;
        private double _cPosition;
        private bool _showC;
        private double _xPosition;
        private int _currentQuantity;
        private int _totalQuantity;
        private int _searchParamState;
        private bool _isConnected;
        private int _spm;

        /// <summary>
        /// SetProperty compares doubles exactly, so a move from 10.0 to 10.0001 notifies, but
        /// assigning 10.0 twice notifies once. double.Equals treats NaN as equal to NaN, so
        /// repeated NaN assignments also notify only once.
        /// </summary>
        public double YPosition
        {
            get { return _yPosition; }
            set { SetProperty(ref _yPosition, value); }
        }

        /// <summary>
        /// The Show flags are stored separately from the positions they sit beside; setting a flag
        /// never changes or resets any position.
        /// </summary>
        public bool ShowY2
        {
            get { return _showY2; }
            set { SetProperty(ref _showY2, value); }
        }

        public double RPosition
        {
            get { return _rPosition; }
            set { SetProperty(ref _rPosition, value); }
        }

        public double Z1Position
        {
            get { return _z1Position; }
            set { SetProperty(ref _z1Position, value); }
        }

        public double Z2Position
        {
            get { return _z2Position; }
            set { SetProperty(ref _z2Position, value); }
        }

        public bool ShowR
        {
            get { return _showR; }
            set { SetProperty(ref _showR, value); }
        }

        public bool ShowZ
        {
            get { return _showZ; }
            set { SetProperty(ref _showZ, value); }
        }

        public double CPosition
        {
            get { return _cPosition; }
            set { SetProperty(ref _cPosition, value); }
        }

        public bool ShowC
        {
            get { return _showC; }
            set { SetProperty(ref _showC, value); }
        }

        public double XPosition
        {
            get { return _xPosition; }
            set { SetProperty(ref _xPosition, value); }
        }

        /// <summary>
        /// Nothing here keeps CurrentQuantity at or below TotalQuantity, and neither counter is
        /// checked for negative values; any int is stored as given.
        /// </summary>
        public int CurrentQuantity
        {
            get { return _currentQuantity; }
            set { SetProperty(ref _currentQuantity, value); }
        }

        public int TotalQuantity
        {
            get { return _totalQuantity; }
            set { SetProperty(ref _totalQuantity, value); }
        }

        public int SearchParamState
        {
            get { return _searchParamState; }
            set { SetProperty(ref _searchParamState, value); }
        }

        /// <summary>
        /// A fresh instance starts with IsConnected false and every number at zero until the first
        /// assignment.
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        public int SPM
        {
            get { return _spm; }
            set { SetProperty(ref _spm, value); }
        }
    }
}
