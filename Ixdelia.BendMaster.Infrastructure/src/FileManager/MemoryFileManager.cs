/*
 * Keeps an in-memory list of items in front of a FileManagerBase. Disk writes are deferred to a
 * background task through a queue of (item, operation) pairs. Save and Delete update the list
 * under _lock and enqueue the operation, and the task started by the constructor dequeues in order
 * and calls _prox.Save or _prox.Delete. Import fills the list from disk only while it is empty,
 * and RefreshMemoryCache empties it to force a reload. Dispose cancels the token that stops the
 * worker loop.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.Infrastructure.Extensions;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.BendMaster.UI;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdelia.BendMaster.Infrastructure.FileManager
{
    //内存管理
    public class MemoryFileManager<T> : IFileManager<T>, IDisposable where T : IEqual<T>
    {
        public string DirectoryPath { get; set; } = string.Empty;
        private readonly object _lock = new();

        // 避免内存过小当后续出现文件操作异常时导致数据丢失
        private ConcurrentQueue<System.Tuple<T, OperationType>> _saveCache = new();
        private CancellationTokenSource _token = new();
        private readonly List<T> _memoryCache = new();
        /// <summary>
        /// The file manager that performs the actual disk reads and writes. The cache itself never
        /// touches files.
        /// </summary>
        private FileManagerBase<T> _prox;
        private NLog.Logger _logger = NLog.LogManager.GetLogger("logfile");
        private string _suffix = string.Empty;
        /// <summary>
        /// The setter forwards the value to _prox, because _prox builds the file names.
        /// </summary>
        public string Suffix
        {
            get
            {
                return _suffix;
            }
            set
            {
                _suffix = value;

                _prox.Suffix = value;
            }
        }

        public MemoryFileManager(IOutInStream<T> stream, string path)
        {
            _prox = new(stream, path);
            DirectoryPath = path;
            StartSaveThread();
        }

        public void StartSaveThread()
        {
            Task.Run(() => { MonitorService(_token); });
        }

        /// <summary>
        /// Processes the queue in FIFO order, so a Save followed by a Delete of the same item
        /// reaches disk in that order.
        /// </summary>
        private void MonitorService(CancellationTokenSource _token)
        {
            while (!_token.IsCancellationRequested)
            {
                // The inner loop does not check the token, so after Dispose the worker finishes
                // draining the queue before it exits.
                while (_saveCache.Count > 0)
                {
                    try
                    {                        
                        if (_saveCache.TryDequeue(out var res))
                        {                           
                            if (res != null)
                            {
                                switch (res.Item2)
                                {
                                    case OperationType.Add:
                                    case OperationType.Edit:
                                        _prox.Save(res.Item1);
                                        break;

                                    case OperationType.Delete:
                                        _prox.Delete(res.Item1);
                                        break;
                                }
                            }
                        }                        
                    }
                    catch (Exception ex)
                    {
                        // The operation is already dequeued when it fails, so after logging it is
                        // not retried.
                        _logger.Error(ex, "Memory file cache operation failed!");
                    }

                    Thread.Sleep(1);
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Round-tripping through JSON detaches the stored items from the caller's objects, so
        /// later edits by the caller do not change the cache.
        /// </summary>
        public void Save(List<T> collection)
        {
            collection = JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(collection));

            if (collection == null) { return; }

            lock (_lock)
            {
                List<T> deletes = new();
                foreach (var item in collection)
                {
                    // Existing entries with the same Name are replaced. Duplicate names within the
                    // input are all added and all queued.
                    if (_memoryCache.Exists(s => s.Name == item.Name))
                    {
                        deletes.Add(_memoryCache.First(s => s.Name == item.Name));
                    }
                }
                foreach (var item in deletes)
                {
                    _memoryCache.Remove(item);
                }

                _memoryCache.AddRange(collection);
                collection.ForEach(s => _saveCache.Enqueue(new System.Tuple<T, OperationType>(s, OperationType.Add)));
            }
        }

        /// <summary>
        /// Unlike the list overload, this stores the caller's instance itself, and items matching
        /// Equal are replaced.
        /// </summary>
        public void Save(T t)
        {
            lock (_lock)
            {
                _memoryCache.Remove(s => s.Equal(t));
                _memoryCache.Add(t);

                _saveCache.Enqueue(new System.Tuple<T, OperationType>(t, OperationType.Add));
            }
        }

        /// <summary>
        /// Checks memory only, without _lock. An item not yet loaded by Import is reported missing
        /// even if its file exists.
        /// </summary>
        public bool Exsit(T t)
        {
            return _memoryCache.Exists(s => s.Equal(t));
        }

        /// <summary>
        /// Always returns true and queues the disk delete even when the item is not in memory, so
        /// its file is still removed.
        /// </summary>
        public bool Delete(T t)
        {
            lock (_lock)
            {
                if (Exsit(t))
                {
                    _memoryCache.Remove(s => s.Equal(t));
                }
                _saveCache.Enqueue(new System.Tuple<T, OperationType>(t, OperationType.Delete));
            }
            
            return true;
        }

        public List<T> Search(Predicate<T> condition)
        {
            lock (_lock)
            {
                // When T implements ICloneable, callers get clones, so changing a result does not
                // change the cache. Otherwise they get the cached instances.
                if (typeof(T).GetInterface("ICloneable") != null)
                {                   
                    var lst = new List<T>();
                    foreach (T t in _memoryCache)
                    {
                        if (t != null)
                        {
                            if (!(t is ICloneable cloneAble))
                                throw new InvalidCastException($"对象未实现 ICloneable 接口，无法克隆。");
                            var tt = (T)cloneAble.Clone();
                            lst.Add(tt);
                        }
                    }
                    return lst.Where(s => condition(s)).ToList();                    
                }                                
                return _memoryCache.Where(s => condition(s)).ToList();
            }
        }

        public void Dispose()
        {
            _token.Cancel();
        }

        /// <summary>
        /// Loads from disk only while the cache is empty. The double check inside _lock keeps
        /// concurrent callers from loading twice.
        /// </summary>
        public List<T> Import()
        {
            // 加载所有酷中的文件到缓存中
            if (_memoryCache == null || _memoryCache.Count == 0)
            {
                lock (_lock)
                {
                    if (_memoryCache == null || _memoryCache.Count == 0)
                    {
                        _memoryCache?.AddRange(_prox.Import());
                    }
                }
            }            
            // Returns the cache list itself, so the caller sees later changes made by Save and
            // Delete.
            return _memoryCache ?? new List<T>();
        }

        public void Copy(List<T> collection, string path)
        {
            // Bypasses the queue and writes immediately through _prox.
            _prox.Copy(collection, path);
        }

        public bool Exsit(Func<T, bool> condition)
        {
            return _memoryCache.Exists(s => condition(s));
        }

        /// <summary>
        /// Redirects later writes and loads. Items from the old path stay in memory until
        /// RefreshMemoryCache clears them and Import reloads.
        /// </summary>
        public void ChangePath(string path)
        {
            DirectoryPath = path;
            _prox.DirectoryPath = path;
        }

        public void RefreshMemoryCache()
        {
            lock (_lock)
            {
                _memoryCache?.Clear();
            }
        }

        /// <summary>
        /// Counts operations still waiting to be written to disk.
        /// </summary>
        public int GetSaveCacheCount()
        {
            return _saveCache.Count;
        }
    }
}
