namespace Welvirel.Base.Diagnostics.Interfaces {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Globalization;
  using System.Threading;

  /// <summary>
  /// The base logger class to log all data to the underlying logger component.
  /// </summary>
  public sealed class Logger {

    #region Public properties

    /// <summary>
    /// Gets or sets the logger service implementation
    /// </summary>
    public static LoggerServiceIfc Implementation {
      // Every write goes through WriteLog, which forwards entries on the worker thread; with no
      // implementation set, queued entries are dequeued and dropped.
      get {
        return s_implementation;
      }

      set {
        s_implementation = value;
      }
    }

    /// <summary>
    /// Returns the actual number of messages inside the queue
    /// </summary>
    public static int LogQueueCount {
      get {
        // Read without taking the queue lock; Run calls this while already holding it, so the
        // value is exact there but only approximate from other threads.
        return s_queue.Count;
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Writes a log entry based on the message object passed in, with the given category
    /// and severity of 'Information'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    /// <param name="category">Category to be used (e.g. 'General')</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_DEFAULT")]
    public static void Write(object message, string category) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Information, Message = message.ToString(), Category = category, ExtendedProperties = null });
    }

    /// <summary>
    /// Writes the error.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="category">The category.</param>
    /// <param name="dictionary">Additional dictionary for extended log parameters</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_DEFAULT")]
    public static void Write(object message, string category, Dictionary<String, Object> dictionary) {
      // Calls to this method are removed at compile time unless LOG_ALL or LOG_DEFAULT is defined,
      // so the message expression is not evaluated either.
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Information, Message = message.ToString(), Category = category, ExtendedProperties = dictionary });
    }

    /// <summary>
    /// Writes a log entry based on the message object passed in, with category "Error"
    /// and severity of 'Error'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_ERRORS")]
    public static void WriteError(object message) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Error, Message = message.ToString(), Category = "Error", ExtendedProperties = null });
    }

    /// <summary>
    /// Writes the error.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="dictionary">Additional dictionary for extended log parameters</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_ERRORS")]
    public static void WriteError(object message, Dictionary<String, Object> dictionary) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Error, Message = message.ToString(), Category = "Error", ExtendedProperties = dictionary });
    }

    /// <summary>
    /// Writes a warning log entry only once based on the message param  in, with category "Warning"
    /// and severity of 'Warning'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_WARNINGS")]
    public static void WriteWarningOnce(object message) {
      // The registry is keyed by the caller's source file and line, so only the first call from
      // each call site counts as new and writes the warning.
      if (!IsWriteOnceCallRegistered()) {
        Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Warning, Message = message.ToString(), Category = "Warning", ExtendedProperties = null });
      }
    }

    /// <summary>
    /// Writes the warning once.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="dictionary">Additional dictionary for extended log parameters</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_WARNINGS")]
    public static void WriteWarningOnce(object message, Dictionary<String, Object> dictionary) {
      if (!IsWriteOnceCallRegistered()) {
        Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Warning, Message = message.ToString(), Category = "Warning", ExtendedProperties = dictionary });
      }
    }

    /// <summary>
    /// Writes a warning log entry based on the message object passed in, with category "Warning"
    /// and severity of 'Warning'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    [Conditional("LOG_WARNINGS")]
    [Conditional("LOG_ALL")]
    public static void WriteWarning(object message) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Warning, Message = message.ToString(), Category = "Warning", ExtendedProperties = null });
    }

    /// <summary>
    /// Writes the warning.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="dictionary">Additional dictionary for extended log parameters</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_WARNINGS")]
    public static void WriteWarning(object message, Dictionary<String, Object> dictionary) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Warning, Message = message.ToString(), Category = "Warning", ExtendedProperties = dictionary });
    }

    /// <summary>
    /// Writes a debug log entry based on the message object passed in, with category "Debug"
    /// and severity of 'Verbose'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    [Conditional("DEBUG")]
    [Conditional("LOG_ALL")]
    public static void WriteDebug(object message) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Verbose, Message = message.ToString(), Category = "Debug", ExtendedProperties = null });
    }

    /// <summary>
    /// Writes the debug.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="dictionary">Additional dictionary for extended log parameters</param>
    [Conditional("LOG_ALL")]
    [Conditional("DEBUG")]
    public static void WriteDebug(object message, Dictionary<String, Object> dictionary) {
      Logger.WriteLog(new LogEntry() { Severity = TraceEventType.Verbose, Message = message.ToString(), Category = "Debug", ExtendedProperties = dictionary });
    }

    /// <summary>
    /// Writes a log entry based on the message object passed in, with category "Activity"
    /// and severity of 'Information'
    /// </summary>
    /// <param name="message">Message object to log.</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_ACTIVITIES")]
    public static void WriteActivity(object message) {
      // A null message throws NullReferenceException here on the caller's thread, before anything
      // is queued.
      Logger.WriteLog(new LogEntry() {
        Severity = TraceEventType.Information,
        Message = message.ToString(),
        Category = "Activity",
        ExtendedProperties = null
      });
    }

    /// <summary>
    /// Formats a log entry based on the message string and parameters passed in, with category "Activity"
    /// and severity of 'Information'
    /// </summary>
    /// <param name="message">Format string to log</param>
    /// <param name="args">Format args</param>
    [Conditional("LOG_ALL")]
    [Conditional("LOG_ACTIVITIES")]
    public static void WriteActivity(object message, params object[] args) {
      // Formatting uses the invariant culture, so numbers and dates look the same on every
      // machine; a malformed format string throws FormatException in the caller.
      Logger.WriteLog(new LogEntry() {
        Severity = TraceEventType.Information,
        Message = string.Format(CultureInfo.InvariantCulture, message.ToString(), args),
        Category = "Activity",
        ExtendedProperties = null
      });
    }

    /// <summary>
    /// Formats a log entry based on the message string with extended properties as dictionary, with category "Activity" and severity of 'Information'
    /// </summary>
    /// <param name="message">Format string to log</param>
    /// <param name="dictionary">Dictionary consisting of extended properties</param>
    [Conditional("LOG_ACTIVITIES")]
    [Conditional("LOG_ALL")]
    public static void WriteActivity(string message, IDictionary<string, object> dictionary) {
      Logger.WriteLog(new LogEntry() {
        Severity = TraceEventType.Information,
        Message = message.ToString(),
        Category = "Activity",
        ExtendedProperties = dictionary
      });
    }

    /// <summary>
    /// Starts the logger background thread.
    /// </summary>
    public static void StartLogger() {

      // The check and the set of s_isStarted share one lock, so two first writes start one worker.
      lock (s_queue) {
        if (!s_isStarted) {
          s_isStopRequested = false;
          s_worker = new Thread(new ThreadStart(Logger.Run));

          // Clearing here lets each call site of WriteWarningOnce register itself again after a
          // restart.
          lock (Logger.s_messageRegistry) {
            Logger.s_messageRegistry.Clear();
          }

          // The event is created before Start, because Run waits on it as its first step.
          s_newItemEvent = new ManualResetEvent(false);
          s_worker.Name = "Welvirel.Base.Diagnostics.Interfaces.Logger - Worker Thread";
          // Lowest priority and a background thread let logging never hold up the device traffic or
          // keep the process alive at exit.
          s_worker.Priority = ThreadPriority.Lowest;
          s_worker.IsBackground = true;
          s_worker.Start();

          s_isStarted = true;
        }
      }
    }

    /// <summary>
    /// Joins the logger background thread.
    /// </summary>
    public static void StopLogger() {
      // The worker keeps running until the queue is empty once a stop is requested; Set wakes it
      // if it is waiting.
      s_isStopRequested = true;
      // Before the first entry there is no event and no worker to stop.
      s_newItemEvent?.Set();
      // Waits at most 100 ms, so entries still queued after that may never be written.
      s_worker?.Join(100);
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Restricted constructor - do nothing.
    /// </summary>
    private Logger() { }

    #endregion

    #region Private methods

    /// <summary>
    /// Returns whether or not the <i>WriteOnce</i> call is registered.
    /// </summary>
    /// <returns>True if the <i>WriteOnce</i> call is registered, false otherwise.</returns>
    private static bool IsWriteOnceCallRegistered() {

      // Starts as true; it becomes false only when the key is new in the registry.
      bool returnValue = true;

      StackTrace stackTrace = new StackTrace(true);
      // Frame 0 is this method and frame 1 is the WriteWarningOnce overload, so frame 2 is the
      // code that called it.
      StackFrame callerFrame = stackTrace.GetFrame(2);

      // Without debug symbols the file name is null and the line is 0, so all call sites share one
      // key and only the first one counts as new.
      string unitName = callerFrame.GetFileName();
      int lineNumber = callerFrame.GetFileLineNumber();

      string key = string.Format(CultureInfo.InvariantCulture, "{0}{1}", unitName, lineNumber);

      lock (s_messageRegistry) {
        if (!s_messageRegistry.Contains(key)) {
          s_messageRegistry.Add(key);
          returnValue = false;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Writes the log.
    /// </summary>
    /// <param name="logEntry">The log entry.</param>
    private static void WriteLog(LogEntry logEntry) {
      // Entries written after StopLogger are dropped, and they keep being dropped because nothing
      // resets s_isStopRequested.
      if (s_isStopRequested) {
        return;
      }

      if (!s_isStarted) {
        StartLogger();
      }

      lock (s_queue) {

        // With a limit of 200 the queue can hold 201 entries; once it is full the oldest entry
        // makes room for the new one.
        if (s_queue.Count <= Logger.MAX_LOG_QUEUE_SIZE) {
          s_queue.Enqueue(logEntry);
          s_newItemEvent.Set();
        }
        else {
          // Discard first entry, because the logging queue is full.
          s_queue.Dequeue();
          s_queue.Enqueue(logEntry);
        }
      }
    }

    /// <summary>
    /// Processes the logging queue.
    /// </summary>
    private static void Run() {
      // Blocks until the first entry arrives; -1 means wait forever.
      s_newItemEvent.WaitOne(-1);

      while (!s_isStopRequested || (s_isStopRequested && LogQueueCount > 0)) {
        LogEntry entry = null;

        lock (s_queue) {
          entry = s_queue.Dequeue();

          // Resets the event only while holding the lock, so a writer cannot set it between the
          // empty check and the reset and leave an entry waiting.
          if (LogQueueCount == 0) {
            s_newItemEvent.Reset();
          }
        }

        if (Implementation != null) {
          // Called outside the queue lock, so slow output does not block writers.
          Implementation.WriteEntry(entry);
        }

        if (!s_isStopRequested) {
          // After a stop request there is no waiting here, so the loop drains whatever is left in
          // the queue.
          s_newItemEvent.WaitOne();
        }
      }

      // Cleared only after the worker finishes, so a StartLogger call before then does not create
      // a second worker.
      s_isStarted = false;
    }

    #endregion

    #region Private variables

    /// <summary>
    /// Variable for the max queue size
    /// </summary>
    private const int MAX_LOG_QUEUE_SIZE = 200;

    /// <summary>
    /// Variable for the log queue as FIFO message buffer
    /// </summary>
    private static Queue<LogEntry> s_queue = new Queue<LogEntry>();

    /// <summary>
    /// Variable for the stop request flag
    /// </summary>
    private static bool s_isStopRequested = false;

    /// <summary>
    /// Variable for the logger service implementation
    /// </summary>
    private static LoggerServiceIfc s_implementation;

    /// <summary>
    /// Variable for the logger state
    /// </summary>
    private static bool s_isStarted = false;

    /// <summary>
    /// Variable for the new item event
    /// </summary>
    private static EventWaitHandle s_newItemEvent;

    /// <summary>
    /// Variable for the logger worker thread
    /// </summary>
    private static Thread s_worker;

    /// <summary>
    /// Variable for the debug message registry
    /// </summary>
    private static HashSet<String> s_messageRegistry = new HashSet<String>();

    #endregion
  }
}
