/*
 * Puts an in-memory list in front of a FileManagerBase so that reads and writes return without
 * touching disk. Import fills the list from disk while it is empty, and Save, Delete, Exsit and
 * Search then act on that list. Each change is also queued as an item plus an OperationType, and a
 * background loop started by the constructor replays the queue in order through the file manager.
 * Dispose cancels that loop, and _lock keeps list changes and queue entries in the same order.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Interfaces;

using Newtonsoft.Json;

using NLog;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixdelia.E300T.Infrastructure.FileManager;
/// <summary>
/// 为了实现更快的响应 可以先保存在内存，然后再保存
/// </summary>
/// <typeparam name="T"></typeparam>
public class MemoryFileManager<T> : IFileManager<T>, IDisposable where T : IEqual<T>
{
    public string Suffix
    {
        get { return _suffix; }
        // Forwards the value to the wrapped manager, whose own default stays txt until this is
        // set.
        set { _suffix = value; _prox.Suffix = value; }
    }
    public string DirectoryPath { get; set; } = string.Empty;

    private FileManagerBase<T> _prox;
    /// <summary>
    /// Pending writes in arrival order, consumed only by the background loop.
    /// </summary>
    private ConcurrentQueue<Tuple<T, OperationType>> _saveCache = new ConcurrentQueue<Tuple<T, OperationType>>();
    private CancellationTokenSource _token = new CancellationTokenSource();
    /// <summary>
    /// Ordered list shared by all callers and handed out by Import itself, so changes to it go
    /// through _lock.
    /// </summary>
    private readonly List<T> _memoryCache = new List<T>();
    private readonly object _lock = new();
    private Logger _logger = LogManager.GetLogger("logfile");
    private string _suffix = string.Empty;

    public MemoryFileManager(IOutInStream<T> stream, string path)
    {
        _prox = new FileManagerBase<T>(stream, path);
        DirectoryPath = path;
        StartSaveThread();
    }

    /// <summary>
    /// 开启保存线程
    /// </summary>
    public void StartSaveThread()
    {
        Task.Run(() =>
        {
            MonitorService(_token);
        });
    }

    /// <summary>
    /// 监听服务
    /// </summary>
    /// <param name="_token"></param>
    private void MonitorService(CancellationTokenSource _token)
    {
        // After Dispose cancels, the loop ends only once the queue is empty and the current 50 ms
        // pause is over, because the inner loop does not check the token.
        while (!_token.IsCancellationRequested)
        {
            while (_saveCache.Count > 0)
            {
                try
                {
                    _saveCache.TryDequeue(out var result);
                    if (result != null)
                    {
                        // Add and Edit both write the item and create its backup if it is missing.
                        // Delete removes the main file and the backup that match by Name.
                        switch (result.Item2)
                        {
                            case OperationType.Add:
                            case OperationType.Edit:
                                _prox.Save(result.Item1);
                                break;
                            case OperationType.Delete:
                                _prox.Delete(result.Item1);
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing item is logged and dropped, and the loop carries on with the next
                    // one.
                    Debug.WriteLine(ex);
                    _logger.Error(ex, "Memory file cache operation failed!");
                }
                // Pauses 1 ms between items and 50 ms between checks of an empty queue.
                Thread.Sleep(1);
            }
            Thread.Sleep(50);
        }
    }
    /// <summary>
    /// 保存集合
    /// </summary>
    /// <param name="collection"></param>
    public void Save(List<T> collection)
    {
        /*Copy 值拷贝，避免继续保持相同的引用，影响储存方式*/
        collection = JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(collection));
        lock (_lock)
        {
            // For a cache of [A, B, C] and an input of [B2], B is removed and B2 appended, giving
            // [A, C, B2], and B2 is queued as Add.
            var temp = new List<T>();
            foreach (var item in collection)
            {
                if (_memoryCache.Exists(s => s.Name == item.Name))
                {
                    temp.Add(_memoryCache.First(s => s.Name == item.Name));
                }
            }
            foreach (var item in temp)
            {
                _memoryCache.Remove(item);//先删除原来的
            }
            _memoryCache.AddRange(collection);    //从内存中删除之前的值 为了是当前要保存的值排在后边
            collection.ForEach(s => _saveCache.Enqueue(new Tuple<T, OperationType>(s, OperationType.Add)));
        }
    }

    /// <summary>
    /// 保存实体
    /// </summary>
    /// <param name="t"></param>
    public void Save(T t)
    {
        lock (_lock)
        {
            // Unlike Save(List), t is stored as given, so later changes to the caller's object
            // show up in the cache.
            _memoryCache.Remove(s => s.Equal(t));    //从内存中删除之前的值 为了是当前要保存的值排在后边
            _memoryCache.Add(t);
            _saveCache.Enqueue(new Tuple<T, OperationType>(t, OperationType.Add));
        }
    }

    /// <summary>
    /// 是否存在此文件
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public bool Exsit(T t)
    {
        // Checks memory only and takes no lock, so it reports false for everything until Import
        // has filled the cache.
        return _memoryCache.Exists(s => s.Equal(t));
    }
    /// <summary>
    /// 删除此文件
    /// </summary>
    /// <param name="t"></param>
    public bool Delete(T t)
    {
        lock (_lock)
        {
            if (Exsit(t))
                _memoryCache.Remove(s => s.Equal(t));    //从内存中删除
            // The delete is queued even when t was not cached, and the method returns true
            // whatever happens on disk.
            _saveCache.Enqueue(new Tuple<T, OperationType>(t, OperationType.Delete));
        }
        return true;
    }

    /// <summary>
    /// 条件查询
    /// </summary>
    /// <param name="condition"></param>
    /// <returns></returns>
    public List<T> Search(Predicate<T> condition)
    {
        lock (_lock)
        {
            // When T implements ICloneable, each item is cloned so the predicate cannot change
            // cached values, and null entries are skipped. Otherwise the predicate sees the cached
            // objects directly.
            if (typeof(T).GetInterface("ICloneable") != null)
            {
                //条件需要对内存中值本身将不会做出任何修改，所有查询需要一个副本 来做操作
                var temp = new List<T>();
                foreach (var item in _memoryCache)
                {
                    if (item == null) continue;
                    var cloneitem = (T)(item as ICloneable).Clone();
                    temp.Add(cloneitem);
                }
                return temp.Where(s => condition.Invoke(s)).ToList();
            }
            return _memoryCache.Where(s => condition.Invoke(s)).ToList();
        }
    }

    public void Dispose()
    {
        _token.Cancel();
    }

    /// <summary>
    /// 加载全部文件 需要加锁
    /// </summary>
    /// <returns></returns>
    public List<T> Import()
    {
        // The second check inside the lock makes two callers racing on an empty cache load from
        // disk only once. If disk yields nothing, the next call tries again.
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
        // The live cache list is returned, not a copy.
        return _memoryCache;
    }

    public void Copy(List<T> collection, string path)
    {
        _prox.Copy(collection, path);
    }

    public bool Exsit(Func<T, bool> condition)
    {
        return _memoryCache.Exists(s => condition.Invoke(s));
    }

    public void ChangePath(string path)
    {
        DirectoryPath = path;
        // The cache is not cleared here. Calling RefreshMemoryCache and then Import reloads it
        // from the new folder.
        _prox.DirectoryPath = path;
    }

    public void RefreshMemoryCache()
    {
        lock (_lock)
        {
            // Emptying the list makes the next Import reload from disk.
            _memoryCache?.Clear();
        }
    }

    /// <summary>
    /// 获取上传保存队列的长度
    /// </summary>
    /// <returns></returns>
    public int GetSaveCacheCount()
    {
        // Number of queued operations the background loop has not yet taken.
        return _saveCache.Count;
    }
}
