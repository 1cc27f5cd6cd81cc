using System;
using System.Linq;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// Thread replacement to be used in unittest framework.
    /// 
    /// Unittest thread allows a cpu-core-independent way of running tasks in abstracted quasi-parallelism.
    /// Instead of running a C#-Thread, the thread is added to the ThreadScheduler, which invokes its DoWork in turn
    /// with the other scheduled threads.
    /// </summary>
    public class UnitTestThread : ThreadAbs
    {
        private Boolean m_isStopRequested;

        public override Boolean IsStopRequested
        {
            get { return m_isStopRequested; }
        }

        public UnitTestThread(String id, ThreadStart run, DoWork doWork) : base(id, run, doWork)
        {
        }

        public override void Start()
        {
            // Clearing the stop request allows a stopped thread to be started again.
            m_isStopRequested = false;

            // schedule thread only once
            if (!ThreadScheduler.Instance.IsScheduled(this))
            {
                ThreadScheduler.Instance.AddThread(this);
            }
        }

        public override void Stop()
        {
            // request thread termination
            m_isStopRequested = true;

            // remove thread from schedule if necessary
            if (ThreadScheduler.Instance.IsScheduled(this))
            {
                // Remove only when scheduled, because RemoveThread asserts on a missing id.
                ThreadScheduler.Instance.RemoveThread(this);
            }
        }

        /// <summary>
        /// stop thread unconditionally
        /// </summary>
        public override void Abort()
        {
            // A simulated thread cannot be forced to stop, so Abort is the same as Stop.
            Stop();
        }
    }
}
