/*
 * Keeps an in-memory list of Parameter objects loaded from a JSON store, with a hidden ".bak" copy
 * beside the main store. Import reads the list once. After each successful read it refreshes the
 * backup, and when the main store is missing or unreadable it restores from the backup. GetByKey
 * looks entries up by trimmed key and reloads from disk on a miss. AddRange, Clear and Save edit
 * the list and write it back.
 */
using Ixdelia.BendMaster.Infrastructure.FileManager;
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class ParameterManager
    {
        private readonly object _lock = new object();
        private readonly IOutInStream<List<Parameter>> _stream;
        private readonly string _path;
        private List<Parameter> _innerList = new List<Parameter>();

        public ParameterManager(IOutInStream<List<Parameter>> stream, string path)
        {
            _stream = stream;
            _path = path;
        }

        public void Import()
        {
            // Once the list holds items, later calls return at once without taking the lock, so a
            // loaded list is not re-read here. Clear makes a reload possible again.
            if (_innerList.Count != 0)
            {
                return;
            }

            lock (_lock)
            {
                try
                {
                    // A missing main store means the backup, if any, becomes the source.
                    if (!File.Exists(_path))
                    {
                        LoadBackupFile();
                        return;
                    }

                    _innerList = _stream.Import(new FileInfo(_path));
                    // The backup is rewritten only after the main store parsed, so it always
                    // mirrors the last contents that read successfully.
                    var filePath = _path + ".bak";
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    File.Copy(_path, filePath);
                    // The Hidden attribute is added on top of whatever attributes the copy already
                    // has.
                    File.SetAttributes(filePath, File.GetAttributes(filePath) | FileAttributes.Hidden);
                }
                catch (Exception)
                {
                    // Any failure, while reading or while refreshing the backup, falls back to the
                    // backup; the list keeps its earlier contents if that also fails.
                    LoadBackupFile();
                }
            }
        }

        /// <summary>
        /// Replaces the main store with the backup copy and reads it. File.Delete does not throw
        /// when the target is absent. Errors are swallowed, so a failed restore leaves the list as
        /// it was.
        /// </summary>
        private void LoadBackupFile()
        {
            try
            {
                if (!File.Exists(_path + ".bak"))
                {
                    return;
                }
                File.Delete(_path);
                File.Copy(_path + ".bak", _path);
                // The copy inherits the backup's Hidden attribute, so this clears it on the
                // restored main store.
                File.SetAttributes(_path, File.GetAttributes(_path) & ~FileAttributes.Hidden);
                _innerList = _stream.Import(new FileInfo(_path));
            }
            catch (Exception)
            {
            }
        }

        public Parameter? GetByKey(ParameterCommand command)
        {
            return GetByKey(command.ToString());
        }
        public Parameter? GetByKey(string key)
        {
            // Both sides are trimmed, so a key of " Speed " matches an entry stored as "Speed".
            // Entries with a null ParameterKey never match, and a null key throws.
            if(_innerList.Exists(s => s.ParameterKey?.Trim() == key.Trim()))
            {
                return _innerList.First(s => s.ParameterKey?.Trim() == key.Trim());
            }
            else
            {
                // A miss reloads the whole list from disk, replacing the in-memory list and
                // discarding anything added since the last Save.
                _innerList = _stream.Import(new FileInfo(_path));
                if(!_innerList.Exists(s=>s.ParameterKey?.Trim() == key.Trim()))
                {
                    return null;
                }
                else return _innerList.First(s => s.ParameterKey?.Trim() == key.Trim());
            }           
        }

        /// <summary>
        /// 按条件查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public List<Parameter> Get(Func<Parameter, bool> condition)
        {
            // Returns a new list, but its items are the same Parameter objects held by the
            // manager, so edits to them show up in the manager and reach disk on the next Save.
            return _innerList.Where(condition).ToList();
        }

        public static ParameterManager CreateJsonAESParameterManager(string path)
        {
            if (!File.Exists(path))
            {
                // Creates an empty store when none exists so Import has a path to read.
                var fs = File.Create(path);
                fs.Flush(true);
                fs.Close();//一定要关闭，否则无法读写
            }
            var stream = new JsonIOStream<List<Parameter>>();
            return new ParameterManager(stream, path);
        }

        public void AddRange(List<Parameter> parameters)
        {
            parameters.ForEach(s =>
            {
                // Each entry is stored as a clone, so later changes to the caller's objects are
                // not reflected. Duplicate keys are kept, and GetByKey returns the first.
                _innerList.Add((Parameter)s.Clone());
            });
        }

        public void Save()
        {
            // Writes the full list to the main path outside the lock; the ".bak" copy is only
            // refreshed by the next successful Import.
            _stream.Export(_innerList, _path);
        }

        public void Clear()
        {
            // Empties the list, which is the only way to let Import read the store again.
            _innerList.Clear();
        }
    }
}
