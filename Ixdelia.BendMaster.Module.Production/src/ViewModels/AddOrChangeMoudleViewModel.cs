/*
 * Dialog view model that lets the user pick a tool from one of two lists and hands a copy of the
 * pick back to the caller. Both lists are filled from file managers in the constructor.
 * OnDialogOpened reads OperateType to decide which tabs are shown, and when a current tool is
 * passed in it preselects the list entry whose name equals that tool's ToolName. Confirm and
 * CancelCurrentImage both branch on the header text of the bound SelectedTab. They act on the up
 * list for the 上模 tab, on the down list for the 下模 tab, and do nothing for any other tab. The
 * dialog closes by raising RequestClose, either with Cancel or with OK plus the chosen tool.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Interfaces;
using Ixdelia.BendMaster.UI.Models;
using Prism.Commands;
using Prism.Ioc;
using Prism.Services.Dialogs;
using Panuon.WPF.UI;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    public class AddOrChangeMoudleViewModel : DetailPageViewModelBase,IDialogAware
    {
        #region 字段
        /// <summary>
        /// Both managers are used only in the constructor to fill the two collections; changes made
        /// to items later are not written back through them in this class.
        /// </summary>
        private readonly IFileManager<UpMoudle> _upMoudleManager;
        private readonly IFileManager<DownMoudle> _downMoudleManager;

        private UpMoudle _selectedUpMoudle;
        private DownMoudle _selectedDownMoudle;
        private bool _IsUpMoudleVisible;
        private bool _IsDownMoudleVisible;
        /// <summary>
        /// Set by the view to the current TabItem; any other object type makes Confirm and
        /// CancelCurrentImage do nothing.
        /// </summary>
        private object _selectedTab;
        /// <summary>
        /// Tab index bound to the view; OnDialogOpened sets it to 1 for OperateType 2 so the second
        /// tab is the one shown.
        /// </summary>
        private int _SelectedIndex;

        #endregion


        #region 属性
        public string Title => string.Empty;//非必须
        public event Action<IDialogResult> RequestClose;
        public ObservableCollection<UpMoudle> UpMoudleCollection { get; set; }
        public UpMoudle SelectedUpMoudle
        { 
            get { return _selectedUpMoudle; }
            set { SetProperty(ref _selectedUpMoudle, value); } 
        }
        public ObservableCollection<DownMoudle> DownMoudleCollection { get; set; }
        public DownMoudle SelectedDownMoudle
        { 
            get { return _selectedDownMoudle; }
            set { SetProperty(ref _selectedDownMoudle, value); } 
        }
        public bool IsUpMoudleVisible
        {
            get { return _IsUpMoudleVisible; }
            set { SetProperty(ref _IsUpMoudleVisible, value); }
        }

        public bool IsDownMoudleVisible
        {
            get { return _IsDownMoudleVisible; }
            set { SetProperty(ref _IsDownMoudleVisible, value); }
        }
        public object SelectedTab
        {
            get { return _selectedTab; }
            set { SetProperty(ref _selectedTab, value); }
        }

        public int SelectedIndex
        { 
            get => _SelectedIndex; 
            set => SetProperty(ref _SelectedIndex, value); 
        }

        #endregion

        #region 命令

        public ICommand CanelCommand { get; }

        public ICommand ConfirmCommand { get; }
        public ICommand CancelImageCommand { get; }

        #endregion

        #region 方法
        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }
        public AddOrChangeMoudleViewModel(IContainerProvider provider) : base(provider)
        {
            _upMoudleManager = provider.Resolve<IFileManager<UpMoudle>>();
            _downMoudleManager = provider.Resolve<IFileManager<DownMoudle>>();
            CanelCommand = new DelegateCommand(() =>
            {
                // Cancel closes with no parameters, so the caller gets ButtonResult.Cancel and
                // nothing to read.
                RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
            });
            ConfirmCommand = new DelegateCommand(Confirm);
            CancelImageCommand = new DelegateCommand(CancelCurrentImage);
            this.dialogService = provider.Resolve<IDialogService>();
            // The collections are filled here once and are not reloaded in OnDialogOpened.
            UpMoudleCollection = new ObservableCollection<UpMoudle>(_upMoudleManager.Import().ToList()); 
            DownMoudleCollection = new ObservableCollection<DownMoudle>(_downMoudleManager.Import().ToList());


        }


        /// <summary>
        /// 取消当前的快捷图片
        /// </summary>
        private void CancelCurrentImage()
        {
            if (SelectedTab is System.Windows.Controls.TabItem tabItem)
            {
                if (tabItem.Header.ToString() == "上模")
                {
                    // Clears the image on the selected item itself, which is the same object held
                    // in UpMoudleCollection; with no selection the command does nothing.
                    if(SelectedUpMoudle!=null)SelectedUpMoudle.ImageStr = null;
                }
                else if (tabItem.Header.ToString() == "下模")
                {
                    if (SelectedDownMoudle != null) SelectedDownMoudle.ImageStr = null;
                }
            }
            
        }

        private void Confirm()
        {
            if (SelectedTab is System.Windows.Controls.TabItem tabItem)
            {
                if (tabItem.Header.ToString() == "上模")
                {
                    // With nothing selected Confirm returns and the dialog stays open.
                    if (SelectedUpMoudle == null) return;
                    DialogParameters parameters = new DialogParameters();
                    parameters.Add("ToolType", ToolType.Punch);
                    // The payload key follows ToolType (UpMoudle for Punch, DownMoudle for Die),
                    // and the caller gets the Clone result rather than the list item.
                    parameters.Add("UpMoudle", SelectedUpMoudle.Clone());
                    RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
                }
                else if (tabItem.Header.ToString() == "下模")
                {
                    if (SelectedDownMoudle == null) return;
                    DialogParameters parameters = new DialogParameters();
                    parameters.Add("ToolType", ToolType.Die);
                    parameters.Add("DownMoudle", SelectedDownMoudle.Clone());
                    RequestClose.Invoke(new DialogResult(ButtonResult.OK, parameters));
                }
            }
        }

        #endregion

        #region 重写的方法

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

            // OperateType 0 shows both tabs with no preselection, 1 shows only the up tab and
            // preselects, and 2 shows only the down tab, switches to the second tab and
            // preselects; any other value leaves the visibility flags unchanged.
            int type = parameters.GetValue<int>("OperateType");
            if (type == 0)
            {
                this.IsDownMoudleVisible = true;
                this.IsUpMoudleVisible = true;
            }
            if (type == 1)
            {
                this.IsDownMoudleVisible = false;
                this.IsUpMoudleVisible = true;

                // CurrentMoudle must be a ToolModel whose ToolName exactly matches an entry name;
                // First throws InvalidOperationException when nothing matches.
                this.SelectedUpMoudle = UpMoudleCollection.First(p => p.UpMoudleName == parameters.GetValue<ToolModel>("CurrentMoudle").ToolName);
            }
            if (type == 2)
            {
                this.IsDownMoudleVisible = true;
                this.IsUpMoudleVisible = false;
                this.SelectedIndex=1;
                this.SelectedDownMoudle = DownMoudleCollection.First(p => p.DownMoudleName == parameters.GetValue<ToolModel>("CurrentMoudle").ToolName);

            }
        }

        

        #endregion
    }
}
