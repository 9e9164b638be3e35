using Ixdelia.E300T.Infrastructure.Models;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Ixdelia.E300T.Infrastructure.Events
{
    /// <summary>
    /// 当前报警变更
    /// </summary>
    public class CurrentAlarmChangedEvent : PubSubEvent<Tuple<List<AlarmParameter>, List<AlarmParameter>>>
    {
    }
}
