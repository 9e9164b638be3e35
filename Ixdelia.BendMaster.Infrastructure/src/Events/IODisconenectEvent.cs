/*
 * Prism event whose payload is an Exception describing the disconnection.
 */
using Prism.Events;
using System;

namespace Ixdelia.BendMaster.Infrastructure.Events
{
    public class IODisconenectEvent : PubSubEvent<Exception>
    {
    }
}
