// Stand-in for UnityEngine.Time: a simulated clock of 1/60 s a frame.
namespace UnityEngine
{
	public static class Time
	{
		const float FRAME = 1.0f / 60.0f;

		public static float deltaTime { get { return FRAME; } }
		public static float smoothDeltaTime { get { return FRAME; } }
		public static float time { get { return (float)(Engine.s_frame / 60.0); } }
		public static float realtimeSinceStartup { get { return time; } }
	}
}
