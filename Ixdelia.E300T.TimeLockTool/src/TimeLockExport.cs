/*
 * Exports the stored time-lock passwords to a file through a singleton created when the type
 * initializes. Its private constructor resolves from ContainerLocator, so the Prism container must
 * be set before Instance is first touched. Export takes the first imported TimeLockManager and
 * saves its ToEntity list via TimeLockOp.
 */
using System;
using System.Xml.Serialization;
using Ixdelia.E300T.Infrastructure.ExcelHelper;
using Ixdelia.E300T.Infrastructure.Interfaces;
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
        public static TimeLockExport Instance => _instance;

        public void Export(string filePath)
        {
            var manager = provider.Resolve<IFileManager<TimeLockManager>>().Import()[0];
            new TimeLockOp(filePath).Save(manager.ToEntity);
        }
    }
}
