/*
 * Prism event that identifies the newly selected product by a string.
 */
namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class SelectedProductChanged:Prism.Events.PubSubEvent<string>
    {
    }
}
