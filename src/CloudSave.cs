using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The cloud key-value store, kept in its plainest form: a file under persistentDataPath.
/// </summary>
public static class CloudSave {

    private const string fileName = "/cloudsave.dat";

    private static Dictionary<string, string> values;
    private static string loadedPath;

    private static string FilePath {
        get { return Application.persistentDataPath + fileName; }
    }

    private static Dictionary<string, string> Values {
        get {
            if (values == null || loadedPath != FilePath) {
                Load();
            }
            return values;
        }
    }

    private static void Load() {
        values = new Dictionary<string, string>();
        loadedPath = FilePath;
        if (!File.Exists(loadedPath)) {
            return;
        }
        foreach (string line in File.ReadAllLines(loadedPath)) {
            string[] parts = line.Split(' ');
            if (parts.Length == 2) {
                values[Decode(parts[0])] = Decode(parts[1]);
            }
        }
    }

    public static string GetString(string key, string defaultValue) {
        string value;
        return Values.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetString(string key, string value) {
        Values[key] = value;
    }

    public static void Save() {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, string> pair in Values) {
            lines.Add(Encode(pair.Key) + " " + Encode(pair.Value));
        }
        File.WriteAllLines(FilePath, lines.ToArray());
    }

    public static void ResetValues() {
        Values.Clear();
        Save();
    }

    private static string Encode(string text) {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    private static string Decode(string text) {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
