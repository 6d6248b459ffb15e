// Stand-in for UnityEngine.Screen: a 1280 x 720 screen unless SetResolution changes it; plain state.
namespace UnityEngine
{
	public static class Screen
	{
		static Screen()
		{
			EngineLoop.Resetting += () => SetResolution(1280, 720, false);
		}

		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}
}
