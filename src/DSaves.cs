/*
 * Keeps int, float and string values in static in-memory dictionaries and stores them per main
 * user through USaves. Save writes the three maps as count-prefixed sections of BinaryWriter data,
 * and LoadCallback reads them back in the same order and replaces the in-memory data. Both Save
 * and Load read DFaceBook.mainUser.ID, so a main user must be set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


//========================================================
// Descrip:	Save stuff
//========================================================
public class DSaves
{
    private class SaveData
    {
        public Dictionary<string, int> intData = new Dictionary<string, int>();
        public Dictionary<string, float> floatData = new Dictionary<string, float>();
        public Dictionary<string, string> stringData = new Dictionary<string, string>();
    }

    /// <summary>
    /// Each type has its own map, so one key can hold an int and a float at once, as test does with
    /// "mhm".
    /// </summary>
    private static SaveData data = new SaveData();



    public static void test()
    {
        SetInt("val", 0x1234);
        SetInt("new", 0xbbbb);
        SetInt("yyyyy", 0xaa55);
        SetInt("mhm", 0xffff);
        SetFloat("mhm", 0.11f);
        SetFloat("aaaa", 0.11f);
        SetString("aaaa", "  ..  ..  ..  ..");
        Save();
    }

    public static void Save()
    {
        Debug.Log("----------------- SAVE START ----------------");
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);


        // Integers

        int keyValueCount = 0;
        long position = bw.BaseStream.Position;
        // A zero count reserves four bytes; after the loop the stream seeks back, overwrites it
        // with the real count, then returns to the end.
        bw.Write(keyValueCount);
        foreach (KeyValuePair<string, int> kvp in data.intData) 
        {
            keyValueCount++;
            // BinaryWriter writes each string with a length prefix, which ReadString in
            // LoadCallback relies on.
            bw.Write(kvp.Key);
            bw.Write(kvp.Value);
        }
        long newPosition = bw.BaseStream.Position;
        bw.BaseStream.Position = position;
        bw.Write(keyValueCount);
        bw.BaseStream.Position = newPosition;


        // Floats

        keyValueCount = 0;
        position = bw.BaseStream.Position;
        bw.Write(keyValueCount);
        foreach (KeyValuePair<string, float> kvp in data.floatData)
        {
            keyValueCount++;
            bw.Write(kvp.Key);
            bw.Write(kvp.Value);
        }
        newPosition = bw.BaseStream.Position;
        bw.BaseStream.Position = position;
        bw.Write(keyValueCount);
        bw.BaseStream.Position = newPosition;

        // Strings

        keyValueCount = 0;
        position = bw.BaseStream.Position;
        bw.Write(keyValueCount);
        foreach (KeyValuePair<string, string> kvp in data.stringData)
        {
            keyValueCount++;
            bw.Write(kvp.Key);
            bw.Write(kvp.Value);
        }
        newPosition = bw.BaseStream.Position;
        bw.BaseStream.Position = position;
        bw.Write(keyValueCount);
        bw.BaseStream.Position = newPosition;

        // GetBuffer returns the stream's whole internal array, which can run past the written
        // bytes; the reader stops after the third section, so any trailing bytes are not read.
        USaves.Save(DFaceBook.mainUser.ID, ms.GetBuffer(), SaveCallback);
    }

    static private void SaveCallback(byte[] data)
    {
        Debug.Log("----------------- SAVE FINISHED ----------------");
    }

    public static void Load()
    {
        Debug.Log("----------------- LOAD START ----------------");
        USaves.Load(DFaceBook.mainUser.ID, LoadCallback);
    }

    static private void LoadCallback(byte[] loadedData)
    {
        MemoryStream ms = new MemoryStream();
        BinaryReader br = new BinaryReader(ms);
        ms.Write(loadedData, 0, loadedData.Length);
        ms.Position = 0;
        
        // The old data is dropped before reading, so a load that fails midway keeps only the
        // values read up to the error.
        data = new SaveData();

        int i = 0;
        try
        {
            int count = br.ReadInt32();
            for(i=0; i < count; i++)
            {
                // Dictionary.Add throws on a repeated key, which also ends the load through the
                // catch.
                data.intData.Add(br.ReadString(), br.ReadInt32());
            }

            count = br.ReadInt32();
            for (i = 0; i < count; i++)
            {
                data.floatData.Add(br.ReadString(), br.ReadSingle());
            }

            count = br.ReadInt32();
            for (i = 0; i < count; i++)
            {
                data.stringData.Add(br.ReadString(), br.ReadString());
            }

            Debug.Log("----------------- LOAD FINISHED ----------------");
        }
        catch (Exception e)
        {
            Debug.Log("----------------- LOAD FINISHED WITH ERROR ----------------");
            Debug.Log(e.ToString());
        }
    }

    public static void SetInt(string key, int value)
    {
        // Remove then Add acts as a plain overwrite, whether the key is new or already present.
        if (data.intData.ContainsKey(key))
        {
            data.intData.Remove(key);
        }
        data.intData.Add(key, value);
    }

    public static void SetFloat(string key, float value)
    {
        if (data.floatData.ContainsKey(key))
        {
            data.floatData.Remove(key);
        }
        data.floatData.Add(key, value);
    }

    public static void SetString(string key, string value)
    {
        if (data.stringData.ContainsKey(key))
        {
            data.stringData.Remove(key);
        }
        data.stringData.Add(key, value);
    }

    public static int GetInt(string key)
    {
        int value = 0;
        // A missing key leaves the value at 0.
        data.intData.TryGetValue(key, out value);
        return value;
    }

    public static float GetFloat(string key)
    {
        float value = 0;
        data.floatData.TryGetValue(key, out value);
        return value;
    }

    public static string GetString(string key)
    {
        string value = string.Empty;
        // TryGetValue writes null on a miss, so a missing key returns null rather than the empty
        // string set above.
        data.stringData.TryGetValue(key, out value);
        return value;
    }
}
