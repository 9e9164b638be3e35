/*
 * Prism event carrying two AlarmParameter lists as one tuple, so both arrive in a single publish.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class CurrentAlarmChangedEvent: PubSubEvent<Tuple<List<AlarmParameter>,List<AlarmParameter>>>
    {
    }
}
