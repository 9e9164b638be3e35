/*
 * Interface exposing a RefreshEvent that passes subscribers a single object argument.
 */
using System;

namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    public interface INotifyRefreshView
    {
       event Action<object> RefreshEvent;
    }
}
