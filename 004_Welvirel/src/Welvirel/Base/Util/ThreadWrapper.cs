using System;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// Wraps the inner thread object to make it easier for client sofrware to use multiple thread implementations when needed.
    /// </summary>
    public class ThreadWrapper : ThreadAbs
    {
        private ThreadAbs m_thread;

        // Kept here, because Stop clears the inner thread that holds the request.
        private Boolean m_isStopRequested;

        public ThreadAbs InnerThread
        {
            get { return m_thread; }
        }

        public override Boolean IsStopRequested
        {
            // True from Stop until the next Start.
            get { return this.m_isStopRequested || (this.m_thread != null && this.m_thread.IsStopRequested); }
        }

        public ThreadWrapper(String id, ThreadStart run, DoWork doWork) : base(id, run, doWork)
        {
            // Sets the default through the property; no inner thread exists yet, so nothing else
            // happens.
            Priority = ThreadPriority.Normal;
        }

        /// <summary>
        /// start of an already started thread has no effect
        /// </summary>
        public override void Start()
        {
            m_isStopRequested = false;

            // only start if thread hasn't been already started
            if (m_thread == null)
            {
                CreateThread();

                // Calling Start again after Stop creates a new inner thread, because Stop clears
                // the reference.
                m_thread.Start();
            }
        }

        public override void Stop()
        {
            m_isStopRequested = true;

            if (m_thread != null)
            {
                // request thread termination
                m_thread.Stop();
                // The reference is cleared even if the inner Stop did not end the work.
                m_thread = null;
            }
        }

        public override void Abort()
        {
            if (m_thread != null)
            {
                // force thread termination
                try
                {
                    m_thread.Abort();
                }
                catch (ThreadAbortException)
                {
                    //ignore - intended behaviour - state handled on upper level
                }
                m_thread = null;
            }
        }

        private void CreateThread()
        {
            // Checked only here, so a wrapper with null arguments fails on Start, not on
            // construction.
            Check.AssertException(Run != null);
            Check.AssertException(DoWork != null);
            Check.AssertException(Id != null);

            // The kind of thread created depends on the operation mode at Start, not at
            // construction.
            m_thread = ThreadFactory.CreateThread(Id, Run, DoWork);
            m_thread.Priority = Priority;
        }

        protected override void OnPriorityChanged()
        {
            base.OnPriorityChanged();

            if (InnerThread != null)
            {
                InnerThread.Priority = Priority;
            }
        }
    }
}
