/*
 * Prism event whose payload is the AxisType affected by the change.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Prism.Events;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class DecNumChangeEvent : PubSubEvent<AxisType>
    { }
}
