/*
 * Prism event that publishes the new refresh rate as an integer.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class RefreshRateChange:Prism.Events.PubSubEvent<int>
    {
    }
}
