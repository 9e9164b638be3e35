/*
 * Holds one alarm entry as a bindable model and builds entries from two sources. A JSON array of
 * alarms becomes a list in which every item is stamped as coming from the E300t device. A robot
 * alarm is built from its bare text, which becomes the name key with the device set to Robot.
 */
using Ixdelia.BendMaster.UI.Components;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class AlarmParameter : BindableBase
    {
        private int _alarmId;
        private int _alarmLevel;
        private DeviceType _device;
        private string _nameKey = string.Empty;
        private DateTime _dataTime;

        //报警设备： 折弯机    机器人
        public DeviceType Device
        {
            get => _device;
            set
            {
                SetProperty(ref _device, value);
            }
        }

        //警报ID
        public int AlarmId
        {
            get => _alarmId;
            set
            {
                SetProperty(ref _alarmId, value);
            }
        }

        //警报等级
        public int AlarmLevel
        {
            get => _alarmLevel;
            set
            {
                SetProperty(ref _alarmLevel, value);
            }
        }

        //警报时间
        public DateTime DateTime
        {
            get => _dataTime;
            set
            {
                SetProperty(ref _dataTime, value);
            }
        }

        //警报名称
        public string NameKey
        {
            get => _nameKey;
            set
            {
                SetProperty(ref _nameKey, value);
            }
        }

        /// <summary>
        /// json解析成AlarmParameter
        /// </summary>
        /// <param name="opcuaJson"></param>
        /// <returns></returns>
        public List<AlarmParameter> GetE300tAlarms(string opcuaJson)
        {
            // With Ignore, the serializer does not act on metadata properties such as $type or $id
            // in the input.
            var jsonserializerSet = new JsonSerializerSettings
            {
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore
            };
            // Json.NET fills each item through the public setters, matching JSON names to property
            // names such as AlarmId, AlarmLevel, NameKey and DateTime.
            var list = JsonConvert.DeserializeObject<List<AlarmParameter>>(opcuaJson, jsonserializerSet);
            foreach (var item in list)
            {
                // Any device value present in the JSON is overwritten here.
                item.Device = DeviceType.E300t;
            }
            return list;
        }

        /// <summary>
        /// Only NameKey and Device are set, so ID and level stay 0 and the time stays
        /// DateTime.MinValue.
        /// </summary>
        public AlarmParameter GetRobotAlarm(string alarm)
        {
            return new AlarmParameter()
            {
                NameKey = alarm,
                Device = DeviceType.Robot
            };
        }

    }
}
