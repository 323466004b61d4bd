using System;
using System.IO;
using System.Security.Cryptography;

public static partial class Program
{
    public static byte[] readFromFile(string path)
    {
        return File.ReadAllBytes(path);
    }

    public static void writeToFile(string path, byte[] data)
    {
        File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// A fresh AES key and IV, with the framework's default key size.
    /// </summary>
    public static Tuple<byte[], byte[]> generateKeyAndIV()
    {
        using (Aes aes = Aes.Create())
        {
            return Tuple.Create(aes.Key, aes.IV);
        }
    }

    /// <summary>
    /// AES with the framework's defaults: CBC mode and PKCS7 padding.
    /// </summary>
    public static byte[] encryptData(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.EncryptCbc(data, iv);
        }
    }

    public static byte[] decryptData(byte[] data, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.DecryptCbc(data, iv);
        }
    }
}
