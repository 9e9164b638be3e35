/*
 * Backs a Prism dialog that lists stored products, lets the operator filter them by exact program
 * name or a scanned barcode, create and delete entries, and load the selected one onto the bending
 * machine and robot. OnDialogOpened reads all products through the product file manager, orders
 * them by creation time and numbers them. FilterWorkpieces then narrows ProductShowList from a
 * snapshot kept in _allWorkpieces, which create and delete update alongside the shown list.
 * Confirming checks that the robot is at the home point stored in the first TheApp record, loads
 * both programs, records the product name in that record and closes the dialog with the product. A
 * helper class at the end switches the foreground window's input method to alphanumeric mode when
 * the scan field gains focus.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Utils;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.UI.Interfaces;
using Panuon.WPF;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Documents;
using System.Windows.Input;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    /// <summary>
    /// 工件管理界面有4种状态
    /// 1.未保存
    /// 2.未选择
    /// 3.选择了非当前选中
    /// 4.选择了当前选中
    /// </summary>
    public class ProductManagementViewModel : DetailPageViewModelBase, IDialogAware
    {
        private string _currentFilePath;
        public string CurrentFilePath
        {
            get { return _currentFilePath; }
            set { SetProperty(ref _currentFilePath, value); }
        }
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                SetProperty(ref _selectedIndex, value);
                // CanOperate is false only for exactly -1. Any other value, including other
                // negatives, sets it true, and it is recomputed on every assignment, even when
                // SetProperty reports no change.
                CanOperate = SelectedIndex == -1 ? false : true;
            }
        }
        private bool _canOperate;
        /// <summary>
        /// 造成无法 工件添加，修改，删除
        /// </summary>
        public bool CanOperate
        {
            get { return _canOperate; }
            set { SetProperty(ref _canOperate, value); }
        }
        private int _showPageID = 1;
        /// <summary>
        /// 显示哪个page
        /// </summary>
        public int ShowPageID
        {
            get { return _showPageID; }
            set { SetProperty(ref _showPageID, value); }
        }
        private string _ShowStyleIcon = "\uE65A";
        /// <summary>
        /// 显示样式图标
        /// </summary>
        public string ShowStyleIcon
        {
            get { return _ShowStyleIcon; }
            set { SetProperty(ref _ShowStyleIcon, value); }
        }
        private ObservableCollection<Product> _productShowList = new ObservableCollection<Product>();
        /// <summary>
        /// 产品展示
        /// </summary>
        public ObservableCollection<Product> ProductShowList
        {
            get { return _productShowList; }
            set { SetProperty(ref _productShowList, value); }
        }

        private String _workpieceName;
        /// <summary>
        /// 输入查询的工件名称
        /// </summary>
        public string WorkpieceName
        {
            get { return _workpieceName; }
            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same text again does not refilter the list.
                if (SetProperty(ref _workpieceName, value))
                {
                    FilterWorkpieces(); // 属性值改变时触发的方法
                }
            }
        }
        private string _selectedWorkpieceImage;
        /// <summary>
        /// 选中工件的图片
        /// </summary>
        public string SelectedWorkpieceImage
        {
            get { return _selectedWorkpieceImage; }
            set { SetProperty(ref _selectedWorkpieceImage, value); }
        }
        private bool firstLoad = true;
        private string currentDirectoryPath = "";
        private Product _currentSelectedProduct;
        /// <summary>
        /// 当前选中加载的产品
        /// </summary>
        public Product CurrentSelectedProduct
        {
            get { return _currentSelectedProduct; }
            set { SetProperty(ref _currentSelectedProduct, value); }
        }

        private string _inputWorkpieceName;
        /// <summary>
        /// 名称输入的内容
        /// </summary>
        public string InputWorkpieceName
        {
            get { return _inputWorkpieceName; }
            set { SetProperty(ref _inputWorkpieceName, value); }
        }

        private readonly IFileManager<Product> _productManager;
        private readonly IFileManager<TheApp> _theAppManager;

        private readonly ITranslationManager translationManager;

        // 分别设置左压料脚偏置值
        private int _leftFingerCompensation_IO = 0;
        public event Action<IDialogResult> RequestClose;
        private readonly IDialogService _dialogService;

        // 添加成员变量
        IOutInStream<ObservableCollection<Analog>> _analogStream = new JsonIOStream<ObservableCollection<Analog>>();

        //对应的monitor文件名()
        string _IOSettingFilePath = AppDomain.CurrentDomain.BaseDirectory + "Monitor";

        private int _rightFingerCompensation_IO = 0;

        private RobotManager _robotManager;
        public ICommand ChangeShowLitStyleCommand { private set; get; }
        public ICommand CreateCommand { private set; get; }
        public ICommand DeleteCommand { private set; get; }
        public ICommand MoveCommand { private set; get; }
        public ICommand LoadProductCommand { private set; get; }
        public ICommand CancelCommand { private set; get; }
        public ICommand ConfirmCommand { private set; get; }
        public ICommand CloseCommand { private set; get; }
        public ICommand BarcodeScannedCommand { get; }
        public ICommand GetFocusCommand { get; }
        public ICommand UpdateBendProgramNameCommand { get; }

        private ObservableCollection<Product> _allWorkpieces;
        private List<Product> _products = new List<Product>();
        private IBendingMachine _bendingMachinceService;
        private List<TheApp> theApp;

        public ProductManagementViewModel(IContainerProvider provider,
                                          IBendingMachine bendingMachinceService,
                                          RobotManager robotManager,
                                          TcpServer tcpServer,
                                          IFileManager<TheApp> theAppManager,
                                          IFileManager<Product> productManager) : base(provider)
        {
            _theAppManager = theAppManager;
            _productManager = productManager;
            _bendingMachinceService = bendingMachinceService;
            _robotManager = robotManager;

            // The TheApp records are read once, here. OnConfirm takes the home coordinates from
            // theApp[0], so it expects at least one record and does not see state saved after
            // construction.
            theApp = _theAppManager.Import();

            _dialogService = provider.Resolve<IDialogService>();

            // 初始化命令
            CreateCommand = new DelegateCommand(OnCreate);
            DeleteCommand = new DelegateCommand(OnDelete);
            ConfirmCommand = new DelegateCommand(OnConfirm);
            CancelCommand = new DelegateCommand(OnCancel);
            // Closing behaves the same as OnCancel: the dialog closes with ButtonResult.Cancel and
            // no parameters.
            CloseCommand = new DelegateCommand(() =>
            {
                RaiseRequestClose(new DialogResult(ButtonResult.Cancel));

            });

            LoadProductCommand = new DelegateCommand(LoadProduct);

            GetFocusCommand = new DelegateCommand(GetFocus);

            // 条码扫描命令
            BarcodeScannedCommand = new DelegateCommand<KeyEventArgs>(ExecuteBarcodeScanned);

            UpdateBendProgramNameCommand = new DelegateCommand(UpdateBendProgramName);
            //手动切换后设置为false，防止一直循环加载
            tcpServer.IsReceivedNewProduct = false;


        }

        private void UpdateBendProgramName()
        {
            // Saves the currently selected product as it stands, including any fields the view has
            // bound to it, through the product manager.
            _productManager.Save(CurrentSelectedProduct);

        }

        private void GetFocus()
        {
            // With the input method in alphanumeric mode, scanner keystrokes reach the search box
            // as plain characters instead of being composed by the input method.
            Imm32InputHelper.SwitchToEnglishMode();
        }

        /// <summary>
        /// The scanner types into WorkpieceName, whose setter filters the list as characters
        /// arrive. On Return the number of matches decides the outcome. For example, "P1 P2" with
        /// both names stored leaves two rows, so a tip is shown and nothing is loaded.
        /// </summary>
        private void ExecuteBarcodeScanned(KeyEventArgs e)
        {
            // 判断是否按下回车键（条码扫描枪通常以回车结尾）
            if (e.Key == Key.Return)
            {
                if (ProductShowList.Count == 0)
                {
                    this.MessageShow(MessageBoxStyle.Warn, "未找到对应的程序!");
                    // Clearing the name goes through the setter, so FilterWorkpieces runs again
                    // and restores the full list.
                    WorkpieceName = "";
                    return;
                }

                if (ProductShowList.Count > 1)
                {
                    this.MessageShow(MessageBoxStyle.Tip, "请选择合适的程序加载!");
                    return;
                }

                if (ProductShowList.Count == 1)
                {
                    //过滤好的默认直接选中第一个
                    SelectedIndex = 0;
                    //选中的产品直接加载
                    CurrentSelectedProduct = ProductShowList[SelectedIndex];

                    // OnConfirm works on CurrentSelectedProduct, which is why the single match is
                    // assigned to it before the call.
                    OnConfirm();
                }

            }

        }

        #region 工件类别表头
        //工件类别第1行
        public string Title
        {
            get { return string.Empty; }
        }

        #endregion



        private void LoadProduct()
        {
            // Opens ProductOrderSettingDialog without blocking and passes it the selected product.
            // The callback acts on no result.
            if (SelectedIndex < 0)
            {
                return;
            }

            var dialogParas = new DialogParameters();
            dialogParas.Add("CurrentSelectedProduct", CurrentSelectedProduct);
            dialogService.Show("ProductOrderSettingDialog", dialogParas, arg =>
            {
                if (arg.Result == ButtonResult.OK)
                {

                }
            });
        }
        /// <summary>
        /// Create. 创建Product实体
        /// </summary>
        private void OnCreate()
        {

            var parameters = new DialogParameters();
            // The product manager is handed to the modal AddProduct dialog under the key
            // "_selectedFolderManager", and the dialog reports back through the ProductAdded flag
            // and the NewProduct value.
            parameters.Add("_selectedFolderManager", _productManager);
            _dialogService.ShowDialog("AddProduct", parameters, (result) =>
            {

                if (result.Result == ButtonResult.OK)
                {
                    bool isAdded = result.Parameters.GetValue<bool>("ProductAdded");

                    if (isAdded)
                    {
                        // 从 Dialog 中取出新添加的产品
                        Product NewProduct = result.Parameters.GetValue<Product>("NewProduct");

                        //创建出来的日期
                        NewProduct.DateTimeCreated = DateTime.Now;
                        //新产品创建时初始化机器人工步
                        NewProduct.RobotSteps = new ObservableCollection<RobotStep>();
                        // One empty RobotStep is added for each bending step, so robot step i
                        // lines up with Steps[i]. For example, a product with 5 steps gets 5
                        // RobotSteps.
                        for (int i = 0; i < NewProduct.Steps.Count; i++)
                        {
                            NewProduct.RobotSteps.Add(new RobotStep());
                        }
                        //新产品初始化A-D四个料区
                        for (int i = 0; i < 4; i++)
                        {
                            // Four MaterialPickingData entries are appended to the existing
                            // ZoneData collection; the collection is not replaced.
                            NewProduct.ZoneData.Add(new MaterialPickingData());
                        }
                        //保存到数据库
                        _productManager.Save(NewProduct);

                        //加入到面板显示中
                        ProductShowList.Add(NewProduct);
                        // _allWorkpieces stays null until the first filter runs. Before that, the
                        // null-conditional skips it and the later snapshot picks the new product
                        // up from ProductShowList.
                        _allWorkpieces?.Add(NewProduct);

                        //重排序ID
                        for (int i = 0; i < ProductShowList.Count; i++)
                        {
                            // Ids are 1-based display numbers derived from each row's position,
                            // and they are recomputed after every insertion.
                            ProductShowList[i].Id = i + 1;
                        }

                        //定位到新产品，方便界面跳到对应的产品
                        SelectedIndex = ProductShowList.Count - 1;
                        // The new product was appended last, so SelectedIndex points at the final
                        // row. The product itself is then looked up by ProgramName.
                        CurrentSelectedProduct = ProductShowList.FirstOrDefault(p => p.ProgramName == NewProduct.ProgramName);
                    }
                }
            });


        }

        /// <summary>
        /// delete. 删除选中的实体
        /// </summary>
        private void OnDelete()
        {
            if (CurrentSelectedProduct == null || SelectedIndex < 0)
            {
                return;
            }

            //确认删除吗
            var result = this.MessageShow(MessageBoxStyle.Confirm, $"是否要删除当前选中程序？");
            // MessageShow with the Confirm style returns true only when the operator accepts the
            // deletion.
            if (result)
            {
                //保存当前要索引的位置
                var lastIndex = SelectedIndex;


                //从数据库删除
                var product = _productManager.Import().FirstOrDefault(s => s.Name == ProductShowList[SelectedIndex].ProgramName);

                // The stored record is found by matching its Name against the program name of the
                // shown row, and a clone of that record is passed to Delete.
                _productManager.Delete(product.Clone() as Product);

                //从界面移除
                _allWorkpieces?.Remove(ProductShowList[lastIndex]);
                // The row is read from ProductShowList to remove it from the snapshot before
                // RemoveAt, which is why the snapshot removal comes first.
                ProductShowList.RemoveAt(lastIndex);

                //重排序ID
                for (int i = 0; i < ProductShowList.Count; i++)
                {
                    ProductShowList[i].Id = i + 1;
                }
                //设置定位到附近的某个产品
                if (lastIndex >= ProductShowList.Count)
                {
                    SelectedIndex = ProductShowList.Count - 1;
                }
                else
                {
                    SelectedIndex = lastIndex;
                }
                if (SelectedIndex != -1)
                {
                    CurrentSelectedProduct = ProductShowList[SelectedIndex];
                }
                else
                {
                    CurrentSelectedProduct = null;
                }

            }
        }

        /// <summary>
        /// 加载。包含机械加载和机器人加载
        /// </summary>

        private void OnConfirm()
        {

            // The seven stored values _a1 to _a7 from the first TheApp record are collected in
            // order and given to IsHomePoint for comparison with the robot.
            List<double> coordinateListRobot = new List<double>();

            coordinateListRobot.Add(theApp[0]._a1);
            coordinateListRobot.Add(theApp[0]._a2);
            coordinateListRobot.Add(theApp[0]._a3);
            coordinateListRobot.Add(theApp[0]._a4);
            coordinateListRobot.Add(theApp[0]._a5);
            coordinateListRobot.Add(theApp[0]._a6);
            coordinateListRobot.Add(theApp[0]._a7);



            //1先要检查机器人是否在Home点

            if (!_robotManager.IsHomePoint(coordinateListRobot))
            {
                this.MessageShow(MessageBoxStyle.Warn, $"机器人不在Home点位置，请先回到Home点");
                return;
            }

            //2.再进程序切换
            var dialogParas = new DialogParameters();

            DialogResult dialogResult1 = new DialogResult(ButtonResult.OK, dialogParas);

            // With no product selected, every machine step and the state save are skipped, and the
            // dialog still closes with OK and a null "CurrentE300TProduct".
            if (CurrentSelectedProduct != null)
            {
                // Both the bend program name and the robot program name are required before
                // anything is sent to either machine.
                if (!string.IsNullOrEmpty(CurrentSelectedProduct.BendProgramName) &&
                    !string.IsNullOrEmpty(CurrentSelectedProduct.RobotProgramName))
                {
                    //3判断折弯机是否停止
                    if (_bendingMachinceService != null)
                    {
                        // Switching is refused while the machine reports MachineRun.
                        if (_bendingMachinceService.MachineStatus== BendingMachineStatus.MachineRun)
                        {
                            this.MessageShow(MessageBoxStyle.Warn, $"请先停止E300T再切换工件");
                            return;
                        }
                    }

                    //获取折弯程序名称
                    string bendtemp_mode = "";
                    // LoadProgram is called with an empty second argument. GetProgramInfo then
                    // fills bendtemp_mode by reference before the load result is checked.
                    bool bendLoadProgressRet = _bendingMachinceService.LoadProgram(CurrentSelectedProduct.BendProgramName,"");
                    //数据存储在全局备份数据中
                    _bendingMachinceService.GetProgramInfo(CurrentSelectedProduct.BendProgramName, ref bendtemp_mode);
                    // On a failed bend load the method returns before the product is changed or
                    // the robot is touched.
                    if (!bendLoadProgressRet)
                    {
                        string strMsg = $"没有找到名为：{CurrentSelectedProduct.BendProgramName}的折弯机程序";
                        this.MessageShow(MessageBoxStyle.Warn, strMsg);
                        return;
                    }
                    {
                        //把折弯机中的程序数据复制到产品信息中

                        OPCUAProductConverter.ConvertToProduct(bendtemp_mode, CurrentSelectedProduct);

                        //加载机器人程序
                        string strRet = _robotManager.LoadControllerProgram(CurrentSelectedProduct.RobotProgramName, "AMainNew");
                        // Success is recognised only by exact equality with the success text that
                        // LoadControllerProgram returns. By this point the bend program is already
                        // loaded and the product already updated from it.
                        if ("加载程序成功" != strRet)
                        {
                            string strMsg = $"没有找到名为：{CurrentSelectedProduct.RobotProgramName}的机器人程序";
                            this.MessageShow(MessageBoxStyle.Warn, strMsg);
                            return;
                        }
                    }
                }
                else
                {
                    this.MessageShow(MessageBoxStyle.Tip, $"没有输入E300T程序名或机器人程序名!");
                    return;
                }
            }
            //将当前加载的产品名存放入软件状态文件夹数据库里
            if (CurrentSelectedProduct != null)
            {
                // The records are imported again here rather than taken from the theApp field. A
                // null or empty list skips the save without any message.
                List<TheApp> TheApps = _theAppManager.Import();
                if (TheApps != null)
                {
                    if (TheApps.Count > 0)
                    {
                        //当前要保存的产品名
                        TheApps[0].CurrentProductName = CurrentSelectedProduct.ProgramName;
                        _theAppManager.Save(TheApps[0]);
                    }
                }

            }

            var dialogParams = new DialogParameters();
            // The caller reads the loaded product from the dialog result under the key
            // "CurrentE300TProduct".
            dialogParams.Add("CurrentE300TProduct", CurrentSelectedProduct);

            DialogResult dialogResult = new DialogResult(ButtonResult.OK, dialogParams);
            RaiseRequestClose(dialogResult);
        }
        /// <summary>
        /// Closes the dialog with ButtonResult.Cancel and no parameters, leaving both machines and
        /// the stored state untouched.
        /// </summary>
        private void OnCancel()
        {
            DialogResult dialogResult = new DialogResult(ButtonResult.Cancel);
            RaiseRequestClose(dialogResult);
        }
        /// <summary>
        /// Replaces both _products and ProductShowList with new instances, so the view rebinds
        /// through the property change. _allWorkpieces is left as it was.
        /// </summary>
        private void UpdateTableShow()
        {
            // 清空现有数据
            _products?.Clear();

            // 重新赋值并排序
            _products = _productManager.Import() ?? new List<Product>();

            // The list is ordered by creation time, and Ids follow that order. For example,
            // creation times t3, t1, t2 are shown as t1, t2, t3 with Ids 1, 2, 3. Because OrderBy
            // is stable, equal times keep their import order.
            ProductShowList = new ObservableCollection<Product>(_products.OrderBy(p => p.DateTimeCreated));

            //重新排序番号
            for (int i = 0; i < ProductShowList.Count; i++)
            {
                ProductShowList[i].Id = i + 1;
            }
        }

        /// <summary>
        /// The Prism dialog service listens to RequestClose and closes the window with the given
        /// result.
        /// </summary>
        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// The dialog can always be closed.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // The table is reloaded first so that the name lookup below searches the fresh list.
            UpdateTableShow();

            //页面加载时
            InputWorkpieceName = parameters.GetValue<string>("CurrentE300TProductName");
            // A matching product becomes CurrentSelectedProduct, but SelectedIndex stays -1, so
            // CanOperate stays false until a row is picked.
            if (!string.IsNullOrEmpty(InputWorkpieceName))
            {
                //默认选中还没结束的E300T工件
                var CurrentE300TProduct = ProductShowList.FirstOrDefault(p => p.ProgramName == InputWorkpieceName);
                if (CurrentE300TProduct != null)
                {
                    CurrentSelectedProduct = CurrentE300TProduct;
                }
            }

        }
        private ObservableCollection<Analog> AnalogImport(string fileName)
        {
            try
            {
                // Reads "<fileName>.io" from the Monitor folder under the application base
                // directory through the JSON stream.
                ObservableCollection<Analog> analog = _analogStream.Import(new FileInfo(Path.Combine(_IOSettingFilePath, fileName + ".io")));
                return analog;
            }
            catch (System.Exception)
            {
                // Any exception yields an empty collection, so a missing file and an unreadable
                // file both look the same as a file with no entries.
                return new ObservableCollection<Analog>();
            }

        }

        /// <summary>
        /// FilterWorkpieces. 根据名称完全匹配的方式筛选工件
        /// </summary>
        private void FilterWorkpieces()
        {
            if (_allWorkpieces == null)
            {
                // The full list is captured only once, from whatever ProductShowList holds at the
                // first filter call. Every later filter starts from that copy, not from the list
                // currently shown; creating and deleting a product keep the copy in step.
                _allWorkpieces = new ObservableCollection<Product>(ProductShowList);
            }

            // Blank or whitespace-only text shows the whole snapshot again.
            if (string.IsNullOrWhiteSpace(WorkpieceName))
            {
                ProductShowList = new ObservableCollection<Product>(_allWorkpieces);
            }
            else
            {
                // Splitting on single spaces means two spaces in a row produce an empty keyword,
                // which matches only products whose ProgramName is empty.
                var keywords = WorkpieceName.Split(' '); // 按空格分割关键词
                // Matching uses exact, case-sensitive equality. "P1 P2" shows the products named
                // P1 or P2, while "P" matches neither.
                var filtered = _allWorkpieces.Where(w =>
                    keywords.Any(keyword => w.ProgramName == keyword)).ToList();

                ProductShowList = new ObservableCollection<Product>(filtered);
            }
        }


    }
    /// <summary>
    /// Wraps the Win32 input method calls needed to force alphanumeric input on the active window.
    /// </summary>
    public class Imm32InputHelper
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("imm32.dll")]
        private static extern bool ImmSetConversionStatus(IntPtr hIMC, uint dwConversion, uint dwSentence);

        [DllImport("imm32.dll")]
        private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        private const uint IME_CMODE_ALPHANUMERIC = 0x0000;

        public static void SwitchToEnglishMode()
        {
            IntPtr hWnd = GetForegroundWindow();
            IntPtr hIMC = ImmGetContext(hWnd);

            // A zero context means the window has no input method context, and nothing is changed.
            if (hIMC != IntPtr.Zero)
            {
                try
                {
                    // The conversion mode is set to alphanumeric with sentence mode 0.
                    ImmSetConversionStatus(hIMC, IME_CMODE_ALPHANUMERIC, 0);
                }
                finally
                {
                    // The context is released in finally, so it is returned even if the status
                    // call throws.
                    ImmReleaseContext(hWnd, hIMC);
                }
            }
        }
    }
}
