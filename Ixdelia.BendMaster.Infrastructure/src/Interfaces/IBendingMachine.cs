/*
 * Contract for a bending machine connection. Its properties expose connection state, width, a
 * nullable status, the current program and step index, the tool reference and an observable alarm
 * collection. Its methods connect, load, start and stop programs, reset alarms, set the bend index
 * and change the angle and axis targets. ConnectAndInitialize is the only asynchronous member; the
 * other methods report their outcome as a bool.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IBendingMachine
    {
        // 属性
        bool IsConnected { get; set; }
        double MachineWidth { get; set; }
        BendingMachineStatus? MachineStatus { get; set; }
        string CurrentProgram { get; set; }
        int CurrentStepIndex { get; set; }
        double ToolReference { get; set; }
        ObservableCollection<AlarmParameter> Alarms { get; set; }
        // 方法
        Task<bool> ConnectAndInitialize(string serverPath);
        /// <summary>
        /// The info text comes back through the ref argument, which C# requires to be assigned
        /// before the call.
        /// </summary>
        bool GetProgramInfo(string programName,ref string infoJson);
        bool LoadProgram(string programName, string dirPath = "");
        bool StartProgram(string programName);
        bool StopProgram(string programName);
        bool ResetAlarm(string productName = "");
        bool SetBendIndex(int index);
        bool ModifyAlpha_1(double value);
        bool ModifyAlpha_2(double value);
        bool ModifyRTarget(double value);
        bool ModifyXTarget(double value);


    }
}
