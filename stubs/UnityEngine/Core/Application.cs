// Stand-in for UnityEngine.Application (the core part: the data paths; other members are added in
// another partial file).
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		static string persistentPath;

		/// <summary>UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null) ReadPaths();
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

		internal static void ReadPaths()
		{
			string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Program");
			persistentPath = path;
		}
	}
}
