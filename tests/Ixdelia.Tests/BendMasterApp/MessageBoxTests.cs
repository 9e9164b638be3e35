/*
 * Checks that the message box view model closes itself when its time limit runs out. The dialog is
 * resolved from a Unity container with a singleton event aggregator and opened with a tip
 * notification. The test then waits on RequestClose for an OK result.
 */
using System;
using System.Threading;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModels;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Prism.Unity;
using Xunit;

namespace Ixdelia.Tests.BendMasterApp
{
    public class MessageBoxTests
    {
        [Fact]
        public void MessageBoxClosesWithOkAfterItsCountdown()
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            var box = container.Resolve<SelfMessageBoxViewModel>();
            var closed = new ManualResetEventSlim();
            IDialogResult result = null;
            box.RequestClose += r => { result = r; closed.Set(); };

            // The "Notifi" key carries the content. The {0} in Message is filled with the
            // remaining seconds, so with TimeLimit 1 the text shown is "closes in 1".
            box.OnDialogOpened(new DialogParameters { { "Notifi", new NotificationContent { MessageStyle = MessageBoxStyle.Tip, Message = "closes in {0}", TimeLimit = 1 } } });

            Assert.True(closed.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(ButtonResult.OK, result.Result);
            Assert.Equal("closes in 1", box.NotificationContent.Message);
        }
    }
}
