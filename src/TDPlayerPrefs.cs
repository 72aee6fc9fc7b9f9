/*
 * Keeps int, float and string values in memory under string keys and saves them to one binary file
 * that carries a SHA1 hash and has a .bak copy. Every public call first runs Init, which loads the
 * file once and, if enableTimer is set, unpauses TDPlayerPrefsTimer so changes are saved
 * automatically. Set, Get and DeleteKey edit a key table whose entries pack a type and a list
 * index. GetData and DecodeData turn that state into bytes and back, DoSave writes them after
 * their hash, and TryLoad rejects a file whose recomputed hash differs.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// Safe version player prefs that tries to make it harder to edit the playerprefs manually.
/// 
/// This is NOT to be used everywhere, use it just to save progress-based, not settings-based stuff.
/// </summary>
public class TDPlayerPrefs
{
    /// <summary>
    /// The header stores the hash length minus this value and the data length times
    /// obsficateDataLength, and TryLoad reverses both, so changing either stops existing files from
    /// loading.
    /// </summary>
    const int obsficateHashLength = 3457;
    const int obsficateDataLength = 7;

    /// <summary>
    /// When set, Get falls back to Unity PlayerPrefs for a key missing here and copies the found
    /// value into this store.
    /// </summary>
    public static bool checkPlayerPrefsAsFallBack = false;
    /// <summary>
    /// For debugging, just disables the save function in the final game, so if it accidentally gets into
    /// the game, it can't be played, and if you can just shoot the guy responsible when he gets into the
    /// office :)
    /// </summary>
    public static bool disableSaveFunction = false;
    public static bool enableTimer = true;
    public static string filename = Application.persistentDataPath + "/TDPlayerPrefs.dat";
    /// <summary>
    /// The top 8 bits of each value hold the EntryTypes value, and the low 24 bits hold the index
    /// into integers, floats or strings; for example, the third float key stored is (1 &lt;&lt; 24)
    /// | 2.
    /// </summary>
    static Dictionary<string, int> keys = new Dictionary<string, int>();
    static List<int> integers = new List<int>();
    static List<float> floats = new List<float>();
    static List<string> strings = new List<string>();
    static SHA1 hashAlgo = null;
    /// <summary>
    /// Time.time of the latest unsaved edit; 0 means nothing is pending, and each save or
    /// successful load resets it to 0.
    /// </summary>
    static float lastUnsavedChange = 0;
    enum EntryTypes { Integer, Float, String }

    /// <summary>
    /// Starts GetData's bytes, so it is part of the hashed data, but DoSave leaves it out of the
    /// file and TryLoad puts it back before hashing.
    /// </summary>
    static byte[] secretKey = {
        0, 0, 0, 0, 0, 0, 0, 0
    };

    public static bool ContainsUnsavedChanges { get { return lastUnsavedChange != 0; } }
    public static float SecondsSinceLastUnsavedChange
    {
        get
        {
            if (lastUnsavedChange == 0) return 0;
            return Time.time - lastUnsavedChange;
        }
    }

    static void Init()
    {
        // hashAlgo is assigned before DoLoad, so the Init call inside TryLoad returns here instead
        // of loading again.
        if (hashAlgo != null) return;
        hashAlgo = new SHA1Managed();
        DoLoad();

        if (enableTimer) TDPlayerPrefsTimer.Paused = false;
    }
    #region Set/Get
    public static void SetInt(string key, int val) { Set(EntryTypes.Integer, integers, key, val); }
    public static int GetInt(string key, int defaultVal=0) { return Get(EntryTypes.Integer, integers, key, defaultVal); }


    public static void SetFloat(string key, float val) { Set(EntryTypes.Float, floats, key, val); }
    public static float GetFloat(string key, float defaultVal=0) { return Get(EntryTypes.Float, floats, key, defaultVal); }

    public static void SetString(string key, string val) { Set(EntryTypes.String, strings, key, val); }
    public static string GetString(string key, string defaultVal="") { return Get(EntryTypes.String, strings, key, defaultVal); }

    static void Set<T>(EntryTypes type, List<T> values, string key, T val)
    {
        Init();
        int idx;
        if (keys.TryGetValue(key, out idx))
        {
            // A key keeps the type it was first stored with; setting it with another type throws
            // instead of overwriting it.
            var existingType = (EntryTypes)(idx >> 24);
            if (existingType != type) throw new System.InvalidOperationException("Key '" + key + "' already exists as a " + existingType);

            values[idx & 0xffffff] = val;
        }
        else
        {
            // New entries go at the end of their list, so the packed index is the list's count
            // before the add.
            keys.Add(key, (values.Count | ((int)type << 24)));
            values.Add(val);
        }
        lastUnsavedChange = Time.time;
    }

    static T Get<T>(EntryTypes type, List<T> values, string key, T defaultVal)
    {
        Init();
        int idx;
        if (keys.TryGetValue(key, out idx))
        {
            var existingType = (EntryTypes)(idx >> 24);
            if (existingType != type) throw new System.InvalidOperationException("Key '" + key + "' is of the wrong type and exists as a " + existingType);

            return values[idx & 0xffffff];
        }
        else
        {
            // Reached only for a key this store lacks; a value found in PlayerPrefs is returned
            // and also stored through Set, which marks the store as having unsaved changes.
            if (checkPlayerPrefsAsFallBack && PlayerPrefs.HasKey(key))
            {
                switch (type)
                {
                    case EntryTypes.Integer: defaultVal = (T)(object)PlayerPrefs.GetInt(key, (int)(object)defaultVal); break;
                    case EntryTypes.Float: defaultVal = (T)(object)PlayerPrefs.GetFloat(key, (float)(object)defaultVal); break;
                    case EntryTypes.String: defaultVal = (T)(object)PlayerPrefs.GetString(key, (string)(object)defaultVal); break;
                }

                Set(type, values, key, defaultVal);
            }
        }
        return defaultVal;
    }

    public static bool HasKey(string key)
    {
        Init();
        return keys.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        Init();
        int idx;
        if (keys.TryGetValue(key, out idx))
        {
            // Removing the entry shifts every later element of the same list down by one, so the
            // loops below decrement each key whose index is above the removed one. Deleting float
            // index 2 turns a stored (1 << 24) | 5 into (1 << 24) | 4; only the low bits change
            // because those indices are at least 3.
            var type = idx >> 24;
            var typeIdx = idx & 0xffffff;

            keys.Remove(key);

            switch ((EntryTypes)type)
            {
                case EntryTypes.Integer: integers.RemoveAt(typeIdx); break;
                case EntryTypes.Float: floats.RemoveAt(typeIdx); break;
                case EntryTypes.String: strings.RemoveAt(typeIdx); break;
            }

            List<string> itemsToUpdate = new List<string>();
            foreach (var k in keys)
            {
                if (k.Value >> 24 == type && (k.Value & 0xffffff) > typeIdx)
                {
                    itemsToUpdate.Add(k.Key);
                }
            }

            foreach (var k in itemsToUpdate)
            {
                keys[k]--;
            }

            lastUnsavedChange = Time.time;
        }
    }

    public static void DeleteAll()
    {
        Init();
        keys.Clear();
        integers.Clear();
        floats.Clear();
        strings.Clear();
        lastUnsavedChange = Time.time;
    }
    #endregion

    #region File Management
    public static void Save()
    {
        if (!disableSaveFunction) DoSave();
    }
    #endregion

    #region Encode/Decode
    static byte[] GetData()
    {
        // Layout: secretKey, a random float, version 1, the key count with each key and its packed
        // index, then the int, float and string lists, each preceded by its count. The random
        // float makes the bytes, and so the hash, differ between saves of identical values.
        var memoryStream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(memoryStream);

        writer.Write(secretKey);
        writer.Write(UnityEngine.Random.value);

        writer.Write(1); // Version
        writer.Write(keys.Count);
        foreach (var key in keys)
        {
            writer.Write(key.Key);
            writer.Write(key.Value);
        }

        writer.Write(integers.Count);
        foreach (var key in integers)
        {
            writer.Write(key);
        }

        writer.Write(floats.Count);
        foreach (var key in floats)
        {
            writer.Write(key);
        }

        writer.Write(strings.Count);
        foreach (var key in strings)
        {
            writer.Write(key);
        }

        return memoryStream.ToArray();
    }

    static void DecodeData(byte[] data)
    {
        using (var reader = new BinaryReader(new MemoryStream(data)))
        {
            // The prefix, the random float and the version are read only to move past them; the
            // version is not checked.
            reader.ReadBytes(secretKey.Length);
            reader.ReadSingle();
            reader.ReadInt32();
            var length = reader.ReadInt32();

            keys.Clear();
            for (var i = 0; i < length; ++i)
            {
                var key = reader.ReadString();
                var idx = reader.ReadInt32();

                keys.Add(key, idx);
            }

            integers.Clear();
            length = reader.ReadInt32();
            for (var i = 0; i < length; ++i)
            {
                var v = reader.ReadInt32();
                integers.Add(v);
            }

            floats.Clear();
            length = reader.ReadInt32();
            for (var i = 0; i < length; ++i)
            {
                var v = reader.ReadSingle();
                floats.Add(v);
            }

            strings.Clear();
            length = reader.ReadInt32();
            for (var i = 0; i < length; ++i)
            {
                var v = reader.ReadString();
                strings.Add(v);
            }
        }
    }


    public static void DoSave()
    {
        Init();
        byte[] data = GetData();
        byte[] hash = hashAlgo.ComputeHash(data);

        using (FileStream fs = File.Create(filename))
        {
            var writer = new BinaryWriter(fs);
            // Writes the hash length minus obsficateHashLength, then the hash, then the data
            // length times obsficateDataLength, then the data without its secretKey prefix. With
            // SHA1's 20-byte hash the first int is 20 - 3457 = -3437.
            writer.Write(hash.Length - obsficateHashLength);
            writer.Write(hash);
            int L = data.Length - secretKey.Length;
            writer.Write(L * obsficateDataLength);
            writer.Write(data, secretKey.Length, L);
        }

        // The .bak copy is made only after the main file is fully written, and DoLoad falls back
        // to it when the main file fails to load.
        if (File.Exists(filename + ".bak"))
        {
            File.Delete(filename + ".bak");
        }
        File.Copy(filename, filename + ".bak");
        lastUnsavedChange = 0;
    }

    /// <summary>
    /// Tries the main file, then the backup; if both fail, the in-memory lists and
    /// lastUnsavedChange stay as they were.
    /// </summary>
    public static void DoLoad()
    {
        // Check for regular file
        if (TryLoad(filename)) lastUnsavedChange = 0; // Success
        else
        {
            // Check for backup file
            if (TryLoad(filename + ".bak"))
            {
                lastUnsavedChange = 0; // Success

                // Restore the (possibly corrupted) actual file with our backup
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                File.Copy(filename + ".bak", filename);
            }
        }
    }

    static bool TryLoad(string path)
    {
        Init();
        try
        {
            if (File.Exists(path))
            {
                using (var file = File.Open(path, FileMode.Open))
                {
                    var reader = new BinaryReader(file);
                    // Reverses DoSave's header: a stored -3437 gives a 20-byte hash, and a stored
                    // 700 gives 100 data bytes, read into the buffer after room left for the
                    // secretKey prefix.
                    int hashLen = reader.ReadInt32() + obsficateHashLength;
                    byte[] storedHash = reader.ReadBytes(hashLen);
                    int dataLen = (reader.ReadInt32() / obsficateDataLength);
                    byte[] data = new byte[dataLen + secretKey.Length];
                    reader.Read(data, secretKey.Length, dataLen);

                    // The prefix is not in the file, so it is copied back to rebuild the exact
                    // bytes that were hashed when saving.
                    for (int i = 0; i < secretKey.Length; ++i)
                    {
                        data[i] = secretKey[i];
                    }

                    byte[] calcHash = hashAlgo.ComputeHash(data);
                    // Any differing byte rejects the file before DecodeData runs, so the in-memory
                    // data stays untouched.
                    for (int i = 0; i < calcHash.Length; ++i)
                    {
                        if (calcHash[i] != storedHash[i])
                        {
                            return false;
                        }
                    }

                    DecodeData(data);
                    return true;
                }
            }
        }
        catch (System.Exception e)
        {
            // Read errors, such as those from a truncated file, are logged and count as a failed
            // load, so DoLoad can go on to the backup.
            Debug.LogError(e.Message);
        }
        return false;
    }
    #endregion
}
