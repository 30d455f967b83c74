namespace Biped
{
    public static class Constants
    {
        /// <summary>
        /// Local player slots read from the input devices.
        /// </summary>
        public const int MaxTypePlayers = 2;
    }

    public static class TimeUtil
    {
        /// <summary>
        /// Length of one frame at 60 frames per second.
        /// </summary>
        public const float ONE_DIVIDED_BY_SIXTY = 1f / 60f;
    }

    public static class IntMathExf
    {
        public static float Abs(float value)
        {
            return value < 0f ? -value : value;
        }
    }
}
