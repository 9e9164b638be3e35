/*
 * Accepts TCP connections, reads UTF-8 text from each client, and turns every JSON payload that
 * deserializes as OPCUAProductInfo into a Product delivered through events. Start binds the
 * listener to _port, so SetPort should come first; otherwise _port stays 0 and the system picks a
 * port. Start then launches a background accept loop that hands each connection to a thread-pool
 * worker. Stop clears the shared _isRunning flag and stops the listener. Each worker accumulates
 * decoded text until a parse from the first '{' succeeds, raises OnDataReceived and then
 * OnProductReceived, clears its buffer and keeps reading.
 */
using Ixdelia.BendMaster.Infrastructure.Utils;
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Mvvm;
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class TcpServer : BindableBase
    {
        private int _port;
        private TcpListener _listener;
        private Thread _listenerThread;
        /// <summary>
        /// Written by Start and Stop and read by the accept-loop thread; the loop only checks it
        /// between accept attempts.
        /// </summary>
        private bool _isRunning;


        public event Action<Product> OnProductReceived;
        public event Action<OPCUAProductInfo> OnDataReceived;

        private bool _isReceivedNewProduct;

        public bool IsReceivedNewProduct
        {
            get { return _isReceivedNewProduct; }
            set { SetProperty(ref _isReceivedNewProduct, value); }
        }


        public TcpServer()
        {
        }

        /// <summary>
        /// The default 39151 applies only when SetPort is called without an argument; the field
        /// itself starts at 0.
        /// </summary>
        public void SetPort(int port = 39151)
        {
            _port = port;
        }

        public void Start()
        {
            _isRunning = true;
            // IPAddress.Any accepts connections on every local interface.
            _listener = new TcpListener(System.Net.IPAddress.Any, _port);
            _listener.Start();
            _listenerThread = new Thread(ListenForClients);
            _listenerThread.IsBackground = true; // Ensure it doesn't block app exit
            _listenerThread.Start();
            Console.WriteLine($"TCP server started on port {_port}");
        }

        public void Stop()
        {
            // The flag is cleared first so the loop exits on its next check. Stopping the listener
            // makes a blocked AcceptTcpClient throw a SocketException, which the loop swallows
            // before rechecking the flag, so Join can return.
            _isRunning = false;
            _listener?.Stop();
            _listenerThread?.Join(); // Wait for the listener thread to finish
        }

        private void ListenForClients()
        {
            while (_isRunning)
            {
                try
                {
                    // Blocks until a client connects; queuing each client separately means a slow
                    // client does not stall further accepts.
                    var client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(HandleClient, client); // Offload client handling to thread pool
                }
                catch (SocketException)
                {
                }
                // Optional: prevent busy waiting
                Thread.Sleep(10); // Adjust the sleep time as necessary
            }
        }

        /// <summary>
        /// Runs once per connection on a thread-pool thread with the TcpClient queued by
        /// ListenForClients; the using blocks close the stream and client however the loop ends.
        /// </summary>
        private void HandleClient(object state)
        {
            var client = (TcpClient)state;
            using (client)
            using (var stream = client.GetStream())
            {
                var buffer = new byte[4096];
                var dataBuffer = new StringBuilder();
                // One Decoder is kept for the whole connection so a multi-byte UTF-8 character
                // split across two reads is carried into the next call. The char array sized by
                // GetMaxCharCount(4096) fits any single read's output.
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];

                try
                {
                    int bytesRead;
                    // Keep reading while the client is connected and sending data
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Append incoming bytes to the buffer
                        int charCount = decoder.GetChars(buffer, 0, bytesRead, chars, 0);
                        // Text accumulates across reads and is rescanned in full after each one
                        // until a parse succeeds.
                        dataBuffer.Append(chars, 0, charCount);

                        // Convert StringBuilder to string
                        var jsonData = dataBuffer.ToString();

                        // Check if the received data contains a complete JSON object by looking for '{'
                        int jsonStartIndex = jsonData.IndexOf('{');

                        if (jsonStartIndex >= 0) // Found '{', try to extract JSON starting from this point
                        {
                            // For example, buffered text "ab{...}" has '{' at index 2, so parsing
                            // starts there; the leading text stays in dataBuffer until a
                            // successful parse clears it.
                            jsonData = jsonData.Substring(jsonStartIndex); // Trim any leading garbage

                            // Try to deserialize the data if it's a valid JSON object
                            if (IsValidJson(jsonData))
                            {
                                var opc = JsonConvert.DeserializeObject<OPCUAProductInfo>(jsonData);
                                // Subscribers get the raw info before the Product is built; both
                                // events run synchronously on this pool thread, not on any UI
                                // thread.
                                OnDataReceived?.Invoke(opc);
                                // The received name fills ProgramName, RobotProgramName and
                                // BendProgramName; StepNumber is the count of opc.Steps, and
                                // Thickness is rounded to two decimals, e.g. 2.456 becomes 2.46.
                                var product = new Product()
                                {
                                    ProgramName = opc.Name,

                                    MaterialName = opc.Material,

                                    Thickness = Math.Round(opc.Thickness,2),

                                    ImageStr = opc.ProductImage,

                                    DateTimeCreated = DateTime.Now,

                                    StepNumber = opc.Steps.Count,

                                    RobotProgramName = opc.Name,

                                    BendProgramName = opc.Name,

                                     ToolConfiguration=new ObservableCollection<ToolModel>()
                                };
                                // 🔑 转换工具配置
                                if (opc.ToolConfiguration?.Count > 0)
                                {   
                                    // A null or empty ToolConfiguration leaves the product with an
                                    // empty, non-null collection.
                                    foreach (var tool in opc.ToolConfiguration)
                                    {
                                        // Only the exact, case-sensitive strings "Punch" and "Die"
                                        // set Type; any other value leaves the ToolModel's
                                        // default.
                                        var toolModel = new ToolModel
                                        {
                                            ToolName = tool.ToolName,
                                            Angle = tool.Angle,
                                            Height = tool.Height,
                                            Length = tool.Length,
                                            Location = tool.Location,
                                            Radius = tool.Radius,
                                            VOpening = tool.VOpening
                                        };

                                        // 转换类型字符串为枚举
                                        if (tool.Type == "Punch")
                                            toolModel.Type = ToolType.Punch;
                                        else if (tool.Type == "Die")
                                            toolModel.Type = ToolType.Die;

                                        product.ToolConfiguration.Add(toolModel);

                                    }
                                }

                                // Steps come from OPCUAProductConverter parsing the same JSON text
                                // again, not from the already-deserialized opc.Steps.
                                product.Steps = OPCUAProductConverter.ConvertToProduct(jsonData).Steps;

                                product.RobotSteps=new ObservableCollection<RobotStep>();

                                // Adds one blank RobotStep per step so RobotSteps matches
                                // StepNumber; 3 steps give 3 empty entries.
                                for (int i = 0; i < opc.Steps.Count; i++)
                                {
                                    product.RobotSteps.Add(new RobotStep() { });
                                }
                             
                                OnProductReceived?.Invoke(product);

                               dataBuffer.Clear(); // Clear buffer after processing the product
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception, such as a read error on disconnect or a conversion failure,
                    // ends handling for this client after logging; the using blocks still dispose
                    // it.
                    Console.WriteLine("Error handling client: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns true only when Json.NET deserializes the whole string into OPCUAProductInfo
        /// without throwing; a truncated object throws and yields false.
        /// </summary>
        private bool IsValidJson(string strInput)
        {
            try
            {
                JsonConvert.DeserializeObject<OPCUAProductInfo>(strInput);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }


}
