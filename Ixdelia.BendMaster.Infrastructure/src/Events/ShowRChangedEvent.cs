/*
 * Prism event whose single boolean payload toggles another display flag.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class ShowRChangedEvent:Prism.Events.PubSubEvent<bool>
    {
    }
}
