namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Service installed in Logger; it receives every entry from the logger worker thread.
    /// </summary>
    public interface LoggerServiceIfc
    {
        void WriteEntry(LogEntry entry);
    }
}
