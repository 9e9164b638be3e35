/*
 * Shares one controller link across the tests of a collection, with parallel runs disabled. The
 * constructor starts the controller server on port 0, which Controller.Port then reports, and
 * writes the encrypted connection file pointing at that port into ModbusConfig. It then builds a
 * Unity container with the link's dependencies, sets it as the global ContainerLocator container,
 * and only then constructs ModbusReadWrite. Held reads back a 32-bit tag value from the
 * controller's registers. Fill gives a program or step model one keyed parameter per attributed
 * property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using E300TController;
using Ixdelia.E300T.Communication.Models;
using Ixdelia.E300T.Communication.Modbus;
using Ixdelia.E300T.Infrastructure.Attributes;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.Safe;
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Interfaces;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using TrioMotion.TrioPC_NET;
using Xunit;

namespace Ixdelia.Tests.E300TCommunication
{
    /// <summary>
    /// The link's request stack is static and ContainerLocator is global, so the tests in this
    /// collection must not run in parallel.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ControllerLinkCollection : ICollectionFixture<ControllerLinkFixture>
    {
        public const string Name = "E300T controller link";
    }

    /// <summary>
    /// One controller stand-in on a free loopback port and one ModbusReadWrite built as App.InitReadWrite
    /// builds it (its request stack is static, so the process holds one link).
    /// </summary>
    public sealed class ControllerLinkFixture : IDisposable
    {
        public ControllerServer Controller { get; }
        public ModbusReadWrite Link { get; }
        public IEventAggregator Events { get; }
        public ParameterManager Parameters { get; }

        public ControllerLinkFixture()
        {
            // ModbusReadWrite reads <BaseDirectory>/ModbusConfig; the shipped files are copied there.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModbusConfig");
            Controller = new ControllerServer(Path.Combine(config, "Tag.con"), 0);
            Controller.Start();
            var connection = new ParamCollection { Name = "ModbusConnection" };
            connection.Add("Ip", "127.0.0.1");
            connection.Add("Port", Controller.Port);
            // Written before the link is built so it connects to this run's port. FileMode.Create
            // overwrites a file left by an earlier run.
            AesFileHelper.Write(JsonConvert.SerializeObject(connection), Path.Combine(config, "ModbusConnection.con"), SystemSetting.SafeKey, FileMode.Create);

            var container = new UnityContainerExtension();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterInstance<ITranslationManager>(new TranslationManager());
            Parameters = ParameterManager.CreateJsonAESParameterManager(Path.Combine(Directory.CreateTempSubdirectory().FullName, "Parameter.pa"));
            // Every key starts at 0.
            Parameters.AddRange(new[] { "HeartBeat_Controller", "R_XZeroValue", "EB_BendingMode", "Multi_BendingMode_0", "Multi_BendingMode_1",
                "sDieHeight", "sDieVOpening", "sDieVAngle", "sDieRadius", "sDieShiftPoint", "sSafetyArea", "DieWidth" }
                .Select(k => new Parameter { ParameterKey = k, Value = 0 }).ToList());
            // Set before Save, so the saved file holds 100.
            Parameters.GetByKey(ParameterCommand.R_XZeroValue).Value = 100;
            Parameters.Save();
            container.RegisterInstance(Parameters);
            container.RegisterInstance(new TrioPC());
            // Must come before the link is constructed, which receives ContainerLocator.Container.
            ContainerLocator.SetContainerExtension(container);
            Events = container.Resolve<IEventAggregator>();
            Link = new ModbusReadWrite(ContainerLocator.Container);
        }

        /// <summary>
        /// The value the controller holds for a tag of the shipped file (word address 2 × command, low word first).
        /// </summary>
        public int Held(ParameterCommand command)
        {
            int address = 2 * (int)command;
            // Command 5 reads registers 10 and 11; a low word of 1 and a high word of 2 give 1 +
            // 2×65536 = 131073.
            return Controller.Registers[address] | Controller.Registers[address + 1] << 16;
        }

        /// <summary>
        /// Gives every [Parameter] property of a program or step a parameter under its key, valued from the map or 0.
        /// </summary>
        public static void Fill(object model, int stepIndex, Dictionary<string, double> values)
        {
            // Only properties of type Parameter are filled; those without the attribute are
            // skipped below.
            foreach (var prop in model.GetType().GetProperties().Where(p => p.PropertyType == typeof(Parameter)))
            {
                var att = prop.GetCustomAttribute<ParameterAttribute>();
                if (att == null) continue;
                // Replaces any existing parameter. The key is the command indexed by stepIndex,
                // and the value is looked up by property name, with 0 when absent.
                prop.SetValue(model, new Parameter
                {
                    ParameterKey = att.Command.GetTargetIndexCommand(stepIndex).ToString(),
                    Value = values.TryGetValue(prop.Name, out var v) ? v : 0
                });
            }
        }

        public void Dispose()
        {
            Controller.Dispose();
        }
    }
}
