// The host's part of the Unity build settings: the scenes the code loads, and for each the objects that
// carry its root scripts. Scenes are not written; the objects that the scene scripts look up by walking
// their children come from a scene file, Scenes/<scene>.scene.txt (or Scenes/<prefix>.scene.txt for the
// BA_ and RE_ families), in the prefab file format of the engine stand-in (stubs/UnityEngine/Assets/
// PrefabLoader.cs). Every other lookup on scene objects makes blank objects (see the stand-in's PlayerLoop.cs).
//
// The first scene is Splash. EnsureGooglePlayOBBs is the first scene of a Play store build whose data
// comes as an expansion (OBB) file: it quits when there is no expansion path, and otherwise loads Login
// as soon as the file is there, so it can't share a scene with Splash (Splash would never be seen) and
// Splash can't come after it (both load Login). This host runs the build with its data in place: Splash
// first, and no OBB scene in the table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace KingdomsPlayer
{
	public static class SceneTable
	{
		public const string FirstScene = "Splash";

		/// <summary>An object of a scene: path, tag and the names of its components.</summary>
		class Root
		{
			public string Path;
			public string Tag;
			public string[] Components;
			public Root(string path, string tag, params string[] components) { Path = path; Tag = tag; Components = components; }
		}

		const string MainCamera = "MainCamera";

		/// <summary>The scene's root objects, or null for a scene not in the build.</summary>
		static Root[] RootsOf(string scene)
		{
			switch (scene)
			{
				case "Splash":
					return new[] { new Root("Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.Splash") };
				case "Login":
					return new[] { new Root("Main Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.Login") };
				case "Transition":
					return new[] { new Root("Main Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.TransitionScene") };
				case "Loading":
					return new[] { new Root("LoadingCamera", null, "UnityEngine.Camera") };
				case "Benchmark":
					return new[] { new Root("Benchmark Camera", null, "UnityEngine.Camera", "KingdomsClient.Benchmark") };
				case "Intro":
					return new[] { new Root("Main Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.IntroScene") };
				case "RealmAndroid":
					return new[] { new Root("Main Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.ClientRealm") };
			}
			if (scene.StartsWith("RE_"))
				return new Root[0];
			if (scene.StartsWith("BA_"))
				return new[] { new Root("Main Camera", MainCamera, "UnityEngine.Camera", "KingdomsClient.ClientBattle") };
			return null;
		}

		static readonly string[] s_rootScripts =
		{
			"KingdomsClient.Splash", "KingdomsClient.Login", "KingdomsClient.TransitionScene", "KingdomsClient.Benchmark", "KingdomsClient.IntroScene",
			"KingdomsClient.ClientRealm", "KingdomsClient.ClientBattle"
		};

		/// <summary>Where the scene files are: Scenes/ beside this program.</summary>
		public static string SceneFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");

		/// <summary>Sets the engine's scene hook to this table; the root scripts are never made blank.</summary>
		public static void Install()
		{
			Host.SceneSource = Objects;
			foreach (string name in s_rootScripts)
			{
				Type t = FindType(name);
				if (t != null) Host.StrictComponentTypes.Add(t);
			}
		}

		/// <summary>The scene's objects; null (after a log line) when the scene or a root script of it is
		/// not in the build, which stops the run.</summary>
		public static Host.SceneObject[] Objects(string scene)
		{
			Root[] roots = RootsOf(scene);
			if (roots == null)
			{
				Debug.Log("Scene '" + scene + "' is not in the build; stopping.");
				return null;
			}
			List<Host.SceneObject> objects = new List<Host.SceneObject>();
			foreach (Root root in roots)
			{
				List<Type> types = new List<Type>();
				foreach (string name in root.Components)
				{
					Type t = name != null ? FindType(name) : null;
					if (t == null)
					{
						Debug.Log("Scene '" + scene + "': its root script " + (name ?? "(not in the source)") + " is not built yet; stopping.");
						return null;
					}
					types.Add(t);
				}
				objects.Add(new Host.SceneObject(root.Path, types.ToArray()) { Tag = root.Tag });
			}
			string file = SceneFile(scene);
			if (file != null) objects.AddRange(Host.ReadSceneFile(file));
			Console.WriteLine("[Player] scene " + scene);
			return objects.ToArray();
		}

		static string SceneFile(string scene)
		{
			string exact = Path.Combine(SceneFolder, scene + ".scene.txt");
			if (File.Exists(exact)) return exact;
			int underscore = scene.IndexOf('_');
			if (underscore > 0)
			{
				string family = Path.Combine(SceneFolder, scene.Substring(0, underscore + 1) + ".scene.txt");
				if (File.Exists(family)) return family;
			}
			return null;
		}

		/// <summary>Finds a type by full name in the game (Kingdoms), the engine and the game's references.</summary>
		public static Type FindType(string fullName)
		{
			List<Assembly> assemblies = new List<Assembly> { typeof(GameObject).Assembly, typeof(SceneTable).Assembly };
			try
			{
				Assembly game = Assembly.Load("Kingdoms");
				assemblies.Add(game);
				foreach (AssemblyName reference in game.GetReferencedAssemblies())
				{
					try { assemblies.Add(Assembly.Load(reference)); }
					catch (Exception) { }
				}
			}
			catch (Exception) { }
			foreach (Assembly a in assemblies)
			{
				Type t = a.GetType(fullName, false);
				if (t != null) return t;
			}
			return null;
		}
	}
}
