/*
 * Turns an item into JSON and back, with TypeNameHandling.All on both sides so the type names
 * stored in the text let derived types come back as themselves. Export passes the text to
 * AesFileHelper.Write with SystemSetting.SafeKey and FileMode.Create, and Import reads it back
 * through AesFileHelper.ReadString with the same key.
 */
using System.IO;

using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Safe;

namespace Ixdelia.E300T.Infrastructure.FileManager;
public class JsonIOStream<T> : IOutInStream<T>
{
    /// <summary>
    /// 将对象序列化为文件
    /// </summary>
    /// <param name="value">要写入的对象</param>
    /// <param name="path">写入的路径</param>
    public void Export(T value, string path)
    {
        var setting = new Newtonsoft.Json.JsonSerializerSettings();
        setting.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All;

        var serializeObject = Newtonsoft.Json.JsonConvert.SerializeObject(value, setting);
        AesFileHelper.Write(serializeObject, path, SystemSetting.SafeKey, FileMode.Create);
    }

    public T Import(FileInfo path)
    {
        var setting = new Newtonsoft.Json.JsonSerializerSettings();
        setting.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All;

        var json = AesFileHelper.ReadString(path.FullName, SystemSetting.SafeKey);
        setting.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
        setting.MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore;

        // Null values and JSON members that T lacks are skipped during deserialization.
        var t = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json.Trim(), setting);
        return t;
    }
}
