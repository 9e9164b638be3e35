/*
 * Prism event that passes a string from a single-run input click.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SingleRunInputClickedEvent: Prism.Events.PubSubEvent<string>
    {
    }
}
