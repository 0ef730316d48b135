/*
 * Serializes objects to JSON with LitJson and writes them to disk, optionally through
 * Crypto.Encrypt, then reads them back by the reverse route; it also converts between JSON strings
 * and objects in memory. Parse errors are logged and turned into default values rather than
 * thrown.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;

//将数据文件解析保存到磁盘
public class JsonDb
{
    public static void Write(string path, object data, bool encrypt)
    {
        string str = JsonMapper.ToJson(data);

        // File.CreateText replaces any existing file at path.
        using (StreamWriter sw = File.CreateText(path))
        {
            if (encrypt)
            {
                sw.Write(Crypto.Encrypt(str));
            }
            else
            {
                sw.Write(str);
            }
        }

        Debug.Log("Saved to: " + path);
    }

    public static T Read<T>(string path, bool decrypt)
    {
        if (File.Exists(path))
        {
            string str = string.Empty;

            using (StreamReader sr = File.OpenText(path))
            {
                str = sr.ReadToEnd();
            }

            // A missing or empty file skips parsing and falls through to default(T), which is null
            // for reference types.
            if (!string.IsNullOrEmpty(str))
            {
                if (decrypt)
                {
                    str = Crypto.Decrypt(str);
                }

                try
                {
                    return JsonMapper.ToObject<T>(str);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        return default(T);
    }

    public static T Parse<T>(string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            try
            {
                return JsonMapper.ToObject<T>(str);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        return default(T);
    }

    /// <summary>
    /// Returns null both for null data and when serialization throws.
    /// </summary>
    public static string Parse(object data)
    {
        if (data != null)
        {
            try
            {
                return JsonMapper.ToJson(data);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        return null;
    }
}
