namespace KivaCore.Loggers
{
    /// <summary>
    /// Service log of the equipment code. Lines go to whoever listens (the debug window) and are
    /// dropped when nobody does; Write may be called from any thread.
    /// </summary>
    public static class DebugLogger
    {
        public delegate void LogHandler(string log);

        public static event LogHandler Log;

        public static void Write(string log)
        {
            var handler = Log;
            if (handler != null)
                handler(log);
        }
    }
}
