// Stand-in for the robot controller SDK client IxdeliaApiForPublic.IxdeliaApi_CLI (not served here).
// The robot is kept in memory: connection, error, servo, modes, IO channels, variables, programs, positions.
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using ObvaZo;

namespace IxdeliaApiForPublic
{
    public class IxdeliaApi_CLI
    {
        const int IOCount = 64;
        readonly object _lock = new object();
        readonly Dictionary<E_IOType_CLI, double[]> _io = new Dictionary<E_IOType_CLI, double[]>();
        readonly Dictionary<string, string> _vars = new Dictionary<string, string>();
        readonly Dictionary<string, List<double>> _points = new Dictionary<string, List<double>>();
        readonly List<double> _jPos = new List<double>(new double[16]);
        readonly List<double> _wPos = new List<double>(new double[6]);
        bool _connected, _servo, _jogEnable;
        int _errorId, _speed = 100, _jobId;
        string _errorText = "", _program = "";
        E_SysModeType_CLI _sysMode = E_SysModeType_CLI.manualMode;
        E_RunModeType_CLI _runMode = E_RunModeType_CLI.step;
        E_RunStatusType_CLI _runStatus = E_RunStatusType_CLI.stop;
        E_CoordType_CLI _coord = E_CoordType_CLI.axisCoord;

        /// <summary>Programs the controller holds, as "project/program".</summary>
        public HashSet<string> Programs { get; } = new HashSet<string>();

        public IxdeliaApi_CLI(object parent)
        {
            // No program runs yet: DO1 (program finished) reads 1, as after E_ProgStop.
            Channels(E_IOType_CLI.DO)[1] = 1;
        }

        public bool connectToServer(string ip, bool reconnect)
        {
            lock (_lock) return _connected = IPAddress.TryParse(ip ?? "", out _);
        }

        public bool isConnected() => _connected;

        void Error(int id, string text)
        {
            _errorId = id;
            _errorText = text;
        }

        public int E_GetErrorId() => _errorId;

        public string E_GetErrorString(int id, string lang = "us-EN") => id == _errorId ? _errorText : "";

        public void E_ClearError() => Error(0, "");

        public bool E_CheckClearError() => _errorId == 0;

        public bool E_SetServoOn(bool on)
        {
            if (!_connected) return false;
            _servo = on;
            return true;
        }

        public E_ServoStatusType_CLI E_GetServoOn() =>
            !_connected ? E_ServoStatusType_CLI.errStatus : _servo ? E_ServoStatusType_CLI.ServoOn : E_ServoStatusType_CLI.ServoOff;

        public E_CoordType_CLI E_GetJogCoord() => _coord;

        public void E_SetJogCoord(E_CoordType_CLI coord) => _coord = coord;

        double[] Channels(E_IOType_CLI type)
        {
            if (!_io.TryGetValue(type, out var c)) _io[type] = c = new double[IOCount + 1];
            return c;
        }

        /// <summary>Reads count channels from startIndex (1-based); digital channels read 1.0 or 0.0.</summary>
        public bool E_GetIOValue(int startIndex, E_IOType_CLI type, int count, ref List<double> values)
        {
            lock (_lock)
            {
                if (startIndex < 1 || startIndex + count - 1 > IOCount) return false;
                var c = Channels(type);
                for (int i = 0; i < count; i++) values.Add(c[startIndex + i]);
                return true;
            }
        }

        public bool E_SetIOValue(int startIndex, E_IOType_CLI type, List<double> values)
        {
            lock (_lock)
            {
                if (values == null || startIndex < 1 || startIndex + values.Count - 1 > IOCount) return false;
                bool digital = type is E_IOType_CLI.DI or E_IOType_CLI.DO or E_IOType_CLI.SIM_DI or E_IOType_CLI.SIM_DO;
                var c = Channels(type);
                for (int i = 0; i < values.Count; i++) c[startIndex + i] = digital ? (values[i] != 0 ? 1 : 0) : values[i];
                return true;
            }
        }

        public bool E_LoadProgame(string program, string project = "AMainNew")
        {
            if (string.IsNullOrEmpty(program))
            {
                Error(70054, "Program name is empty");
                return false;
            }
            if (!_connected || !Programs.Contains(project + "/" + program)) return false;
            _program = program;
            _runStatus = E_RunStatusType_CLI.stop;
            return true;
        }

        /// <summary>Runs the loaded program; DO1 (program finished) drops to 0 while it runs.</summary>
        public bool E_ProgRun()
        {
            if (_program == "" || !_servo)
            {
                Error(70050, "Program cannot start: no program loaded or servo off");
                return false;
            }
            _runStatus = E_RunStatusType_CLI.running;
            Channels(E_IOType_CLI.DO)[1] = 0;
            return true;
        }

        public bool E_ProgStop()
        {
            _runStatus = E_RunStatusType_CLI.stop;
            Channels(E_IOType_CLI.DO)[1] = 1;
            return true;
        }

