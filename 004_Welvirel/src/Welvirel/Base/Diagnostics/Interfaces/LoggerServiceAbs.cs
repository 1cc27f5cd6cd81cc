namespace Welvirel.Base.Diagnostics.Interfaces {
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Threading;

  public abstract class LoggerServiceAbs : LoggerServiceIfc, LoggerIfc {

    #region constructor

    /// <summary>
    /// constructor
    /// </summary>
    public LoggerServiceAbs() {
      // ReaderWriterLock allows many WriteEntry calls at once but only one change to the list at a
      // time.
      m_lock = new ReaderWriterLock();
      m_loggerList = new List<LoggerIfc>();

      m_lock.AcquireWriterLock(-1);
      // CreateDefaultLogger is an abstract call made from the base constructor, so the derived
      // constructor has not run yet when it is called.
      LoggerIfc defaultLogger = CreateDefaultLogger();

      if (defaultLogger != null) {
        m_loggerList.Add(defaultLogger);
      }

      m_lock.ReleaseWriterLock();
    }

    #endregion
    #region public methods

    /// <summary>
    /// Adds a logger to the central logger component
    /// </summary>
    /// <param name="logger">the logger to be added</param>
    public void AddLogger(LoggerIfc logger) {
      // Contains is checked inside the writer lock, so two threads adding the same logger at once
      // add it once.
      m_lock.AcquireWriterLock(-1);
      if (!m_loggerList.Contains(logger)) {
        m_loggerList.Add(logger);
        m_lock.ReleaseWriterLock();
      }
      else {
        m_lock.ReleaseWriterLock();
        // A duplicate is reported through the loggers already registered and is not thrown as an
        // exception.
        LogEntry logEntry = new LogEntry("don't register the same logger twice", "warning", TraceEventType.Warning, null);
        WriteEntry(logEntry);
      }
    }

    /// <summary>
    /// Removes a logger from logger collection
    /// </summary>
    /// <param name="logger">the logger to be removed</param>
    public void RemoveLogger(LoggerIfc logger) {
      m_lock.AcquireWriterLock(-1);
      if (m_loggerList.Contains(logger)) {
        m_loggerList.Remove(logger);
        m_lock.ReleaseWriterLock();
      }
      else {
        m_lock.ReleaseWriterLock();
        LogEntry logEntry = new LogEntry("the given logger doesn't exist in the logger collection", "warning", TraceEventType.Warning, null);
        WriteEntry(logEntry);
      }
    }

    #endregion
    #region protected methods

    /// <summary>
    /// defines the logger to be present everytime
    /// </summary>
    /// <returns>the default logger, or null</returns>
    protected abstract LoggerIfc CreateDefaultLogger();

    #endregion
    #region LoggerIfc members

    /// <summary>
    /// creates a log entry
    /// </summary>
    /// <param name="entry">all information to create a log output</param>
    public void WriteEntry(LogEntry entry) {
      // The reader lock is released in finally, so a logger that throws does not block a later
      // AddLogger or RemoveLogger.
      m_lock.AcquireReaderLock(-1);

      try {
        foreach (LoggerIfc logger in m_loggerList) {
          logger.WriteEntry(entry);
        }
      }
      finally {
        m_lock.ReleaseReaderLock();
      }
    }

    #endregion
    #region private members

    /// <summary>
    /// holds the logger collection
    /// </summary>
    private List<LoggerIfc> m_loggerList;

    /// <summary>
    /// thread safe pattern
    /// </summary>
    private ReaderWriterLock m_lock;

    #endregion
  }
}
