using System;
using System.Collections.Generic;
using System.Linq;
using Welvirel.Base.Diagnostics.Interfaces;


namespace Welvirel.Base.Util
{
    /// <summary>
    /// Scheduler for unittests. The goal is to run a certain set of threads multiple times in a given sequence. Tasks are repeated until
    /// thread is removed from schedule or process is terminated.
    /// 
    /// This class is implemented as a singleton
    /// </summary>
    public class ThreadScheduler
    {
        private static ThreadScheduler s_instance;
        
        private Dictionary<String, UnitTestThread> m_scheduledThreads;

        // Set when a thread is added or removed, because that invalidates a running enumerator.
        private Boolean m_isScheduleChanged;

        public static ThreadScheduler Instance 
        {
            get
            {
                // Lazy creation without locking; meant for single-threaded unit tests.
                if (s_instance == null)
                {
                    s_instance = new ThreadScheduler();
                }
                return s_instance;
            }
        }

        public static void ReleaseInstance()
        {
            // Gives the next test an empty schedule; threads scheduled before are forgotten.
            s_instance = null;
        }

        /// <summary>
        /// run threads multiple times in order to get sufficient time to modify thread object.
        /// </summary>
        /// <param name="count"></param>
        public void Run(int count)
        {
            // Simulated time and threads only make sense in unit test mode.
            Check.AssertException(SystemTime.OperationMode == OperationMode.UNITTEST_OPERATION);
            Check.AssertException(ThreadFactory.OperationMode == OperationMode.UNITTEST_OPERATION);

            // The enumerator is kept across steps, so each step runs the next thread in
            // round-robin order.
            Dictionary<string, UnitTestThread>.ValueCollection.Enumerator iter = m_scheduledThreads.Values.GetEnumerator();

            while (count > 0)
            {
                count--;

                Check.AssertException(SystemTime.OperationMode == OperationMode.UNITTEST_OPERATION, "should be set to unittest operation");

                // increment global timer by one tick (run tasks which stores ticks as values)
                SystemTime.IncrementTimeMs();

                if(m_scheduledThreads.Count > 0)
                {
                    // complete iteration in all situations (end of list, add/remove elements to/from list)
                    if (m_isScheduleChanged || !iter.MoveNext())
                    {
                        m_isScheduleChanged = false;
                        iter = m_scheduledThreads.Values.GetEnumerator();
                        // iterator invalid repair it!
                        iter.MoveNext();
                    }

                    // Each step runs one DoWork call of one thread, so count 6 with 3 threads
                    // gives each thread two calls.
                    iter.Current.DoWork();
                }
            }
        }

        public Boolean IsScheduled(UnitTestThread thread)
        {
            // Threads are identified by Id, so two threads with the same id count as the same.
            return this.m_scheduledThreads.ContainsKey(thread.Id);
        }

        internal void AddThread(UnitTestThread thread)
        {
            Check.AssertException(!m_scheduledThreads.ContainsKey(thread.Id), "don't insert tasks twice");

            m_scheduledThreads.Add(thread.Id, thread);
            m_isScheduleChanged = true;
        }
        
        internal void RemoveThread(UnitTestThread thread)
        {
            Check.AssertException(m_scheduledThreads.ContainsKey(thread.Id), "don't remove tasks twice");

            m_scheduledThreads.Remove(thread.Id);
            m_isScheduleChanged = true;
        }

        private ThreadScheduler()
        {
            m_scheduledThreads = new Dictionary<string, UnitTestThread>();
        }
    }
}
