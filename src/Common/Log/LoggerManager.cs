/*
 * Hands out named loggers that write each error to Console.Error as "name: message", adding the
 * exception's text on a new line when one is given; Get<T> names the logger after T's full type
 * name.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log
{
    /// <summary>
    /// Gives named loggers that write to standard error.
    /// </summary>
    public static class LoggerManager
    {
        public static ILogger Get<T>()
        {
            return Get(typeof(T).FullName);
        }

        public static ILogger Get(string name)
        {
            return new StandardErrorLogger(name);
        }

        private class StandardErrorLogger : ILogger
        {
            private readonly string name;

            public StandardErrorLogger(string name)
            {
                this.name = name;
            }

            public void LogError(string message)
            {
                LogError(message, null);
            }

            public void LogError(string message, Exception exception)
            {
                // Console.Error is read at each write, so redirecting it later still captures the
                // output.
                Console.Error.WriteLine("{0}: {1}{2}", name, message, exception == null ? string.Empty : Environment.NewLine + exception);
            }
        }
    }
}
