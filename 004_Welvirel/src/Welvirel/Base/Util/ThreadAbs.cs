using System;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// Abstract base class for different kind of threads. Currently the following derived classes are existent: ThreadWrapper,
    /// CSharpThread, Unittest Thread.
    /// Derived classes can offer thread-like-functionality for different operation environments with the same API.
    /// 
    /// Derived classes:
    /// 1. ThreadWrapper wrapping the thread implementation of the current operation mode.
    /// 2. UnitTestThread for using threads in unittests, scheduled by ThreadScheduler
    /// 3. CSharpThread offering really working c# threads via underlying C#-Thread class
    /// </summary>
    public abstract class ThreadAbs : IdentifiableIfc
    {
        private String m_id;
        
        // Work provided via constructor and Run() method of thread implementation
        private DoWork m_doWork;
        /// <summary>
        /// Passed to the real thread as its entry point; DoWork is what the unit test scheduler
        /// calls instead.
        /// </summary>
        private ThreadStart m_run;
        
        // most general priority primitive
        private ThreadPriority m_priority;

        // Implementation have to provide a method which permits other threads to request the stopping of their thread
        public abstract Boolean IsStopRequested { get; }
        
        public abstract void Start();

        public abstract void Stop();

        public abstract void Abort();

        public String Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// The setter always calls OnPriorityChanged so that derived classes can push the value to
        /// a thread that is already running.
        /// </summary>
        public ThreadPriority Priority
        {
            get { return this.m_priority; }
            set
            {
                this.m_priority = value;
                OnPriorityChanged();
            }
        }

        public DoWork DoWork
        {
            get { return this.m_doWork; }
        }

        public ThreadStart Run
        {
            get { return this.m_run; }
        }

        /// <summary>
        /// No argument checks here; ThreadWrapper checks for nulls only when it creates the inner
        /// thread.
        /// </summary>
        public ThreadAbs(String id, ThreadStart run, DoWork doWork)
        {
            this.m_id = id;
            this.m_run = run;
            this.m_doWork = doWork;
        }

        /// <summary>
        /// Called after m_priority is updated, so an override can read Priority to get the new
        /// value.
        /// </summary>
        protected virtual void OnPriorityChanged()
        {
            
        }
    }
}
