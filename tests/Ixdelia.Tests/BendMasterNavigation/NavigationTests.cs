/*
 * Checks that the navigation view model's four menu commands each ask for their view in
 * ContentRegion and leave exactly one page selected. RecordingRegions takes the region manager's
 * place in the screens container and keeps each request as region/view, so the order of
 * navigations can be compared.
 */
using System;
using System.Collections.Generic;
using Ixdelia.BendMaster.Module.Navigation.ViewModels;
using Ixdelia.Tests.BendMasterScreens;
using Prism.Ioc;
using Prism.Regions;
using Xunit;

namespace Ixdelia.Tests.BendMasterNavigation
{
    public class NavigationTests
    {
        /// <summary>
        /// Implements just the two members used here. RegisterViewWithRegion returns the same
        /// object.
        /// </summary>
        class RecordingRegions : IRegionManager
        {
            public readonly List<string> Requests = new();
            public void RequestNavigate(string regionName, string source) => Requests.Add(regionName + "/" + source);
            public Prism.Navigation.Regions.IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;
        }

        [Fact]
        public void MenuNavigatesContentRegionAndMarksOnePage()
        {
            using var screens = new ScreensContainer();
            var regions = new RecordingRegions();
            screens.Container.RegisterInstance<IRegionManager>(regions);
            var nav = screens.Resolve<NavigationViewModel>();
            // Production starts selected without any request being recorded, since the list begins
            // with ProductionStatsView.
            Assert.True(nav.IsProductionSelected);

            nav.NavigateToProductionStatsCommand.Execute();
            Assert.Equal((false, true, false, false), (nav.IsProductionSelected, nav.IsProductionStatsSelected, nav.IsStatusMonitorSelected, nav.IsSystemSettingsSelected));
            nav.NavigateToStatusMonitorCommand.Execute();
            nav.NavigateToSystemSettingsCommand.Execute();
            nav.NavigateToProductionCommand.Execute();
            Assert.Equal((true, false, false, false), (nav.IsProductionSelected, nav.IsProductionStatsSelected, nav.IsStatusMonitorSelected, nav.IsSystemSettingsSelected));

            Assert.Equal(new[] { "ContentRegion/ProductionStatsView", "ContentRegion/StatusMonitorView", "ContentRegion/SystemSettingsView", "ContentRegion/ProductionView" }, regions.Requests);
        }
    }
}
