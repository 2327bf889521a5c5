/*
 * Prints formatted messages to the Crestron console, prefixed with their level, when the level
 * reaches the minimum and the output is Console. A new Logger starts at Debug with output None,
 * the first enum members, so it prints nothing until SetOutput(LogOut.Console) is called.
 */
using Crestron.SimplSharp;

namespace Braretia.Driver.Helper.Logger
{
    public enum LogLevel
    {
        Debug,
        Information,
        Error
    }

    public enum LogOut
    {
        None,
        Console
    }

    public interface ILogger
    {
        void Debug(string format, params object[] args);

        void Information(string format, params object[] args);

        void Error(string format, params object[] args);
    }

    public class Logger : ILogger
    {
        #region Private Fields

        private LogLevel _logLevel;

        private LogOut _output;

        #endregion

        #region Methods

        public Logger SetLogLevel(LogLevel logLevel)
        {
            _logLevel = logLevel;
            return this;
        }

        public Logger SetOutput(LogOut output)
        {
            _output = output;
            return this;
        }

        public void Debug(string format, params object[] args)
        {
            Write(LogLevel.Debug, format, args);
        }

        public void Information(string format, params object[] args)
        {
            Write(LogLevel.Information, format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write(LogLevel.Error, format, args);
        }

        private void Write(LogLevel level, string format, object[] args)
        {
            // Levels compare by enum order, Debug < Information < Error: at Information, Debug
            // calls are dropped and the other two print, as in "[Error] message".
            if (level < _logLevel || _output != LogOut.Console)
            {
                return;
            }
            CrestronConsole.PrintLine(string.Format("[{0}] {1}", level, string.Format(format, args)));
        }

        #endregion
    }
}