        public E_RunStatusType_CLI E_GetCurProgramRunStatus() => _runStatus;

        public bool E_GetCurProgramName(ref E_ROB_PROGNAME_CLI name)
        {
            name.exeprogramName = _program;
            return _program != "";
        }

        public bool E_SetSysMode(E_SysModeType_CLI mode)
        {
            _sysMode = mode;
            return true;
        }

        public E_SysModeType_CLI E_GetSysMode() => _connected ? _sysMode : E_SysModeType_CLI.errSysMode;

        public bool E_SetRunMode(E_RunModeType_CLI mode)
        {
            _runMode = mode;
            return true;
        }

        public E_RunModeType_CLI E_GetCurRunMode() => _runMode;

        public bool E_SetGlobalSpeed(int percent)
        {
            if (percent < 0 || percent > 100) return false;
            _speed = percent;
            return true;
        }

        public int E_GetGlobalSpeed() => _speed;

        /// <summary>Variables come back as the SDK's typed text: "TYPE$$value,initial," (e.g. "BOOL$$true,false,").</summary>
        public bool E_GetVarValue(E_VarType_CLI type, string name, E_ScopeType_CLI scope, ref string value)
        {
            lock (_lock)
            {
                if (name == null || !_vars.TryGetValue(scope + "." + name, out var v)) return false;
                string kind = bool.TryParse(v, out _) ? "BOOL" : int.TryParse(v, out _) ? "INT"
                    : double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? "REAL" : "STRING";
                string initial = kind == "BOOL" ? "false" : kind == "STRING" ? "" : "0";
                value = kind + "$$" + v + "," + initial + ",";
                return true;
            }
        }

        public bool E_SetVarValue(E_VarType_CLI type, string name, string value, E_ScopeType_CLI scope)
        {
            lock (_lock)
            {
                if (name == null || value == null) return false;
                if (type == E_VarType_CLI.intType && !int.TryParse(value, out _))
                {
                    Error(70047, "Input parameter out of range: " + name);
                    return false;
                }
                _vars[scope + "." + name] = value;
                return true;
            }
        }

        bool CanMove()
        {
            if (_connected && _servo) return true;
            Error(70051, "Motion failed: servo off");
            return false;
        }

        List<double> JogTarget() => _coord == E_CoordType_CLI.axisCoord ? _jPos : _wPos;

        /// <summary>One jog step is 1 unit (degree or mm) along the axis (1-based); a call with continuous false is the release and stops the jog.</summary>
        public bool E_JogMotion(int axisId, E_DistentionType_CLI dir, bool continuous) =>
            E_JogMicroMotion(axisId, dir, 1.0, continuous);

        public bool E_JogMicroMotion(int axisId, E_DistentionType_CLI dir, double distance, bool continuous)
        {
            var target = JogTarget();
            if (!CanMove() || axisId < 1 || axisId > target.Count) return false;
            if (continuous) lock (_lock) target[axisId - 1] += dir == E_DistentionType_CLI.forward ? distance : -distance;
            return true;
        }

        public bool E_TeachPoint(string pointName, E_ScopeType_CLI scope)
        {
            if (string.IsNullOrEmpty(pointName) || !_connected) return false;
            lock (_lock) _points[pointName] = new List<double>(_jPos);
            return true;
        }

        E_ROB_MOVJOB_CLI MoveTo(List<double> joints)
        {
            if (joints == null || !CanMove()) return new E_ROB_MOVJOB_CLI { m_jobID = -1 };
            lock (_lock)
                for (int i = 0; i < _jPos.Count; i++) _jPos[i] = i < joints.Count ? joints[i] : 0;
            return new E_ROB_MOVJOB_CLI { m_jobID = ++_jobId };
        }

        /// <summary>Joint move to a taught point.</summary>
        public E_ROB_MOVJOB_CLI E_MovJ(string pos, string a, string rel, string speed, string b, string frame, string c,
            object d, double zone, bool wait)
        {
            _points.TryGetValue(pos ?? "", out var joints);
            return MoveTo(joints);
        }

        public E_ROB_MOVJOB_CLI E_MovJ2(E_ROB_POS_CLI pos, E_ROB_SPEED_CLI speed, E_ROB_ZONE_CLI zone, int a, int b, int c,
            object d, int e, bool wait) => MoveTo(pos?.posType == 0 ? pos.posValue : null);

        public bool E_SetJogEnable(bool enable)
        {
            _jogEnable = enable;
            return true;
        }

        public bool E_AcquirePermit() => _connected;

        public bool E_MotionStart() => _connected;

        /// <summary>Status of the last motion command: 0 done (moves finish at once here).</summary>
        public int E_GetCurMovCmdSts() => 0;

        public E_ROB_POS_CLI E_GetCurJPos() => new E_ROB_POS_CLI { posType = 0, posValue = new List<double>(_jPos) };

        public E_ROB_POS_CLI E_GetCurWPos() => new E_ROB_POS_CLI { posType = 1, posValue = new List<double>(_wPos) };
    }
}
