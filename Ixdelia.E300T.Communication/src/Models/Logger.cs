using NLog;

namespace Ixdelia.E300T.Communication.Models
{
    /// <summary>
    /// Writes the link's diagnostics through NLog's "logfile" logger, as the file managers do.
    /// </summary>
    public class Logger
    {
        public static Logger Instance { get; } = new Logger();

        private readonly NLog.Logger _logger = LogManager.GetLogger("logfile");

        public void Info(string message)
        {
            _logger.Info(message);
        }
    }
}
