/*
 * Holds one alarm entry (id, level, time stamp and name key) as bindable properties; each setter
 * goes through SetProperty, which raises PropertyChanged only when the stored value changes.
 */
using Prism.Mvvm;
using System;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public  class AlarmParameter : BindableBase
    {
        public int AlarmId
        {
            get { return _alarmId; }
            set { SetProperty(ref _alarmId, value); }
        }

        public int AlarmLevel
        {
            get { return _alarmLevel; }
            set { SetProperty(ref _alarmLevel, value); }
        }
        public DateTime DataTime
        {
            get { return _dataTime; }
            set { SetProperty(ref _dataTime, value); }
        }
        public string NameKey
        {
            get => _nameKey;
            set => SetProperty(ref _nameKey, value);
        }

        private int _alarmId;

        private int _alarmLevel;

        private DateTime _dataTime;

        /// <summary>
        /// NameKey starts as an empty string, so it is not null before it is first set.
        /// </summary>
        private string _nameKey = string.Empty;
    }
}
