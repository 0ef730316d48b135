/*
 * The encoding of the save files that JsonDb and TxtDb write with encrypt set: AES (CBC, PKCS7)
 * with the app's fixed key and IV over the UTF-8 text, written as Base64. Decrypt reverses it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class Crypto
{
    private static readonly byte[] key = Encoding.UTF8.GetBytes("SoltaRenHeroBattleSaveKey2016#AR");
    private static readonly byte[] iv = Encoding.UTF8.GetBytes("SoltaRenSaveIV16");

    public static string Encrypt(string data)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        using (Aes aes = Aes.Create())
        using (ICryptoTransform t = aes.CreateEncryptor(key, iv))
        {
            return Convert.ToBase64String(t.TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    public static string Decrypt(string data)
    {
        byte[] bytes = Convert.FromBase64String(data);
        using (Aes aes = Aes.Create())
        using (ICryptoTransform t = aes.CreateDecryptor(key, iv))
        {
            return Encoding.UTF8.GetString(t.TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }
}
