/*
 * Prism event whose single boolean payload toggles a display flag.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class ShowCChangedEvent:Prism.Events.PubSubEvent<bool>
    {
    }
}
