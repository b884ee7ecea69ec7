// Stand-in for UnityEngine.SystemInfo (Unity engine): fixed facts of a mid-range Android phone (2 GB of
// memory, 512 MB of graphics memory), so device checks pass.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string deviceModel { get { return "StandIn Phone"; } }
	}
}
