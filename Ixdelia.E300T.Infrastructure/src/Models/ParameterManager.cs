/*
 * Keeps an in-memory list of Parameter objects loaded from one file through an IOutInStream, with
 * a hidden .bak copy beside it for recovery. Import loads once, refreshing the backup after a
 * successful read or restoring from it when the file is missing or unreadable. GetByKey looks up
 * by trimmed key and rereads the file on a miss, and Save writes the whole list back.
 * CreateJsonAESParameterManager makes sure the file exists and wires in a JSON stream.
 */
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.UI.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixdelia.E300T.Infrastructure.Models
{
    /// <summary>
    /// 参数的集合
    /// </summary>
    public class ParameterManager
    {
        private List<Parameter> _innerList = new List<Parameter>();

        private readonly IOutInStream<List<Parameter>> _stream;
        private readonly string _path;
        /// <summary>
        /// Only Import takes this lock; the other members run without it.
        /// </summary>
        private readonly object _lock = new();

        public ParameterManager(IOutInStream<List<Parameter>> stream, string path)
        {
            _stream = stream;
            _path = path;
        }

        public void Import()
        {
            // Once anything is loaded, Import does nothing, so rereading the file needs Clear
            // first.
            if (_innerList.Count != 0) return;

            lock (_lock)
            {
                try
                {
                    if (!File.Exists(_path))
                    {
                        LoadBackupFile();
                        return;
                    }
                    // If parsing throws, control jumps to the outer catch and the backup is
                    // restored over the main file.
                    _innerList = _stream.Import(new FileInfo(_path));

                    try
                    {
                        // The backup is rewritten only after the main file parsed, so it holds a
                        // copy that was read successfully.
                        string bakPath = _path + ".bak";
                        if (File.Exists(bakPath)) File.Delete(bakPath);
                        File.Copy(_path, bakPath);
                        File.SetAttributes(bakPath, File.GetAttributes(bakPath) | FileAttributes.Hidden);
                    }
                    catch (Exception)
                    {
                        // The main file has already parsed; a failed backup refresh must not trigger
                        // the fallback, which would replace the good main file.
                    }
                }
                catch (Exception ex)
                {
                    LoadBackupFile();
                }
            }
        }

        /// <summary>
        /// 由于参数文件无法解析或不存在，则从备份文件恢复
        /// </summary>
        private void LoadBackupFile()
        {
            try
            {
                // Deleting first lets Copy succeed, because File.Copy without overwrite throws
                // when the target exists. The main file is kept when there is no backup to restore.
                if (File.Exists(_path + ".bak")) File.Delete(_path);
                File.Copy(_path + ".bak", _path);
                // The copied file keeps the backup's Hidden flag, so the flag is cleared to leave
                // the main file visible.
                File.SetAttributes(_path, File.GetAttributes(_path) & (~FileAttributes.Hidden));
                _innerList = _stream.Import(new FileInfo(_path));
            }
            catch (Exception ex)
            {

            }
        }

        public Parameter GetByKey(ParameterCommand command)
        {
            // The enum member's name is the key text, e.g. ParameterCommand.EModule looks up
            // "EModule".
            return GetByKey(command.ToString());
        }

        public Parameter GetByKey(string key)
        {
            // Both sides are trimmed, so a stored key " EModule " matches "EModule"; parameters
            // with a null key never match.
            if (_innerList.Exists(s => s.ParameterKey?.Trim() == key.Trim()))
            {
                return _innerList.First(s => s.ParameterKey?.Trim() == key.Trim());
            }
            else
            {
                // On a miss the whole list is replaced by the file's contents, so in-memory
                // changes not yet saved are lost. The lookup then runs again and returns null if
                // the key is still absent.
                _innerList = _stream.Import(new FileInfo(_path));
                return _innerList.Exists(s => s.ParameterKey?.Trim() == key.Trim()) ? _innerList.First(s => s.ParameterKey?.Trim() == key.Trim()) : null;
            }
        }

        public List<Parameter> Get(Func<Parameter, bool> condition)
        {
            // Returns a new list holding the same Parameter instances, so edits to the items reach
            // this manager.
            return _innerList.Where(condition).ToList();
        }

        public static ParameterManager CreateJsonAESParameterManager(string path)
        {

            if (!File.Exists(path))
            {
                // The handle is flushed and closed at once so that later reads and copies can open
                // the empty file.
                FileStream fileCreated = File.Create(path);
                fileCreated.Flush(true);
                fileCreated.Close();
            }
            IOutInStream<List<Parameter>> stream = new JsonIOStream<List<Parameter>>();
            return new ParameterManager(stream,path);
        }

        public void AddRange(List<Parameter> parameters)
        {
            // Appends clones, so the caller's objects stay separate. Duplicate keys are kept, and
            // GetByKey then returns the first one.
            parameters.ForEach(s => _innerList.Add(s.Clone() as Parameter));
        }

        public void Save()
        {
            // Writes the full list to the main file only; the .bak copy is refreshed by Import.
            _stream.Export(_innerList, _path);
        }

        public void Clear()
        {
            // Empties memory only; the file is unchanged until Save, and the next Import reloads
            // because the count is zero.
            _innerList.Clear();
        }
    }
}
