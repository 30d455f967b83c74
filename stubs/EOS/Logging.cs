// Stand-in for the Epic Online Services C# SDK: Epic.OnlineServices.Logging. Holds the level and
// the callback; the stand-in itself logs nothing.
namespace Epic.OnlineServices.Logging
{
    public enum LogCategory
    {
        AllCategories = 0x7fffffff,
    }

    public enum LogLevel
    {
        Off = 0,
        Error = 200,
    }

    public struct LogMessage
    {
        public Utf8String Category { get; set; }
        public Utf8String Message { get; set; }
        public LogLevel Level { get; set; }
    }

    public delegate void LogMessageFunc(ref LogMessage message);

    public static class LoggingInterface
    {
        static LogLevel level = LogLevel.Off;
        static LogMessageFunc callback;

        public static Result SetLogLevel(LogCategory logCategory, LogLevel logLevel)
        {
            level = logLevel;
            return Result.Success;
        }

        public static Result SetCallback(LogMessageFunc callback)
        {
            LoggingInterface.callback = callback;
            return Result.Success;
        }
    }
}
