/*
 * Serializes a T to JSON with $type metadata and writes it through AesFileHelper with
 * SystemSetting.SafeKey. Reading reverses these steps: it reads the string with the same key and
 * deserializes it, ignoring unknown members.
 */
using Ixdelia.BendMaster.Infrastructure.Interfaces;
using Ixdelia.E300T.Safe;
using Newtonsoft.Json;
using System;
using System.IO;

namespace Ixdelia.BendMaster.Infrastructure.FileManager
{
    // Json aes文件流操作
    public class JsonIOStream<T> : IOutInStream<T>
    {
        public void Export(T value, string path)
        {
            var set = new JsonSerializerSettings();
            // TypeNameHandling.Objects records concrete types, so derived objects come back as
            // their own types on Import.
            set.TypeNameHandling = TypeNameHandling.Objects;

            AesFileHelper.Write(JsonConvert.SerializeObject(value, set), path, SystemSetting.SafeKey, FileMode.Create);
        }

        public T? Import(FileInfo path)
        {
            var set = new JsonSerializerSettings();
            set.TypeNameHandling = TypeNameHandling.Objects;
            string jsonStr = AesFileHelper.ReadString(path.FullName, SystemSetting.SafeKey);
            set.NullValueHandling = NullValueHandling.Ignore;
            set.MissingMemberHandling = MissingMemberHandling.Ignore;
            // The string is trimmed before parsing, so surrounding whitespace left in the decoded
            // text does not break deserialization.
            T? val = JsonConvert.DeserializeObject<T>(jsonStr.Trim(), set);
            return val;
        }                            
    }
}
