/*
 * Base view model for a dialog that copies items of type T between the program store and a USB
 * store, in the direction set by the IOType dialog parameter. On load it reads the source list on
 * a worker thread, converts each item to a selectable TShow and sorts the results by name with
 * CompareString. Confirm copies every selected item through CopyDirectoryFile and asks how to
 * handle each name clash, unless a remembered choice exists. It then reports success, deletes .bak
 * files in the USB directory and closes the dialog. A select-all flag and the per-item IsSelected
 * values keep each other in step through property change handlers.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI.Components;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Infrastructure.ViewModelBase
{
    /// <summary>
    /// T must support Equal, which detects an existing copy at the destination, and Clone, which
    /// produces a renamed copy; TShow supplies the Name and IsSelected that drive filtering and
    /// select-all.
    /// </summary>
    public class ImportAndExportViewModelBase<T, TShow> : DetailPageViewModelBase, IDialogAware
        where T : IEqual<T>, ICloneable
        where TShow : IShow
    {
        public event Action<IDialogResult> RequestClose;
        /// <summary>
        /// Turns a loaded T into its display item; it must be set before LoadedMethod runs, because
        /// LoadedMethod passes it to Select.
        /// </summary>
        protected Func<T, TShow> ConvertFunc;
        protected IFileManager<T> programFile;
        /// <summary>
        /// Not resolved by this constructor, unlike programFile; it must be assigned before
        /// LoadedMethod, which sets its Suffix and may import from it, and RemoveBak reads its
        /// DirectoryPath.
        /// </summary>
        protected IFileManager<T> usbFile;
        /// <summary>
        /// U盘路径
        /// </summary>
        protected string UsbPath { get; set; }
        /// <summary>
        /// 后缀名
        /// </summary>
        protected string Suffix { get; set; }
        /// <summary>
        /// 导入导出类型
        /// </summary>
        protected IOType IOType;
        /// <summary>
        /// 处理文件重复方式。
        /// 一次选择记住后，后续重复文件自动采用此方式处理
        /// </summary>
        private FileRepeatHandleType _repeatHandleType = FileRepeatHandleType.None;
        /// <summary>
        /// 是否停止文件复制任务
        /// 如果异常插拔usb 需要停止docopy任务
        /// </summary>
        protected volatile bool cancelCopyRequest;
        /// <summary>
        /// 是否忙碌
        /// </summary>
        private bool _IsBusy;
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }
        /// <summary>
        /// 导入或导出时提示语
        /// </summary>
        private string _BusyHintText = "导入文件中...";
        public string BusyHintText
        {
            get { return _BusyHintText; }
            set { SetProperty(ref _BusyHintText, value); }
        }

        private System.Collections.ObjectModel.ObservableCollection<TShow> _showList;
        /// <summary>
        /// 待选择展示列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TShow> ShowList
        {
            get { return _showList; }
            set { SetProperty(ref _showList, value); }
        }
        private string _TitleTip;
        /// <summary>
        /// 标题提示
        /// </summary>
        public string TitleTip
        {
            get { return _TitleTip; }
            set { SetProperty(ref _TitleTip, value); }
        }

        protected bool _AllSelected;
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool AllSelected
        {
            get { return _AllSelected; }
            set
            {
                // Every assignment pushes the value to all items, even when it equals the current
                // value.
                SetProperty(ref _AllSelected, value);
                AllSelectedMethod(value);
            }
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public ImportAndExportViewModelBase(IContainerProvider provider) : base(provider)
        {
            programFile = provider.Resolve<IFileManager<T>>();
            ConfirmCommand = new DelegateCommand(Confirm_Click);
            CancelCommand = new DelegateCommand(Cancel_Click);
        }

        private void Cancel_Click()
        {

        }

        /// <summary>
        /// A failure during copying ends the copy and the dialog closes with Abort.
        /// </summary>
        private void Confirm_Click()
        {
            // Both directions use the same filter: an item is copied when some selected display
            // entry has the same Name. Any exception from the copy turns the result into Abort;
            // otherwise OK is returned, even when nothing was selected or the copy was cancelled.
            var result = ButtonResult.OK;
            switch (IOType)
            {
                case IOType.Import:
                    try
                    {
                        CopyDirectoryFile(usbFile, programFile,
                                   (s) => ShowList.Any((a) => a.IsSelected && a.Name == s.Name),
                                   RaiseUpFileRepeatWindow, null);
                    }
                    catch (Exception)
                    {
                        result = ButtonResult.Abort;
                    }
                    break;
                case IOType.Export:
                    try
                    {
                        CopyDirectoryFile(programFile, usbFile,
                                    (s) => ShowList.Any((a) => a.IsSelected && a.Name == s.Name),
                               RaiseUpFileRepeatWindow, null);
                    }
                    catch (Exception)
                    {
                        result = ButtonResult.Abort;
                    }
                    break;
            }
            RequestClose.Invoke(new DialogResult(result));
        }
        /// <summary>
        /// 抛出文件重复事件
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        protected WrapContent RaiseUpFileRepeatWindow(T t)
        {
            // The prompt text is chosen by the current language; Remember starts false and is left
            // for the dialog to set.
            DialogParameters parameters = new DialogParameters();
            parameters.Add("PassInfo", new WrapContent() { HintText = (TranslationManager.GetCurrentLanguage() == LangageType.zh_CN ? ("发现文件名" + t.Name + "重复,请选择处理方式。") : ("Duplicate file '" + t.Name + "' found,Please choose an action。")), Remember = false });
            /* 处理文件 */
            WrapContent passInfo = null;
            // ShowDialog is modal, so passInfo is filled before the return; any result other than
            // OK returns null, which CopyDirectoryFile treats as NoCopy.
            dialogService.ShowDialog("FileRepeatAware", parameters, (arg) =>
            {
                if (arg.Result == ButtonResult.OK)
                {
                    passInfo = arg.Parameters.GetValue<WrapContent>("PassInfo");
                }
            });
            return passInfo;
        }

        /// <summary>
        /// 处理资源复制过程
        /// </summary>
        /// <param name="source">源数据</param>
        /// <param name="dest">目的地</param>
        /// <param name="condition">过滤器</param>
        /// <param name="repeatHanlder">重复处理</param>
        /// <param name="processAware">进度监控</param>
        protected virtual void CopyDirectoryFile(IFileManager<T> source, IFileManager<T> dest,
            Func<T, bool> condition,
            Func<T, WrapContent> repeatHanlder, Action<int, int> processAware = null)
        {
            // Both lists are read once, up front: the duplicate checks, the overwrite lookup and
            // the rename name check all use this starting snapshot of the destination.
            var allDate = source.Import().Where(condition).ToList();
            var destData = dest.Import();
            // With nothing to copy, a tip is shown and the method returns before CompleteMethod
            // and RemoveBak.
            if (allDate.Count == 0)
            {
                MessageShow(MessageBoxStyle.Tip, "Message09");
                return;
            }
            Action<T, FileRepeatHandleType> action = (t, type) =>
              {
                  switch (type)
                  {
                      case FileRepeatHandleType.None:
                          break;
                      case FileRepeatHandleType.OverWrite:
                          /* 覆盖 */
                          var ori = destData.First((s) => s.Equal(t));
                          dest.Delete(ori);
                          dest.Save(t);
                          break;
                      case FileRepeatHandleType.Rename:
                          /* 重命名 */
                          Parameter parameter = new Parameter()
                          {
                              Description = "请输入新的文件名",
                              ParameterKey = "Enter new file name",
                              RangeText = TranslationManager.GetCurrentLanguage() == LangageType.zh_CN ? "请勿输入已有文件名" : "Avoid existing file names",
                              Value = "",
                              ParameterType = typeof(string),
                              CheckValue = (s) => //校验
                              {
                                  try
                                  {
                                      return destData.All((d) => d.Name != s);
                                  }
                                  catch
                                  {
                                      return false;
                                  }
                              },
                              EnterOperation = (s) => // 为enter注入点击事件
                              {
                                  var newItem = (T)t.Clone();
                                  newItem.Name = s;
                                  dest.Save(newItem);
                              }
                          };
                          DialogParameters d = new DialogParameters
                          {
                              { "Parameters", parameter }
                          };
                          dialogService.ShowDialog("KeyBoard", d, (arg) => { });
                          break;
                      case FileRepeatHandleType.NoCopy:
                          /* 不复制 */
                          break;
                  }
              };
            // cancelCopyRequest is checked before each item, so a request stops the copy between
            // items and skips the completion message and the .bak cleanup.
            int i = 0;
            for (; i < allDate.Count; i++)
            {
                if (cancelCopyRequest)
                {
                    return;
                }
                var item = allDate[i];
                // processAware gets a 1-based position, so three items report (1,3), (2,3) and
                // (3,3).
                int index = i + 1;
                if (destData.Exists((s) => s.Equal(item)))
                {
                    /* 如果复制重复了 处理采取上一步选择一样操作 */
                    if (_repeatHandleType == FileRepeatHandleType.None)
                    {
                        /* 重复了 */
                        var filetypeResult = repeatHanlder.Invoke(item);
                        // A closed or cancelled prompt yields null, and the item is skipped. A
                        // choice made with Remember set is stored and used for every later
                        // duplicate handled by this instance, since this private field is never
                        // reset in the class; storing None means later duplicates are asked about
                        // again.
                        action(item, filetypeResult?.HandlerType ?? FileRepeatHandleType.NoCopy);
                        if (filetypeResult != null && filetypeResult.Remember)
                        {
                            _repeatHandleType = filetypeResult.HandlerType;
                        }
                    }
                    else
                    {
                        /* 上一步“记住了选择” */
                        action(item, _repeatHandleType);
                    }
                }
                else
                {
                    /* 不重复直接复制 */
                    dest.Save(item);
                }

                processAware?.Invoke(index, allDate.Count);
            }
            /* 复制完成后 */
            CompleteMethod(IOType);
            RemoveBak();
        }
        /// <summary>
        /// 清除U盘中以.bak 结尾的文件
        /// </summary>
        private void RemoveBak()
        {
            // Only files directly in the USB directory are checked, not subfolders; matching names
            // are collected first and deleted afterwards.
            var usb = new System.IO.DirectoryInfo(usbFile.DirectoryPath);
            var f = usb.GetFiles();
            List<string> bak = new List<string>();
            foreach (var item in f)
            {
                if (item.FullName.EndsWith(".bak"))
                {
                    bak.Add(item.FullName);
                }
            }
            bak.ForEach(System.IO.File.Delete);
        }
        /// <summary>
        /// 拷贝完成时调用
        /// </summary>
        /// <param name="type"></param>
        protected virtual void CompleteMethod(IOType type)
        {
            MessageShow(MessageBoxStyle.Success, type == IOType.Import ? "Message07" : "Message08");
        }
        /// <summary>
        /// 全选方法
        /// </summary>
        /// <param name="val"></param>
        protected virtual void AllSelectedMethod(bool val)
        {
            // Setting each IsSelected fires ProductInfo_PropertyChanged for that item, which
            // re-evaluates AllSelected.
            foreach (TShow item in ShowList)
            {
                item.IsSelected = val;
            }
        }

        public string Title => "";
        protected override void LoadedMethod()
        {
            base.LoadedMethod();
            List<T> entities = new List<T>();
            // Suffix is given to the USB file manager before any read, so the listing uses it.
            usbFile.Suffix = Suffix;
            IsBusy = true;
            // Reading files runs off the UI thread; IsBusy shows the hint meanwhile and is cleared
            // even when the read fails.
            Task.Run(() =>
            {
                switch (IOType)
                {
                    case IOType.Import:
                        entities = usbFile.Import();
                        break;
                    case IOType.Export:
                        entities = programFile.Import();
                        break;
                }
                // ShowList is replaced from the worker thread, and the change handler is attached
                // only to the items in the new list.
                ShowList = new System.Collections.ObjectModel.ObservableCollection<TShow>(entities.Select(ConvertFunc).OrderBy((s) => s.Name, new CompareString()));
                foreach (TShow item in ShowList)
                {
                    item.PropertyChanged += ProductInfo_PropertyChanged;
                }
                IsBusy = false;
            }).ContinueWith(t => IsBusy = false);

        }

        public class CompareString : System.Collections.Generic.IComparer<string>
        {
            public int Compare(string x, string y)
            {
                var x1 = x.ToCharArray();
                var y1 = y.ToCharArray();
                // Digit-only names are compared as numbers: "9" sorts before "10", where ordinal
                // order would put "10" first, and "007" equals "7". If either name has any other
                // character, both fall back to ordinal order, so "a9" sorts after "a10".
                if (x1.Any((s) => s < '0' || s > '9') || y1.Any((s) => s < '0' || s > '9'))
                {
                    return string.CompareOrdinal(x, y);
                }
                else
                {
                    // Without leading zeros, a longer digit string is the larger number; equal
                    // lengths compare ordinally, so no value range limit applies.
                    string tx = x.TrimStart('0'), ty = y.TrimStart('0');
                    if (tx.Length != ty.Length) return tx.Length.CompareTo(ty.Length);
                    return string.CompareOrdinal(tx, ty);
                }
            }
        }

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            TitleTip = parameters.GetValue<string>("Title");
            // The IOType parameter picks the copy direction used by LoadedMethod and
            // Confirm_Click.
            IOType = parameters.GetValue<IOType>("IOType");
        }
        private void UsbMonitor_UsbChanged(bool obj)
        {
            if (!obj)
            {
                // Setting the flag stops CopyDirectoryFile before its next item; the failure
                // notice closes itself after 3 seconds.
                cancelCopyRequest = true;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageShow(MessageBoxStyle.Fail, "Message13", null, 3);
                    RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
                });
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            }
        }

        private void ProductInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            /* 判断‘全选’CheckBox选中状态 */
            if (e.PropertyName == "IsSelected")
            {
                // When every item is selected, the property setter is used, which also runs
                // AllSelectedMethod(true). Otherwise the field is cleared directly and only a
                // notification is raised, so unticking one item does not run
                // AllSelectedMethod(false) and clear all the others.
                if (ShowList.All((s) => s.IsSelected))
                {
                    AllSelected = true;
                }
                else
                {
                    _AllSelected = false;
                    RaisePropertyChanged("AllSelected");
                }
            }
        }
    }
    /// <summary>
    /// Carries the duplicate-file prompt to the FileRepeatAware dialog and the choice back from it;
    /// HandlerType None means no choice was made.
    /// </summary>
    public class WrapContent
    {
        public string HintText { get; set; }
        public bool Remember { get; set; }
        public FileRepeatHandleType HandlerType { get; set; } = FileRepeatHandleType.None;
    }
}
