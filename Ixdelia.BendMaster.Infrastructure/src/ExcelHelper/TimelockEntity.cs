/*
 * Row model for time-lock records. Each string property carries a Colum index and a Description
 * label. Equality compares only DeviceID, so two rows with the same device ID are equal whatever
 * their other fields hold.
 */
using Ixdelia.BendMaster.Infrastructure.Attributes;
using System;
using System.ComponentModel;

namespace Ixdelia.BendMaster.Infrastructure.ExcelHelper
{
    public class TimeLockEntity : IEquatable<TimeLockEntity>
    {
        [Description("设备ID")]
        [Colum(0)]
        public string DeviceID { get; set; }
        [Description("时间锁进入密码")]
        [Colum(1)]
        public string TimeLockEnter { get; set; }
        [Description("时间锁密码")]
        [Colum(2)]
        public string TimeLockPassword { get; set; }
        [Description("有效天数")]
        [Colum(3)]
        public string ValidDays { get; set; }

        /// <summary>
        /// A null argument compares as a null DeviceID, so it equals an entity whose DeviceID is
        /// null.
        /// </summary>
        public bool Equals(TimeLockEntity other)
        {
            return DeviceID == other?.DeviceID;
        }
    }
}
