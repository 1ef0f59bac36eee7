using log4net;
using System;

namespace YiTranslate
{
    /// <summary>
    /// 输出到控制台并写入日志; its own logger, so it works without App.
    /// </summary>
    public static class MyConsole
    {
        // Keyed on log4net's assembly: the same default repository App configures, without
        // reading this assembly's WPF attributes (which fails where WPF is missing).
        private static readonly ILog log = LogManager.GetLogger(typeof(ILog).Assembly, typeof(MyConsole));

        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
            log.Info(message);
        }
    }
}
