using System;
using System.Xml.Serialization;
using Prism.Ioc;

namespace Ixdelia.E300T.TimeLockTool
{
    public class TimeLockExport
    {
        private IContainerProvider provider;
        private TimeLockExport()
        {
            provider = ContainerLocator.Container.Resolve<IContainerProvider>();
        }

        private static readonly TimeLockExport _instance=new TimeLockExport();


        public Func<bool> CanExport { get; }
        public TimeLockExport Instance => _instance;

        public void Export(string filePath)
        {
            
        }
    }
}
