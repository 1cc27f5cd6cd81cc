using System;
using System.Linq;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// There are three different possibilities for using this class.
    /// 1. Tell the timespan and timeoutcheck
    /// 2. Define timeout and reset timeoutcheck at a defined point.
    /// 3. Define timespan during object lifetime
    /// </summary>
    public class TimeoutChecker
    {
        // invariant: m_timeOutMs >= 0
        // invariant: m_endTime = (now + m_timeoutMs) if now <= m_endTime, else m_endTime if now > m_endTime

        private int m_timeoutMs;
        /// <summary>
        /// Absolute end time in SystemTime.Now units, set again by Reset.
        /// </summary>
        private int m_endTime;

        public TimeSpan TimeOutTimeSpanTimeSpan
        {
            get {
                return TimeSpan.FromMilliseconds(this.m_timeoutMs);
            }
            set {
                Check.AssertException(value.TotalMilliseconds >= 0, "time specified must be greater or equal to zero");

                // Fractions of a millisecond are cut off, so 1.9 ms becomes 1.
                this.m_timeoutMs = (int) value.TotalMilliseconds;

                Reset();
            }
        }

        public TimeSpan RemainingTimeSpan
        {
            // Negative once the timeout has passed.
            get { return TimeSpan.FromMilliseconds(this.m_endTime - SystemTime.Now); }
        }

        public int TimeOutTimeSpan
        {
            get { return m_timeoutMs; }
            set {
                Check.AssertException(value >= 0, "time specified must be greater or equal to zero");

                this.m_timeoutMs = value;

                // time out will be started at this point
                Reset();
            }
        }

        public int RemainingTime
        {
            // indepedent from the time being. Returns remaining time taking into accout all Resets during lifetime of TimeoutChecker-instance.
            get { return this.m_endTime - SystemTime.Now; }
        }

        /// <summary>
        /// returns true if the end time has been reached
        /// </summary>
        public Boolean IsTimeOut
        {
            get {
                // fullfill post-condition: return true if current time is greater or equal to end time, return false otherwise (timeout couldn't occurred)
                return (this.m_endTime - SystemTime.Now) <= 0;
            }
        }

        /// <summary>
        /// provides times related to start time independent on the value of end time
        /// </summary>
        public void Reset()
        {
            // Wraps in int arithmetic near int.MaxValue; IsTimeOut stays correct because it
            // compares the difference.
            this.m_endTime = SystemTime.Now + this.m_timeoutMs;
        }

        public TimeoutChecker()
        {
            // no timeout set
            this.m_timeoutMs = 0;
        }

        public TimeoutChecker(int timeSpan)
        {
            // Goes through the property so that the checks and Reset also apply on construction.
            TimeOutTimeSpan = timeSpan;
        }

        public TimeoutChecker(TimeSpan timeSpan)
        {
            TimeOutTimeSpanTimeSpan = timeSpan;
        }
    }
}
