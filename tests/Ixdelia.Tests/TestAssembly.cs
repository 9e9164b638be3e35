// The parts share process-wide state (ContainerLocator.Container, stores beside the program): test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Ixdelia.Tests
{
    static class TestAssembly
    {
        /// <summary>Stores, robot and links each keep a pool thread in a polling loop: enough threads for all of them at once.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void EnoughPoolThreads() => System.Threading.ThreadPool.SetMinThreads(200, 200);
    }
}
