/*
 * Adapts a named NLog logger to ILogger, forwarding each call to the matching NLog level.
 */
using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public class NLogLogger : ILogger
    {
        private readonly NLog.Logger _logger;

        public NLogLogger(string name)
        {
            _logger = NLog.LogManager.GetLogger(name);
        }

        public void Debug(string message)
        {
            _logger.Debug(message);
        }

        public void Information(string message)
        {
            _logger.Info(message);
        }

        public void ErrorException(string message, Exception exception)
        {
            // The exception's ToString, including its stack trace, follows the message after one
            // space, at Error level.
            _logger.Error(string.Format("{0} {1}", message, exception));
        }
    }
}
