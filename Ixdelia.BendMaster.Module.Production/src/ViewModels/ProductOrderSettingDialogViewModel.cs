/*
 * Backs a Prism dialog that edits a product's order counts and its punch and die tool layout, and
 * runs a small HTTP upload server whose address is shown as a QR code. OnDialogOpened takes the
 * product from the dialog parameters, fills the counts from the order repository, starts the
 * server and names the image file after the product. The tool layout is loaded on a worker thread
 * when the third tab is selected. It is held in three parallel collections: the layout view, a
 * saved copy, and data-grid rows that EventCorrelation wires with change callbacks. SelectedTool
 * and SelectedToolInList keep each other in step through the shared isUpdating flag, and OnConfirm
 * validates the counts, stores the order and product and closes; closing the dialog stops the
 * server.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.Infrastructure.Repositories;
using Ixdelia.BendMaster.Infrastructure.ViewModelBase;
using Ixdelia.BendMaster.Module.Production.Components;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Ixdelia.BendMaster.Module.Production.ViewModels
{
    /// <summary>
    /// Prism's dialog service drives this class through IDialogAware: OnDialogOpened when shown,
    /// CanCloseDialog before closing, and OnDialogClosed afterwards, while the view model asks to
    /// close by raising RequestClose.
    /// </summary>
    public class ProductOrderSettingDialogViewModel : ViewModelBase, IDialogAware
    {
        /// <summary>
        /// Assigned only in OnDialogOpened; OnConfirm and LoadedMethod dereference it, so both
        /// require the dialog to have been opened with a product parameter.
        /// </summary>
        public Product CurrentProduct { get; private set; }
        /// <summary>
        /// Subscribed by the dialog service; raised through RaiseRequestClose with OK from
        /// OnConfirm or Cancel from CancelCommand.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// LoadedMethod imports the application settings list through this manager, writes the
        /// machine width and tool reference into its first entry and saves it back.
        /// </summary>
        private readonly IFileManager<TheApp> _theAppManager;

        private readonly IFileManager<Product> _productManager;
        /// <summary>
        /// Looked up by order number in LoadOrder, OnConfirm and OnDialogOpened; OnConfirm updates
        /// an existing order or adds a new one.
        /// </summary>
        private readonly OrderRepository _orderRepository;

        private bool _isMachineWidthChanged = false;
        /// <summary>
        /// Copied from the product name on open and used only as ProductName when OnConfirm creates
        /// a new order.
        /// </summary>
        private string? _productName;
        private int _orderCount;
        private int _productionCount;
        private int _defectCount;
        private string? _orderNumber;
        private string? _productImage;
        private BitmapImage? _toolImage;
        private bool _toolImageExists;
        /// <summary>
        /// While true, both change callbacks attached by EventCorrelation ignore length and
        /// location edits entirely.
        /// </summary>
        private bool _Dragging;
        private HttpListener httpListener;
        private Thread httpThread;
        /// <summary>
        /// The page's script posts the chosen file as the form field "image" to /upload and alerts
        /// according to response.ok; the preview is built in the browser from a data URL and never
        /// touches the server.
        /// </summary>
        internal const string UploadPageHtml = @"
            <!DOCTYPE html>
            <html>
            <head>
                <title>图片上传</title>
                <style>
                    body { font-family: Arial; margin: 20px; }
                    .container { max-width: 500px; margin: 0 auto; }
                    .upload-box { border: 2px dashed #ccc; padding: 20px; text-align: center; }
                    #preview { max-width: 100%; margin-top: 15px; }
                </style>
            </head>
            <body>
                <div class='container'>
                    <h2>图片上传</h2>
                    <div class='upload-box'>
                        <input type='file' id='fileInput' accept='image/*' />
                        <button onclick='uploadImage()'>上传图片</button>
                        <img id='preview' style='display:none;' />
                    </div>
                </div>
                <script>
                    function uploadImage() {
                        const fileInput = document.getElementById('fileInput');
                        if (fileInput.files.length === 0) return;

                        const formData = new FormData();
                        formData.append('image', fileInput.files[0]);

                        fetch('/upload', {
                            method: 'POST',
                            body: formData
                        }).then(response => {
                            if (response.ok) {
                                alert('上传成功！');
                            } else {
                                alert('上传失败');
                            }
                        });
                    }

                    // 图片预览
                    document.getElementById('fileInput').addEventListener('change', function(e) {
                        const preview = document.getElementById('preview');
                        if (this.files && this.files[0]) {
                            const reader = new FileReader();
                            reader.onload = function(e) {
                                preview.src = e.target.result;
                                preview.style.display = 'block';
                            }
                            reader.readAsDataURL(this.files[0]);
                        }
                    });
                </script>
            </body>
            </html>";
        /// <summary>
        /// The tool layout; LoadedMethod replaces it with a new collection each time, and OnConfirm
        /// stores this same instance on the product.
        /// </summary>
        public ObservableCollection<ToolModel> _toolConfiguration;
        private double _machineWidth;
        private bool _isMoudlePropertiesModified;
        /// <summary>
        /// Reentrancy guard shared by the SelectedTool and SelectedToolInList setters: each sets it
        /// before assigning the other, and the other setter then stores its value but returns
        /// before syncing back, which stops endless mutual updates.
        /// </summary>
        private bool isUpdating = false;
        /// <summary>
        /// Makes the first OrderNumber assignment, the one made in OnDialogOpened, skip LoadOrder
        /// and its warning; only later edits of the order number look the order up.
        /// </summary>
        private bool firstLoad = true;
        private ToolModel _SelectedTool;
        private ToolModel _SelectedToolInList;
        private ObservableCollection<ToolModel> _toolForDataGrid;
        /// <summary>
        /// Separate ToolModel instances mirroring the layout; the length and location callbacks
        /// write edited values here, and Single mode compares selections against these entries.
        /// </summary>
        private ObservableCollection<ToolModel> _toolConfiguration_Save;
        private double _toolRef;
        private string? _lengthUnit;
        private Parameter? _moudleLength;
        private Parameter? _moudleLocation;
        private BitmapImage _loadingImage;
        private BitmapImage _recipeImage;
        private string? _toolName;
        /// <summary>
        /// Used to open the "AddOrChangeMoudle" dialog for adding or changing a tool.
        /// </summary>
        public IDialogService dialogService;
        /// <summary>
        /// In Single mode, the saved entry that the selected layout tool lies within; the
        /// SelectedTool setter reads its Length, so a match must exist there.
        /// </summary>
        private ToolModel _selectedTool_Save;
        /// <summary>
        /// Assigned in the constructor before any binding reads it, so a private setter without
        /// change notification is enough.
        /// </summary>
        public BitmapImage? QRCodeImage { get; private set; }

        public string? UrlTextBlock { get; private set; }
        private int _selectedTabIndex;
        private EditMode _currentMode = EditMode.Block;
        private volatile bool _shouldStop = false;
        /// <summary>
        /// Source of the machine width and tool reference that LoadedMethod copies into the view
        /// model and into the settings file.
        /// </summary>
        private IBendingMachine _bendingMachineService;
        /// <summary>
        /// Created by StartHttpServer and disposed by StopHttpServer; its fileName member names the
        /// image that upload, load and delete all work on.
        /// </summary>
        private SimpleHttpServer? _server;
        private CancellationTokenSource? _cts;
        /// <summary>
        /// Used both for the server and for the advertised URL, so the two stay in agreement.
        /// </summary>
        private int _port = 80;


        private string? _baseUrl;
        public string Title => "产品加工信息";

        public int OrderCount
        {
            get => _orderCount;
            set => SetProperty(ref _orderCount, value);
        }
        public int ProductionCount
        {
            get => _productionCount;
            set => SetProperty(ref _productionCount, value);
        }
        public int DefectCount
        {
            get => _defectCount;
            set => SetProperty(ref _defectCount, value);
        }

        /// <summary>
        /// Besides storing the value, each assignment after the first looks up an existing order
        /// with that number and may overwrite the three counts.
        /// </summary>
        public string? OrderNumber
        {
            get => _orderNumber;
            set
            {
                SetProperty(ref _orderNumber, value);
                if (!firstLoad)
                {
                    LoadOrder(value);
                }
                else
                {
                    firstLoad = false;
                }
            }
        }

        /// <summary>
        /// Null or empty numbers are ignored. When an order with this number exists, a warning is
        /// shown and its ordered, defective and produced quantities replace the current counts;
        /// when none exists, the counts stay as entered.
        /// </summary>
        private void LoadOrder(string? newOrderName)
        {
            if (!string.IsNullOrEmpty(newOrderName))
            {
                var orders = _orderRepository.GetByOrderNumber(newOrderName);
                if (orders != null)
                {
                    MessageShow(MessageBoxStyle.Warn, "当前产品已存在重名订单，已为您加载该订单信息!");
                    this.OrderCount = orders.OrderQuantity;

                    this.DefectCount = orders.DefectiveQuantity;
                    this.ProductionCount = orders.ProducedQuantity;
                }
            }
        }
        /// <summary>
        /// Bound as a string taken from the product's ImageStr when the dialog opens.
        /// </summary>
        public string? ProductImage { get => _productImage; set => SetProperty(ref _productImage, value); }
        public BitmapImage? ToolImage { get => _toolImage; set => SetProperty(ref _toolImage, value); }

        public bool ToolImageExists { get => _toolImageExists; set => SetProperty(ref _toolImageExists, value); }

        public bool Dragging { get => _Dragging; set => SetProperty(ref _Dragging, value); }

        public ObservableCollection<ToolModel> ToolConfiguration { get => _toolConfiguration; set => SetProperty(ref _toolConfiguration, value); }

        /// <summary>
        /// Copied from the bending machine service in LoadedMethod; CalculateFreeArea uses it as
        /// the right edge of the layout and the length callback rejects longer tools.
        /// </summary>
        public double MachineWidth { get => _machineWidth; set => SetProperty(ref _machineWidth, value); }

        public EditMode CurrentMode { get => _currentMode; set => SetProperty(ref _currentMode, value); }
        /// <summary>
        /// Set true by every add, delete, change or callback edit, and reset to false when
        /// LoadedMethod reloads the layout.
        /// </summary>
        public bool IsMoudlePropertiesModified { get => _isMoudlePropertiesModified; set => SetProperty(ref _isMoudlePropertiesModified, value); }
        /// <summary>
        /// Selection coming from the layout view, mapped onto a data-grid row. In Block mode with
        /// equal counts, it picks the first row for which row.IsWithin(value) holds; with unequal
        /// counts the test is reversed to value.IsWithin(row). In Single mode an existing row is
        /// selected, or the grid is rebuilt around the selection.
        /// </summary>
        public ToolModel SelectedTool
        {
            get => _SelectedTool;
            set
            {
                SetProperty(ref _SelectedTool, value);
                // SetProperty has already run, so a null or reentrant assignment still updates the
                // bound value; only the syncing to the list is skipped.
                if (value == null || isUpdating) return;
                isUpdating = true;
                if (CurrentMode == EditMode.Block && ToolConfiguration.Count() == ToolForDataGrid.Count())
                {
                    SelectedToolInList = ToolForDataGrid.FirstOrDefault(x => x.IsWithin(value));
                }
                else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
                {
                    SelectedToolInList = ToolForDataGrid.FirstOrDefault(x => SelectedTool.IsWithin(x));
                }
                else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
                {
                    SelectedToolInList = ToolForDataGrid.FirstOrDefault(x => SelectedTool.IsWithin(x));

                }
                else if (CurrentMode == EditMode.Single)
                {
                    // Single mode looks up both the grid row and the saved entry containing the
                    // selection before deciding whether the grid must be rebuilt.
                    ToolModel ToolInDataGrid = ToolForDataGrid.FirstOrDefault(s => s.IsWithin(value));
                    _selectedTool_Save = ToolConfiguration_Save.FirstOrDefault(s => value.IsWithin(s));
                    if (ToolInDataGrid != null)
                    {
                        SelectedToolInList = ToolInDataGrid;
                    }
                    else
                    {
                        // The grid is emptied and refilled with wired copies, so callbacks exist
                        // only on the rows it now holds.
                        ToolForDataGrid?.Clear();
                        // When the selected layout tool's length differs from its saved entry,
                        // every layout tool lying within that saved entry gets a row; when the
                        // lengths match, only the selection itself is listed.
                        if (SelectedTool.Length != _selectedTool_Save.Length)
                        {
                            foreach (var item in ToolConfiguration)
                            {

                                if (item.IsWithin(_selectedTool_Save))
                                {
                                    ToolForDataGrid.Add(EventCorrelation(item));
                                }
                            }
                        }
                        else
                        {
                            ToolForDataGrid.Add(EventCorrelation(value));
                        }

                        // Selects the first rebuilt row that the selection lies within, which
                        // assigns SelectedToolInList while isUpdating is still set, so that setter
                        // does not sync back.
                        SelectedToolInList = ToolForDataGrid.FirstOrDefault(s => value.IsWithin(s));
                    }

                }
                isUpdating = false;
            }
        }
        /// <summary>
        /// Selection coming from the data grid, mapped back onto the layout. It picks the first
        /// layout tool within the row and marks it selected; Block mode with equal counts and
        /// Single mode also clear IsSelected on every layout tool not within it, while Block mode
        /// with unequal counts leaves the other flags as they were.
        /// </summary>
        public ToolModel SelectedToolInList
        {
            get => _SelectedToolInList;
            set
            {
                SetProperty(ref _SelectedToolInList, value);
                if (value == null || isUpdating) return;
                isUpdating = true;
                if (CurrentMode == EditMode.Block && ToolConfiguration.Count() == ToolForDataGrid.Count())
                {
                    // The found tool is dereferenced directly, so a layout tool within the row
                    // must exist. Assigning SelectedTool here returns early in its setter because
                    // isUpdating is set.
                    SelectedTool = ToolConfiguration.FirstOrDefault(x => x.IsWithin(value));
                    SelectedTool.IsSelected = true;
                    foreach (var item in ToolConfiguration)
                    {
                        if (!SelectedTool.IsWithin(item)) item.IsSelected = false;
                    }
                }
                else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
                {
                    SelectedTool = ToolConfiguration.FirstOrDefault(x => x.IsWithin(value));
                    SelectedTool.IsSelected = true;

                }

                else if (CurrentMode == EditMode.Single)
                {
                    SelectedTool = ToolConfiguration.FirstOrDefault(x => x.IsWithin(value));
                    SelectedTool.IsSelected = true;
                    foreach (var item in ToolConfiguration)
                    {
                        if (!SelectedTool.IsWithin(item)) item.IsSelected = false;
                    }
                }

                isUpdating = false;
            }
        }

        /// <summary>
        /// Rows shown in the data grid; each row comes from EventCorrelation, so editing a cell
        /// runs the length or location callback.
        /// </summary>
        public ObservableCollection<ToolModel> ToolForDataGrid
        {
            get { return _toolForDataGrid; }
            set { SetProperty(ref _toolForDataGrid, value); }
        }

        public ObservableCollection<ToolModel> ToolConfiguration_Save { get => _toolConfiguration_Save; set => SetProperty(ref _toolConfiguration_Save, value); }
        /// <summary>
        /// Copied from the bending machine service in LoadedMethod and replaced with 380 in the
        /// view when the service reports 0.
        /// </summary>
        public double ToolRef { get => _toolRef; set => SetProperty(ref _toolRef, value); }
        public string? LengthUnit { get => _lengthUnit; set => SetProperty(ref _lengthUnit, value); }
        public Parameter MoudleLength { get => _moudleLength; set => SetProperty(ref _moudleLength, value); }
        public Parameter MoudleLocation { get => _moudleLocation; set => SetProperty(ref _moudleLocation, value); }
        public BitmapImage LoadingImage { get => _loadingImage; set => SetProperty(ref _loadingImage, value); }
        public BitmapImage RecipeImage { get => _recipeImage; set => SetProperty(ref _recipeImage, value); }
        public string? ToolName { get => _toolName; set => SetProperty(ref _toolName, value); }

        /// <summary>
        /// Choosing the tab at index 2 runs LoadedMethod each time, rebuilding all three tool
        /// collections from the product's stored configuration, so unconfirmed tool edits are
        /// replaced.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                SetProperty(ref _selectedTabIndex, value);
                if (value == 2)
                {
                    LoadedMethod();
                }
            }
        }
        public DelegateCommand CallKeyBoardCommand { get; }

        public DelegateCommand ShowSegmentCommand { get; }
        public DelegateCommand ShowBlockCommand { get; }
        public DelegateCommand ChangeCurrentMoudleCommand { get; }
        public DelegateCommand UpdateRobotProgramCommand { get; }
        public DelegateCommand DownloadRobotProgramCommand { get; }

        public DelegateCommand UpdateBendingMachineProgramCommand { get; }

        public DelegateCommand DownloadBendingMachineProgramCommand { get; }

        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand DeleteToolImageCommand { get; }
        public ICommand AddToolCommand { get; }
        public ICommand DeleteToolCommand { get; }
        public DelegateCommand<DataGridCellEditEndingEventArgs> CellEditEndingCommand { get; }

        /// <summary>
        /// 构造函数  
        /// </summary>
        public ProductOrderSettingDialogViewModel(IContainerProvider provider) : base(provider)
        {
            dialogService = provider.Resolve<IDialogService>();
            _theAppManager = provider.Resolve<IFileManager<TheApp>>();
            _productManager = provider.Resolve<IFileManager<Product>>();
            _orderRepository = provider.Resolve<OrderRepository>();
            _bendingMachineService = provider.Resolve<IBendingMachine>();
            ShowSegmentCommand = new DelegateCommand(OnShowSegment);
            ShowBlockCommand = new DelegateCommand(OnShowBlock);
            ChangeCurrentMoudleCommand = new DelegateCommand(OnChangeCurrentMoudle);

            UpdateRobotProgramCommand = new DelegateCommand(OnUpdateRobotProgram);
            DownloadRobotProgramCommand = new DelegateCommand(OnDownloadRobotProgram);

            UpdateBendingMachineProgramCommand = new DelegateCommand(OnUpdateBendingMachineProgram);
            DownloadBendingMachineProgramCommand = new DelegateCommand(OnDownloadBendingMachineProgram);
            DeleteToolImageCommand = new DelegateCommand(DeleteToolImage);
            ConfirmCommand = new DelegateCommand(OnConfirm);
            CancelCommand = new DelegateCommand(() => RaiseRequestClose(new DialogResult(ButtonResult.Cancel)));
            AddToolCommand = new DelegateCommand(AddTool);
            DeleteToolCommand = new DelegateCommand(DeleteTool);
            // CreateDirectory does nothing if the folder exists; the folder must exist before
            // images are checked, loaded or deleted there.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images"));
            _baseUrl = $"http://{GetLocalIPv4()}:{_port}/";
            UrlTextBlock = _baseUrl;
            RenderQrCode(_baseUrl);
        }
        /// <summary>
        /// Creates a token source and a server on the fixed port, with OnImageUploaded as its
        /// callback. StartAsync is not awaited, so only exceptions raised before it returns reach
        /// these catch blocks, and opening the dialog does not wait for the listener.
        /// </summary>
        private void StartHttpServer()
        {
            try
            {
                _cts = new CancellationTokenSource();
                _server = new SimpleHttpServer(_port, OnImageUploaded);
                _server.StartAsync(_cts.Token);
                Console.WriteLine($"图片上传服务已启动：{_baseUrl}");
            }
            catch (HttpListenerException ex)
            {
                // An HttpListenerException is reported as a missing URL ACL permission or a port
                // already in use, together with the exception's own message.
                MessageBox.Show($"启动失败：可能缺少 URLACL 权限或端口被占用。\n{ex.Message}",
                                "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"启动失败：{ex.Message}");
            }
        }
        /// <summary>
        /// Cancels the token before disposing it, then disposes the server. Both fields are nulled,
        /// so a second call does nothing.
        /// </summary>
        private void StopHttpServer()
        {
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }

            if (_server != null)
            {
                _server.Dispose();
                _server = null;
            }
        }
        /// <summary>
        /// Clears the shown image and deletes the product's file from the Images folder;
        /// File.Delete does not fail when the file is absent. It reads _server.fileName, so it
        /// requires the server created in OnDialogOpened.
        /// </summary>
        public void DeleteToolImage()
        {
            this.ToolImage = null;
            File.Delete(Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images"), _server.fileName));
            this.ToolImageExists = false;
        }
        /// <summary>
        /// Ignores the path it is given and loads the file named by _server.fileName from the
        /// Images folder instead. The work is marshalled to the UI thread because the call can come
        /// from the server or from the Task.Run in OnDialogOpened.
        /// </summary>
        private void OnImageUploaded(string savedPath)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.ToolImage = null;
                string imagePath = System.IO.Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images"), _server.fileName);
                BitmapImage bitmap = new BitmapImage();
                // FileShare.ReadWrite lets the file be opened even while another handle still has
                // it open for writing.
                using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bitmap.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can close when
                    // the using block ends and the file is not kept locked for later deletion or
                    // replacement.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad; // 关键设置
                    bitmap.StreamSource = stream;

                    bitmap.EndInit();
                }
                // Freezing makes the bitmap read-only and usable from any thread.
                bitmap.Freeze();
                this.ToolImage = null;
                this.ToolImage = bitmap; // 显示上传的图片
                this.ToolImageExists = true;

            });
        }
        /// <summary>
        /// Loads the logo from Resources\QRCodeLogo.png under the application folder and draws a QR
        /// code of the URL. Each module is 10 pixels, and drawQuietZones adds a 4-module border on
        /// every side, so a 29-module symbol becomes 37 modules, i.e. 370 pixels wide. ECC level Q
        /// lets the code stay readable with the logo covering 20 percent of its width.
        /// </summary>
        private void RenderQrCode(string url)
        {
            System.Drawing.Bitmap logo = new(AppDomain.CurrentDomain.BaseDirectory + @"Resources\QRCodeLogo.png");

            // ① 生成
            using var generator = new QRCodeGenerator();
            var data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q, forceUtf8: false);
            using var qr = new QRCode(data);
            using var bitmap = qr.GetGraphic(
                pixelsPerModule: 10,
                darkColor: System.Drawing.Color.Black,
                lightColor: System.Drawing.Color.White,
                logo,
                iconSizePercent: 20,
                iconBorderWidth: 6,
                drawQuietZones: true);


            // ② 转换成 WPF 可直接绑定的 BitmapSource（保留透明背景）
            QRCodeImage = ToBitmapImage(bitmap);
        }
        /// <summary>
        /// Moves a GDI+ bitmap into WPF by encoding it as PNG in memory and decoding that stream
        /// into a BitmapImage.
        /// </summary>
        private static BitmapImage ToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using var ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Png);
            // The stream must be rewound after saving, or the decoder would start at the end and
            // find no data.
            ms.Position = 0;
            var img = new BitmapImage();
            img.BeginInit();
            // OnLoad decodes during EndInit, before the using declaration disposes the memory
            // stream, and Freeze allows the image to be used from any thread.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.StreamSource = ms;
            img.EndInit();
            img.Freeze();
            return img;
        }
        private static string GetLocalIPv4()
        {
            string ip = "127.0.0.1";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                var candidate = host.AddressList
                                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (candidate != null) ip = candidate.ToString();
            }
            catch { }
            return ip;
        }



        // 判断 Images 文件夹里是否存在同名图片
        public static bool ExistsInImages(string imageName)
        {
            string imagesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images");
            string fullPath = Path.Combine(imagesDir, imageName);
            return File.Exists(fullPath);
        }
        #region 按钮响应方法
        /// <summary>
        /// Validates the inputs in order and stops at the first failure. For example, produced 5
        /// with defective 7 fails the produced check before the defective check, while produced 3
        /// with defective -1 passes that check and fails the defective one. It then updates or adds
        /// the order, stores the order number and layout on the product, saves it and closes with
        /// OK.
        /// </summary>
        public void OnConfirm()
        {
            if (string.IsNullOrWhiteSpace(OrderNumber))
            {
                MessageShow(MessageBoxStyle.Fail, "订单号不能为空!");
                return;
            }
            if (OrderCount <= 0)
            {
                MessageShow(MessageBoxStyle.Fail, "请设置合理的订单数量!");
                return;
            }
            if (ProductionCount < 0 || ProductionCount < DefectCount)
            {
                MessageShow(MessageBoxStyle.Fail, "请设置合理的已生产数量数量!");
                return;
            }
            if (DefectCount < 0)
            {
                MessageShow(MessageBoxStyle.Fail, "请设置合理的不良品数量数量!");
                return;
            }
            // Upsert by order number: an existing order keeps its other fields and gets the three
            // counts, otherwise a new order is created.
            var _order = _orderRepository.GetByOrderNumber(OrderNumber);
            if (_order != null)
            {
                _order.OrderQuantity = this.OrderCount;
                _order.ProducedQuantity = this.ProductionCount;
                _order.DefectiveQuantity = this.DefectCount;
                _orderRepository.Update(_order);
            }
            else
            {
                // New orders get the current time as creation date and DateTime.MinValue as finish
                // date.
                var newOrder = new Order
                {
                    OrderNumber = OrderNumber,
                    ProductName = _productName,
                    ProducedQuantity = this.ProductionCount,
                    OrderQuantity = this.OrderCount,
                    DefectiveQuantity = this.DefectCount,
                    CreatedDate = DateTime.Now,
                    FinishedDate = DateTime.MinValue
                };
                _orderRepository.Add(newOrder);

            }
            CurrentProduct.OrderNumber = this.OrderNumber;
            // Stores the layout collection itself, not the saved copy, as the product's tool
            // configuration.
            CurrentProduct.ToolConfiguration = ToolConfiguration;
            _productManager.Save(CurrentProduct);
            RaiseRequestClose(new DialogResult(ButtonResult.OK));
        }
        #region 模具设置编辑

        /// <summary>
        /// Opens the tool dialog with OperateType 0 and, on OK, places the chosen punch or die in
        /// the largest free gap of that type. The length is the gap width and the location its
        /// start, e.g. with MachineWidth 3000 and one punch at 0 to 1000, a new punch gets location
        /// 1000 and length 2000.
        /// </summary>
        private void AddTool()
        {
            DialogParameters keys = new DialogParameters();
            keys.Add("OperateType", 0);
            dialogService.ShowDialog("AddOrChangeMoudle", keys, (arg) =>
            {
                if (arg.Result == ButtonResult.OK)
                {
                    ToolType toolType = arg.Parameters.GetValue<ToolType>("ToolType");
                    ToolModel newTool = new ToolModel();
                    if (toolType == ToolType.Punch)
                    {
                        List<double> freeArea = CalculateFreeArea(ToolType.Punch);
                        // A zero width means no gap remains for this tool type; a warning keyed
                        // "Message66" is shown and nothing is added.
                        if (freeArea[1] == 0)
                        {
                            MessageShow(MessageBoxStyle.Warn, "Message66");
                            return;
                        }
                        UpMoudle upMoudle = arg.Parameters.GetValue<UpMoudle>("UpMoudle");
                        newTool = new ToolModel
                        {
                            Type = ToolType.Punch,
                            ToolName = upMoudle.UpMoudleName,
                            Length = freeArea[1],
                            Location = freeArea[0],
                            Height = Convert.ToDouble(upMoudle.Height.Value),
                            Angle = Convert.ToDouble(upMoudle.Angle.Value),
                            Radius = Convert.ToDouble(upMoudle.Ra.Value)
                        };
                    }
                    else if (toolType == ToolType.Die)
                    {
                        List<double> freeArea = CalculateFreeArea(ToolType.Die);
                        if (freeArea[1] == 0)
                        {
                            MessageShow(MessageBoxStyle.Warn, "Message66");
                            return;
                        }
                        DownMoudle downMoudle = arg.Parameters.GetValue<DownMoudle>("DownMoudle");
                        newTool = new ToolModel
                        {
                            Type = ToolType.Die,
                            ToolName = downMoudle.DownMoudleName,
                            Length = freeArea[1],
                            Location = freeArea[0],
                            Height = Convert.ToDouble(downMoudle.Height.Value),
                            Angle = Convert.ToDouble(downMoudle.Angle.Value),
                            Radius = Convert.ToDouble(downMoudle.Ra.Value),
                            VOpening = Convert.ToDouble(downMoudle.VLength.Value)
                        };
                    }
                    // Each collection gets its own instance, so an edit to one copy does not
                    // silently change the others, and only the grid copy carries callbacks.
                    ToolConfiguration.Add(new ToolModel(newTool));
                    ToolConfiguration_Save.Add(new ToolModel(newTool));
                    ToolForDataGrid.Add(EventCorrelation(newTool));
                    IsMoudlePropertiesModified = true;
                }
            });
        }

        /// <summary>
        /// Copies a tool and attaches the length and location callbacks that carry grid edits into
        /// the layout and the saved copy. Both callbacks read SelectedToolInList and SelectedTool,
        /// so they depend on a current selection. Both also do nothing while Dragging is set.
        /// </summary>
        private ToolModel EventCorrelation(ToolModel? t)
        {
            return new ToolModel(t)
            {
                ToolLengthChanged = (length, oldlength) =>
                {
                    if (!this.Dragging)
                    {
                        ToolModel temData = new ToolModel(SelectedToolInList);
                        // Lengths above MachineWidth are rejected with a warning and no change; a
                        // length equal to the width is accepted.
                        if (length > this.MachineWidth)
                        {
                            MessageShow(MessageBoxStyle.Warn, "输入值超出模具最大长度，请重新输入！");
                            return;
                        }
                        else
                        {
                            temData.Length = length;
                        }
                        // If writing SelectedToolInList.Length below raises this callback again,
                        // SelectedTool already holds the value and the callback returns here, so
                        // there is no repeated write.
                        if (Convert.ToDouble(SelectedTool.Length) == Convert.ToDouble(length)) return;

                        if (CurrentMode == EditMode.Block && ToolConfiguration.Count() == ToolForDataGrid.Count())
                        {
                            // With equal counts, the saved entry is matched by tool name, and the
                            // layout tool and grid row are given the same length; the match is
                            // dereferenced, so it must exist.
                            ToolConfiguration_Save.FirstOrDefault(s => s.ToolName == temData.ToolName).Length = Convert.ToDouble(length);
                            SelectedTool.Length = Convert.ToDouble(length);
                            SelectedToolInList.Length = Convert.ToDouble(length);
                        }
                        else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
                        {
                            // With unequal counts, only the saved entry containing the row changes
                            // length; the layout pieces keep their lengths.
                            ToolConfiguration_Save.FirstOrDefault(s => s.IsWithin(temData)).Length = Convert.ToDouble(length);
                        }
                        IsMoudlePropertiesModified = true;
                    }
                },
                ToolLocationChanged = (position, oldpostion) =>
                {
                    if (!Dragging)
                    {
                        ToolModel temData = new ToolModel(SelectedToolInList);
                        // Adds old minus new to the copied row's location, so if the row already
                        // holds the new value the copy is back at the old place, e.g. new 600 and
                        // old 500 give 500. That lets IsWithin match entries that have not moved
                        // yet.
                        temData.Location += oldpostion - position;
                        if (Convert.ToDouble(SelectedTool.Location) == Convert.ToDouble(position)) return;

                        if (CurrentMode == EditMode.Block && ToolConfiguration.Count() == ToolForDataGrid.Count())
                        {

                            ToolConfiguration_Save.FirstOrDefault(s => s.IsWithin(temData)).Location = Convert.ToDouble(position);
                            SelectedTool.Location = Convert.ToDouble(position);
                            SelectedToolInList.Location = Convert.ToDouble(position);
                        }
                        else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
                        {
                            ToolConfiguration_Save.FirstOrDefault(s => s.IsWithin(temData)).Location = Convert.ToDouble(position);
                            // Shift between the old and new place, e.g. 500 - 600 = -100.
                            // Subtracting it moves every layout tool within the old block by +100,
                            // so the pieces follow the block.
                            double zoomOut = temData.Location - Convert.ToDouble(position);
                            foreach (var item in ToolConfiguration)
                            {
                                if (item.IsWithin(temData))
                                {

                                    item.Location -= zoomOut;
                                }
                            }
                        }
                        IsMoudlePropertiesModified = true;
                    }
                },
            };
        }
        /// <summary>
        /// 删除模具
        /// </summary>
        private void DeleteTool()
        {
            if (SelectedTool == null || SelectedToolInList == null) return;

            if (CurrentMode == EditMode.Block && ToolConfiguration.Count() == ToolForDataGrid.Count())
            {
                ToolConfiguration.Remove(SelectedTool);
                ToolForDataGrid.Remove(SelectedToolInList);
                ToolConfiguration_Save.Remove(ToolConfiguration_Save.FirstOrDefault(x => SelectedTool.IsWithin(x)));
            }
            else if (CurrentMode == EditMode.Block && ToolConfiguration.Count() != ToolForDataGrid.Count())
            {
                // A copy of the row is kept because the saved entry is matched against it after
                // the row has been removed from the grid.
                ToolModel rembTool = new ToolModel(SelectedToolInList);
                //防止IsWithin 报错
                SelectedTool = null;
                // Matching runs over a snapshot, and the collection is then cleared and refilled,
                // so the bound collection instance stays the same.
                ObservableCollection<ToolModel> toolCollection = new ObservableCollection<ToolModel> { };
                foreach (var item in this.ToolConfiguration.ToList())
                {
                    if (!item.IsWithin(SelectedToolInList))
                    {
                        toolCollection.Add(item);
                    }
                }
                ToolConfiguration.Clear();
                foreach (var item in toolCollection)
                {
                    ToolConfiguration.Add(item);
                }
                // Removing the row can change SelectedToolInList through the grid binding, which
                // is why the saved-entry lookup uses the copy taken earlier.
                ToolForDataGrid.Remove(SelectedToolInList);
                ToolConfiguration_Save.Remove(ToolConfiguration_Save.FirstOrDefault(x => rembTool.IsWithin(x)));

            }
            // Clears the selection in every mode, so the next delete or change needs a new
            // selection.
            SelectedTool = null;
            // 模具编辑被修改时，被修改标志被置为true
            IsMoudlePropertiesModified = true;
        }
        #endregion
        /// <summary>
        /// Runs on a thread-pool thread. The settings are imported and the machine values are
        /// copied and saved on the UI thread, then three new collections are created and filled
        /// there from the product's stored tools, and the product's refresh flag is cleared. Any
        /// exception is shown in a message box on the UI thread.
        /// </summary>
        protected override void LoadedMethod()
        {
            Task.Run(() =>
            {
                try
                {
                    var theAppList = _theAppManager.Import();
                    _theAppManager.Import();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MachineWidth = _bendingMachineService.MachineWidth;
                        ToolRef = _bendingMachineService.ToolReference;
                        // Requires the imported settings list to hold at least one entry;
                        // otherwise the exception is caught and reported as an initialisation
                        // failure.
                        theAppList[0].MachineWidth = MachineWidth;
                        theAppList[0].ToolRef = ToolRef;
                        _theAppManager.Save(theAppList[0]);
                        // The default is applied after saving, so the settings file keeps 0 and
                        // only the view uses 380.
                        if (ToolRef == 0)
                        {
                            ToolRef = 380;
                        }
                        // The collections are created on the UI thread because they are bound, and
                        // WPF collection views do not accept changes from other threads.
                        ToolConfiguration = new ObservableCollection<ToolModel>();
                        ToolConfiguration_Save = new ObservableCollection<ToolModel>();
                        ToolForDataGrid = new ObservableCollection<ToolModel>();
                    });
                    // 模具长度信息
                    if (CurrentProduct == null)
                    {
                        Application.Current.Dispatcher.Invoke(() => MessageBox.Show("不可能"));
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            {
                                foreach (var item in CurrentProduct.ToolConfiguration)
                                {
                                    // Each stored tool becomes a plain layout copy, a plain saved
                                    // copy and a wired grid row.
                                    ToolConfiguration.Add(new ToolModel(item));
                                    ToolConfiguration_Save.Add(new ToolModel(item));
                                    ToolForDataGrid.Add(EventCorrelation(item));
                                }
                                // Loading resets the state: no pending modifications, Block mode
                                // and no selection.
                                IsMoudlePropertiesModified = false;
                                CurrentMode = EditMode.Block;
                                SelectedTool = null;
                            }

                        });
                        // The refresh flag is cleared and the product saved only when it was set,
                        // so a normal load writes nothing to the product file.
                        if (CurrentProduct.IsToolRefreshed)
                        {
                            CurrentProduct.IsToolRefreshed = false;
                            _productManager.Save(CurrentProduct);
                        }
                        _isMachineWidthChanged = false;
                    }
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show("初始化失败: " + ex.Message));
                }
            }
             );

        }
        #endregion


        #region 响应方法
        private void OnShowSegment()
        {
        }

        private void OnShowBlock()
        {
        }

        /// <summary>
        /// Opens the tool dialog with OperateType 1 for a punch and 2 otherwise, passing the
        /// selected tool. On OK, it copies the returned name and dimensions onto every matching
        /// tool in all three collections. Each tool takes the punch or die data according to its
        /// own type, and lengths and locations stay unchanged.
        /// </summary>
        private void OnChangeCurrentMoudle()
        {
            if (SelectedTool == null) return;
            DialogParameters keys = new DialogParameters();
            keys.Add("OperateType", SelectedTool.Type == ToolType.Punch ? 1 : 2);
            keys.Add("CurrentMoudle", SelectedTool);
            dialogService.ShowDialog("AddOrChangeMoudle", keys, (arg) =>
            {
                if (arg.Result == ButtonResult.OK)
                {
                    // 名称改变前找出布局、列表和保存中对应的模具
                    List<ToolModel> tools = ToolConfiguration.Where(x => x.IsWithin(SelectedTool))
                        .Concat(ToolForDataGrid.Where(x => SelectedTool.IsWithin(x)))
                        .Concat(ToolConfiguration_Save.Where(x => SelectedTool.IsWithin(x))).ToList();
                    foreach (var tool in tools)
                    {
                        if (tool.Type == ToolType.Punch)
                        {
                            UpMoudle upMoudle = arg.Parameters.GetValue<UpMoudle>("UpMoudle");
                            tool.ToolName = upMoudle.UpMoudleName;
                            tool.Height = Convert.ToDouble(upMoudle.Height.Value);
                            tool.Angle = Convert.ToDouble(upMoudle.Angle.Value);
                            tool.Radius = Convert.ToDouble(upMoudle.Ra.Value);
                        }
                        else
                        {
                            DownMoudle downMoudle = arg.Parameters.GetValue<DownMoudle>("DownMoudle");
                            tool.ToolName = downMoudle.DownMoudleName;
                            tool.Height = Convert.ToDouble(downMoudle.Height.Value);
                            tool.Angle = Convert.ToDouble(downMoudle.Angle.Value);
                            tool.Radius = Convert.ToDouble(downMoudle.Ra.Value);
                            tool.VOpening = Convert.ToDouble(downMoudle.VLength.Value);
                        }
                    }
                    IsMoudlePropertiesModified = true;
                }
            });
        }

        private void OnUpdateRobotProgram()
        {
        }

        private void OnDownloadRobotProgram()
        {

        }

        private void OnUpdateBendingMachineProgram()
        {

        }

        private void OnDownloadBendingMachineProgram()
        {

        }

        /// <summary>
        /// Virtual so a derived dialog can intercept closing; with no subscriber, nothing happens.
        /// </summary>
        protected virtual void RaiseRequestClose(IDialogResult dialogResult)
            => RequestClose?.Invoke(dialogResult);
        #endregion
        #region 转圈转圈之间计算
        /// <summary>
        /// 计算指定类型模具的最大空闲区域
        /// </summary>
        private List<double> CalculateFreeArea(ToolType toolType)
        {
            List<double> xCoords = new List<double> { 0, MachineWidth };
            foreach (var tool in ToolConfiguration)
            {
                if (tool.Type == toolType)
                {
                    xCoords.Add(tool.Location);
                    xCoords.Add(tool.Location + tool.Length);
                }
            }
            xCoords.Sort();
            double maxArea = 0;
            double startX = 0;
            for (int i = 0; i < xCoords.Count - 1; i += 2)
            {
                double x1 = xCoords[i];
                double x2 = xCoords[i + 1];
                double width = x2 - x1;
                // Strictly greater, so among equal gaps the leftmost one wins.
                if (width > maxArea)
                {
                    startX = x1;
                    maxArea = width;
                }
            }

            return [startX, maxArea];
        }
        #endregion


        #region 弹窗扩展
        /// <summary>
        /// Closing is never refused, so RequestClose always closes the dialog.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Releases the port and the token source each time the dialog closes.
        /// </summary>
        public void OnDialogClosed()
        {
            StopHttpServer(); // 关闭弹窗时自动关闭服务器
        }

        /// <summary>
        /// Null parameters return before anything is loaded or started. Otherwise it loads the
        /// product, sets the order number, whose first assignment skips LoadOrder, and fills the
        /// counts from the matching order or zeros. A null order number leaves the counts
        /// untouched. It then starts the server and loads any existing image.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }
            CurrentProduct = parameters.GetValue<Product>("CurrentSelectedProduct");
            this._productName = this.CurrentProduct.Name;
            this.OrderNumber = this.CurrentProduct.OrderNumber;
            if (this.OrderNumber != null)
            {
                var _order = _orderRepository.GetByOrderNumber(this.OrderNumber);
                if (_order != null)
                {
                    OrderCount = _order.OrderQuantity;
                    DefectCount = _order.DefectiveQuantity;
                    ProductionCount = _order.ProducedQuantity;
                }
                else
                {
                    OrderCount = 0;
                    DefectCount = 0;
                    ProductionCount = 0;
                }
            }

            StartHttpServer();
            // The file name must be set before an upload arrives or the image is loaded, since
            // both read it; e.g. product "A100" gives "A100_RetrievalArea.png".
            _server.fileName = this.CurrentProduct.Name + "_RetrievalArea.png";
            ToolImageExists = ExistsInImages(_server.fileName);
            if (ToolImageExists)
            {
                //加载图片
                Task.Run(() =>
                {

                    // Runs off the UI thread; OnImageUploaded marshals back to the dispatcher
                    // itself, and its path argument is ignored.
                    OnImageUploaded(null);
                }
                );
            }
            ProductImage = CurrentProduct.ImageStr;
        }
        #endregion
    }
}
