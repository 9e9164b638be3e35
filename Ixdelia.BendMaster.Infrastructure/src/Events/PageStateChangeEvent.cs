/*
 * Prism event carrying a string key paired with an integer state.
 */
using System;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class PageStateChangeEvent : Prism.Events.PubSubEvent<Tuple<string, int>>
    {
    }
}
