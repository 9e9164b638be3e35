/*
 * Turns an alarm list in JSON into AlarmParameter objects. The text is parsed, its $values array
 * is read into the private OPCUAAlarm shape, and each entry is copied field by field with the
 * current local time stamped on it.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Utils
{
    public static class OPCUAAlarmConverter
    {
        /// <summary>
        /// 将OPCUA报警数据转换为AlarmParameter集合
        /// </summary>
        /// <param name="opcuaAlarmJson">OPCUA报警JSON数据</param>
        /// <returns>AlarmParameter集合</returns>
        public static List<AlarmParameter> ConvertToAlarmParameters(string opcuaAlarmJson)
        {
            // Null or empty input gives null, while a valid object without $values gives an empty
            // list.
            if (string.IsNullOrEmpty(opcuaAlarmJson))
            {
                return null;
            }

            try
            {
                // JObject.Parse needs an object at the root, so a bare JSON array or malformed
                // text ends in the catch and returns null.
                var token = JObject.Parse(opcuaAlarmJson);

                // 处理报警数组
                if (token["$values"] != null)
                {
                    // $values is the wrapper Json.NET writes around an array when reference
                    // metadata is preserved.
                    var alarms = token["$values"].ToObject<List<OPCUAAlarm>>();
                    return MapToAlarmParameters(alarms);
                }
                return new List<AlarmParameter>();
            }
            catch (Exception)
            {
                // The exception itself is dropped, so callers see a failure only as null.
                Console.WriteLine(opcuaAlarmJson);
                return null;
            }
        }

        /// <summary>
        /// 将OPCUA报警转换为AlarmParameter模型
        /// </summary>
        private static List<AlarmParameter> MapToAlarmParameters(List<OPCUAAlarm> opcuaAlarms)
        {
            var alarmParameters = new List<AlarmParameter>();

            foreach (var opcuaAlarm in opcuaAlarms)
            {
                // DateTime is the time of conversion, because OPCUAAlarm carries no time field.
                alarmParameters.Add(new AlarmParameter
                {
                    AlarmId = opcuaAlarm.AlarmId,
                    AlarmLevel = opcuaAlarm.AlarmLevel,
                    NameKey = opcuaAlarm.AlarmName,
                    DateTime = DateTime.Now,
                });
            }

            return alarmParameters;
        }
    }

    // OPCUA报警数据模型（单个报警）
    class OPCUAAlarm
    {
        public int AlarmId { get; set; }
        public int AlarmLevel { get; set; }
        public string AlarmName { get; set; }
        public OPCUAAlarm() { }

    }
}
