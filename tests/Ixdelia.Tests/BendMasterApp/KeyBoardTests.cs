/*
 * Tests the keyboard dialog's view model. Each test builds a Prism Unity container holding a
 * settings store with the chosen length unit, a parameter store and a translation manager, then
 * resolves the view model from that container. The test opens the view model on one Parameter and
 * types keys followed by Enter. The assertions then read the parameter's Value, the model's
 * CheckCorrect and the close requests gathered in closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModels;
using Ixdelia.BendMaster.UI.Interfaces;
using Ixdelia.Tests.BendMasterScreens;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Prism.Unity;
using Xunit;
using ParameterCommand = Ixdelia.E300T.Infrastructure.Enums.ParameterCommand;

namespace Ixdelia.Tests.BendMasterApp
{
    /// <summary>The "KeyBoard" dialog's view model, with the settings store and parameter store as the App registers them.</summary>
    public sealed class KeyBoardTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance of this class per test, so each test gets its own folder, and
        /// Dispose removes that folder afterwards.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "bm-keyboard-" + Guid.NewGuid().ToString("N"));
        readonly List<IDialogResult> closes = new();

        /// <summary>
        /// Each call builds a new container, new stores and a new dialog, but they reuse the same
        /// file paths under folder and all report into the one closes list.
        /// </summary>
        KeyBoardViewModel Open(LengthUnit unit, Parameter parameter)
        {
            Directory.CreateDirectory(folder);
            var container = new UnityContainerExtension();
            var theApps = FileManagerBase<TheApp>.CreateMemoryFileManager(Path.Combine(folder, "TheApp"));
            theApps.Save(new TheApp { CurrentLengthUnit = unit });
            var parameters = ParameterManager.CreateJsonAESParameterManager(Path.Combine(folder, "Parameter.pa"));
            parameters.AddRange(new List<Parameter> { new Parameter { ParameterKey = nameof(ParameterCommand.XDataPointNum), Value = 2 } });
            container.RegisterInstance<IFileManager<TheApp>>(theApps);
            container.RegisterInstance(parameters);
            container.RegisterInstance<ITranslationManager>(new KeyTranslation());
            var keyboard = container.Resolve<KeyBoardViewModel>();
            keyboard.RequestClose += closes.Add;
            keyboard.OnDialogOpened(new DialogParameters { { "Parameters", parameter } });
            return keyboard;
        }

        static Parameter Length(double value, string range, Func<string, bool> check) => new Parameter
        {
            ParameterType = typeof(double), DefaultUnit = "mm", AxisType = (int)AxisType.X,
            Value = value, Min = 0, Max = 1000, RangeText = range, CheckValue = check,
        };

        /// <summary>
        /// Sends one key command per character, then presses Enter once.
        /// </summary>
        static void Type(KeyBoardViewModel keyboard, string keys)
        {
            foreach (char key in keys) keyboard.KeyDowmCommand.Execute(key.ToString());
            keyboard.EnterCommand.Execute(null);
        }

        [Fact]
        public void InchesTypedAreStoredInMm()
        {
            string entered = null;
            var length = Length(50, "[0,39.4] inch", s => double.Parse(s) <= 39.4);
            length.EnterOperation = s => entered = s;
            var keyboard = Open(LengthUnit.inch, length);
            // The stored 50 mm is shown in inches.
            Assert.Equal("1.970", keyboard.PnEditValue);

            // 3.94 inch is 100.076 mm, yet Value is expected to become exactly 100 and
            // EnterOperation to receive "100", the stored millimetre value, with one close
            // carrying Yes.
            Type(keyboard, "3.94");

            Assert.Equal(100d, length.Value);
            Assert.Equal("100", entered);
            Assert.Equal(ButtonResult.Yes, Assert.Single(closes).Result);
        }

        [Fact]
        public void ValuesOutOfRangeAreRefused()
        {
            var length = Length(50, "[0,1000] mm", s => double.Parse(s) <= 1000);
            var keyboard = Open(LengthUnit.mm, length);
            Type(keyboard, "1500");
            Assert.False(keyboard.CheckCorrect);
            // 1500 fails CheckValue, yet Value is expected to read the parameter's Max of 1000
            // rather than the starting 50.
            Assert.Equal(1000d, length.Value);

            var name = new Parameter { ParameterType = typeof(string), Value = "A", CheckValue = s => !s.Contains('.') };
            keyboard = Open(LengthUnit.mm, name);
            Type(keyboard, "b.c");
            Assert.False(keyboard.CheckCorrect);
            Assert.Equal("A", name.Value);
            // closes gathers requests from both dialogs opened in this test, so one request is
            // expected across the two.
            Assert.Single(closes);
        }

        public void Dispose()
        {
            // DirectoryNotFoundException is an IOException, so a test that never opened a dialog
            // still disposes without error; other IO failures leave the folder behind.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }
}
