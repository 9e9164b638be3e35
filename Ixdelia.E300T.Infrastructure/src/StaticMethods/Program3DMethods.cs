/*
 * Declares the managed entry points into the native library TDScenePro.dll through P/Invoke, plus
 * the delegate types that native code can call back into C#. Each extern method binds the export
 * named by its EntryPoint. Data crosses the boundary in three ways: raw IntPtr buffers the caller
 * prepares, structs from Program3DStruct passed or returned by value, and strings sent as UTF-16
 * because of CharSet.Unicode. The static delegate fields are the only shared state, and nothing in
 * this class assigns them or registers any callback.
 */
using System.Runtime.InteropServices;

using static Ixdelia.E300T.Infrastructure.Models.Program3DStruct;

using static Ixdelia.E300T.Infrastructure.StaticMethods.Program3DMethods;

namespace Ixdelia.E300T.Infrastructure.StaticMethods;
public static class Program3DMethods
{
    #region DLL 调用部分
    /// <summary>
    /// 弹出信息框返回值
    /// </summary>
    public delegate bool CSCallMessageBox(string value, int style);
    /// <summary>
    /// Native code keeps only the raw function pointer it was given, and that pointer does not keep
    /// the delegate alive. A static field of the matching callback type keeps an instance
    /// referenced for the life of the process, so the garbage collector cannot reclaim it while
    /// native code may still call it.
    /// </summary>
    public static CSEditFunc editDelegate;

    public static CSBtnsShowCtrlFunc btnsShowCtrlFunc;
    public static CSCallMessageBox CallMessageBox;
    public static DragedBackGuageZPos dragedBackGuageZPos;
    public static ReturnManualStepDataDel csRetrunManualStepData;
    public static CSReturnDragedStepInfoDel csRetrunDragedStepInfo;
    
    /// <summary>
    /// 刚体工件参数编辑
    /// </summary>
    public delegate void CSEditFunc(float para1, float para2, float para3, int type);

    /// <summary>
    /// Only this import and the next two set CallingConvention.Cdecl explicitly, so the native
    /// functions are called with the caller-cleans-stack convention.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetWindowSize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool SetWindowSize(int width, int height);
    /// <summary>
    /// The parent window handle is passed as a raw IntPtr. The bool result is marshaled as a 4-byte
    /// Win32 BOOL, as for every bool return here.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "InitBend", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool InitBend(IntPtr parent);
    /// <summary>
    /// Takes a pointer, not a struct, so the caller must place the parameter block in unmanaged
    /// memory and keep it valid for the whole call.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetWorkPieceBasePlaneParas", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool SetWorkPieceBasePlaneParas(IntPtr ptr);
    /// <summary>
    /// The imports from here on give no CallingConvention, so they use the default Winapi
    /// convention, unlike the three Cdecl imports above.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "EditFinished", CharSet = CharSet.Unicode)]
    public static extern void EditFinished();
    /// <summary>
    /// The marshaler turns the delegate into a function pointer that stays valid only while the
    /// delegate is reachable. The editDelegate field has the matching type for holding it.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetEditFunc", CharSet = CharSet.Unicode)]
    public static extern void SetEditFunc(CSEditFunc editDelegate);
    [DllImport("TDScenePro.dll", EntryPoint = "UpdateWorkPiece", CharSet = CharSet.Unicode)]
    public static extern void UpdateWorkPiece(float para1, float para2, float para3);
    [DllImport("TDScenePro.dll", EntryPoint = "AllBend", CharSet = CharSet.Unicode)]
    public static extern void AllBend();
    [DllImport("TDScenePro.dll", EntryPoint = "AllUnfold", CharSet = CharSet.Unicode)]
    public static extern void AllUnfold();
    [DllImport("TDScenePro.dll", EntryPoint = "SingleUnfold", CharSet = CharSet.Unicode)]
    public static extern void SingleUnfold();
    [DllImport("TDScenePro.dll", EntryPoint = "SingleBend", CharSet = CharSet.Unicode)]
    public static extern void SingleBend();
    [DllImport("TDScenePro.dll", EntryPoint = "DeleteBendPlane", CharSet = CharSet.Unicode)]
    public static extern void DeleteBendPlane();
    [DllImport("TDScenePro.dll", EntryPoint = "SetFrontView", CharSet = CharSet.Unicode)]
    public static extern void SetFrontView();
    [DllImport("TDScenePro.dll", EntryPoint = "SetTopView", CharSet = CharSet.Unicode)]
    public static extern void SetTopView();
    [DllImport("TDScenePro.dll", EntryPoint = "SetLeftView", CharSet = CharSet.Unicode)]
    public static extern void SetLeftView();
    [DllImport("TDScenePro.dll", EntryPoint = "IntoModelingEviroment", CharSet = CharSet.Unicode)]
    public static extern void IntoModelingEviroment();

