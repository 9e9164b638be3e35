/*
 * Drives a dialog in which the operator edits plate data for four material zones and, on
 * confirmation, passes it to the robot. When the dialog opens, OnDialogOpened loads an analog IO
 * list from the Monitor folder. AnalysisIOSetting then maps its entries onto the IO index fields
 * by name, and the four zone objects are taken from the "PlateSetting" parameter. OnConfirm
 * recomputes each zone's remaining plate count from the plate thickness and sends counts and
 * intervals with their IO indices to RobotManager. It then sets the offset of the first zone that
 * still has plates, resets pick state and returns the zones.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class MaterialPickingViewModel : ViewModelBase, IDialogAware
    {
        #region 变量

        public MaterialPickingData ZoneA
        {
            get { return _zoneA; }
            set { SetProperty(ref _zoneA, value); }
        }

        public MaterialPickingData ZoneB
        {
            get { return _zoneB; }
            set { SetProperty(ref _zoneB, value); }
        }

        public MaterialPickingData ZoneC
        {
            get { return _zoneC; }
            set { SetProperty(ref _zoneC, value); }
        }

        public MaterialPickingData ZoneD
        {
            get { return _zoneD; }
            set { SetProperty(ref _zoneD, value); }
        }

        #endregion


        #region IO

        /// <summary>
        /// IO indices used when plate data is sent to the robot. The initial values stay in force
        /// for any name missing from the imported list, because AnalysisIOSetting overwrites a
        /// field only when a matching entry is found; both offsets start at 0.
        /// </summary>
        private int Offset_X_IO;
        private int Offset_Y_IO;

        private int AZone_PlateCount_IO = 1;
        private int BZone_PlateCount_IO = 1;
        private int CZone_PlateCount_IO = 1;
        private int DZone_PlateCount_IO = 1;

        private int AZone_PlateGap_IO = 9;
        private int BZone_PlateGap_IO = 10;
        private int CZone_PlateGap_IO = 11;
        private int DZone_PlateGap_IO = 12;

        #endregion




        #region Field

        private MaterialPickingData _zoneA = new MaterialPickingData();
        private MaterialPickingData _zoneB = new MaterialPickingData();
        private MaterialPickingData _zoneC = new MaterialPickingData();
        private MaterialPickingData _zoneD = new MaterialPickingData();
        private IOutInStream<ObservableCollection<Analog>> _analogStream = new JsonIOStream<ObservableCollection<Analog>>();
        private RobotManager _robotManager;

        /// <summary>
        /// Application base folder plus "Monitor". The constructor creates it if it is absent, and
        /// AnalogImport reads "&lt;name&gt;.io" files from it.
        /// </summary>
        private string _IOSettingFilePath = AppDomain.CurrentDomain.BaseDirectory + "Monitor";
        /// <summary>
        /// Plate thickness from the "PlateThickness" dialog parameter; OnConfirm passes it to each
        /// zone's GetPlateCount.
        /// </summary>
        private double Thickness;

        #endregion

        #region Method


        public MaterialPickingViewModel(IContainerProvider provider,
            RobotManager robotManager) : base(provider)
        {
            _robotManager = robotManager;
            CloseCommand = new DelegateCommand(OnClose);
            ConfirmCommand = new DelegateCommand(OnConfirm);
            CancelCommand = new DelegateCommand(OnCancel);
            _analogStream = new JsonIOStream<ObservableCollection<Analog>>();
            if(!Directory.Exists (_IOSettingFilePath)) Directory.CreateDirectory(_IOSettingFilePath);

        }

        /// <summary>
        /// Walks every entry and copies its Index into the field whose name it matches. Unknown
        /// names are skipped, and if a name appears twice the later entry wins. Fields with no
        /// matching entry keep their previous value.
        /// </summary>
        public void AnalysisIOSetting(ObservableCollection<Analog> VirtualInputAnalogs)
        {
            for(int i = 0; i < VirtualInputAnalogs.Count; i++)
            {
                switch (VirtualInputAnalogs[i].Name)
                {
                    case "A区板料数": AZone_PlateCount_IO = VirtualInputAnalogs[i].Index; break;
                    case "B区板料数": BZone_PlateCount_IO = VirtualInputAnalogs[i].Index; break;
                    case "C区板料数": CZone_PlateCount_IO = VirtualInputAnalogs[i].Index; break;
                    case "D区板料数": DZone_PlateCount_IO = VirtualInputAnalogs[i].Index; break;

                    case "A区板料间距": AZone_PlateGap_IO = VirtualInputAnalogs[i].Index; break;
                    case "B区板料间距": BZone_PlateGap_IO = VirtualInputAnalogs[i].Index; break;
                    case "C区板料间距": CZone_PlateGap_IO = VirtualInputAnalogs[i].Index; break;
                    case "D区板料间距": DZone_PlateGap_IO = VirtualInputAnalogs[i].Index; break;

                    case "X轴偏移量": Offset_X_IO = VirtualInputAnalogs[i].Index; break;
                    case "Y轴偏移量": Offset_Y_IO = VirtualInputAnalogs[i].Index; break;
                }
            
            }


        }
        
        /// <summary>
        /// Reads "&lt;fileName&gt;.io" from the Monitor folder through the JSON stream. Any
        /// exception, such as a missing file or unreadable content, yields an empty collection, so
        /// AnalysisIOSetting then leaves all IO indices unchanged.
        /// </summary>
        ObservableCollection<Analog> AnalogImport(string fileName)
        {
            try
            {
                return _analogStream.Import(new FileInfo(Path.Combine(_IOSettingFilePath, fileName + ".io")));
            }
            catch(Exception ex)
            {
                return new ObservableCollection<Analog>();
            }
        }



        #endregion


        #region 按钮

        public ICommand CloseCommand { get; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        #endregion


        /// <summary>
        /// Starts as four blank entries and is replaced by the caller's "PlateSetting" list in
        /// OnDialogOpened.
        /// </summary>
        public List<MaterialPickingData> DataList = new List<MaterialPickingData>()
        {
            new MaterialPickingData(),
            new MaterialPickingData(),
            new MaterialPickingData(),
            new MaterialPickingData() 
        };

        #region Dialog
        public string Title => string.Empty;

        public event Action<IDialogResult> RequestClose;

        private void OnCancel()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        private void OnConfirm()
        {
            // Remaining counts are derived from the thickness first, because PlateCount,
            // BlankNumber and the zone search below all read RestPlateCount.
            ZoneA.RestPlateCount = ZoneA.GetPlateCount(Thickness);
            ZoneB.RestPlateCount = ZoneB.GetPlateCount(Thickness);
            ZoneC.RestPlateCount = ZoneC.GetPlateCount(Thickness);
            ZoneD.RestPlateCount = ZoneD.GetPlateCount(Thickness);



            ZoneA.PlateCount = ZoneA.RestPlateCount;
            ZoneB.PlateCount = ZoneB.RestPlateCount;
            ZoneC.PlateCount = ZoneC.RestPlateCount;
            ZoneD.PlateCount = ZoneD.RestPlateCount;
            // Arguments go in four groups, each in A to D order: remaining counts, their count IO
            // indices, the zones' HInterval values, and the gap IO indices.
            _robotManager.BlankNumber(ZoneA.RestPlateCount, ZoneB.RestPlateCount, ZoneC.RestPlateCount, ZoneD.RestPlateCount,
                AZone_PlateCount_IO, BZone_PlateCount_IO, CZone_PlateCount_IO, DZone_PlateCount_IO,
                ZoneA.HInterval, ZoneB.HInterval, ZoneC.HInterval, ZoneD.HInterval,
                AZone_PlateGap_IO, BZone_PlateGap_IO, CZone_PlateGap_IO, DZone_PlateGap_IO);






            // Only the first zone with plates left has its offset sent, and its position 1 to 4
            // becomes Zone; the break ends the search there. Example: A has 0 plates and B has 5,
            // so B's offsets are sent and Zone is "2". If every zone is empty, no offset is sent
            // and Zone keeps its starting value.
            string Zone = "A";
            MaterialPickingData[] PlateParam = { ZoneA, ZoneB, ZoneC, ZoneD };
            for (int i = 0; i < PlateParam.Length; i++)
            {
                if (PlateParam[i].RestPlateCount != 0)
                {
                    List<double> offset = new List<double>() { PlateParam[i].XOffset, PlateParam[i].YOffset };
                    _robotManager.SetMetalOffset(Offset_X_IO, offset);
                    if (i == 0) { Zone = "1"; break; }
                    else if (i == 1) { Zone = "2"; break; }
                    else if (i == 2) { Zone = "3"; break; }
                    else if (i == 3) { Zone = "4"; break; }
                }
            }
            // Runs after the offset loop so it receives the zone chosen there.
            _robotManager.ResetPickNum("Picked", "Pick", "Pick_Area_Flag", Zone, "AFirstPick", "BFirstPick", "CFirstPick", "DFirstPick");

            DialogParameters p = new DialogParameters();
            List<MaterialPickingData> input = new List<MaterialPickingData>();
            foreach (MaterialPickingData data in PlateParam)
            {
                input.Add(data);
            }
            // The same four zone objects, in A to D order, go back under the key the dialog was
            // opened with, so the caller gets the updated counts.
            p.Add("PlateSetting", input);
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, p));
        }
        private void OnClose()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }
 
        public bool CanCloseDialog()
        {
            return true;
        }
        public void OnDialogClosed()
        {
        }
        /// <summary>
        /// IO settings are loaded before the zones are bound. Only the first four list entries are
        /// used; with fewer, the remaining zones keep their current objects.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            var datalist = AnalogImport("VirtualInputAnalogs");
            AnalysisIOSetting(datalist);
            DataList = parameters.GetValue<List<MaterialPickingData>>("PlateSetting");
            Thickness = parameters.GetValue<double>("PlateThickness");
            for (int i = 0; i < DataList.Count; i++)
            {
                switch (i)
                {
                    case 0: ZoneA = DataList[i]; break;
                    case 1: ZoneB = DataList[i]; break;
                    case 2: ZoneC = DataList[i]; break;
                    case 3: ZoneD = DataList[i]; break;
                }
            }
        }

        #endregion

    }
}
