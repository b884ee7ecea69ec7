// The host's part of the Unity player: starts the first scene and runs the engine stand-in's player loop.
// Output is the game's log. Options:
//   --frames N    stop after N frames
//   --seconds S   stop after S seconds of unscaled game time
//   --fast        don't hold each frame to real time (by default a frame lasts its game time)
//   --servers     start the stand-ins for the game's servers (stubs/GameServer) in this process first
//   --new-user [F] a new player taps through the flow (NewUser.cs), or through flow F (NewUser.<F>.cs)
using System;
using System.Globalization;
using UnityEngine.StandIn;

namespace KingdomsPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = 0;
			float seconds = 0f;
			bool paced = true;
			bool servers = false;
			bool newUser = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--frames": frames = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
					case "--fast": paced = false; break;
					case "--servers": servers = true; break;
					case "--new-user":
						newUser = true;
						if (i + 1 < args.Length && !args[i + 1].StartsWith("--")) NewUser.Flow = args[++i];
						break;
					default:
						Console.Error.WriteLine("usage: Player [--frames N] [--seconds S] [--fast] [--servers] [--new-user [flow]]");
						return 2;
				}
			}
			// The stand-ins start before anything else here uses TLS (see GameServer.cs).
			if (servers) KingdomsGameServer.GameServer.Start();
			SceneTable.Install();
			if (newUser) NewUser.Create();
			Host.LoadFirstScene(SceneTable.FirstScene);
			Host.Run(frames, seconds, paced);
			return 0;
		}
	}
}
