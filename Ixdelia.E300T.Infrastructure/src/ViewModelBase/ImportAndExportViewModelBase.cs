/*
 * Dialog view model that copies entities of type T between the program's file store and a folder
 * on a USB drive, in the direction given by the "IOType" dialog parameter. OnDialogOpened must run
 * first: it stores IOType and the title and subscribes to USB changes. LoadedMethod then builds
 * the USB file manager from the drive root plus UsbPath, reads the source side on a worker thread
 * and fills ShowList with TShow rows made by ConvertFunc. Confirm copies the selected rows, asking
 * through dialogs how to handle each one that already exists at the destination, and closes the
 * dialog with OK or Abort; Cancel or USB removal closes it with Cancel. Subclasses set UsbPath,
 * Suffix and ConvertFunc before the page loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixdelia.E300T.Infrastructure.Components;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Events;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;

namespace Ixdelia.E300T.Infrastructure.ViewModelBase
{
    /// <summary>
    /// T entities are matched for duplicates with Equal, matched to rows by Name, and cloned for
    /// renamed copies. TShow rows supply the Name and IsSelected that the user ticks.
    /// </summary>
    public class ImportAndExportViewModelBase<T, TShow> : DetailPageViewModelBase, IDialogAware
        where T : IEqual<T>, ICloneable
        where TShow : IShow
    {
        protected string UsbPath { get; set; }
        protected string Suffix { get; set; }
        /// <summary>
        /// Maps each loaded T to its row in ShowList. It stays null until a subclass sets it, and
        /// LoadedMethod depends on it.
        /// </summary>
        protected Func<T, TShow> ConvertFunc;
        /// <summary>
        /// The program-side store, resolved from the container once. usbFile below is created anew
        /// on every load.
        /// </summary>
        protected IFileManager<T> programFile;

        /// <summary>
        /// 指代U盘
        /// </summary>
        protected IFileManager<T> usbFile;
        /// <summary>
        /// Set from the "IOType" dialog parameter. It decides which side LoadedMethod lists and
        /// which way Confirm copies.
        /// </summary>
        protected IOType IOType;
        /// <summary>
        /// Written by UsbMonitor_UsbChanged while the copy loop reads it. It is never reset here,
        /// so once set, every later copy in this instance stops before its first entity.
        /// </summary>
        protected volatile bool cancelCopyRequest;
        /// <summary>
        /// Remembered answer to the duplicate prompt. It lasts for the life of this view model, so
        /// it also applies to later copies.
        /// </summary>
        private FileRepeatHandleType _repeatHandleType = FileRepeatHandleType.None;
        private bool _IsBusy;
        private string _BusyHintText = "导入文件中...";
        /// <summary>
        /// Exposed to the dialog host through the explicit IDialogAware.RequestClose. Invoking it
        /// closes the dialog with the given result.
        /// </summary>
        private DialogCloseListener RequestClose;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }

        public string BusyHintText
        {
            get { return _BusyHintText; }
            set { SetProperty(ref _BusyHintText, value); }
        }

        private ObservableCollection<TShow> _showList;

        public ObservableCollection<TShow> ShowList
        {
            get { return _showList; }
            set { SetProperty(ref _showList, value); }
        }

        private string _TitleTip;

        public string TitleTip
        {
            get { return _TitleTip; }
            set { SetProperty(ref _TitleTip, value); }
        }

        protected bool _AllSelected;

        /// <summary>
        /// 全选
        /// </summary>
        public bool AllSelected
        {
            get { return _AllSelected; }
            set
            {
                SetProperty(ref _AllSelected, value);
                // Runs on every set, even when the value is unchanged, so assigning AllSelected
                // always rewrites every row's IsSelected.
                AllSelectedMethod(value);
            }
        }

        /// <summary>
        /// 确认导入和导出命令
        /// </summary>
        public ICommand ConfirmCommand { get; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand { get; }


        public ImportAndExportViewModelBase(IContainerProvider provider) : base(provider)
        {
            programFile = provider.Resolve<IFileManager<T>>();
            ConfirmCommand = new DelegateCommand(Confirm_Click);
            CancelCommand = new DelegateCommand(Cancel_Click);
        }

        private void Cancel_Click()
        {
            Components.UsbMonitor.Instance.UsbChanged -= UsbMonitor_UsbChanged;
            // Closes with Cancel without copying anything.
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }
        private void Confirm_Click()
        {
            // Starts as OK; only an exception thrown by the copy turns it into Abort. An IOType
            // other than Export or Import copies nothing and still closes with OK.
            var result = ButtonResult.OK;
            switch (IOType)
            {
                case IOType.Export:
                    try
                    {
                        // Only entities whose name matches a selected row are copied; any
                        // exception ends the copy and the dialog closes with Abort.
                        CopyDirectoryFile(programFile, usbFile, s => ShowList.Any(a => a.IsSelected && a.Name == s.Name), RaiseUpFileRepeatWindow);
                    }
                    catch (Exception)
                    {
                        result = ButtonResult.Abort;
                    }
                    break;
                case IOType.Import:
                    try
                    {
                        // Same selection and duplicate handling as the export branch, with source
                        // and destination swapped.
                        CopyDirectoryFile(usbFile, programFile, s => ShowList.Any(a => a.IsSelected && a.Name == s.Name), RaiseUpFileRepeatWindow);
                    }
                    catch (Exception)
                    {
                        result = ButtonResult.Abort;
                    }
                    break;
            }
            // Reached even after a cancel request, so the caller cannot tell a full copy from a
            // cancelled one by the result.
            RequestClose.Invoke(new DialogResult(result));
        }

        /// <summary>
        /// 复制文件的时候弹出交互事件处理，有文件重复则会回调，重复是根据IEqual来的
        /// </summary>
        /// <param name="t">发生事件的文件实体</param>
        /// <returns>处理内容包括取消,覆写或者新文件名称</returns>
        protected WrapContent RaiseUpFileRepeatWindow(T t)
        {
            var passPara = new DialogParameters();
            // The hint is built in Chinese when the current language is zh_CN and in English
            // otherwise. Remember starts false and may come back set.
            passPara.Add("PassInfo", new WrapContent
            {
                HintText = TranslationManager.GetCurrentLanguage() == Ixdelia.E300T.UI.Components.LangageType.zh_CN ? $"发现文件名{t.Name}重复,请选择处理方式。" : $"Duplicate file '{t.Name}' found,Please choose an action。",
                Remember = false
            });
            //弹出交互窗口
            WrapContent passInfo = null;
            // Modal. The "PassInfo" WrapContent that comes back carries the chosen HandlerType and
            // whether to remember it.
            dialogService.ShowDialog("FileRepeatAware", passPara, arg =>
                                                                 {
                                                                     // Closing the duplicate dialog any way other than OK
                                                                     // returns null, and the copy loop then skips that
                                                                     // file.
                                                                     if (arg.Result == ButtonResult.OK)
                                                                         passInfo = arg.Parameters.GetValue<WrapContent>("PassInfo");
                                                                 });
            return passInfo;
        }

        /// <summary>
        /// 导入导出文件的调用方法
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        /// <param name="condition"></param>
        /// <param name="repeatHanlder">当有出现文件名称相等的时候触发的处理方法</param>
        /// <param name="processAware">进度方法</param>
        protected virtual void CopyDirectoryFile(IFileManager<T> source, IFileManager<T> dest, Func<T, bool> condition, Func<T, WrapContent> repeatHanlder, Action<int, int> processAware = null)
        {
            //1、首先列表中复制出需要的数据
            var entities = source.Import().Where(condition).ToList();
            // Destination contents are read once, before copying. Entities saved during this run
            // are therefore not in destData and are not checked against later entities as
            // duplicates.
            var destData = dest.Import();
            // When nothing is selected, a tip is shown and the method returns without calling
            // CompleteMethod or RemoveBak.
            if (entities.Count == 0)
            {
                MessageShow(MessageBoxStyle.Tip, "Message09");
                return;
            }
            //内部生成一个lambda表达式
            Action<T, FileRepeatHandleType> register = (t, type) =>
                                                       {
                                                           // Applies one duplicate choice to t. NoCopy leaves
                                                           // the destination alone, OverWrite deletes the first
                                                           // destination entity Equal to t and saves t, and
                                                           // Rename asks for a new name through the keyboard.
                                                           // None has no case, so it does nothing.
                                                           switch (type)
                                                           {
                                                               case FileRepeatHandleType.NoCopy:
                                                                   break;
                                                               case FileRepeatHandleType.OverWrite:
                                                                   // First finds a match here because register is only
                                                                   // called after destData.Exists has found an entity
                                                                   // Equal to t.
                                                                   var first = destData.First(s => s.Equal(t));
                                                                   dest.Delete(first);
                                                                   dest.Save(t);
                                                                   break;
                                                               case FileRepeatHandleType.Rename:
                                                                   // CheckValue accepts a name only if no destination
                                                                   // entity already has it. With "A" and "B" present,
                                                                   // "A" is rejected and "C" is accepted.
                                                                   // EnterOperation then saves a clone of t under that
                                                                   // name, leaving t itself unchanged.
                                                                   var para = new Parameter
                                                                              {
                                                                                  Description = "请输入新的文件名",
                                                                                  ParameterKey = "Enter new file name",
                                                                                  RangeText = TranslationManager.GetCurrentLanguage() == Ixdelia.E300T.UI.Components.LangageType.zh_CN ? "请勿输入已有文件名" : "Avoid existing file names",
                                                                                  Value = "",
                                                                                  ParameterType = typeof(string),
                                                                                  CheckValue = s =>
                                                                                  {
                                                                                      try
                                                                                      {
                                                                                          // Any exception during the check counts as a
                                                                                          // rejected name.
                                                                                          return destData.All(d => d.Name != s);
                                                                                      }
                                                                                      catch
                                                                                      {
                                                                                          return false;
                                                                                      }
                                                                                  },
                                                                                  EnterOperation = s =>
                                                                                                   {
                                                                                                       T tp = (T)t.Clone();
                                                                                                       tp.Name = s;
                                                                                                       dest.Save(tp);
                                                                                                   }
                                                                              };
                                                                   if (para != null)
                                                                   {
                                                                       var dialogParameters = new DialogParameters();
                                                                       dialogParameters.Add("Parameters", para);
                                                                       // Modal, so the loop waits on the keyboard dialog
                                                                       // before moving to the next entity.
                                                                       dialogService.ShowDialog("KeyBoard", dialogParameters, arg => { });
                                                                   }
                                                                   break;
                                                           }
                                                       };

            // Cancellation is checked before each entity. Returning here skips CompleteMethod and
            // RemoveBak, and entities already saved stay at the destination.
            for (int i = 0; i < entities.Count; i++)
            {
                //break condition
                if (cancelCopyRequest) return;
                var t = entities[i];
                // Progress is one-based: with three entities, processAware receives (1,3), (2,3),
                // (3,3).
                int count = i + 1;
                if (destData.Exists(s => s.Equal(t)))
                {
                    // A remembered Rename still prompts for every duplicate, since each new name
                    // must be typed. Only a remembered NoCopy or OverWrite is applied without
                    // asking.
                    if (_repeatHandleType == FileRepeatHandleType.None || _repeatHandleType == FileRepeatHandleType.Rename)
                    {
                        var passInfo = repeatHanlder(t);
                        register(t, passInfo?.HandlerType ?? FileRepeatHandleType.NoCopy);
                        // The choice is kept only when the user ticked Remember. For example,
                        // OverWrite with Remember makes every later duplicate, in this copy and
                        // later ones, be overwritten without a prompt.
                        if (passInfo != null && passInfo.Remember)
                            _repeatHandleType = passInfo.HandlerType;
                    }
                    else
                    {
                        register(t, _repeatHandleType);
                    }
                }
                else
                    dest.Save(t);
                // Progress is also reported for duplicates that were skipped.
                processAware?.Invoke(count, entities.Count);
            }
            // The success message is shown before RemoveBak runs.
            CompleteMethod(IOType);

            //有时会莫名其妙生成bak文件，清理掉
            RemoveBak();
        }
        private void RemoveBak()
        {
            // Only top-level files of the USB folder are scanned, for both import and export. The
            // match is a case-sensitive EndsWith on the full path. An exception from File.Delete
            // reaches Confirm_Click, so the dialog would close with Abort after a completed copy.
            DirectoryInfo dt = new DirectoryInfo(usbFile.DirectoryPath);
            List<string> deletePath = new List<string>();
            foreach (var f in dt.GetFiles())
            {
                if (f.FullName.EndsWith(".bak"))
                {
                    deletePath.Add(f.FullName);  //添加的内容为具体的文件名，包含路径和后缀
                }
            }
            deletePath.ForEach(File.Delete);
        }
        /// <summary>
        /// 导入或者导出完成后的方法
        /// </summary>
        /// <param name="type"></param>
        protected virtual void CompleteMethod(IOType type)
        {
            // Message07 after export and Message08 after import; both are translation keys passed
            // to MessageShow.
            MessageShow(MessageBoxStyle.Success, type == IOType.Export ? "Message07" : "Message08");
        }

        /// <summary>
        /// 全选方法
        /// </summary>
        protected virtual void AllSelectedMethod(bool val)
        {
            foreach (TShow show in ShowList)
            {
                // Each assignment fires ProductInfo_PropertyChanged, which checks again whether
                // all rows are selected.
                show.IsSelected = val;
            }
        }

        /// <summary>
        /// Explicit implementation that hands the private field to the dialog service.
        /// </summary>
        DialogCloseListener IDialogAware.RequestClose => RequestClose;

        protected override void LoadedMethod()
        {
            base.LoadedMethod();
            var entities = new List<T>();
            //Usb根目录路径
            var usbpath = Components.UsbMonitor.Instance.GetUsbRootPath + UsbPath;
            //U盘File实例
            usbFile = FileManagerBase<T>.CreateMemoryFileManager(usbpath);
            usbFile.Suffix = Suffix;
            //后台加载
            IsBusy = true;
            // Loading runs off the UI thread, and ShowList is replaced there; the new list is
            // assigned whole, never edited in place. IsBusy is cleared even when the read fails.
            Task.Run(() =>
            {
                // Import lists the USB side and export lists the program side. Any other IOType
                // leaves the list empty.
                switch (IOType)
                {
                    case IOType.Import:
                        entities = usbFile.Import();
                        break;
                    case IOType.Export:
                        entities = programFile.Import();
                        break;
                }
                //数据加载完成，UI刷新
                ShowList = new ObservableCollection<TShow>(entities.Select(ConvertFunc).OrderBy(s => s.Name, new CompareString()));
                // Each row is subscribed so that ticking it keeps AllSelected in step.
                foreach (var show in ShowList)
                    show.PropertyChanged += ProductInfo_PropertyChanged;
                IsBusy = false;
            }
            ).ContinueWith(t => IsBusy = false);
        }
        /// <summary>
        /// 先使用自己定义的有关数字字符串排序的进行排序，不行就返回Ascii的结果进行排序
        /// </summary>
        public class CompareString : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                // All-digit names compare by numeric value; anything else compares ordinally, so
                // "a10" sorts before "a9". For "007" against "12", the trimmed forms are "7" and
                // "12", lengths 1 and 2, so "007" comes first. "0" and "" both trim to "" and
                // compare equal.
                char[] arrx = x.ToCharArray();
                char[] arry = y.ToCharArray();
                if (arrx.Any(s => s < '0' || s > '9') ||
                    arry.Any(s => s < '0' || s > '9'))
                {
                    //直接利用ascii排序
                    return string.CompareOrdinal(x, y);
                }
                // Without leading zeros, a longer digit string is the larger number; equal lengths
                // compare ordinally, so no value range limit applies.
                string tx = x.TrimStart('0'), ty = y.TrimStart('0');
                if (tx.Length != ty.Length) return tx.Length.CompareTo(ty.Length);
                return string.CompareOrdinal(tx, ty);
            }
        }
        public bool CanCloseDialog()
        {
            // Closing is never blocked.
            return true;
        }
        public void OnDialogClosed()
        {
            // Runs however the dialog closes, including after Confirm, and removes the USB
            // handler.
            Components.UsbMonitor.Instance.UsbChanged -= UsbMonitor_UsbChanged;
        }
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Must run before LoadedMethod, which reads IOType to decide what to list.
            TitleTip = parameters.GetValue<string>("Title");
            IOType = parameters.GetValue<IOType>("IOType");
            Components.UsbMonitor.Instance.UsbChanged += UsbMonitor_UsbChanged;

        }
        /// <summary>
        /// USB变化监听事件
        /// </summary>
        private void UsbMonitor_UsbChanged(bool obj)
        {
            // Only a false notification acts; true is ignored.
            if (obj) return;
            //变量设置
            cancelCopyRequest = true;
            // The message and the close run on the UI thread. Invoke blocks the notifying thread
            // until both are done, and because MessageShow is modal, the close waits for the
            // message dialog.
            Application.Current.Dispatcher.Invoke(() =>
                                                  {
                                                      MessageShow(MessageBoxStyle.Fail, "Message13", null, 3);
                                                      RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
                                                  }
            );
        }
        private void ProductInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to IsSelected matter.
            if (e.PropertyName != "IsSelected") return;
            // When every row is ticked, AllSelected is set through its setter, which applies true
            // to every row again.
            if (ShowList.All(s => s.IsSelected))
                AllSelected = true;
            else
            {
                // The backing field is written directly so the setter's AllSelectedMethod does not
                // untick every row when a single row is cleared. The change is then announced by
                // hand.
                _AllSelected = false;
                RaisePropertyChanged(nameof(AllSelected));
            }
        }
    }

    /// <summary>
    /// 代表文件重复时的内容以及是否保留删除
    /// </summary>
    public class WrapContent
    {
        /// <summary>
        /// Text shown in the duplicate dialog.
        /// </summary>
        public string HintText { get; set; }
        /// <summary>
        /// When true, CopyDirectoryFile keeps HandlerType for later duplicates.
        /// </summary>
        public bool Remember { get; set; }
        /// <summary>
        /// A reply left at None saves nothing for that entity, and a remembered None makes the next
        /// duplicate prompt again.
        /// </summary>
        public FileRepeatHandleType HandlerType { get; set; } = FileRepeatHandleType.None;
    }
}
