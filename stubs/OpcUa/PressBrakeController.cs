// Stand-in for the press brake's E300T controller behind the OPC UA server, its state in memory:
// programs with their info JSON, status, current program and step, step targets, alarms.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OpcUa
{
    public class PressBrakeController
    {
        static readonly ConcurrentDictionary<string, PressBrakeController> Servers = new ConcurrentDictionary<string, PressBrakeController>();
        readonly object _lock = new object();
        readonly Dictionary<string, JsonObject> _programs = new Dictionary<string, JsonObject>();
        readonly List<(int Id, int Level, string Name)> _alarms = new List<(int, int, string)>();
        string _status = "Stop", _program = "";
        int _step;

        public string Url { get; }
        public bool Running { get; private set; } = true;
        public double MachineWidth { get; set; } = 3200;
        public double ToolReference { get; set; }

        PressBrakeController(string url) => Url = url;

        /// <summary>Starts serving a controller at a loopback endpoint URL.</summary>
        public static PressBrakeController Serve(string url)
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback) throw new ArgumentException("Only loopback endpoints are served here.", nameof(url));
            return Servers[url] = new PressBrakeController(url);
        }

        public static PressBrakeController Find(string url) =>
            url != null && Servers.TryGetValue(url, out var s) && s.Running ? s : null;

        public void Stop()
        {
            Running = false;
            Servers.TryRemove(Url, out _);
        }

        /// <summary>Puts a program into the controller, as its info JSON (Name, Steps, ToolConfiguration...).</summary>
        public void AddProgram(string name, string infoJson)
        {
            lock (_lock) _programs[name] = JsonNode.Parse(infoJson).AsObject();
        }

        public void RaiseAlarm(int id, int level, string name)
        {
            lock (_lock)
            {
                _alarms.Add((id, level, name));
                _status = "Error";
            }
        }

        internal object Read(string node)
        {
            lock (_lock)
                return node switch
                {
                    "Status" => _status,
                    "CurrentProgram" => _program,
                    "StepIndex" => _step,
                    "MachineWidth" => MachineWidth,
                    "ToolReference" => ToolReference,
                    "Alarms" => new JsonObject
                    {
                        ["$values"] = new JsonArray(_alarms.Select(a => (JsonNode)new JsonObject
                        { ["AlarmId"] = a.Id, ["AlarmLevel"] = a.Level, ["AlarmName"] = a.Name }).ToArray())
                    }.ToJsonString(),
                    _ => null
                };
        }

        JsonArray Steps(JsonObject program)
        {
            var steps = program["Steps"];
            return (steps is JsonObject o ? o["$values"] : steps) as JsonArray ?? new JsonArray();
        }

        bool ModifyStep(string field, object value)
        {
            if (_program == "" || _step < 1) return false;
            var steps = Steps(_programs[_program]);
            if (_step > steps.Count) return false;
            steps[_step - 1][field] = Convert.ToDouble(value);
            return true;
        }

        internal object[] Call(string method, object[] args)
        {
            lock (_lock)
            {
                string name = args.Length > 0 ? args[0] as string ?? "" : "";
                bool ok;
                switch (method)
                {
                    case "GetProgramInfo":
                        return _programs.TryGetValue(name, out var info) ? new object[] { info.ToJsonString() } : null;
                    case "LoadProgram":
                        ok = _programs.ContainsKey(name) && _status != "Run";
                        if (ok) { _program = name; _step = Steps(_programs[name]).Count > 0 ? 1 : 0; }
                        break;
                    case "StartProgram":
                        ok = name == _program && _program != "" && _alarms.Count == 0;
                        if (ok) _status = "Run";
                        break;
                    case "StopProgram":
                        ok = name == _program && _program != "";
                        if (ok) _status = "Stop";
                        break;
                    case "ResetAlarm":
                        _alarms.Clear();
                        if (_status == "Error") _status = "Stop";
                        ok = true;
                        break;
                    case "SetBendIndex":
                        int index = Convert.ToInt32(args[0]);
                        ok = _program != "" && index >= 1 && index <= Steps(_programs[_program]).Count;
                        if (ok) _step = index;
                        break;
                    case "ModifyAlpha_1": ok = ModifyStep("Alpha_Y1", args[0]); break;
                    case "ModifyAlpha_2": ok = ModifyStep("Alpha_Y2", args[0]); break;
                    case "ModifyRTarget": ok = ModifyStep("RTarget", args[0]); break;
                    case "ModifyXTarget": ok = ModifyStep("XTargte", args[0]); break;
                    default: ok = false; break;
                }
                return ok ? new object[0] : null;
            }
        }
    }
}
