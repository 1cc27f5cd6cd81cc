/*
 * Keeps the thread factory and the system clock in one shared operation mode, so thread creation
 * and time are either both real or both driven by the unit-test scheduler.
 */
using Welvirel.Base.Diagnostics.Interfaces;



namespace Welvirel.Base.Util
{
    public static class OperationModeSwitcher
    {
        /// <summary>
        /// Specify the current operation mode.
        /// </summary>
        public static OperationMode CurrentOperationMode
        {
            get
            {
                Check.AssertException(ThreadFactory.OperationMode == SystemTime.OperationMode, "unexpected system state");

                return ThreadFactory.OperationMode;
            }
        }

        public static void SwitchThreadingOperationMode(OperationMode mode)
        {
            Check.AssertException(ThreadFactory.OperationMode == SystemTime.OperationMode, "unexpected system state");

            // Both are set together; changing only one would make the asserts here and in
            // CurrentOperationMode fail.
            ThreadFactory.OperationMode = mode;
            SystemTime.OperationMode = mode;
        }
    }
}
