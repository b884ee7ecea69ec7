// Stand-in for UnityEngine.Screen (Unity engine): a fixed 1920x1080 display at 320 dpi; the resolution
// can be set.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_width = 1920;
		static int s_height = 1080;
		static bool s_fullScreen = true;

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get { return s_fullScreen; } set { s_fullScreen = value; } }
		public static Resolution currentResolution { get { return new Resolution { width = s_width, height = s_height, refreshRate = 60 }; } }
		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 }
				};
			}
		}
		public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
		/// <summary>
		/// The new size takes effect at once here, and the preferred refresh rate is ignored; Unity
		/// switches the resolution only after the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_width = width;
			s_height = height;
			s_fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}
}
