// Stand-in for UnityEngine.Time: the simulated clock that Engine.Step advances by Engine.FrameTime.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_fixedTime, s_realtime, s_deltaTime;
        internal static bool s_inFixed;
        static int s_frameCount;

        public static float time => s_inFixed ? s_fixedTime : s_time;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        /// <summary>
        /// Here this is the last frame's delta unchanged, where Unity smooths it over recent
        /// frames.
        /// </summary>
        public static float smoothDeltaTime => s_deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity's wall-clock value, this moves only by Engine.FrameTime in Advance.
        /// </summary>
        public static float realtimeSinceStartup => s_realtime;
        public static int frameCount => s_frameCount;

        internal static void Advance()
        {
            s_frameCount++;
            s_realtime += Engine.FrameTime;
            s_deltaTime = Engine.FrameTime * timeScale;
            s_time += s_deltaTime;
        }

        internal static void Reset()
        {
            s_time = s_fixedTime = s_realtime = s_deltaTime = 0f;
            s_frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