    /// <summary>
    /// Has the same shape as SetThirdWindow below: a parent handle plus a width and height in one
    /// call.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetSecondWindow", CharSet = CharSet.Unicode)]
    public static extern bool SetSecondWindow(IntPtr parent, int width, int height);
    [DllImport("TDScenePro.dll", EntryPoint = "SWitchToFirstWindow", CharSet = CharSet.Unicode)]
    public static extern void SWitchToFirstWindow();
    [DllImport("TDScenePro.dll", EntryPoint = "SWitchToSecondWindow", CharSet = CharSet.Unicode)]
    public static extern void SWitchToSecondWindow();
    [DllImport("TDScenePro.dll", EntryPoint = "ReleaseDLLResource", CharSet = CharSet.Unicode)]
    public static extern void ReleaseDLLResource();
    /// <summary>
    /// Like the other machine parameter setters below, this takes a caller-prepared unmanaged
    /// buffer rather than a marshaled struct.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineFrameParas", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineFrameParas(IntPtr machineParam);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineUpSideParas", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineUpSideParas(IntPtr upSideParam);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineDownSideParas", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineDownSideParas(IntPtr downSideParam);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineBackGuageParas", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineBackGuageParas(IntPtr backGuageParam);

    /// <summary>
    /// The struct is copied by value according to its declared layout, so native code receives a
    /// snapshot rather than a reference to managed memory.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "LoadWorkpieceData", CharSet = CharSet.Unicode)]
    public static extern void LoadWorkpieceData(BendSquenceRecordData data);
    /// <summary>
    /// The struct is returned by value and marshaled back into a new managed copy. Later native
    /// changes do not affect that copy.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "ReturnWorkpieceData", CharSet = CharSet.Unicode)]
    public static extern BendSquenceRecordData ReturnWorkpieceData();
    [DllImport("TDScenePro.dll", EntryPoint = "ReleaseWorkpieceData", CharSet = CharSet.Unicode)]
    public static extern void ReleaseWorkpieceData();

    [DllImport("TDScenePro.dll", EntryPoint = "ViewReset", CharSet = CharSet.Unicode)]
    public static extern void ViewReset();
    [DllImport("TDScenePro.dll", EntryPoint = "MagnifyView", CharSet = CharSet.Unicode)]
    public static extern void MagnifyView();
    [DllImport("TDScenePro.dll", EntryPoint = "ShirnkView", CharSet = CharSet.Unicode)]
    public static extern void ShirnkView();
    [DllImport("TDScenePro.dll", EntryPoint = "ShowWorkpiece", CharSet = CharSet.Unicode)]
    public static extern void ShowWorkpiece();
    /// <summary>
    /// EntryPoint, not the C# method name, selects the export, so the different capitalisation of
    /// the managed name has no effect.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "ShowWorkpieceAndTool", CharSet = CharSet.Unicode)]
    public static extern void ShowWorkPieceAndTool();
    [DllImport("TDScenePro.dll", EntryPoint = "ShowMachine", CharSet = CharSet.Unicode)]
    public static extern void ShowMachine();
    [DllImport("TDScenePro.dll", EntryPoint = "SetBtnsShowCtrlFunc", CharSet = CharSet.Unicode)]
    public static extern void SetBtnsShowCtrlFunc(CSBtnsShowCtrlFunc btnsShowCtrlFunc);
    /// <summary>
    /// A delegate type can be declared after the import that uses it, because member order inside a
    /// class does not matter in C#.
    /// </summary>
    public delegate void CSBtnsShowCtrlFunc(int type);
    /// <summary>
    /// None of the static fields above has the CSGeCurrentParamsFunc type, so keeping the passed
    /// instance referenced is left to the caller.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "ReturnSelectedParams", CharSet = CharSet.Unicode)]
    public static extern void ReturnSelectedParams(CSGeCurrentParamsFunc getCurrentParamsFunc);
    public delegate void CSGeCurrentParamsFunc(float para1, float para2, float para3);

