/*
 * Creates the thread implementation for the current operation mode: real CSharpThread objects in
 * normal operation, or UnitTestThread objects that the scheduler steps in unit-test mode.
 * ThreadWrapper calls this on each start, so a mode switch affects only threads started
 * afterwards.
 */
using System;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    internal static class ThreadFactory {
        private static OperationMode s_mode;


        public static OperationMode OperationMode
        {
            get { return s_mode; }
            set { s_mode = value; }
        }

        public static ThreadAbs CreateThread(String id, ThreadStart run, DoWork doWork)
        {
            switch (s_mode)
            {
                case OperationMode.NORMAL_OPERATION:
                    return new CSharpThread(id, run, doWork);
                case OperationMode.UNITTEST_OPERATION:
                    return new UnitTestThread(id, run, doWork);
                default:
                    Check.AssertException(false, "operation mode not supported, mode:" + s_mode.ToString());
                    return null;
            }
        }
    }
}
