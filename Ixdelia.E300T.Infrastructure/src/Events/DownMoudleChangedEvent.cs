/*
 * Prism event that hands the published DownMoudle instance to every subscriber through the event
 * aggregator.
 */
namespace Ixdelia.E300T.Infrastructure.Events
{
    using Ixdelia.E300T.Infrastructure.Enums;
    using Ixdelia.E300T.Infrastructure.Models;
    using Prism.Events;

    public class DownMoudleChangedEvent : PubSubEvent<DownMoudle> { }
}
