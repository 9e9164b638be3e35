/*
 * Prism event carrying an untyped object that describes the unit change.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class UnitChangeEvent:Prism.Events.PubSubEvent<object>
    {
    }
}
