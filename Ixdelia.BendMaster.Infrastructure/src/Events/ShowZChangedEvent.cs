/*
 * Prism event whose single boolean payload toggles one more display flag.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class ShowZChangedEvent:Prism.Events.PubSubEvent<bool>
    {
    }
}
