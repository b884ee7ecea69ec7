// Stand-in for UnityEngine.Resources (Unity engine): loads assets from the project's Resources/ data folder
// (found from UNITY_RESOURCES_PATH, else walking up from the working directory, then from this assembly's
// folder, to the first folder holding "Resources"). What a path gives:
//   <path>.prefab.txt                  a prefab carrying settings: components and field values (PrefabLoader.cs)
//   <path>.txt .bytes .json .xml .csv  a TextAsset with the file's text and bytes
//   <path>.mat .png .jpg .tga .shader .anim .renderTexture .asset .prefab
//                                      a blank asset of the type its extension names (a marker file)
//   nothing                            a blank asset of the type asked for; an untyped load gives a blank
//                                      placeholder prefab (a GameObject; see PlayerLoop.cs)
// Assets are cached per path and type, as Unity returns the same asset each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Resources
	{
		static string s_root;
		static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv" };
		static readonly Dictionary<string, Type> s_markerTypes = new Dictionary<string, Type>
		{
			{ ".mat", typeof(Material) }, { ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".tga", typeof(Texture2D) },
			{ ".shader", typeof(Shader) }, { ".anim", typeof(AnimationClip) }, { ".renderTexture", typeof(RenderTexture) },
			{ ".prefab", typeof(GameObject) }, { ".asset", typeof(ScriptableObject) }
		};

		/// <summary>The folder that holds Resources/ (the working directory when there is none).</summary>
		internal static string ProjectRoot
		{
			get
			{
				if (s_root == null) s_root = FindRoot();
				return s_root;
			}
		}

		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (!string.IsNullOrEmpty(env)) return Path.GetDirectoryName(Path.GetFullPath(env).TrimEnd('/', '\\'));
			foreach (string start in new string[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "Resources"))) return dir.FullName;
			}
			return Environment.CurrentDirectory;
		}

		static string ResourcePath(string path) { return Path.Combine(ProjectRoot, "Resources", path.Replace('\\', '/')); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = path + "|" + systemTypeInstance.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached) return cached;
			Object asset = LoadUncached(path, systemTypeInstance);
			s_cache[key] = asset;
			return asset;
		}

		static Object LoadUncached(string path, Type type)
		{
			string file = ResourcePath(path);
			string name = Path.GetFileName(path);
			bool untyped = type == typeof(Object);

			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = (GameObject)Load(path, typeof(GameObject));
				return prefab.GetComponent(type);
			}
			if (untyped || type == typeof(GameObject))
			{
				if (File.Exists(file + ".prefab.txt")) return PrefabLoader.Load(name, file + ".prefab.txt");
			}
			if (untyped || typeof(TextAsset).IsAssignableFrom(type))
			{
				foreach (string ext in s_textExtensions)
					if (File.Exists(file + ext))
					{
						TextAsset text = new TextAsset(File.ReadAllBytes(file + ext));
						text.name = name;
						return text;
					}
			}
			if (untyped)
			{
				foreach (KeyValuePair<string, Type> marker in s_markerTypes)
					if (File.Exists(file + marker.Key)) { type = marker.Value; break; }
			}
			if (type == typeof(Object) || type == typeof(GameObject)) return PrefabLoader.Blank(name);
			return MakeBlank(type, name);
		}

		internal static Object MakeBlank(Type type, string name)
		{
			if (type.IsAbstract)
			{
				if (type == typeof(Texture)) type = typeof(Texture2D);
				else return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_isDone = true;
			return op;
		}
	}
}
