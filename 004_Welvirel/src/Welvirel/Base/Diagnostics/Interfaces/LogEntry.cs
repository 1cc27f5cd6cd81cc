using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// LogEntry object defines all the information that we send to our logging service.
    /// Typically course cannot dictate how all implementations handle output, but this
    /// may be usefull for designing a system wide property view. Some implementations do not
    /// implement some filters, like some implementations may be global while other
    /// have special features like per thread debug file.
    /// </summary>
    public class LogEntry
    {
        #region Public members

        /// <summary>
        /// Message to be logged
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }

            set
            {
                m_message = value;
            }
        }

        /// <summary>
        /// Category this message belongs to, each category defines a set
        /// of written messages.
        /// </summary>
        public string Category
        {
            get
            {
                return m_category;
            }

            set
            {
                m_category = value;
            }
        }

        /// <summary>
        /// Severity this message belongs to.
        /// </summary>
        public TraceEventType Severity
        {
            get
            {
                return m_severity;
            }

            set
            {
                m_severity = value;
            }
        }

        /// <summary>
        /// Hash map read/write. This is generic key value holder regarding message.
        /// </summary>
        public IDictionary<string, object> ExtendedProperties
        {
            // Created on first read, so callers can add entries without a null check. The setter
            // may store null, which is replaced again on the next read.
            get
            {
                if (m_extendedProperties == null)
                {
                    m_extendedProperties = new Dictionary<string, object>();
                }

                return m_extendedProperties;
            }

            set
            {
                m_extendedProperties = value;
            }
        }

        /// <summary>
        /// Thread name.
        /// </summary>
        public string ThreadName
        {
            get
            {
                return m_threadName;
            }

            set
            {
                m_threadName = value;
            }
        }

        /// <summary>
        /// Thread id.
        /// </summary>
        public string ThreadId
        {
            get
            {
                return m_threadId;
            }

            set
            {
                m_threadId = value;
            }
        }

        /// <summary>
        /// GMT timestamp when this object was created.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return m_timeStamp;
            }

            set
            {
                m_timeStamp = value;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>Not all implementations require all constructor parameters, defaults are usually used instead.</remarks>
        public LogEntry()
        {
            // Thread id, name and UTC time are taken from the thread that constructs the entry,
            // not from the thread that later writes it. Name may be null for unnamed threads.
            ThreadId = Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture);
            ThreadName = Thread.CurrentThread.Name;
            TimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>Not all implementations require all constructor parameters, defaults are usually used instead.</remarks>
        public LogEntry(
            object message,
            string category,
            TraceEventType severity,
            IDictionary<string, object> properties) : this()
        {
            // A null message or a null or empty category throws ArgumentNullException, even for an
            // empty category.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (string.IsNullOrEmpty(category))
            {
                throw new ArgumentNullException("category");
            }
            
            
            // The message object is turned into a string right away, so later changes to the
            // object do not affect the entry.
            Message = message.ToString();
            Category = category;
            Severity = severity;
            // A null properties argument is allowed; the getter creates an empty dictionary on
            // first read.
            ExtendedProperties = properties;
        }

        #endregion

        #region Non-public members

        /// <summary>
        /// Extended properties to describing the message for debugging purposes,
        /// e.g allows one to pass error codes, GUIDS, any defined strings.
        /// For the actual storage we have chosen to go with generic objects,
        /// because the deprecated Hashtable requires also nested hash tables
        /// and toString like operation. Private because the caller should
        /// use the accessor to access the dictionary.
        /// </summary>
        private IDictionary<string, Object> m_extendedProperties = null;

        /// <summary>
        /// Thread id as string.
        /// </summary>
        private string m_threadId = null;

        /// <summary>
        /// Thread name as string.
        /// </summary>
        private string m_threadName = null;

        /// <summary>
        /// Timestamp for this log entry.
        /// </summary>
        private DateTime m_timeStamp = DateTime.MinValue;

        /// <summary>
        /// Category for this log entry.
        /// </summary>
        private string m_category = string.Empty;

        /// <summary>
        /// Severity for this log entry.
        /// </summary>
        private TraceEventType m_severity = TraceEventType.Information;

        /// <summary>
        /// Log message.
        /// </summary>
        private string m_message = string.Empty;
        #endregion
    }
}
