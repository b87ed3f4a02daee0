/*
 * Overrides debug fields from an optional StreamingAssets text file of name=value lines, read once
 * in Awake. Each line is matched by name to a public field through reflection and converted by
 * that field's type; only string, nullable bool and string list fields are handled. The first
 * usable line for a name wins, and nothing changes when the file is absent.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

namespace MivaNia.Util
{
public class DebugSettings : UnitySingleton<DebugSettings> {
    [NonSerialized]
    public string CustomDeviceId = null;
    [NonSerialized]
    public string CustomDeviceName = null;
    [NonSerialized]
    public string GameCenterId = null;
    [NonSerialized]
    public string GameCenterName = null;
    [NonSerialized]
    public List<string> GameCenterFriends = null;
    [NonSerialized]
    public string ServerEnv = null;
    [NonSerialized]
    public string ServerAddress = null;
    [NonSerialized]
    public bool? FakeRecapEvents = null;
    [NonSerialized]
    public string ClientVersion = null;

    /// <summary>
    /// TimeDrift is an int, so a file line naming it only logs an unknown-type error.
    /// </summary>
    public int TimeDrift = 0;
    void Awake()
    {
        LoadProperties();
    }

    private void LoadProperties()
    {
        var overrides = new Dictionary<string, string>();

        string filePath = Path.Combine(Application.streamingAssetsPath, "DebugSettings.txt");
        if (!System.IO.File.Exists(filePath))
        {
            return;
        }
        string[] lines = System.IO.File.ReadAllLines(filePath);
        foreach (string line in lines)
        {
            string trimmedLine = line.Trim();
            // Skips blank lines, comment lines starting with # or /, and lines whose '=' is
            // missing or comes first.
            if (string.IsNullOrEmpty(trimmedLine) ||
                trimmedLine[0] == '#' || trimmedLine[0] == '/' || trimmedLine.IndexOf('=') <= 0)
            {
                continue;
            }

            var parts = trimmedLine.Split('=');
            // A value containing another '=', as in "ServerAddress=a=b", splits into three parts
            // and the whole line is dropped.
            if (parts.Length != 2)
            {
                continue;
            }

            string name  = parts[0].Trim();
            string value = parts[1].Trim();
            if (string.IsNullOrEmpty(value))
            {
                continue;
            }

            // Names already applied are ignored, so the first line for a name wins.
            if (overrides.ContainsKey(name))
            {
                continue;
            }

            FieldInfo field = this.GetType().GetField(name);
            if (field == null)
                continue;
            if (field.FieldType == typeof(string))
            {
                field.SetValue(this, value);
            }
            else if (IsNullable<bool>(field))
            {
                // bool.Parse accepts only true or false, ignoring case; any other text throws and
                // stops reading the remaining lines.
                field.SetValue(this, bool.Parse(value));
            }
            else if (IsList<string>(field))
            {
                // "a, ,b" becomes ["a","b"]; if no entries remain, the field keeps its value but
                // the name still counts as applied below.
                var valueList = new List<string>();
                var listParts = value.Split(',');
                foreach (string part in listParts)
                {
                    string partValue = part.Trim();
                    if (!string.IsNullOrEmpty(partValue))
                    {
                        valueList.Add(partValue);
                    }
                }
                if (valueList.Count > 0)
                {
                    field.SetValue(this, valueList);
                }
            }
            else
            {
                Debug.LogError("Unknown data type field DebugSettings field " + name + " " + field.FieldType.ToString());
                continue;
            }
            overrides.Add(name, value);
        }
    }

    /// <summary>
    /// True only for List&lt;T&gt; whose element type is exactly T.
    /// </summary>
    private static bool IsList<T>(FieldInfo f) 
        {
		if (!f.FieldType.IsGenericType)
			return false;

		if (f.FieldType.GetGenericTypeDefinition() != typeof(List<>))
			return false;

		return f.FieldType.GetGenericArguments()[0] == typeof(T);
 	}

    /// <summary>
    /// Same check as IsList, for Nullable&lt;T&gt;.
    /// </summary>
    private static bool IsNullable<T>(FieldInfo f) 
        {
		if (!f.FieldType.IsGenericType)
			return false;

		if (f.FieldType.GetGenericTypeDefinition() != typeof(System.Nullable<>))
			return false;

		return f.FieldType.GetGenericArguments()[0] == typeof(T);
 	}
}
}
