/*
 * Serialises all Modbus TCP reads and writes of controller parameters through one background
 * worker, and keeps the link and two heartbeats under watch. Callers push a request onto a shared
 * static stack and block until the worker has run it. The worker turns parameters into Modbus tags
 * with the adapter. It batches tags by address and talks to the controller under a lock. On an I/O
 * failure the worker marks the link closed and starts a reconnect. Separate loops poll the link
 * once a second and sample a controller heartbeat over Modbus and a PC motion heartbeat over the
 * Trio connection, judging each from a window of five samples.
 */
using Ixdelia.E300T.Communication.Enums;
using Ixdelia.E300T.Communication.Interfaces;
using Ixdelia.E300T.Communication.Models;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Events;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.Infrastructure.StaticMethods;
using Ixdelia.E300T.Infrastructure.ViewModelBase;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;  
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TrioMotion.TrioPC_NET;

namespace Ixdelia.E300T.Communication.Modbus
{
    /// <summary>
    /// Connection settings and the tag table are loaded once, at construction, from encrypted files
    /// under the application base directory. The background threads started here then run for the
    /// life of the process.
    /// </summary>
    public class ModbusReadWrite:ViewModelBase, IParameterReadWrite
    {
        /// <summary>
        /// The order of steps matters. The tag dictionary must be filled before the adapter is
        /// built from it. The IP address read from the connection file is also what the Trio
        /// connection is opened against.
        /// </summary>
        public ModbusReadWrite(IContainerProvider provider) : base(provider)
        {

            eventAggregator = provider.Resolve<IEventAggregator>();
            parameterManager = provider.Resolve<ParameterManager>();
            trio = provider.Resolve<TrioPC>();
            //获取连接参数
            AnalysisConnectionFiles();
            // The adapter is given the already filled SupportedTags, so tags added to the
            // dictionary later are only seen through that shared reference.
            Adapter = new(SupportedTags);
            ModbusTCPConnect();
            // Starts the single worker that takes every queued read and write; without it, every
            // public Read and Write would block forever on its event.
            Thread thread = new Thread(ReadWriteService);
            thread.IsBackground = true;
            thread.Start();
            // The Trio motion controller is reached at the same host as the Modbus server, over
            // Ethernet.
            trio.HostAddress = ipAddress;
            trio.Open(PortType.Ethernet, PortId.EthernetREMOTE);

        }
        /// <summary>
        /// 实例化工具类
        /// </summary>
        public ModbusTagAdapter Adapter;
        /// <summary>
        /// Both paths begin with a slash and are appended directly to the base directory string in
        /// AnalysisConnectionFiles.
        /// </summary>
        private string connectArgPath = @"/ModbusConfig/ModbusConnection.con";
        private string tagArgPath = @"/ModbusConfig/Tag.con";
        public CommunicationStatus State { get; set; }

        /// <summary>
        /// TCP IP
        /// </summary>
        private string ipAddress = "";

        /// <summary>
        /// 服务端口号 502
        /// </summary>
        private int port = 502;

        /// <summary>
        /// 通信锁
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 通讯事件
        /// </summary>
        private IEventAggregator eventAggregator;
        /// <summary>
        /// 支持的tag列表
        /// </summary>
        public Dictionary<string, Tag<ModbusTagParameter>> SupportedTags { get; set; } = new();
        private TcpClient tcpClient;

        private global::Modbus.Device.ModbusIpMaster modbusMaster;

        /// <summary>
        /// Counts of successful register transfers and of failed transfers, used only for the
        /// statistics line logged every 5000 successes.
        /// </summary>
        private long _ioCount;
        private long _failCount;
        private long _totalTime = 0;

        /// <summary>
        /// Sliding windows of heartbeat samples; each monitor loop adds one sample and, once five
        /// are present, judges them and removes the oldest.
        /// </summary>
        private Queue<double> heartBeatQueue = new();
        private Queue<double> heartBeatQueue_PCmotion = new();
        private bool lastStatus;
        private bool lastPCStatus;
        private bool isMonitring;
        /// <summary>
        /// Cancels the two heartbeat loops; StartMonitorHeart replaces it, and the loops check it
        /// once per pass.
        /// </summary>
        private CancellationTokenSource token;
        private Parameter controllerHeartBeat;
        public event Action<ConnectionType, bool> NotifyHeartBeatStateChange;

        /// <summary>
        /// True when the last five controller heartbeat samples show movement, as decided by
        /// HeartReady.
        /// </summary>
        public bool IsReady { get; private set; }
        public bool IsPCReady { get; private set; }

        /// <summary>
        /// pc连接motion
        /// </summary>
        private TrioPC trio;

        /// <summary>
        /// Filled by reference from the Trio VR read in MonitorPCMotion and kept between passes.
        /// </summary>
        private double PC_HeartBeat;
        private double control_heart_last;
        private double pc_heart_last = 0;
        private readonly int address = Convert.ToInt32("916");//查询PC Motion 心跳的 VR计数器地址

