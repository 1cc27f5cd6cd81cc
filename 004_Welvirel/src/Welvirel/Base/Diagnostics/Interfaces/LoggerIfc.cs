namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Writes a log entry to one output.
    /// </summary>
    public interface LoggerIfc
    {
        void WriteEntry(LogEntry entry);
    }
}
