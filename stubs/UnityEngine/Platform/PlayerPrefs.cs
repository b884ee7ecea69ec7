// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keeps int, float and string values in a file,
// UNITY_PLAYERPREFS_PATH if set, else PlayerPrefs.txt in the working directory. The file is read on
// first use and written on each change: one value a line, "<key>\t<i|f|s>\t<value>" with \\, \t, \n
// escaped in keys and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_path;

		static string FilePath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt") : env;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_values == null || s_path != path)
				{
					s_path = path;
					s_values = new Dictionary<string, object>();
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3) continue;
							string key = Unescape(parts[0]), value = Unescape(parts[2]);
							switch (parts[1])
							{
								case "i": s_values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
								case "f": s_values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
								default: s_values[key] = value; break;
							}
						}
				}
				return s_values;
			}
		}

		static void Write()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(pair.Key)).Append('\t').Append(kind).Append('\t').Append(Escape(value)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_path));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(s_path, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char e = s[++i];
					sb.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each change here rewrites the whole file at once, whereas Unity keeps changes in
			// memory and writes them to disk on Save or when the application quits.
			Write();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Write();
		}
		public static void Save() { Write(); }
	}
}