    [DllImport("TDScenePro.dll", EntryPoint = "LoadToolData", CharSet = CharSet.Unicode)]
    public static extern bool LoadToolData(ToolData toolData);
    /// <summary>
    /// With CharSet.Unicode, the directory string reaches native code as a null-terminated UTF-16
    /// pointer. The same applies to the other string parameters here.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetPunchFolderDir", CharSet = CharSet.Unicode)]
    public static extern void SetPunchFolderDir(string dir);
    [DllImport("TDScenePro.dll", EntryPoint = "SetDieFolderDir", CharSet = CharSet.Unicode)]
    public static extern void SetDieFolderDir(string dir);
    [DllImport("TDScenePro.dll", EntryPoint = "ReturnToolData", CharSet = CharSet.Unicode)]
    public static extern ToolData ReturnToolData();
    [DllImport("TDScenePro.dll", EntryPoint = "ReleaseToolData", CharSet = CharSet.Unicode)]
    public static extern void ReleaseToolData();

    /// <summary>
    /// Both process imports return StepInfoData by value. The marshaler builds a fresh managed
    /// struct from what native code returns.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "BendingProcess", CharSet = CharSet.Unicode)]
    public static extern StepInfoData BendingProcess();
    [DllImport("TDScenePro.dll", EntryPoint = "OptiMouldBendingProcess", CharSet = CharSet.Unicode)]
    public static extern StepInfoData OptiMouldBendingProcess();

    /// <summary>
    /// bendID is a plain int that identifies the bend to simulate. The bool result marshals as a
    /// 4-byte BOOL.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SingleActionSimulator", CharSet = CharSet.Unicode)]
    public static extern bool SingleActionSimulator(int bendID);


    [DllImport("TDScenePro.dll", EntryPoint = "SwitchBendState", CharSet = CharSet.Unicode)]
    public static extern void SwitchBendState(int bendID, bool status);
    /// <summary>
    /// A second WorkpieceInvert import further down binds the same export name with an out StepInfo
    /// and an int result. C# overload resolution picks between the two by the arguments given.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "WorkpieceInvert", CharSet = CharSet.Unicode)]
    public static extern void WorkpieceInvert();
    [DllImport("TDScenePro.dll", EntryPoint = "SetMessageBox", CharSet = CharSet.Unicode)]
    public static extern bool SetMessageBox(CSCallMessageBox cSCallMessageBox);
    [DllImport("TDScenePro.dll", EntryPoint = "ReleaseStepData", CharSet = CharSet.Unicode)]
    public static extern void ReleaseStepData();
    [DllImport("TDScenePro.dll", EntryPoint = "ReturnStepData", CharSet = CharSet.Unicode)]
    public static extern StepInfoData ReturnStepData();
    [DllImport("TDScenePro.dll", EntryPoint = "AllActionsSimulator", CharSet = CharSet.Unicode)]
    public static extern bool AllActionsSimulator();

    /// <summary>
    /// The bool mouldType is also marshaled as a 4-byte BOOL argument, and the same holds for the
    /// other mould imports.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "AddNewMouldFile", CharSet = CharSet.Unicode)]
    public static extern bool AddNewMouldFile(string fileName, bool mouldType);
    [DllImport("TDScenePro.dll", EntryPoint = "UpdateMouldData", CharSet = CharSet.Unicode)]
    public static extern bool UpdateMouldData(string newName, string oldName, bool mouldType);
    [DllImport("TDScenePro.dll", EntryPoint = "DeleteMouldData", CharSet = CharSet.Unicode)]
    public static extern bool DeleteMouldData(string mouldName, bool mouldType);

