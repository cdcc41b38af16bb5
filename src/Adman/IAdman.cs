/*
 * Static helpers shared by the ad code. They read ints and bools from JSON fields and XML
 * attributes, MD5-hash strings to hex, convert between float arrays and bytes, find the directory
 * of the running assembly, and load images into textures. GetXmlInt logs parse errors and returns
 * -1. GetJsonInt and GetBool let their parse exceptions propagate.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using UnityEngine.UI;
using System.IO;

namespace Adman {
public class IAdman
{
    public static string AssemblyDirectory
    {
        get
        {
            // CodeBase is a file URI; UriBuilder extracts its escaped path, which is unescaped
            // before taking the directory.
            string codeBase = Assembly.GetExecutingAssembly ().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            return Path.GetDirectoryName(path);
        }
    }

    public static int GetJsonInt(JSONObject el, string key) {
        // Int32.Parse throws on non-numeric text, and there is no fallback here.
        return Int32.Parse (el.GetField (key).str);
    }

    public static int GetXmlInt(XmlNode node, string attr) {
        try {
            // A missing attribute or bad value is logged and yields -1, so callers must read -1 as
            // absent.
            return Int32.Parse (node.Attributes [attr].Value);
        } catch (Exception e) {
            Debug.Log (e);
            return -1;
        }
    }

    public static bool GetBool(JSONObject el, string key) {
        // Boolean.Parse accepts "true" or "false" in any case and throws on anything else.
        return Boolean.Parse (el.GetField (key).str);
    }

    public static byte[] GetBytes(string str) {
        // Copies the raw UTF-16 code units, two bytes per char, so "ab" gives 4 bytes.
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy (str.ToCharArray (), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    public void Pass() {

    }

    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        // The hash is taken over the UTF-8 bytes of the input.
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte becomes two lowercase hex digits; without the padding 0x0a would give "a"
            // instead of "0a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    public static byte[] ToByteArray (float[] floatArray)
    {
        // Each float takes 4 bytes in the machine's native byte order from BitConverter.
        int len = floatArray.Length * 4;
        byte[] byteArray = new byte[len];
        int pos = 0;        
        foreach (float f in floatArray) {
            byte[] data = System.BitConverter.GetBytes(f);
            System.Array.Copy(data, 0, byteArray, pos, 4);
            pos += 4;
        }
        return byteArray;
    }

    public static float[] BytesToFloat (byte[] array)
    {
        Debug.Log (array.Length + ", End downloading, " + 1);
        // Trailing bytes beyond a multiple of 4 are ignored, so 10 bytes give 2 floats.
        float[] data = new float[array.Length/4];
        for (int i = 0; i < data.Length; i ++) {
            // Each group is read as big-endian, and on little-endian machines it is reversed in
            // place, so the caller's array is modified.
            if (System.BitConverter.IsLittleEndian) {
                System.Array.Reverse(array, i * 4, 4);
            }
            data[i] = System.BitConverter.ToSingle(array, i * 4);
        }
        return data;
    }

    public static Texture2D LoadPlayerImage (Type t, String resId, String filename)
    {
        // The resource is looked up in the type's assembly, then in the executing assembly, then
        // as a file path; null is returned when none is found.
        Assembly asm = t.Assembly;
        Stream stream = asm.GetManifestResourceStream(resId);
        if (stream == null) {
            stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resId);
        }
        if (stream == null && filename != null) {
            try {
                stream = new FileStream(filename, FileMode.Open);
            } catch (FileNotFoundException e) {
                Debug.Log (e);
                return null;
            }
        } else if (stream == null && filename == null) {
            return null;
        }
        BinaryReader reader = new BinaryReader (stream);
        byte[] array = reader.ReadBytes ((int)stream.Length);
        // LoadImage replaces the 32x32 size with the decoded image's own dimensions.
        Texture2D pic = new Texture2D (32, 32);
        pic.LoadImage (array);
        reader.Close ();
        stream.Close ();
        return pic;
    }
}
}
