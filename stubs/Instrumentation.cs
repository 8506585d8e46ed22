// Stand-in for the maker's update4u.SPS.Instrumentation logging library, which no registry serves:
// only the members the service calls, writing each entry to standard error.
using System;

namespace update4u.SPS.Instrumentation
{
    public interface ILogger
    {
        void Error(string message);
    }

    public static class LoggerManager
    {
        public static ILogger GetLog(string name)
        {
            return new ConsoleLogger(name);
        }

        private class ConsoleLogger : ILogger
        {
            private readonly string _Name;

            public ConsoleLogger(string name)
            {
                _Name = name;
            }

            public void Error(string message)
            {
                Console.Error.WriteLine(DateTime.Now.ToString("s") + " ERROR " + _Name + ": " + message);
            }
        }
    }
}
