// Stand-in for UnityEngine.Time: the clock that EngineLoop.Step advances.
namespace UnityEngine
{
	public static partial class Time
	{
		static float scaledDelta, scaledTime;
		internal static bool inFixedStep;

		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }

		public static float time { get { return inFixedStep ? fixedTime : scaledTime; } }

		internal static float fixedTime;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale { get; set; } = 1f;

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		/// <summary>
		/// Unlike Unity's wall clock, this moves only when BeginFrame adds a step.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		public static int frameCount { get; private set; }

		/// <summary>
		/// Unity caps deltaTime at maximumDeltaTime; dt is taken whole here.
		/// </summary>
		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			scaledDelta = dt * timeScale;
			scaledTime += scaledDelta;
		}

		internal static void Reset()
		{
			scaledDelta = scaledTime = 0f;
			fixedTime = unscaledTime = unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
			inFixedStep = false;
		}
	}
}