    /// <summary>
    /// Returned as a raw IntPtr, so the marshaler neither converts nor frees what it points to. Any
    /// reading and releasing happen in caller code.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "ReturnWorpiecePNGStr", CharSet = CharSet.Unicode)]
    public static extern IntPtr ReturnWorpiecePNGStr(int width, int height);
    [DllImport("TDScenePro.dll", EntryPoint = "ReleaseImageStr", CharSet = CharSet.Unicode)]
    public static extern void ReleaseImageStr();
    /// <summary>
    /// The string is passed unchanged as UTF-16. Its expected format is decided by native code, not
    /// by anything checked here.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TDScenePro.dll", EntryPoint = "SetBackgroundColor", CharSet = CharSet.Unicode)]
    public static extern bool SetBackgroundColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetWorkpieceColor", CharSet = CharSet.Unicode)]
    public static extern bool SetWorkpieceColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetWorkpieceSelectedColor", CharSet = CharSet.Unicode)]
    public static extern bool SetWorkpieceSelectedColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetWorkpieceLabelColor", CharSet = CharSet.Unicode)]
    public static extern bool SetWorkpieceLabelColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineFrameColor", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineFrameColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetUpSideColor", CharSet = CharSet.Unicode)]
    public static extern bool SetUpSideColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetDownSideColor", CharSet = CharSet.Unicode)]
    public static extern bool SetDownSideColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineBackGuageColor", CharSet = CharSet.Unicode)]
    public static extern bool SetMachineBackGuageColor(string colorStr);

    /// <summary>
    /// Passes a StepInfoData by value, in the same shape that BendingProcess and ReturnStepData
    /// return.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "LoadStepData", CharSet = CharSet.Unicode)]
    public static extern bool LoadStepData(StepInfoData stepData);

    /// <summary>
    /// The adapter struct is copied by value into the native call. The colour for it is set
    /// separately through SetPunchAdaterColor.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("TDScenePro.dll", EntryPoint = "SetPunchAdaterParams", CharSet = CharSet.Unicode)]
    public static extern bool SetPunchAdaterParams(PunchAdapter punchAdapter);
    [DllImport("TDScenePro.dll", EntryPoint = "SetPunchAdaterColor", CharSet = CharSet.Unicode)]
    public static extern bool SetPunchAdaterColor(string colorStr);
    [DllImport("TDScenePro.dll", EntryPoint = "SetDieAdapterParams", CharSet = CharSet.Unicode)]
    public static extern bool SetDieAdapterParams(DieAdapter dieAdapter);
    [DllImport("TDScenePro.dll", EntryPoint = "SetDieAdaterColor", CharSet = CharSet.Unicode)]
    public static extern bool SetDieAdaterColor(string colorStr);
    /// <summary>
    /// The target path is passed as UTF-16. Success or failure comes back only through the bool
    /// result.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "ExportProductDxf", CharSet = CharSet.Unicode)]
    public static extern bool ExportProductDxf(string filePath);

    /// <summary>
    /// No static field has the CheckWorkpieceChange type, so the caller must keep the registered
    /// delegate alive itself.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetCheckWorkpieceChangeDel", CharSet = CharSet.Unicode)]
    public static extern void SetCheckWorkpieceChangeDel(CheckWorkpieceChange checkWorkpieceDel);
    public delegate bool CheckWorkpieceChange(bool flag);

    /// <summary>
    /// Six axis values follow the bend id, as pairs for x, z and r. Their order must match the
    /// native signature exactly, because nothing checks it by name.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "UpdateStepBackGuagePos", CharSet = CharSet.Unicode)]
    public static extern void UpdateStepBackGuagePos(int bendID, float x1, float x2, float z1, float z2, float r1, float r2);
    [DllImport("TDScenePro.dll", EntryPoint = "SetMachineWidthF", CharSet = CharSet.Unicode)]
    public static extern void SetMachineWidthF(float machineWidth);
    [DllImport("TDScenePro.dll", EntryPoint = "SwitchBackguageDrag", CharSet = CharSet.Unicode)]
    public static extern bool SwitchBackguageDrag(int flag);

    [DllImport("TDScenePro.dll", EntryPoint = "ReturnAutoSelectedToolData", CharSet = CharSet.Unicode)]
    public static extern ToolData ReturnAutoSelectedToolData();

    /// <summary>
    /// The registered delegate matches the dragedBackGuageZPos field type, which can hold it for as
    /// long as native code may call back.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetDelDragedBackGuageZPos", CharSet = CharSet.Unicode)]
    public static extern void SetDelDragedBackGuageZPos(DragedBackGuageZPos dragedBackGuageZPos);

    [DllImport("TDScenePro.dll", EntryPoint = "OpenSideBendingView", CharSet = CharSet.Unicode)]
    public static extern void OpenSideBendingView(int bendID);
    [DllImport("TDScenePro.dll", EntryPoint = "OpenDefaultBendingView", CharSet = CharSet.Unicode)]
    public static extern void OpenDefaultBendingView();

    /// <summary>
    /// 进行工件翻转
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "WorkpieceInvert", CharSet = CharSet.Unicode)]
    public static extern int WorkpieceInvert(out StepInfo currentStepData);
    /// <summary>
    /// The three out arguments are written by native code through pointers and copied back on
    /// return. The int result is separate from them.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SwitchBackGuageStage", CharSet = CharSet.Unicode)]
    public static extern int SwitchBackGuageStage(int bendID, out int stage, out float xAxisPos, out float rAxisPos);

    /// <summary>
    /// The flag is an int rather than a bool, so it crosses as a plain 4-byte integer with no BOOL
    /// conversion.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "EnableManualBendProcess", CharSet = CharSet.Unicode)]
    public static extern int EnableManualBendProcess(int isOpen);

    /// <summary>
    /// The managed name differs from the export, so EntryPoint binds it to
    /// SetReturnManualStepDataDel in the DLL.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SetReturnManualStepDataDel", CharSet = CharSet.Unicode)]
    public static extern void SetReturnStepDataDel(ReturnManualStepDataDel retrunManualStepData);
    [DllImport("TDScenePro.dll", EntryPoint = "EnableDragingWorkpiece", CharSet = CharSet.Unicode)]
    public static extern int EnableDragingWorkpiece(int isOpenDraging);
    /// <summary>
    /// Native code hands a StepInfoData to this callback, and it is marshaled into a managed struct
    /// for each call.
    /// </summary>
    public delegate void ReturnManualStepDataDel(StepInfoData stepInfoData);

    [DllImport("TDScenePro.dll", EntryPoint = "SetReturnDragedStepInfoDel", CharSet = CharSet.Unicode)]
    public static extern void SetReturnDragedStepInfoDel(CSReturnDragedStepInfoDel csReturnDragedStepInfoDel);
    /// <summary>
    /// Receives a single StepInfo per call. The csRetrunDragedStepInfo field has this type for
    /// holding a registered instance.
    /// </summary>
    public delegate void CSReturnDragedStepInfoDel(StepInfo stepInfo);
    /// <summary>
    /// The two floats arrive in the order native code passes them, so the handler must read them
    /// positionally.
    /// </summary>
    public delegate void DragedBackGuageZPos(float zAxis1, float zAxis2);

    [DllImport("TDScenePro.dll", EntryPoint = "SetThirdWindow", CharSet = CharSet.Unicode)]
    public static extern bool SetThirdWindow(IntPtr parent, int width, int height);
    /// <summary>
    /// This follows the same pattern as the first and second window switches, with no arguments and
    /// no result.
    /// </summary>
    [DllImport("TDScenePro.dll", EntryPoint = "SWitchToThirdWindow", CharSet = CharSet.Unicode)]
    public static extern void SWitchToThirdWindow();

    #endregion
}
