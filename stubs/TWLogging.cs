// Stand-in for the maker's logging packages (twLogging, twLogStatic), which cannot be had here.
// It holds only the members that jalvoLor calls and hands each call on to Serilog.
using Serilog;

namespace twLogging
{
    /// <summary>
    /// Each call returns the logger itself, so calls chain and callers may discard the result.
    /// </summary>
    public interface ITWLog
    {
        ITWLog Debug(string message);
        ITWLog Error(string message);
        ITWLog Error(string message, Exception exception);
    }

    /// <summary>
    /// Writes to the given Serilog logger, or to Serilog's static Log.Logger when none is given.
    /// </summary>
    public class TWLog(ILogger? logger = null) : ITWLog
    {
        private ILogger Logger => logger ?? Log.Logger;

        public ITWLog Debug(string message)
        {
            Logger.Debug(message);
            return this;
        }

        public ITWLog Error(string message)
        {
            Logger.Error(message);
            return this;
        }

        public ITWLog Error(string message, Exception exception)
        {
            Logger.Error(exception, message);
            return this;
        }
    }
}

namespace twLogStatic
{
    using twLogging;

    /// <summary>
    /// The application-wide logger.
    /// </summary>
    public static class LLog
    {
        public static ITWLog AppLog { get; } = new TWLog();
    }
}
