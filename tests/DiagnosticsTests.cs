/*
 * Tests the static Logger and Check/ExceptionHandler facades against services defined in the test
 * classes. Each LoggingTests constructor installs a fresh Service with a second recording logger
 * as the global Logger.Implementation. xUnit builds a new instance per test, so each test starts
 * with empty loggers. Entries reach the loggers asynchronously, so results are read through
 * Written, which polls until enough entries arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Tests
{
    /// <summary>
    /// Job 12: Logger queues entries to its service, which hands them to each of its loggers.
    /// </summary>
    public class LoggingTests
    {
        private sealed class RecordingLogger : LoggerIfc
        {
            public readonly ConcurrentQueue<LogEntry> Entries = new();

            public void WriteEntry(LogEntry entry) => Entries.Enqueue(entry);
        }

        private sealed class Service : LoggerServiceAbs
        {
            public RecordingLogger Default;

            /// <summary>
            /// Keeps a reference to the logger the base class asks for, so tests can read what the
            /// service's default logger received.
            /// </summary>
            protected override LoggerIfc CreateDefaultLogger() => Default = new RecordingLogger();
        }

        private sealed class ThrowingLogger : LoggerIfc
        {
            public void WriteEntry(LogEntry entry) => throw new InvalidOperationException();
        }

        private readonly Service m_service = new();
        private readonly RecordingLogger m_second = new();

        public LoggingTests()
        {
            m_service.AddLogger(m_second);
            Logger.Implementation = m_service;
        }

        /// <summary>
        /// Waits up to 5 s for at least count entries, then formats all of them, not just count.
        /// Any extra entries make the following Assert.Equal fail.
        /// </summary>
        private string[] Written(RecordingLogger logger, int count)
        {
            SpinWait.SpinUntil(() => logger.Entries.Count >= count, 5000);
            return logger.Entries.Select(e => $"{e.Severity} {e.Category} {e.Message}").ToArray();
        }

        [Fact]
        public void EntriesReachTheServiceAndEachOfItsLoggers()
        {
            Logger.Write("started", "General");
            Logger.WriteError("failed");
            Logger.WriteWarning("late");
            Logger.WriteDebug("step");

            // The expected strings show the mapping: WriteError and WriteWarning use their
            // severity name as the category, and WriteDebug gives severity Verbose with category
            // Debug.
            string[] expected = { "Information General started", "Error Error failed", "Warning Warning late", "Verbose Debug step" };
            Assert.Equal(expected, Written(m_service.Default, 4));
            Assert.Equal(expected, Written(m_second, 4));
        }

        [Fact]
        public void WarningOnceIsWrittenOnceFromOneCallSite()
        {
            for (int i = 0; i < 3; i++)
            {
                Logger.WriteWarningOnce("loop " + i);
            }
            Logger.WriteWarningOnce("other site");

            // Written returns as soon as two entries are in. The sleep first gives any duplicate
            // warnings from the loop time to arrive, so that they would show up in the comparison.
            Thread.Sleep(200);
            Assert.Equal(new[] { "Warning Warning loop 0", "Warning Warning other site" }, Written(m_second, 2));
        }

        [Fact]
        public void SameLoggerAddedTwiceIsReportedAndNotAdded()
        {
            m_service.AddLogger(m_second);
            m_service.WriteEntry(new LogEntry("once", "General", TraceEventType.Information, null));

            // The rejected second registration shows up as a warning entry. The "once" entry then
            // appears only one time in m_second, which shows the logger was not added twice.
            Assert.Equal(new[] { "Warning warning don't register the same logger twice", "Information General once" }, Written(m_second, 2));
        }

        [Fact]
        public void LoggerThatThrowsLeavesTheLoggersOpenToChange()
        {
            Service service = new();
            service.AddLogger(new ThrowingLogger());

            // The logger's exception comes straight out of WriteEntry. AddLogger then runs on
            // another thread with a 5 s limit, so if the throw left the loggers locked, the test
            // fails instead of hanging.
            Assert.Throws<InvalidOperationException>(() => service.WriteEntry(new LogEntry("lost", "General", TraceEventType.Information, null)));
            Assert.True(Task.Run(() => service.AddLogger(m_second)).Wait(5000));
        }
    }

    /// <summary>
    /// Job 13: Check with its default checker, and ExceptionHandler.
    /// </summary>
    public class CheckTests
    {
        private sealed class HandlerService : ExceptionHandlerServiceIfc
        {
            public Exception Handled;

            public bool HandleException(Exception toHandle)
            {
                Handled = toHandle;
                return true;
            }
        }

        [Fact]
        public void FailedChecksThrowAssertionExceptionWithTheMessage()
        {
            Check.AssertException(true, "holds");

            Assert.Equal("broken", Assert.Throws<AssertionException>(() => Check.AssertException(false, "broken")).Message);
            // A null string fails the not-null check first, so ArgumentNotNullOrEmptyString
            // reports ArgumentNotNull for null and its own message only for "".
            Assert.Equal("ArgumentNotNull, Argument cannot be null: port",
                         Assert.Throws<AssertionException>(() => Check.ArgumentNotNull(null, "port")).Message);
            Assert.Equal("ArgumentNotNull, Argument cannot be null: id",
                         Assert.Throws<AssertionException>(() => Check.ArgumentNotNullOrEmptyString(null, "id")).Message);
            Assert.Equal("ArgumentNotNullOrEmptyString, String cannot be empty: id",
                         Assert.Throws<AssertionException>(() => Check.ArgumentNotNullOrEmptyString("", "id")).Message);
        }

        [Fact]
        public void ExceptionHandlerHandsTheExceptionToItsServiceAndReportsItUnhandledWithout()
        {
            HandlerService service = new();
            InvalidOperationException exception = new();

            // Implementation is static, so the test clears it before starting and again at the
            // end, leaving no handler installed for other tests.
            ExceptionHandler.Implementation = null;
            Assert.False(ExceptionHandler.HandleException(exception));
            ExceptionHandler.Implementation = service;
            Assert.True(ExceptionHandler.HandleException(exception));
            Assert.Same(exception, service.Handled);
            ExceptionHandler.Implementation = null;
        }
    }
}
