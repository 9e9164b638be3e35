/*
 * Holds one process-wide edit-or-read flag for the alarm history. It is written under a lock
 * through SetStatus, and its getter reads it without taking the lock.
 */
namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public static class HistoryAlarmMutex
    {
        private static readonly object _obj = new object();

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
