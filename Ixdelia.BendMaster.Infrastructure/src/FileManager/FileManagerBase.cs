/*
 * Persists items of T as one file each, named "{Name}.{Suffix}" inside DirectoryPath, with reading
 * and writing done by the injected IOutInStream. Every main file can have a hidden sibling
 * "{Name}.{Suffix}.bak" that holds the last readable version. Save creates that backup when none
 * exists, and a successful load refreshes it. Import reads the main files first, then rebuilds
 * from backups any item whose main file could not be loaded or is gone. _lock serializes deletion
 * and single-item saves within one instance, and the static factories pair a JsonIOStream or other
 * stream with this class or with MemoryFileManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NLog;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.BendMaster.Infrastructure.Models;
using Ixdelia.E300T.Safe;
using Ixdelia.BendMaster.UI;

namespace Ixdelia.BendMaster.Infrastructure.FileManager
{
    // 文件管理器
    public class FileManagerBase<T> : IFileManager<T> where T : IEqual<T>
    {
        /// <summary>
        /// Does all serialization, so the stream decides the file format while this class only
        /// decides names and locations.
        /// </summary>
        protected IOutInStream<T> _stream;
        /// <summary>
        /// Extension without the dot; it is used both to build file names and as the search pattern
        /// "*.{Suffix}".
        /// </summary>
        public virtual string Suffix { get; set; } = "txt";
        public string DirectoryPath { get; set; }
        private readonly object _lock = new();

        public FileManagerBase(IOutInStream<T> stream, string path)
        {
            _stream = stream;
            DirectoryPath = path;
        }

        /// <summary>
        /// Returns true when the directory does not exist, because there is nothing to remove.
        /// Otherwise it returns true only if a matching file was found.
        /// </summary>
        public virtual bool Delete(T t)
        {
            if (!Directory.Exists(DirectoryPath)) return true;
            bool res = false;
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files)
            {
                // Matches by stripping ".{Suffix}" from the file name, so "p1.txt" matches an item
                // named "p1". It stops at the first match.
                if (file.Name.Replace("." + Suffix, "") == t.Name)
                {
                    lock (_lock)
                    {
                        File.Delete(file.FullName);
                        // The backup is removed as well, so a later Import cannot restore the
                        // deleted item from it.
                        string backPath = file.FullName + ".bak";
                        if (File.Exists(backPath))
                        {
                            File.Delete(backPath);
                        }
                    }
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes each item to the target directory without creating backups.
        /// </summary>
        public virtual void Copy(List<T> collection, string path)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            foreach (var item in collection)
            {
                _stream.Export(item, directoryInfo + "//" + $"{item.Name}.{Suffix}");
            }
        }

        public virtual bool Exsit(T t)
        {
            if (!Directory.Exists(DirectoryPath)) return false;
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files)
            {
                // Requires an exact name match. For example, Name "p1" with Suffix "txt" looks for
                // "p1.txt".
                string fileName = $"{t.Name}.{Suffix}";
                if (file.Name == fileName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads one main file and, on success, replaces its backup with a fresh hidden copy of the
        /// bytes just read, so the backup always holds a version known to parse.
        /// </summary>
        private T? LoadFile(FileInfo file)
        {
            T? sample;
            try
            {
                sample = _stream.Import(file);
            }
            catch (Exception)
            {
                //leave the bak file for recovery
                return default;
            }
            string backPath = file.FullName + ".bak";
            if (File.Exists(backPath))
            {
                File.Delete(backPath);
            }

            File.Copy(file.FullName, backPath);
            // Hidden is set on the copy so the backup does not clutter directory listings.
            File.SetAttributes(backPath, File.GetAttributes(backPath) | FileAttributes.Hidden);            

            return sample;
        }

        /// <summary>
        /// Restores a main file from its backup by overwriting the main path, then parses the
        /// restored file. Any failure yields default, and the item is skipped.
        /// </summary>
        private T? LoadBackupFile(string backPath)
        {
            T? sample = default(T);
            try
            {
                string path = backPath.Replace(".bak", "");
                File.Copy(backPath, path, true);
                // The copy inherits the Hidden attribute from the backup, so it is cleared to make
                // the restored main file visible again.
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.Hidden);
                sample = _stream.Import(new FileInfo(path));
            }
            catch (Exception)
            {
                //ignore this file
            }
            return sample;
        }

        private T? InnerImport(FileInfo file)
        {
            T? result = default;
            //check if the file is the bak file
            if (file.FullName.EndsWith(Suffix))
            {
                try
                {
                    result = _stream.Import(file);
                }
                catch (Exception)
                {
                    File.Delete(file.FullName);
                }
            }
            else if (file.FullName.EndsWith(".bak"))
            {
                // load the earilier version of file using bak file
                try
                {
                    string path = file.FullName.Replace(".bak", "");
                    result = _stream.Import(file);
                    //if parse success, then copy restore to the source file
                    File.Delete(path);
                    File.Copy(file.FullName, path);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    //ignore this file
                    
                }
                finally
                {                   
                    File.Delete(file.FullName);                    
                }
            }
            return result;
        }

        /// <summary>
        /// Loads with two passes: first the main files, then backups for names still missing. The
        /// result is deduplicated by Name.
        /// </summary>
        public virtual List<T> Import()
        {
            List<T> result = new List<T>();
            if (!Directory.Exists(DirectoryPath)) return result;
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles($"*.{Suffix}");
            foreach (var item in files)
            {
                T? sample = LoadFile(item);
                if (sample is not null)
                {
                    // DateTimeCreated left unset (MinValue) is filled from the file's creation
                    // time.
                    if(sample.DateTimeCreated == DateTime.MinValue)
                    {
                        sample.DateTimeCreated = item.CreationTime;
                    }
                    result.Add(sample);
                }
            }

            FileInfo[] files2 = directory.GetFiles($"*.bak");
            foreach (var item in files2)
            {
                // Derives the item name from the backup file name. For example, "p1.txt.bak"
                // becomes "p1", which is then compared with the Name of items already loaded.
                string fileName = item.Name.Replace($".{Suffix}.bak", "");
                if (!result.Exists(f => f.Name == fileName))
                {
                    T? sample = LoadBackupFile(item.FullName);
                    if (sample is not null)
                    {
                        if (sample.DateTimeCreated == DateTime.MinValue)
                        {
                            sample.DateTimeCreated = item.CreationTime;
                        }
                        result.Add(sample);
                    }
                }
            }
            // Distinct keeps the first item for each Name, so an item loaded from a main file wins
            // over one restored from a backup.
            return result.Distinct(new Compare<T>()).ToList();
        }

        /// <summary>
        /// Same as Import, but main files are found in all subdirectories, while backups are
        /// searched only in DirectoryPath itself.
        /// </summary>
        public virtual List<T> ImportAll()
        {
            List<T> result = new List<T>();
            if (!Directory.Exists(DirectoryPath)) return result;
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles($"*.{Suffix}", SearchOption.AllDirectories);
            foreach (var item in files)
            {
                T? sample = LoadFile(item);
                if (sample is not null)
                {
                    if (sample.DateTimeCreated == DateTime.MinValue)
                    {
                        sample.DateTimeCreated = item.CreationTime;
                    }
                    result.Add(sample);
                }             
            }

            FileInfo[] files2 = directory.GetFiles($"*.bak");
            foreach (var item in files2)
            {
                string fileName = item.Name.Replace($".{Suffix}.bak", "");
                if (!result.Exists(f => f.Name == fileName))
                {
                    T? sample = LoadBackupFile(item.FullName);
                    if (sample is not null)
                    {
                        if (sample.DateTimeCreated == DateTime.MinValue)
                        {
                            sample.DateTimeCreated = item.CreationTime;
                        }
                        result.Add(sample);
                    }
                }
            }
            return result.Distinct(new Compare<T>()).ToList();
        }

        /// <summary>
        /// Writes every item without taking _lock. An existing backup is left unchanged here and is
        /// refreshed only when LoadFile next reads the file.
        /// </summary>
        public virtual void Save(List<T> collection)
        {
            if (!Directory.Exists(DirectoryPath)) Directory.CreateDirectory(DirectoryPath);
            foreach (var item in collection)
            {
                _stream.Export(item, DirectoryPath + "//" + $"{item.Name}.{Suffix}");
                string backPath = DirectoryPath + "//" + $"{item.Name}.{Suffix}.bak";
                if (!File.Exists(backPath))
                {
                    File.Copy(DirectoryPath + "//" + $"{item.Name}.{Suffix}", backPath);
                    File.SetAttributes(backPath, File.GetAttributes(backPath) | FileAttributes.Hidden);
                }
            }
        }

        /// <summary>
        /// Holding _lock covers the export and the backup check, so two concurrent saves on this
        /// instance cannot both try to create the same backup.
        /// </summary>
        public virtual void Save(T t)
        {
            if (!Directory.Exists(DirectoryPath)) Directory.CreateDirectory(DirectoryPath);

            lock (_lock)
            {
                _stream.Export(t, DirectoryPath + "//" + $"{t.Name}.{Suffix}");
                string backPath = DirectoryPath + "//" + $"{t.Name}.{Suffix}.bak";
                if (!File.Exists(backPath))
                {
                    File.Copy(DirectoryPath + "//" + $"{t.Name}.{Suffix}", backPath);
                    File.SetAttributes(backPath, File.GetAttributes(backPath) | FileAttributes.Hidden);
                }
            }
        }

        /// <summary>
        /// Builds a plain file manager whose files go through JsonIOStream.
        /// </summary>
        public static FileManagerBase<T> CreateJsonAesManager(string path)
        {            
            return new(new JsonIOStream<T>(), path);
        }

        public static MemoryFileManager<DownMoudle> CreateDownMoudleJsonAesManager(string path)
        {
            return new(new DownMoudleJsonIOStream(), path);
        }

        public static MemoryFileManager<UpMoudle>  CreateUpMoudleXmlManager(string path)
        {
            return new(new UpMoudleXmalIOStream(), path);
        }

        /// <summary>
        /// Each MemoryFileManager created here starts its background save task in its constructor.
        /// </summary>
        public static MemoryFileManager<T> CreateMemoryFileManager(string path)
        {
            return new(new JsonIOStream<T>(), path);
        }

        /// <summary>
        /// Parses every file in the directory, backups included, until the condition holds. An
        /// exception thrown by the stream propagates to the caller.
        /// </summary>
        public bool Exsit(Func<T, bool> condition)
        {
            if (!Directory.Exists(DirectoryPath)) return false;
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles();
            foreach (var item in files)
            {
                T t = _stream.Import(item);
                if (condition(t)) return true;
            }
            return false;
        }

        /// <summary>
        /// Rereads the whole directory through Import on every call and does not cache the result.
        /// </summary>
        public virtual List<T> Search(Predicate<T> condition)
        {
            return Import().Where(s => condition(s)).ToList();
        }

        /// <summary>
        /// Deletes every file, backups included. GetFiles throws if DirectoryPath does not exist.
        /// </summary>
        public void Clear()
        {
            DirectoryInfo directory = new DirectoryInfo(DirectoryPath);
            FileInfo[] files = directory.GetFiles();
            foreach (var file in files)
            {
                File.Delete(file.FullName);
            }
        }
    }
    // 支持比较器的过滤
    internal class Compare<T> : IEqualityComparer<T> where T : IEqual<T>
    {
        /// <summary>
        /// Items are equal when their Names are equal, which is the rule Import uses to
        /// deduplicate.
        /// </summary>
        public bool Equals(T? x, T? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.Name == y.Name;
        }
        public int GetHashCode(T obj)
        {
            // A null Name hashes to 0, and equal Names give equal hashes, so hashing stays
            // consistent with Equals.
            if (obj.Name is null) return 0;
            return obj.Name.GetHashCode();
        }
    }
}
