/*
 * Supplies the millisecond tick that timeouts are measured against: the environment tick count in
 * normal operation, or a counter that ThreadScheduler.Run advances by one per step in unit-test
 * mode.
 */
using System;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// Reference to current time used in platform unabhaengiger way.
    /// </summary>
    public static class SystemTime
    {
        private static OperationMode s_mode;
        /// <summary>
        /// Simulated clock; it only grows through IncrementTimeMs.
        /// </summary>
        private static int s_time;

        internal static OperationMode OperationMode
        {
            get { return s_mode; }
            set { s_mode = value; }
        }

        public static int Now
        {
            get
            {
                switch (s_mode)
                {
                    case OperationMode.NORMAL_OPERATION:
                        // This value wraps around, so callers such as TimeoutChecker compare
                        // differences of values.
                        return Environment.TickCount;
                    case OperationMode.UNITTEST_OPERATION:
                        return s_time;
                    default:
                        Check.AssertException(false, "operation mode not supported, mode:" + s_mode.ToString());
                        return s_time;
                }
            }
        }

        internal static void IncrementTimeMs()
        {
            s_time++;
        }

    }
}
