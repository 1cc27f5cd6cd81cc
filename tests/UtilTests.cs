/*
 * Tests three utilities: a state machine driven by Run calls, thread wrappers in normal and
 * unit-test operation with a stepped scheduler and TimeoutChecker, and an event subject with
 * strong and weak listeners. Thread tests switch a static operation mode and release the scheduler
 * singleton around each test. They share an xUnit collection that turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Welvirel.Base.Diagnostics.Interfaces;
using Welvirel.Base.Util;

namespace Welvirel.Tests
{
    /// <summary>
    /// Job 14: the state machine.
    /// </summary>
    public class StateMachineTests
    {
        /// <summary>
        /// One log shared by the states and the condition, so the asserts can check the exact order
        /// of hooks.
        /// </summary>
        private readonly List<string> m_steps = new();

        private sealed class RecordingState : State
        {
            private readonly List<string> m_steps;

            public RecordingState(string id, List<string> steps) : base(id) { m_steps = steps; }

            /// <summary>
            /// The initial state has no predecessor, so its entry reads "enter idle from " with an
            /// empty end.
            /// </summary>
            protected override void OnEnterState(State predecessor) => m_steps.Add($"enter {Id} from {predecessor?.Id}");
            protected override void OnRunState() => m_steps.Add($"run {Id}");
            protected override void OnLeaveState(State nextState) => m_steps.Add($"leave {Id} to {nextState.Id}");
        }

        private sealed class RecordingCondition : BooleanCondition
        {
            private readonly List<string> m_steps;

            public RecordingCondition(List<string> steps) { m_steps = steps; }

            /// <summary>
            /// The expected log places this between "leave idle to first" and "enter first from
            /// idle", pinning the hook between leaving and entering.
            /// </summary>
            protected override void OnBeforeEnterState() => m_steps.Add("condition");
        }

        [Fact]
        public void StartsInTheInitialStateAndTakesTheFirstValidTransition()
        {
            State idle = new RecordingState("idle", m_steps);
            State first = new RecordingState("first", m_steps);
            State second = new RecordingState("second", m_steps);
            RecordingCondition toFirst = new(m_steps);
            BooleanCondition toSecond = new();
            idle.AddTransition(new Transition(toFirst, first));
            idle.AddTransition(new Transition(toSecond, second));
            StateMachine machine = new() { InitialState = idle };

            machine.Run();
            machine.Run();
            // toSecond is set before toFirst, yet the machine moves to first, so the pick follows
            // the order AddTransition was called in.
            toSecond.Set();
            toFirst.Set();
            machine.Run();

            Assert.Same(first, machine.CurrentState);
            Assert.Equal(new[] { "enter idle from ", "run idle", "leave idle to first", "condition", "enter first from idle" }, m_steps);
        }

        [Fact]
        public void RunWithoutInitialStateAsserts()
        {
            Assert.Throws<AssertionException>(() => new StateMachine().Run());
        }
    }

    /// <summary>
    /// DisableParallelization keeps tests in this collection from running alongside other tests,
    /// which the shared static mode needs.
    /// </summary>
    [CollectionDefinition(nameof(OperationModeCollection), DisableParallelization = true)]
    public class OperationModeCollection
    {
    }

    /// <summary>
    /// Job 15: threads in both operation modes, the scheduler and TimeoutChecker. These tests switch
    /// the static operation mode, so they run alone and switch it back.
    /// </summary>
    [Collection(nameof(OperationModeCollection))]
    public class ThreadTests
    {
        /// <summary>
        /// Releases the scheduler after entering unit-test mode so the test gets a fresh instance.
        /// The finally block restores normal mode and releases it again even if the test throws, so
        /// later tests start in normal mode.
        /// </summary>
        private static void InUnitTestOperation(Action test)
        {
            OperationModeSwitcher.SwitchThreadingOperationMode(OperationMode.UNITTEST_OPERATION);
            try
            {
                ThreadScheduler.ReleaseInstance();
                test();
            }
            finally
            {
                OperationModeSwitcher.SwitchThreadingOperationMode(OperationMode.NORMAL_OPERATION);
                ThreadScheduler.ReleaseInstance();
            }
        }

        [Fact]
        public void UnitTestThreadsAreSteppedInTurnOnSimulatedTime()
        {
            InUnitTestOperation(() =>
            {
                List<string> steps = new();
                ThreadWrapper a = new("a", () => { }, () => steps.Add("a"));
                ThreadWrapper b = new("b", () => { }, () => steps.Add("b"));
                a.Start();
                b.Start();
                // Time here is the scheduler's simulated steps: 4 steps leave it short, and 4 + 1
                // = 5 steps time it out.
                TimeoutChecker timeout = new(5);

                // The two started threads alternate step by step, giving "a", "b", "a", "b".
                ThreadScheduler.Instance.Run(4);
                Assert.False(timeout.IsTimeOut);
                // With b stopped, the fifth step goes to a alone, which explains the final "a".
                b.Stop();
                Assert.True(b.IsStopRequested);
                ThreadScheduler.Instance.Run(1);

                Assert.True(timeout.IsTimeOut);
                Assert.Equal(new[] { "a", "b", "a", "b", "a" }, steps);
            });
        }

        [Fact]
        public void ThreadStartedByScheduledWorkJoinsTheRun()
        {
            InUnitTestOperation(() =>
            {
                List<string> steps = new();
                ThreadWrapper c = new("c", () => { }, () => steps.Add("c"));
                // a starts c during its own first step; the expected "a", "a", "c" shows c gets
                // its first step after a's second.
                ThreadWrapper a = new("a", () => { }, () => { steps.Add("a"); c.Start(); });
                a.Start();

                ThreadScheduler.Instance.Run(3);

                Assert.Equal(new[] { "a", "a", "c" }, steps);
            });
        }

        [Fact]
        public void SchedulerRunsOnlyInUnitTestOperation()
        {
            // Runs in normal mode, so Run must assert.
            Assert.Throws<AssertionException>(() => ThreadScheduler.Instance.Run(1));
        }

        [Fact]
        public void NormalThreadRunsItsWorkAndStopsOnRequest()
        {
            int rounds = 0;
            // Assigned null first because the lambda reads thread, and C# forbids capturing an
            // unassigned local.
            ThreadWrapper thread = null;
            thread = new ThreadWrapper("worker", () =>
            {
                while (!thread.IsStopRequested)
                {
                    // Interlocked because the worker thread writes rounds while the test thread
                    // reads it.
                    Interlocked.Increment(ref rounds);
                    Thread.Sleep(1);
                }
            }, () => { });

            thread.Start();
            Assert.IsType<CSharpThread>(thread.InnerThread);
            // Waits up to 5000 ms for a first round, so Stop is checked only after the work has
            // really started.
            Assert.True(SpinWait.SpinUntil(() => rounds > 0, 5000));
            thread.Stop();
            int stoppedAt = rounds;
            // If the loop kept going after Stop, rounds would grow during this pause and the
            // equality below would fail.
            Thread.Sleep(20);

            Assert.Equal(stoppedAt, rounds);
        }
    }

    /// <summary>
    /// Job 16: EventSubject with strong and weak listeners.
    /// </summary>
    public class EventSubjectTests
    {
        private sealed class Listener : EventListenerIfc<string>
        {
            public readonly List<string> Received = new();

            public void OnReceiveEvent(object sender, string e) => Received.Add(e);
        }

        private readonly EventSubject<string> m_subject;
        private readonly FireEventIfc<string> m_fire;

        public EventSubjectTests()
        {
            // The constructor hands out the firing interface through out, so only this test can
            // fire events.
            m_subject = new EventSubject<string>(this, out m_fire);
        }

        [Fact]
        public void StrongAndWeakListenersGetEachEventOnce()
        {
            Listener strong = new();
            Listener weak = new();
            m_subject.AddStrongEventListener(strong);
            // Each listener is added twice; the asserts expect one delivery per event, so
            // duplicates must not double up.
            m_subject.AddStrongEventListener(strong);
            m_subject.AddWeakEventListener(weak);
            m_subject.AddWeakEventListener(weak);

            m_fire.FireEvent("one");
            m_subject.RemoveStrongEventListener(strong);
            m_fire.FireEvent("two");

            Assert.Equal(new[] { "one" }, strong.Received);
            Assert.Equal(new[] { "one", "two" }, weak.Received);
        }

        /// <summary>
        /// NoInlining keeps the new Listener's only reference in this method's frame, so after
        /// return nothing holds it and GC.Collect can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWeakListenerThatNobodyKeeps() => m_subject.AddWeakEventListener(new Listener());

        [Fact]
        public void CollectedWeakListenerIsDropped()
        {
            AddWeakListenerThatNobodyKeeps();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            m_fire.FireEvent("after");

            // By the time firing ends, the collected listener's entry must be gone from
            // WeakEvents.
            Assert.Empty(m_subject.WeakEvents);
        }
    }
}