        private ParameterManager parameterManager;
        /// <summary>
        /// Static, so pushes from every instance of this class are serialised against each other,
        /// as is the stack they share.
        /// </summary>
        private static object stackLock = new object();
        /// <summary>
        /// Each entry is the request kind, the parameter or parameter list, the event that wakes
        /// the caller and the completion source that carries 0 for success or 1 for failure.
        /// </summary>
        private static readonly ConcurrentStack<Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>>> _stack = new();
        private List<Parameter> readList;
        /// <summary>
        /// Largest list-read time seen in milliseconds, updated only for lists of exactly 74
        /// parameters.
        /// </summary>
        public static int _maxModbus = 0;
        /// <summary>
        /// Worker loop run on a background thread: it pops one request, runs it, publishes the
        /// result and wakes the caller, then sleeps 5 ms. A request waits at most about one pass
        /// per newer request.
        /// </summary>
        private void ReadWriteService()
        {
            var sw = new Stopwatch();
            // The loop has no exit; the thread ends only with the process, since it is a
            // background thread.
            while (true)
            {
                // With more than 200 requests pending, all of them are dropped at once rather than
                // served; each dropped caller is woken with 1.
                if (_stack.Count > 200)
                {
                    while (_stack.TryPop(out var dropped)) { dropped.Item4.TrySetResult(1); dropped.Item3?.Set(); }
                }
                // Declared outside the try so the catch can still complete and wake the request
                // that threw.
                Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>> parameters = null;
                try
                {
                    // The stack is last in, first out, so when several requests are pending the
                    // newest is served first.
                    if (_stack.TryPop(out parameters))
                    {
                        if (parameters != null)
                        {
                            if (parameters.Item2 != null)
                            {
                                int res = 1;
                                // Each branch returns 0 on success and 1 on failure; an unknown
                                // kind leaves res at 1.
                                switch (parameters.Item1)
                                {
                                    case ReadWriteType.ReadSingle:
                                        res = ReadSingle((Parameter)parameters.Item2);
                                        break;
                                    case ReadWriteType.WriteSingle:
                                        res = WriteSingle((Parameter)parameters.Item2);
                                        break;
                                    case ReadWriteType.ReadList:
                                        // Only list reads are timed; any that take over 100 ms are
                                        // logged with their parameter count.
                                        sw.Restart();
                                        res = ReadList((List<Parameter>)parameters.Item2);
                                        sw.Stop();

                                        // 获取执行时间
                                        long elapsedTime = sw.ElapsedMilliseconds;
                                        int count = ((List<Parameter>)parameters.Item2).Count;
                                        // For example, a 74-item read taking 130 ms when the
                                        // maximum is 90 sets _maxModbus to 130 and is also logged
                                        // because 130 > 100.
                                        if (elapsedTime > _maxModbus && count == 74)
                                            _maxModbus = (int)elapsedTime;
                                        if (elapsedTime > 100)
                                        {
                                            // 输出执行时间
                                            Logger.Instance.Info($"ModbusReadWrite Execution time: {elapsedTime} ms Count:{count}");
                                        }
                                        break;
                                    case ReadWriteType.WriteList:
                                        res = WriteList((List<Parameter>)parameters.Item2);
                                        break;
                                    default:
                                        break;
                                }
                                // The result is set before the event, so a caller that wakes on
                                // the event finds Task.Result already available.
                                parameters.Item4.SetResult(res);
                            }
                            //处理完成后释放（跨线程）；the caller disposes the event after its wait
                            if (parameters.Item3!=null)
                            {
                                parameters.Item3.Set();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A request that throws still wakes its caller, with 1.
                    if (parameters?.Item4.TrySetResult(1) == true) parameters.Item3?.Set();
                }

                // Pauses 5 ms after each pass, whether or not a request was found.
                Thread.Sleep(5);
            }
        }
        /// <summary>
        /// 封装后的读方法
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>0 成功 其它值失败</returns>
        public int Read(Parameter param)
        {
            using ManualResetEvent manualResetEvent = new(false);
            // Blocking single read: queues a ReadSingle request and waits until the worker has
            // filled param.Value and set the result. It must not be called from the worker thread
            // itself, which would wait on itself.
            TaskCompletionSource<int> taskCompletionSource = new();
            lock (stackLock)
            {
                _stack.Push(new Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>>
                    (ReadWriteType.ReadSingle, param, manualResetEvent, taskCompletionSource));
            }

            // Blocks without a timeout; the worker sets this event after a request completes, when
            // it throws, or when the backlog is dropped.
            manualResetEvent?.WaitOne();
            manualResetEvent?.Dispose();
            // Reading Result here does not block, because the worker completes the task before it
            // sets the event.
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// 读取单个参数，从控制器中读取并赋值给param
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns></returns>
        public int ReadSingle(Parameter param)
        {
            // Runs on the worker thread. The parameter is adapted to its tag, the registers are
            // read into the tag, and the tag value is copied back only when it is not null, so a
            // failed read leaves the previous param.Value in place.
            Tag<ModbusTagParameter> tag = Adapter.Adapt(param);
            int res = ReadModbus(tag);
            if (tag.Value != null) param.Value = tag.Value;
            return res;
        }
        /// <summary>
        /// 参数列表
        /// </summary>
        /// <param name="param">参数集合</param>
        /// <returns></returns>
        public int Read(List<Parameter> param)
        {
            using ManualResetEvent manualResetEvent = new(false);
            // Blocking list read: the whole list is one request, so all its parameters are read in
            // one worker pass under one lock.
            TaskCompletionSource<int> taskCompletionSource = new();
            lock (stackLock)
            {
                _stack.Push(new Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>>(ReadWriteType.ReadList, param, manualResetEvent, taskCompletionSource));
            }
            manualResetEvent.WaitOne();
            manualResetEvent.Dispose();
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// 参数列表
        /// </summary>
        /// <param name="param">参数集合</param>
        /// <returns></returns>
        public int ReadList(List<Parameter> param)
        {

            // Runs on the worker thread. Every tag is read in address-grouped batches, then each
            // parameter takes the value of the tag with the same name.
            List<Tag<ModbusTagParameter>> tags = Adapter.Adapt(param);//转换为tag列表
            int res = ReadModbusList(tags);
            foreach (Parameter p in param)
            {
                //找到tag列表中等于paramter列表中key的tag，然后获取tag中参数的值，添加到Parameter列表，
                object t = tags.First(s => s.Name == p.ParameterKey).Value;
                // If a parameter has no tag of the same name, First throws; the worker's catch
                // then completes the request with 1. A null tag value leaves the old parameter
                // value untouched.
                if (t != null)
                {
                    p.Value = t;
                }
            }
            return res;
        }

        /// <summary>
        /// 封装后的写入函数
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>0 成功 其它值失败</returns>
        public Task<int> Write(Parameter param)
        {

            using ManualResetEvent manualResetEvent = new(false);
            // Queues a WriteSingle request and blocks until it has run, so the returned task is
            // already complete when the caller gets it.
            TaskCompletionSource<int> taskCompletionSource = new();
            lock (stackLock)
            {
                _stack.Push(new Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>>(ReadWriteType.WriteSingle, param, manualResetEvent, taskCompletionSource));
            }
            //阻塞 信号量
            manualResetEvent.WaitOne();
            manualResetEvent.Dispose();
            // The task's result is 0 when the register write succeeded and 1 otherwise.
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// 写入参数
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int WriteSingle(Parameter param)
        {
            // Runs on the worker thread: the tag built by the adapter carries the value, which
            // WriteModbus converts to registers.
            Tag<ModbusTagParameter> tag = Adapter.Adapt(param);
            return WriteModbus(tag);
        }

        /// <summary>
        /// 写入参数列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int Write(List<Parameter> param)
        {
            using ManualResetEvent manualResetEvent = new(false);
            // Blocking list write: queues the whole list as one WriteList request and returns its
            // 0 or 1 result.
            TaskCompletionSource<int> taskCompletionSource = new();
            lock (stackLock)
            {
                _stack.Push(new Tuple<ReadWriteType, object, ManualResetEvent, TaskCompletionSource<int>>(ReadWriteType.WriteList, param, manualResetEvent, taskCompletionSource));
            }
            manualResetEvent.WaitOne();
            manualResetEvent.Dispose();
            return taskCompletionSource.Task.Result;
        }

        /// <summary>
        /// 写入参数列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public int WriteList(List<Parameter> param)
        {
            // Runs on the worker thread; the adapter's tag list is written in contiguous register
            // blocks by WriteListModbus.
            var tags = Adapter.Adapt(param);
            return WriteListModbus(tags);
        }
        /// <summary>
        /// 读取某个参数
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private int ReadModbus(Tag<ModbusTagParameter> tag)
        {
            //尝试进入临界区域，如果在500ms之内未进入，则返回失败
            var isTaken = Monitor.TryEnter(_lock, 500);
            // Returns 1 if the lock cannot be taken within 500 ms, so one slow transfer makes
            // concurrent ones fail instead of wait.
            if (!isTaken) return 1;
            // A closed link fails at once without any network traffic; the lock is released here
            // because the finally below is not yet in scope.
            if (State == CommunicationStatus.Closed)
            {
                Monitor.Exit(_lock);
                return 1;
            }
            try
            {
                // Only holding registers produce a value; when the master or its transport is
                // null, nothing is read and the method still returns 0.
                switch (tag.Parameter.RegisterType)
                {
                    case ModbusRegisterType.Colis:

                        bool res = modbusMaster.ReadCoils(tag.Parameter.Address, 1)[0];

                        break;
                    case ModbusRegisterType.HoldRegister:
                        if (isTaken)
                        {
                            try
                            {
                                //将批量读取方法用作包装器，读取单个寄存器
                                if (modbusMaster?.Transport != null)
                                {
                                    // Reads NumberOfPoint consecutive registers starting at the
                                    // tag address, for example 2 registers for a value that spans
                                    // two words.
                                    var hold1 = modbusMaster.ReadHoldingRegisters(tag.Parameter.Address,
                                        tag.Parameter.NumberOfPoint);
                                    _ioCount++;
                                    // Offset 0 means the tag's value starts at the first register
                                    // returned.
                                    ModBusConvertHelper.ModbusConvertType(hold1, tag, 0);
                                }
                            }
                            finally
                            {
                                // 每5000次输出一次统计
                                if (_ioCount % 5000 == 0 && _ioCount + _failCount > 0)
                                {
                                    // Logs the running statistics whenever the success count
                                    // reaches a multiple of 5000; the guard keeps the divisor
                                    // above zero.
                                    Logger.Instance.Info($"IOCount:{_ioCount},FailCount:{_failCount},AverageTime{_totalTime/(_ioCount+_failCount)}");
                                }
                            }
                        }
                        break;
                }
            }
            catch (IOException  ex)
            {
                // I/O errors are taken as a possible lost link: if Connected finds the socket
                // down, the state goes to Closed and a reconnect starts in the background.
                // Subscribers then receive the exception through IODisconenectEvent.
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (InvalidOperationException ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (Exception ex)
            {
                // Any other error is counted and reported as failure without touching the link
                // state.
                _failCount++;
                return 1;
            }
            finally
            {
                Monitor.Exit(_lock);
            }

            // Reached only when no exception was caught.
            return 0;
        }

        /// <summary>
        /// 读取参数列表
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        private int ReadModbusList(List<Tag<ModbusTagParameter>> tags)
        {
            // Same lock, timeout and closed-link rules as ReadModbus, applied once for a whole
            // list so the batch is read without other traffic interleaving.
            var isTaken = Monitor.TryEnter(_lock, 500);
            if (!isTaken) return 1;

            if (State == CommunicationStatus.Closed)
            {
                Monitor.Exit(_lock);
                return 1;
            }

            try
            {
                //根据tag的寄存器类型分组
                var listDictionary = tags.GroupBy(a => a.Parameter.RegisterType).ToDictionary(g => g.Key, g => g.ToList());
                // Tags are grouped by register type, sorted by address and cut into spans of at
                // most 110 registers. Each span is fetched with one request.
                foreach (var groups in listDictionary)
                {
                    //按照地址排序
                    List<Tag<ModbusTagParameter>> orderedList = groups.Value.OrderBy(a => a.Parameter.Address).ToList();
                    //根据tag地址范围分组
                    List<List<Tag<ModbusTagParameter>>> addressGroups = GroupReading(orderedList);
                    foreach (var group in addressGroups)
                    {
                        //分组中第一个Tag的地址为起始地址
                        var firstAddress = group[0].Parameter.Address;
                        //分组中最后一个Tag的地址 + NumberOfPoint - 1 = endaddress
                        var endAddress = (ushort)(group[^1].Parameter.Address + group[^1].Parameter.NumberOfPoint - 1);
                        // The span runs from the first tag's address to the last tag's address
                        // plus its point count minus 1. For example, a span whose first tag is at
                        // 10 and last tag at 40 with 2 points covers 10..41, a count of 32, and
                        // registers in gaps are read too.
                        switch (groups.Key)
                        {
                            case ModbusRegisterType.Colis:

                                break;
                            case ModbusRegisterType.HoldRegister:
                                try
                                {
                                    //读取回数据是ushort[]
                                    if (modbusMaster?.Transport != null)
                                    {
                                        // The request count is recomputed from the span, so a
                                        // single read covers every tag in the group.
                                        var hold1 = modbusMaster.ReadHoldingRegisters(firstAddress, (ushort)(endAddress - firstAddress + 1));
                                        _ioCount++;
                                        //将读到的数据转换为指定类型的数据
                                        ModBusConvertHelper.ModbusConvertType(hold1, group);
                                    }
                                }
                                finally
                                {
                                    // Same 5000-success statistics line as in ReadModbus.
                                    if (_ioCount % 5000 == 0 && _ioCount + _failCount > 0)
                                    {
                                        Logger.Instance.Info($"IOCount:{_ioCount},FailCount:{_failCount},AverageTime{_totalTime / (_ioCount + _failCount)}");
                                    }
                                }

                                break;
                        }

                    }
                }
            }
            catch (IOException  ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (InvalidOperationException ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (Exception ex)
            {
                _failCount++;
                return 1;
            }
            finally
            {
                Monitor.Exit(_lock);
            }

            return 0;
        }



        /// <summary>
        /// 写入单个参数
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private int WriteModbus(Tag<ModbusTagParameter> tag)
        {
            // Single write under the shared lock; only holding-register tags are written, using
            // WriteMultipleRegisters so multi-word values go in one request.
            var isTaken = Monitor.TryEnter(_lock, 500);
            if (!isTaken) return 1;
            if (State == CommunicationStatus.Closed)
            {
                Monitor.Exit(_lock);
                return 1;
            }
            try
            {
                var para = tag.Parameter;
                switch (para.RegisterType)
                {
                    case ModbusRegisterType.Colis:
                        break;
                    case ModbusRegisterType.HoldRegister:
                        // The tag value is converted to the register words that are written from
                        // the tag address onward.
                        var value = ModBusConvertHelper.ConvertWriteValue(tag);
                        // If the master or its transport is null, nothing is sent and the method
                        // returns 0.
                        if (modbusMaster?.Transport != null)
                            modbusMaster.WriteMultipleRegisters(para.Address, value);
                        break;
                }
            }
            catch (IOException  ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (InvalidOperationException ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (Exception ex)
            {
                _failCount++;
                return 1;
            }
            finally
            {
                Monitor.Exit(_lock);
            }

            return 0;
        }
        /// <summary>
        /// 写入参数列表
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        private int WriteListModbus(List<Tag<ModbusTagParameter>> tags)
        {
            // Same lock, timeout and closed-link rules as the other transfers; one call writes the
            // whole list.
            var isTaken = Monitor.TryEnter(_lock, 500);
            if (!isTaken) return 1;
            if (State == CommunicationStatus.Closed)
            {
                Monitor.Exit(_lock);
                return 1;
            }
            //按数据类型进行分组
            var listDictionary = new Dictionary<DataType, List<List<Tag<ModbusTagParameter>>>>();
            try
            {
                // Tags are grouped by data type; only Short and Int groups reach the register
                // writes below.
                var dataTypes = tags.GroupBy(a => a.DataType).ToDictionary(g => g.Key, g => g.ToList());
                foreach (var groups in dataTypes)
                {
                    switch (groups.Key)
                    {
                        // Bool groups, and any type without a case here, are passed over without a
                        // write.
                        case DataType.Bool:
                            break;
                        case DataType.Short:
                        case DataType.Int:
                            // Each block is a run of back-to-back registers, so it can be sent
                            // with one WriteMultipleRegisters request.
                            List<List<Tag<ModbusTagParameter>>> nonBoolGroups =
                                GroupWritingNonBool(groups.Value);
                            try
                            {
                                if (modbusMaster?.Transport != null)
                                {
                                    foreach (var nonBoolGroup in nonBoolGroups)
                                    {
                                        // The block's tag values are packed into one register
                                        // array in address order.
                                        var value = ModBusConvertHelper.ConvertWriteNonBoolValue(nonBoolGroup);
                                        
                                            // The array is written starting at the lowest address
                                            // in the block.
                                            modbusMaster.WriteMultipleRegisters(nonBoolGroup[0].Parameter.Address,
                                                value);
                                    }
                                }
                            }
                            finally
                            {
                                if (_ioCount % 5000 == 0 && _ioCount + _failCount > 0)
                                {
                                    Logger.Instance.Info($"IOCount:{_ioCount},FailCount:{_failCount},AverageTime{_totalTime/(_ioCount+_failCount)}");

                                }
                            }


                            break;
                    }
                }
            }
            catch (IOException  ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (InvalidOperationException ex)
            {
                _failCount++;
                if (!Connected(tcpClient))
                {
                    State = CommunicationStatus.Closed;
                    Task.Run(() => ReConnect());
                    eventAggregator.GetEvent<IODisconenectEvent>().Publish(ex);
                }
                return 1;
            }
            catch (Exception ex)
            {
                _failCount++;
                return 1;
            }
            finally
            {
                Monitor.Exit(_lock);
            }

            return 0;
        }
        /// <summary>
        /// 根据地址范围进行分组，用于批量读取数据
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        private List<List<Tag<ModbusTagParameter>>> GroupReading(List<Tag<ModbusTagParameter>> tags)
        {
            // Builds read batches from tags in address order. A tag joins the current batch while
            // its end lies within 110 registers of the batch's first address; gaps between tags
            // are allowed.
            var orderedTags = tags.OrderBy(a => a.Parameter.Address).ToList();
            List<List<Tag<ModbusTagParameter>>> result = new List<List<Tag<ModbusTagParameter>>>();
            for (var i = 0; i < orderedTags.Count; i++)
            {

                // The first tag always opens the first batch; an empty input gives an empty
                // result.
                if (result.Count == 0)
                {
                    result.Add(new List<Tag<ModbusTagParameter>> { orderedTags[i] });
                }
                else
                {
                    //取最后一个分组
                    var lastGroup = result[^1];

                    //超出分组起始地址110个寄存器的范围则新建分组
                    if (orderedTags[i].Parameter.Address + orderedTags[i].Parameter.NumberOfPoint - lastGroup[0].Parameter.Address > 110)
                    {
                        // Example: a batch starting at 0 takes a tag at 100 with 4 points (100 + 4
                        // - 0 = 104 ≤ 110). A tag at 108 with 4 points gives 112 > 110 and starts
                        // a new batch.
                        result.Add(new List<Tag<ModbusTagParameter>> { orderedTags[i] });
                    }
                    else
                    {
                        lastGroup.Add(orderedTags[i]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 根据地址范围进行分组
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        private List<List<Tag<ModbusTagParameter>>> GroupWritingNonBool(List<Tag<ModbusTagParameter>> tags)
        {
            // Builds write blocks in address order. A tag joins the current block only if it
            // starts exactly where the previous tag ends. The block, including that tag, must also
            // stay within 100 registers of the block's first address.
            List<List<Tag<ModbusTagParameter>>> result = new List<List<Tag<ModbusTagParameter>>>();

            List<Tag<ModbusTagParameter>> orderedTags = tags.OrderBy(a => a.Parameter.Address).ToList();
            for (var i = 0; i < orderedTags.Count; i++)
            {
                if (result.Count == 0)
                {
                    result.Add(new List<Tag<ModbusTagParameter>> { orderedTags[i] });
                }
                else
                {
                    var lastGroup = result[^1];
                    // Example: tags at 10 with 2 points and then 12 with 2 points join, because 12
                    // - 10 = 2. A tag at 15 leaves a gap and starts a new block, as does any tag
                    // whose end would pass block start + 100.
                    if (orderedTags[i].Parameter.Address - orderedTags[i - 1].Parameter.Address ==
                        orderedTags[i - 1].Parameter.NumberOfPoint &&
                        orderedTags[i].Parameter.Address + orderedTags[i].Parameter.NumberOfPoint -
                        lastGroup[0].Parameter.Address <= 100)
                    {
                        lastGroup.Add(orderedTags[i]);
                    }
                    else
                    {
                        result.Add(new List<Tag<ModbusTagParameter>> { orderedTags[i] });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 分解配置文件成通用Tag，存储到字典
        /// </summary>
        /// <param name="tagArg1">配置Tag字段</param>
        private void TagConfig(List<ParamCollection> tagArg1)
        {
            // Each configuration entry becomes one tag: properties whose names match keys are
            // filled by reflection, then Parameter is deserialised from its JSON text. The tag is
            // stored under its name.
            foreach (var dic in tagArg1)
            {

                Tag<ModbusTagParameter> tag = new Tag<ModbusTagParameter>();
                try
                {
                    // Only properties whose type implements IConvertible are set from the
                    // configuration; other properties keep their defaults.
                    PropertyInfo[] infos = typeof(Tag<ModbusTagParameter>).GetProperties();
                    foreach (var info in infos)  //获取类的属性，符合配置键作为属性名称的属性，然后赋值
                        if (dic.ContainsKey(info.Name))
                            if (info.PropertyType.GetInterface(nameof(IConvertible)) !=
                                null)
                            {
                                // Non-enum values are converted with Convert.ChangeType to the
                                // property's type, for example the text "3" into an int property.
                                if (!info.PropertyType.IsEnum)
                                {
                                    object value = Convert.ChangeType(dic[info.Name], info.PropertyType);
                                    info.SetValue(tag, value);
                                }
                                //如果是枚举类型
                                else
                                {
                                    // Enum values are parsed as a byte and mapped to the enum
                                    // member, so an enum value above 255 or non-numeric text
                                    // throws.
                                    object value = Enum.ToObject(info.PropertyType,
                                        byte.Parse(dic[info.Name].ToString()));
                                    info.SetValue(tag, value);
                                }
                            }
                }
                catch (Exception ex)
                {
                }

                //给Parameter属性赋值
                tag.Parameter = JsonConvert.DeserializeObject<ModbusTagParameter>(dic["Parameter"].ToString());

                // Any error while setting properties is swallowed, so a partly filled tag is still
                // added. Dictionary.Add throws on a duplicate or null name, and that exception
                // leaves the constructor.
                SupportedTags.Add(tag.Name, tag);
            }
        }


        /// <summary>
        /// 从本地加载全部数据字段
        /// </summary>
        private void AnalysisConnectionFiles()
        {
            // The configuration is read from the application base directory with the relative
            // paths appended.
            string path =  AppDomain.CurrentDomain.BaseDirectory ;
            //加载配置文件 ModbusConnection.con
            string connArg = AesFileHelper.ReadString(path+connectArgPath,
      SystemSetting.SafeKey);
            // The connection file decrypts to JSON whose container must hold Ip and Port; a
            // missing key or non-numeric port throws out of the constructor.
            ParamCollection connection = JsonConvert.DeserializeObject<ParamCollection>(connArg);

            //从字典中获取Ip port，赋值
            ipAddress = connection.Container["Ip"].ToString();
            port = int.Parse(connection.Container["Port"].ToString());

            //加载tag配置文件
            string tagArg = AesFileHelper.ReadString(path+tagArgPath, SystemSetting.SafeKey);
            //反序列化
            List<ParamCollection> tagArg1 = JsonConvert.DeserializeObject<List<ParamCollection>>(tagArg);
            // The tag file decrypts to a JSON list of entries, each turned into a supported tag.
            TagConfig(tagArg1);
        }



        /// <summary>
        /// 具体操作
        /// </summary>
        public void ModbusTCPConnect()
        {
            try
            {
              
                // First connection attempt. Any failure, including a failed 200 ms ping, hands
                // over to a background ReConnect, and the link monitor starts either way.
                State = CommunicationStatus.Connecting;
                var p = new System.Net.NetworkInformation.Ping();
                 // Pings the host for up to 200 ms before opening the socket, so an unreachable
                 // host fails fast instead of waiting out the TCP connect timeout.
                 var pst = p.Send(ipAddress, 200);
                if (pst.Status != IPStatus.Success)
                {
                   State = CommunicationStatus.UnInitialized;
                    throw new Exception("Ping Error");
                }
                    
                // A 500 ms receive timeout on the socket and a 1000 ms transport read timeout
                // bound how long one Modbus exchange can block while holding the lock.
                tcpClient = new TcpClient(ipAddress, port){ ReceiveTimeout =500};
              
                modbusMaster = global::Modbus.Device.ModbusIpMaster.CreateIp(tcpClient);
                modbusMaster.Transport.ReadTimeout= 1000;
                State = CommunicationStatus.Connected;

            }
            catch (Exception e)
            {
                // The error itself is discarded; ReConnect keeps retrying until a connection
                // succeeds.
                Task.Run(() => ReConnect());
            }
            finally
            {
                // Started in finally so the link is watched whether or not the first connection
                // worked.
                Task.Run(() => StartMonitor());
            }
        }

        /// <summary>
        /// Loops until a new TCP client and Modbus master are in place. The old ones are released
        /// first, and ReConnectEvent is published after each successful connection.
        /// </summary>
        private void ReConnect()
        {


            // Returns at once when the link is already up, so repeated triggers from failed
            // transfers do nothing once connected.
            if (State == CommunicationStatus.Connected) return;
            Logger.Instance.Info($"进入重连事件.CommunicationStatus:{State}");
            State = CommunicationStatus.Connecting;
            // There is no attempt limit; the loop ends only when a connection succeeds.
            while (State != CommunicationStatus.Connected)
            {
                try
                {
                    try
                    {
                        // The old master and socket are released before a new one is opened;
                        // errors from that are printed and ignored.
                        this.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                    // The same timeouts as the first connection are set so later transfers behave
                    // the same way.
                    tcpClient = new TcpClient(ipAddress, port) { ReceiveTimeout = 500 };

                    modbusMaster = global::Modbus.Device.ModbusIpMaster.CreateIp(tcpClient);
                    modbusMaster.Transport.ReadTimeout = 1000;
                    State = CommunicationStatus.Connected;
                    // Subscribers are told the link is back once the new master exists and the
                    // state is Connected.
                    eventAggregator.GetEvent<ReConnectEvent>().Publish();
                    Thread.Sleep(10);
                }
                catch (SocketException ex) when
                    (ex.SocketErrorCode == SocketError.TimedOut)//连接请求因对方在一段时间后没有正确答复或主机没有反应而失败，会抛超时异常
                {
                    // A connect timeout already took its own wait, so the retry follows after 10
                    // ms.
                    Thread.Sleep(10);
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a refused connection, waits a second before the
                    // next try.
                    Thread.Sleep(1000);
                }
            }
        }

        public void DisConnect()
        {
            // Disconnect(true) lets the socket be reused; the Closed state then makes every read
            // and write return 1 at once, and the link monitor leaves a closed link closed.
            tcpClient?.Client.Disconnect(true);
            State = CommunicationStatus.Closed;
        }

        public void Dispose()
        {
            // Releases the master and then the socket; both may be null before the first
            // connection.
            modbusMaster?.Dispose();
            tcpClient?.Close();
        }
        /// <summary>
        /// Checks the link once a second for the life of the process, publishing ReConnectEvent
        /// when the socket comes back and reconnecting when it is gone, unless DisConnect closed it.
        /// </summary>
        private void StartMonitor()
        {
            while (true)
            {
                // A socket found alive while the state is not Connected is marked Connected and
                // announced. A dead socket triggers a reconnect unless the state is Closed.
                if (Connected(tcpClient) && State != CommunicationStatus.Connected)
                {
                    State = CommunicationStatus.Connected;
                    eventAggregator.GetEvent<ReConnectEvent>().Publish();
                }
                else if (!Connected(tcpClient) && State != CommunicationStatus.Closed)
                {
                    try
                    {
                        ReConnect();
                    }
                    catch (Exception e)
                    {
                    }

                }
                Thread.Sleep(1000);
            }
        }

        public bool Connected(TcpClient client)
        {
            // Checks in three steps and returns false at the first failure: the client exists and
            // reports connected, the remote host answers a 100 ms ping, and the system's TCP table
            // holds an Established connection with this socket's local endpoint.
            if (client == null || !client.Connected) return false;

            string ipAddress = client.Client.RemoteEndPoint?.ToString().Split(':')[0];

            var p = new System.Net.NetworkInformation.Ping();
            try
            {
                // A null host or any ping error lands in the catch and counts as not connected.
                var pst = p.Send(ipAddress, 100);
                if (pst.Status != IPStatus.Success)
                    return false;
            }
            catch (System.Exception)
            {
                return false;
            }
           

            // Looking the local endpoint up in the operating system's connection table finds a
            // link the peer has closed even when TcpClient.Connected still reports true.
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var localEndPoints = ipGlobalProperties.GetActiveTcpConnections()
              .Where(s => object.Equals(s.LocalEndPoint, client.Client.LocalEndPoint))
              .ToArray();
            if (localEndPoints.Length == 0) return false;

            // Only the Established state counts as connected; states such as CloseWait return
            // false.
            return localEndPoints.First().State == TcpState.Established;
        }

        public void StartMonitorHeart()
        {
            // A second call does nothing while monitoring is already on, so the two heartbeat
            // loops are started only once.
            if (isMonitring) return;
            isMonitring = true;
            token?.Cancel();
            token = new CancellationTokenSource();
            // The Modbus heartbeat and the PC motion heartbeat are sampled by separate loops on
            // pool threads.
            Task.Run(MonitorModbusTCP);
            Task.Run(MonitorPCMotion);
        }

        private void MonitorModbusTCP()
        {
            // The heartbeat parameter is looked up once; its value is refreshed in place by every
            // Read below.
            controllerHeartBeat = parameterManager.GetByKey(ParameterCommand.HeartBeat_Controller);

            while (!token.IsCancellationRequested)
            {
                // Goes through the request stack like any caller, so heartbeat reads share the
                // worker with other traffic; a failed read leaves the previous value, which adds
                // an unchanged sample.
                Read(controllerHeartBeat);
                heartBeatQueue.Enqueue(controllerHeartBeat.GetDoubleValue());
               
              
                // The window is judged only once it holds five samples, which takes five passes of
                // about 150 ms each at startup.
                if (heartBeatQueue.Count >= 5)
                {
                    // Example: samples 4, 5, 5, 5, 6 have two equal neighbour pairs and count as
                    // ready. Samples 7, 7, 7, 7, 8 have three and count as not ready.
                    IsReady = HeartReady(heartBeatQueue);
                    if (IsReady != lastStatus)
                    {
                        // Subscribers are told only on a change of state, not on every sample;
                        // when AuthorityLevel is 3 the change is also counted and logged with the
                        // window.
                        NotifyHeartBeatStateChange?.Invoke(ConnectionType.ModbusTCP, IsReady);
                        if (AuthorityLevel == 3)
                        {
                            _tcp_Notify++;
                
                                Logger.Instance.Info($"HeartBeatQueue {IsReady}:{string.Join("|", heartBeatQueue)}");
 
                        }
                    }

                    // While not ready, the loop blocks here retrying the heartbeat read every 100
                    // ms until a read returns something other than 1. When AuthorityLevel is 3,
                    // each retry counts a send, and it counts a receive when the value moved.
                    lastStatus = IsReady;
                    if (!IsReady)
                        while (Read(controllerHeartBeat) == 1)
                        {
                            if (AuthorityLevel == 3)
                            {
                                _tcp_Send++;
                                if (control_heart_last != controllerHeartBeat.GetDoubleValue())
                                    _tcp_Receive++;
                                _tcp_Error = _tcp_Send - _tcp_Receive;
                                control_heart_last = controllerHeartBeat.GetDoubleValue();
                            }
                            Thread.Sleep(100);
                        }

                    // Dropping the oldest sample keeps four in the window, so the next pass again
                    // judges five.
                    heartBeatQueue.Dequeue();
                }


                // The controller heartbeat is sampled about every 150 ms plus read time.
                Thread.Sleep(150);
            }
        }

        private void MonitorPCMotion()
        {
            while (!token.IsCancellationRequested)
            {
                // Reads the PC motion heartbeat from the VR at the fixed address into
                // PC_HeartBeat. When AuthorityLevel is 3, send and receive counters are kept,
                // where a receive means the value changed.
                trio.GetVr(address, ref PC_HeartBeat);
                if (AuthorityLevel == 3)
                {
                    _pc_Send++;
                    if (pc_heart_last != PC_HeartBeat)
                        _pc_Receive++;
                    _pc_Error = _pc_Send - _pc_Receive;
                    pc_heart_last = PC_HeartBeat;
                }
           


                // Uses the same five-sample window as the Modbus loop, sampled every 400 ms.
                heartBeatQueue_PCmotion.Enqueue(PC_HeartBeat);
                if (heartBeatQueue_PCmotion.Count >= 5)
                {
                    // A change of PC readiness only adds to a counter when AuthorityLevel is 3; no
                    // event is raised for it.
                    IsPCReady = HeartReady_PC(heartBeatQueue_PCmotion);

                    if (IsPCReady != lastPCStatus)
                    {
                        if (AuthorityLevel == 3)
                            _pc_Notify++;
                    }

                    // When the PC heartbeat has stalled, one more VR read is tried; if that call
                    // fails, the Trio connection is closed and reopened in the background.
                    lastPCStatus = IsPCReady;
                    if (!IsPCReady)
                        if (!trio.GetVr(address, ref PC_HeartBeat))
                        {
                            // Closing first lets ConnectTrio open a fresh Ethernet connection to
                            // the same host address.
                            trio.Close();
                            ConnectTrio();
                        }


                    heartBeatQueue_PCmotion.Dequeue();
                }

                // The PC heartbeat is sampled about every 400 ms.
                Thread.Sleep(400);
            }
        }

        /// <summary>
        /// 相邻两值相等的次数达到3次表示无跳变
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        private bool HeartReady(Queue<double> queue)
        {
            // Expects exactly five samples. Fewer makes temp[i + 1] throw, and any beyond five are
            // ignored.
            List<double> temp = queue.ToList();
            int count = 0;
            // Compares the four neighbouring pairs 0-1, 1-2, 2-3 and 3-4.
            for (int i = 0; i < 4; i++) //0-4
                if (temp[i + 1] - temp[i] == 0)
                    count++;
            // Ready when fewer than three pairs are equal, so two flat steps out of four are
            // tolerated; for example 1, 1, 2, 2, 3 is ready.
            return count < 3;
        }
        /// <summary>
        /// 相邻两值相等的次数达到3次表示无跳变
        /// </summary>
        /// <param name="queue"></param>
        /// <returns></returns>
        private bool HeartReady_PC(Queue<double> queue)
        {
            // Same rule as HeartReady, applied to the PC motion window: five samples, four pairs,
            // ready below three equal pairs.
            List<double> temp = queue.ToList();
            int count = 0;
            for (int i = 0; i < 4; i++) //0-4
                if (temp[i + 1] - temp[i] == 0)
                    count++;
            return count < 3;
        }

        private void ConnectTrio()
        {
            // Runs the open on a pool thread and does not wait, so the monitor loop keeps sampling
            // while the Trio connection is being reopened.
            Task.Run(() =>
            {
                try
                {
                    var result = trio.Open(PortType.Ethernet, PortId.EthernetREMOTE);
                    bool answer = result;
                }
                catch
                {
                    // A rethrown error ends only this background task and is not seen by the
                    // monitor loop.
                    throw;
                }
            });
        }
    }
}
