// Stand-in for UnityEngine.SystemInfo (Unity engine): fixed facts of a mid-range Android phone (2 GB of
// memory, 512 MB of graphics memory), so device checks pass.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string deviceModel { get { return "StandIn Phone"; } }
		public static string deviceName { get { return "StandIn"; } }
		public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
		public static int processorCount { get { return 4; } }
		public static string processorType { get { return "ARMv7"; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsShadows { get { return true; } }
		public static int supportedRenderTargetCount { get { return 4; } }
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
		public static bool SupportsTextureFormat(TextureFormat format) { return true; }
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}
}
