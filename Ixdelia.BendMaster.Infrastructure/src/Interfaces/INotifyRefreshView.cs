/*
 * Exposes RefreshEvent, an Action<object> event whose argument can be any object.
 */
using System;

namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface INotifyRefreshView
    {
        event Action<object> RefreshEvent;
    }
}
