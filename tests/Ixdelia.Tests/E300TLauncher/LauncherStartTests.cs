using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Ixdelia.Tests.E300TLauncher
{
    /// <summary>
    /// The launcher's start: App.xaml's StartupUri names a window that the built assembly holds (its resource names, read without loading WPF).
    /// </summary>
    public class LauncherStartTests
    {
        [Fact]
        public void StartupUriFindsTheBuiltLauncherWindow()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "E300TLauncher", "src", "App.xaml"))) dir = dir.Parent;
            var startupUri = XDocument.Load(Path.Combine(dir.FullName, "E300TLauncher", "src", "App.xaml")).Root.Attribute("StartupUri").Value;

            using var resources = new ResourceReader(Assembly.Load("E300TLauncher").GetManifestResourceStream("E300TLauncher.g.resources"));
            var names = resources.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();

            Assert.Contains(Path.ChangeExtension(startupUri, ".baml").ToLowerInvariant(), names);
        }
    }
}
