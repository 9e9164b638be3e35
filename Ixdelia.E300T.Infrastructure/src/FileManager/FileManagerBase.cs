/*
 * Stores each item as one file in DirectoryPath, named from its Name plus the Suffix extension,
 * and reads and writes the content through the injected IOutInStream. A hidden sibling copy ending
 * in .bak acts as a fallback for each file. Save writes the main file and creates the backup only
 * when none exists, and every successful load overwrites the backup with the file that just
 * imported. Import restores a main file from its backup when the main file is missing or fails to
 * load. Delete removes a main file together with its backup, and Compare removes loaded items that
 * share a Name.
 */
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.FileManager;

/// <summary>
/// 存储基类
/// </summary>
/// <typeparam name="T"></typeparam>
public class FileManagerBase<T> : IFileManager<T>
    where T : IEqual<T>
{
    /// <summary>
    /// 保存目录数据文件后缀名
    /// </summary>
    public virtual string Suffix { get; set; } = "txt";
    /// <summary>
    /// 保存数据文件夹名称
    /// </summary>
    public string DirectoryPath { get; set; }

    /// <summary>
    /// Serializer used for every read and write of item files, also reachable by subclasses.
    /// </summary>
    protected IOutInStream<T> _stream;
    /// <summary>
    /// Keeps the file deletion in Delete and the export-plus-backup step in Save(T) from
    /// interleaving when several threads share one instance.
    /// </summary>
    private readonly object _lock = new();

    public FileManagerBase(IOutInStream<T> stream, string path)
    {
        _stream = stream;
        DirectoryPath = path;
    }

    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="t"></param>
    public virtual bool Delete(T t)
    {
        // A missing folder means there is nothing to delete, and this is reported as success.
        if (!Directory.Exists(DirectoryPath)) return true;

        var isDeleted = false;

        var directoryInfo = new DirectoryInfo(DirectoryPath);
        foreach (var fileInfo in directoryInfo.GetFiles())
        {
            // Stripping the extension turns Sample.txt into Sample for a Suffix of txt. A backup
            // named Sample.txt.bak becomes Sample.bak, so it never matches here and is removed
            // only together with its main file.
            if (fileInfo.Name.Replace($".{Suffix}", "") != t.Name)
                continue;

            lock (_lock)
            {
                //删除对应的主文件
                File.Delete(fileInfo.FullName);
                isDeleted = true;
                //删除对应的备份文件
                var backupFile = $"{fileInfo.FullName}.bak";
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }
            }
            //删除操作只会发生在一个匹配上面
            break;
        }

        // False when the folder exists but holds no main file for this Name.
        return isDeleted;
    }

    /// <summary>
    /// 拷贝到其他目录
    /// </summary>
    /// <param name="collection"></param>
    public virtual void Copy(List<T> collection, string path)
    {
        var directoryInfo = new DirectoryInfo(path);
        // Each item is exported to path/Name.Suffix with the same stream, and no backup is written
        // in the target folder.
        foreach (var resoce in collection)
            _stream.Export(resoce, $"{directoryInfo}//{resoce.Name}.{Suffix}");
    }

    /// <summary>
    /// 是否存在某个文件
    /// </summary>
    /// <param name="t"></param>
    /// <returns></returns>
    public virtual bool Exsit(T t)
    {
        if (!Directory.Exists(DirectoryPath))
            return false;

        var directoryInfo = new DirectoryInfo(DirectoryPath);
        foreach (var file in directoryInfo.GetFiles())
        {
            // The comparison is on the exact file name, so Name must match including letter case,
            // and a .bak copy never counts.
            var theFileName = $"{t.Name}.{Suffix}";
            if (file.Name == theFileName)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 加载文件列表
    /// 同时备份
    /// </summary>
    /// <returns></returns>
    private T LoadFile(FileInfo file)
    {
        // For a reference type T this stays null when the stream throws, and callers treat null as
        // a failed load.
        T t = default;
        // 将文件转化为对应的类
        try
        {
            t = _stream.Import(file);
        }
        catch (Exception)
        {
            // A damaged file is left in place; Import restores it from its .bak where there is one.
            return t;
        }

        //将文件拷贝到备份目录
        var backupFileFullname = $"{file.FullName}.bak";

        // The old backup is replaced so that, after each successful load, it mirrors the file that
        // just imported. An exception from this copy leaves the method.
        if (File.Exists(backupFileFullname)) File.Delete(backupFileFullname);

        File.Copy(file.FullName, backupFileFullname);
        // LoadBackupFile clears this Hidden flag again on a restored main file.
        File.SetAttributes(backupFileFullname, File.GetAttributes(backupFileFullname) | FileAttributes.Hidden);
        return t;
    }

    /// <summary>
    /// 加载备份文件列表
    /// 
    /// </summary>
    /// <returns></returns>
    private T LoadBackupFile(string backPath)
    {
        T t = default;
        try
        {
            // For C:\data\Sample.txt.bak this gives C:\data\Sample.txt, the main file the backup
            // belongs to.
            var newFileFullname = backPath.Replace(".bak", "");
            // The backup overwrites the main file, replacing a damaged one or recreating a missing
            // one, before it is imported.
            File.Copy(backPath, newFileFullname, true);
            // File.Copy carries the Hidden flag over from the backup, so it is removed from the
            // restored main file.
            File.SetAttributes(newFileFullname, File.GetAttributes(newFileFullname) & ~FileAttributes.Hidden);
            // 将文件转化为对应的类
            t = _stream.Import(new FileInfo(newFileFullname));
        }
        catch (Exception)
        {
        }
        // Any failure in copying or importing yields default, so the item is left out of the
        // result.
        return t;
    }

    /// <summary>
    /// 加载到内存中
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    private T InnerImport(FileInfo file)
    {
        T t = default;
        if (file.FullName.EndsWith(Suffix))
        {
            try
            {
                t = _stream.Import(file);
            }
            catch (Exception)
            {
                File.Delete(file.FullName);
            }
        }
        else if (file.FullName.EndsWith(".bak"))
        {
            try
            {
                var mainFile = file.FullName.Replace(".bak", "");
                t = _stream.Import(file);
                File.Delete(mainFile);
                File.Copy(file.FullName, mainFile);
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
            finally
            {
                File.Delete(file.FullName);
            }
        }

        return t;
    }

    /// <summary>
    /// 加载文件列表
    /// 同时备份
    /// </summary>
    /// <returns></returns>
    public virtual List<T> Import()
    {
        var collection = new List<T>();

        // A missing folder yields an empty list rather than an exception.
        if (!Directory.Exists(DirectoryPath)) return collection;

        var directoryInfo = new DirectoryInfo(DirectoryPath);
        // Only the top folder is searched, and the pattern matches main files only, so
        // Sample.txt.bak is not picked up here.
        var files = directoryInfo.GetFiles($"*.{Suffix}");
        for (var i = 0; i < files.Length; i++)
        {
            T t;
            try
            {
                // Errors from refreshing a backup are caught here, so one bad file does not stop
                // the rest from loading.
                t = LoadFile(files[i]);
            }
            catch (Exception)
            {
                continue;
            }
            if (t is not null)
            {
                // An item whose stored creation time was never set takes the file's creation time
                // instead.
                if (t.DateTimeCreated == DateTime.MinValue)
                    t.DateTimeCreated = files[i].CreationTime;
                collection.Add(t);
            }
        }

        var backups = directoryInfo.GetFiles("*.bak");
        for (var i = 0; i < backups.Length; i++)
        {
            // Sample.txt.bak becomes Sample. The backup is used only when no item with that Name
            // loaded from a main file, that is, when the main file is missing or failed to import.
            var name = backups[i].Name.Replace($".{Suffix}.bak", "");
            if (collection.Exists(f => f.Name == name))
                continue;

            var t = LoadBackupFile(backups[i].FullName);
            if (t is not null)
            {
                if (t.DateTimeCreated == DateTime.MinValue)
                    t.DateTimeCreated = backups[i].CreationTime;
                collection.Add(t);
            }
        }
        // Compare treats items with equal Name as duplicates, and Distinct keeps the first one, so
        // an item from a main file wins over a later one with the same Name.
        return collection.Distinct(new Compare<T>()).ToList();
    }

    /// <summary>
    /// 加载全部文件列表
    /// 同时备份
    /// </summary>
    /// <returns></returns>
    public virtual List<T> ImportAll()
    {
        var collection = new List<T>();

        if (!Directory.Exists(DirectoryPath)) return collection;

        var directoryInfo = new DirectoryInfo(DirectoryPath);
        // Unlike Import, main files are gathered from every subfolder, while the backups below are
        // read from the top folder only.
        var files = directoryInfo.GetFiles($"*.{Suffix}", SearchOption.AllDirectories);
        for (var i = 0; i < files.Length; i++)
        {
            // There is no try here, so an exception thrown while refreshing a backup reaches the
            // caller.
            var t = LoadFile(files[i]);
            if (t is not null)
            {
                if (t.DateTimeCreated == DateTime.MinValue)
                    t.DateTimeCreated = files[i].CreationTime;
                collection.Add(t);
            }
        }

        var backups = directoryInfo.GetFiles("*.bak");
        for (var i = 0; i < backups.Length; i++)
        {
            var name = backups[i].Name.Replace($".{Suffix}.bak", "");
            if (collection.Exists(f => f.Name == name))
                continue;

            var t = LoadBackupFile(backups[i].FullName);
            if (t is not null)
            {
                if (t.DateTimeCreated == DateTime.MinValue)
                    t.DateTimeCreated = backups[i].CreationTime;
                collection.Add(t);
            }
        }
        return collection.Distinct(new Compare<T>()).ToList();
    }

    /// <summary>
    /// 保存列表
    /// </summary>
    /// <param name="collection"></param>
    public virtual void Save(List<T> collection)
    {
        if (!Directory.Exists(DirectoryPath))
            Directory.CreateDirectory(DirectoryPath);

        // Unlike Save(T), this loop runs without taking _lock.
        foreach (var t in collection)
        {
            // The main file is written first because the backup below is copied from it.
            _stream.Export(t, $"{DirectoryPath}//{t.Name}.{Suffix}");

            var backupFilePath = $"{DirectoryPath}//{t.Name}.{Suffix}.bak";
            //因为有了老文件夹 备份文件夹已经有了,就不应该去刷新备份文件了，避免意外的修改源文件导致得不到回滚的问题
            if (!File.Exists(backupFilePath))
            {
                File.Copy($"{DirectoryPath}//{t.Name}.{Suffix}", backupFilePath);
                File.SetAttributes(backupFilePath, File.GetAttributes(backupFilePath) | FileAttributes.Hidden);
            }
        }
    }

    /// <summary>
    /// 保存一个
    /// </summary>
    /// <param name="t"></param>
    public virtual void Save(T t)
    {
        if (!Directory.Exists(DirectoryPath))
            Directory.CreateDirectory(DirectoryPath);
        // Holding the lock keeps the export, the backup check and the copy together, and keeps
        // Delete on the same instance from running in between.
        lock (_lock)
        {
            _stream.Export(t, $"{DirectoryPath}//{t.Name}.{Suffix}");
            var backupFilePath = $"{DirectoryPath}//{t.Name}.{Suffix}.bak";
            if (!File.Exists(backupFilePath))
            {
                File.Copy($"{DirectoryPath}//{t.Name}.{Suffix}", backupFilePath);
                File.SetAttributes(backupFilePath, File.GetAttributes(backupFilePath) | FileAttributes.Hidden);
            }
        }
    }

    /// <summary>
    /// 获取json格式文件管理者
    /// </summary>
    /// <returns></returns>
    public static FileManagerBase<T> CreateJsonAesManager(string path)
    {
        // Returns a plain file manager with no memory cache, using JsonIOStream for the file
        // content.
        FileManagerBase<T> manager;
        JsonIOStream<T> stream = new JsonIOStream<T>();
        manager = new FileManagerBase<T>(stream, path);

        return manager;
    }

    /// <summary>
    /// 下载模块专用存储管理器
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static MemoryFileManager<DownMoudle> CreateDownMoudleJsonAesManager(string path)
    {
        // Same wiring as CreateMemoryFileManager, but with DownMoudleJsonIOStream, and it serves
        // DownMoudle items whatever T is.
        MemoryFileManager<DownMoudle> manager;
        DownMoudleJsonIOStream stream = new DownMoudleJsonIOStream();
        manager = new MemoryFileManager<DownMoudle>(stream, path);
        return manager;
    }
    /// <summary>
    /// 上传通道默认存储方式
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static MemoryFileManager<UpMoudle> CreateUpMoudleXmlManager(string path)
    {
        // Pairs the cached manager with UpMoudleXmalIOStream for UpMoudle items.
        MemoryFileManager<UpMoudle> manager;
        UpMoudleXmalIOStream stream = new UpMoudleXmalIOStream();
        manager = new MemoryFileManager<UpMoudle>(stream, path);
        return manager;
    }

    /// <summary>
    /// 获取内存管理的文件
    /// </summary>
    /// <returns></returns>
    public static MemoryFileManager<T> CreateMemoryFileManager(string path)
    {
        // Wraps a JsonIOStream in the cached manager, whose constructor also starts its background
        // save loop.
        MemoryFileManager<T> manager;
        JsonIOStream<T> stream = new JsonIOStream<T>();
        manager = new MemoryFileManager<T>(stream, path);
        return manager;
    }

    public bool Exsit(Func<T, bool> condition)
    {
        if (!Directory.Exists(DirectoryPath))
            return false;

        var directoryInfo = new DirectoryInfo(DirectoryPath);
        // Every file in the folder, backups included, is imported and tested in turn, stopping at
        // the first match. An import error is not caught and reaches the caller.
        foreach (var file in directoryInfo.GetFiles())
        {
            var obj = _stream.Import(file);
            if (condition.Invoke(obj))
                return true;
        }
        return false;
    }

    public virtual List<T> Search(Predicate<T> condition)
    {
        // Each search reloads from disk through Import, which also refreshes backups, and then
        // filters the result.
        return Import().Where(s => condition.Invoke(s)).ToList();
    }

    public void Clear()
    {
        // Deletes every file in the folder, backups included, and leaves subfolders in place. A
        // missing folder makes GetFiles throw.
        var directoryInfo = new DirectoryInfo(DirectoryPath);

        foreach (var file in directoryInfo.GetFiles())
        {
            File.Delete(file.FullName);
        }
    }
}

/// <summary>
/// Treats two items as equal when their Name values match, and is null-safe on both sides.
/// </summary>
internal class Compare<T> : IEqualityComparer<T> where T : IEqual<T>
{
    public bool Equals(T x, T y)
    {
        return x?.Name == y?.Name;
    }

    public int GetHashCode(T obj)
    {
        // base.GetHashCode() is the comparer instance's own hash, so every item gets the same
        // value and Distinct decides duplicates through Equals on Name alone.
        return base.GetHashCode();
    }
}
