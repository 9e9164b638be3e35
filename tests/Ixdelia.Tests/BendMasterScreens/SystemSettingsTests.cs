/*
 * Checks that system settings and the chosen language are saved to the TheApp store on leaving the
 * screen, and that a new view model loads them again. The save is checked through a second file
 * manager over the same folder, polled with Eventually until the stored record holds every edited
 * value.
 */
using System.IO;
using System.Linq;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Module.SystemSettings.ViewModels;
using Ixdelia.BendMaster.UI.Components;
using Prism.Regions;
using Xunit;

namespace Ixdelia.Tests.BendMasterScreens
{
    public class SystemSettingsTests
    {
        [Fact]
        public void EditedSettingsAndLanguageAreSavedOnLeavingAndLoadedAgain()
        {
            using var screens = new ScreensContainer();
            var settings = screens.Resolve<SystemSettingsViewModel>();
            settings.RobotIP = "127.0.0.1";
            settings.OpcuaServerUrl = "opc.tcp://127.0.0.1:4840";
            settings.SocketPort = "40001";
            settings.MachineWidth = 3100;
            settings.RobotSpeed_RangeMin = 3;
            settings.RobotSpeed_RangeMax = 9;
            settings.A1 = 12.5;
            settings.A7 = -4;
            settings.SelectedLanguageIndex = (int)LangageType.en_US;
            // Applies the language at once through the translation manager, before any save.
            settings.SelectLanguageCommand.Execute(null);
            Assert.Equal(LangageType.en_US, screens.Translation.Applied);

            // Leaving the screen is what triggers the save.
            settings.OnNavigatedFrom(new NavigationContext(null));

            // A separate manager reads the folder independently of the container's own manager.
            // The finally disposes it.
            var stored = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(screens.Folder, "TheApp"));
            try
            {
                Assert.True(ScreensContainer.Eventually(() =>
                {
                    // Refreshing before each Import makes every poll read the file again, not a
                    // cached first read.
                    stored.RefreshMemoryCache();
                    var app = stored.Import().FirstOrDefault();
                    return app != null && app.RobotIP == "127.0.0.1" && app._opcuaServerUrl == "opc.tcp://127.0.0.1:4840"
                        && app._socketPort == "40001" && app.MachineWidth == 3100 && app._robotSpeed_RangeMin == 3
                        && app._robotSpeed_RangeMax == 9 && app._a1 == 12.5 && app._a7 == -4
                        && app.CurrentLanguage == LangageType.en_US;
                }));
            }
            finally
            {
                stored.Dispose();
            }

            // A new resolve loads from the store, so matching values show they survived the round
            // trip.
            var reopened = screens.Resolve<SystemSettingsViewModel>();
            Assert.Equal("127.0.0.1", reopened.RobotIP);
            Assert.Equal((int)LangageType.en_US, reopened.SelectedLanguageIndex);
        }
    }
}
