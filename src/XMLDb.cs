/*
 * Writes and reads an object of type T as XML with XmlSerializer, logging any exception instead of
 * throwing and closing the stream in finally.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

//将数据保存到XML
public class XMLDb
{
    public static void Write<T>(string path, T data)
    {
        FileStream str = null;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // FileMode.Create truncates an existing file before writing.
            str = new FileStream(path, FileMode.Create, FileAccess.Write);
            serializer.Serialize(str, data);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
        finally
        {
            if (str != null)
            {
                str.Close();
            }
        }
    }

    public static T Read<T>(string path)
    {
        FileStream str = null;

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            str = new FileStream(path, FileMode.Open, FileAccess.Read);
            // Any failure, including a missing file or XML that does not match T, is logged and
            // yields default(T).
            return (T)serializer.Deserialize(str);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
        finally
        {
            if (str != null)
            {
                str.Close();
            }
        }

        return default(T);
    }
}
