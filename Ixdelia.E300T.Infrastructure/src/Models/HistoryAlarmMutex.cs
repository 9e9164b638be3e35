/*
 * Holds one process-wide EditOrRead status for history alarms. Writes go through SetStatus under a
 * private lock, while reads of AlarmEditOrRead take no lock.
 */
using Ixdelia.E300T.Infrastructure.Enums;

namespace Ixdelia.E300T.Infrastructure.Models
{
    public static class HistoryAlarmMutex
    {
        private static readonly object _obj = new();
        public static EditOrRead AlarmEditOrRead { get; private set; }
        public static void SetStatus(EditOrRead status)
        {
            lock (_obj)
            {
                AlarmEditOrRead = status;
            }
        }
    }
}
