/*
 * Prism event that passes an AxisType to subscribers through the event aggregator.
 */
namespace Ixdelia.E300T.Infrastructure.Events
{
    using Ixdelia.E300T.Infrastructure.Enums;
    using Prism.Events;

    public class DecNumChangeEvent : PubSubEvent<AxisType>
    {
    }
}
