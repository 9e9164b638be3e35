/*
 * Prism event carrying an untyped object, which subscribers must cast themselves.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class AddIOParameterEvent: Prism.Events.PubSubEvent<object>
    {
    }
}
