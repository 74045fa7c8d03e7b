// Replacement for Easy Save 2: each file "name?tag=key" is a plain text file of "key=value" lines
// under Application.persistentDataPath; values are written and read in the invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
	public static void Save<T>(T value, string identifier)
	{
		var file = Split(identifier, out var tag);
		var values = Read(file);
		values[tag] = Convert.ToString(value, CultureInfo.InvariantCulture);
		Write(file, values);
	}

	public static T Load<T>(string identifier)
	{
		var file = Split(identifier, out var tag);
		return (T)Convert.ChangeType(Read(file)[tag], typeof(T), CultureInfo.InvariantCulture);
	}

	/// <summary>Whether the file, or the tag in the file, exists.</summary>
	public static bool Exists(string identifier)
	{
		var file = Split(identifier, out var tag);
		return File.Exists(file) && (tag == null || Read(file).ContainsKey(tag));
	}

	/// <summary>Deletes the file, or the tag from the file.</summary>
	public static void Delete(string identifier)
	{
		var file = Split(identifier, out var tag);
		if (!File.Exists(file))
			return;
		if (tag == null)
			File.Delete(file);
		else
		{
			var values = Read(file);
			values.Remove(tag);
			Write(file, values);
		}
	}

	static string Split(string identifier, out string tag)
	{
		var parts = identifier.Split("?tag=");
		tag = parts.Length > 1 ? parts[1] : null;
		return Path.Combine(Application.persistentDataPath, parts[0]);
	}

	static Dictionary<string, string> Read(string file) => !File.Exists(file) ? new Dictionary<string, string>()
		: File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);

	static void Write(string file, Dictionary<string, string> values)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
		File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
	}
}
