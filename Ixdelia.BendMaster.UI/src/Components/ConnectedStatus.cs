/*
 * Names three connection states: cable disconnected, communication error, and communication
 * normal.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum ConnectedStatus
    {
        CableDisconnected,
        CommunicationError,
        CommunicationNormal
    }
}
