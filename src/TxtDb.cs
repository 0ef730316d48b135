/*
 * Saves and loads a string as a text file, optionally passing it through Crypto.Encrypt on write
 * and Crypto.Decrypt on read.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

//将数据保存到文件
public class TxtDb
{
    /// <summary>
    /// Replaces the whole file; nothing is appended.
    /// </summary>
    public static void Write(string path, string data, bool encrypt)
    {
        using (StreamWriter sw = File.CreateText(path))
        {
            if (encrypt)
            {
                sw.Write(Crypto.Encrypt(data));
            }
            else
            {
                sw.Write(data);
            }
        }
    }

    public static string Read(string path, bool decrypt)
    {
        if (File.Exists(path))
        {
            string str = string.Empty;

            using (StreamReader sr = File.OpenText(path))
            {
                str = sr.ReadToEnd();
            }

            // Returns null for both a missing and an empty file, so callers cannot tell the two
            // apart.
            if (!string.IsNullOrEmpty(str))
            {
                if (decrypt)
                {
                    return Crypto.Decrypt(str);
                }
                else
                {
                    return str;
                }
            }
        }

        return null;
    }
}
