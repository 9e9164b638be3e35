/*
 * Encrypts and decrypts whole byte arrays with AES, turning a string into the key; AesFileHelper
 * calls these two methods to store and load encrypted files.
 */
namespace Ixdelia.E300T.Safe;

using System;
using System.Security.Cryptography;
using System.Text;

public static class AES
{
    public static byte[] Encrypt(byte[] array, string key)
    {
        // The key string's UTF-8 bytes fill the front of a 32-byte buffer, so a 10-byte key leaves
        // 22 zero bytes and anything past 32 bytes is dropped.
        byte[] keyArray=new byte[32]; // 256 bit
        byte[] array2=Encoding.UTF8.GetBytes(key);
        Array.Copy(array2, keyArray, Math.Min(array2.Length, keyArray.Length));

        using var aes=Aes.Create();
        aes.Key=keyArray;
        aes.Mode=CipherMode.ECB;
        aes.Padding=PaddingMode.PKCS7;

        var transform=aes.CreateEncryptor();
        // PKCS7 pads the output up to the next multiple of 16 bytes, so 20 input bytes give 32 and
        // exactly 16 also give 32.
        return transform.TransformFinalBlock(array, 0, array.Length);
    }

    public static byte[] Decrypt(byte[] array, string key)
    {
        byte[] keyArray = new byte[32];
        byte[] array2=Encoding.UTF8.GetBytes(key);
        Array.Copy(array2, keyArray, Math.Min(array2.Length, keyArray.Length));
        using var aes=Aes.Create();
        aes.Key=keyArray;
        aes.Mode=CipherMode.ECB;
        aes.Padding=PaddingMode.PKCS7;
        var transform=aes.CreateDecryptor();
        // Needs the same key string as Encrypt; a wrong key or damaged data usually fails the
        // padding check and throws.
        return transform.TransformFinalBlock(array, 0, array.Length);
    }
}
