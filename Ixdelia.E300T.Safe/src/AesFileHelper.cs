/*
 * Encrypts bytes or text with AES and writes them to a file, and reads such a file back and
 * decrypts it. Text is turned into bytes and back with SystemSetting.DefaultEnconding. Writes are
 * serialized through one static lock, but reads do not take it. The same key string must be given
 * for reading as was used for writing.
 */
namespace Ixdelia.E300T.Safe;

using System;
using System.IO;
using System.Linq;

public class AesFileHelper
{
    private static readonly object Lock=new();
    //没有文件会生成新文件
    public static void Write(byte[] data,string filePath,string key,FileMode mode=FileMode.OpenOrCreate)
    {
        lock (Lock)
        {
            using var fs=new FileStream(filePath, mode);
             var  md =AES.Encrypt(data,key);
                fs.Write(md, 0, md.Length);
                // Cutting the file at the current position removes leftover bytes from an older,
                // longer file opened with OpenOrCreate, which would otherwise be decrypted along
                // with the new data.
                fs.SetLength(fs.Position);
                fs.Flush(true);
        } 
    }
    public static void Write(string data,string filePath,string key,FileMode mode = FileMode.OpenOrCreate)
    {
        var des = SystemSetting.DefaultEnconding.GetBytes(data);
        Write(des,filePath,key,mode);
    }

    public static byte[] ReadByte(string filePath,string key)
    {
        if (!File.Exists(filePath))
            throw new ArgumentException($"filePath {filePath} is not exist!");
        using var fs=new FileStream(filePath, FileMode.Open);
        var  buff=new byte[10000000]; //10m
        var count=fs.Read(buff, 0, 10000000);
        try
        {
            // Only the count bytes returned by the single Read call are decrypted, not the whole
            // buffer.
            var source=buff.Take(count).ToArray();
            return AES.Decrypt(source,key );
        }
        catch (Exception ex)
        {
            fs.Dispose();
            // Any decryption failure comes back as a plain Exception whose message has the inner
            // message appended.
            throw new Exception("File is corrupt or given key is invalid." + ex.Message);
        }
    }

    public static string ReadString(string filePath,string key) 
    {
        if (!File.Exists(filePath))
            throw new ArgumentException($"file Path {filePath} is not exist!");
        // ReadByte checks the file's existence again before opening it.
        return SystemSetting.DefaultEnconding.GetString(ReadByte(filePath,key));
    }
}
