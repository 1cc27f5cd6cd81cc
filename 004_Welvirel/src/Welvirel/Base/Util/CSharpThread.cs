using System;
using System.Linq;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;


namespace Welvirel.Base.Util {
    /// <summary>
    /// Thread implementation based on the C# Thread class.
    /// </summary>
    public class CSharpThread : ThreadAbs {
        private Thread m_thread;

        private Boolean m_isStopRequested;

        public override Boolean IsStopRequested
        {
            get { return m_isStopRequested; } }

        public CSharpThread(String id, ThreadStart run, DoWork doWork) : base(id, run, doWork)
        {
            
        }

        public override void Start()
        {
            m_isStopRequested = false;

            // A second Start while the thread exists only clears the stop request.
            if (m_thread == null)
            {
                m_thread = new Thread(Run);
                m_thread.Name = Id;
                // Priority can only be set on a real thread after it has been created, so it is
                // applied here before Start.
                m_thread.Priority = Priority;
                m_thread.Start();
            }
        }

        public override void Stop()
        {
            // request thread termination
            m_isStopRequested = true;

            // only stop if thread has been started
            if (m_thread != null)
            {
                // wait for 5000 ms
                if (!m_thread.Join(5000))
                {
                    // force block and termination of task regardless what happened
                    Abort();
                }
                m_thread = null;
            }
        }

        public override void Abort()
        {
            // only abort if thread has been started
            if (m_thread != null)
            {
                // force block and termination of task regardless what happened
                m_thread.Abort();
                // waiting for 5000 ms
                m_thread.Join(5000);
                m_thread = null;
            }
        }

        protected override void OnPriorityChanged ()
        {
	        base.OnPriorityChanged ();
            // A priority set before Start is applied in Start instead.
            if (m_thread != null)
	        {
                m_thread.Priority = Priority;
	        }
        }
    }
}
