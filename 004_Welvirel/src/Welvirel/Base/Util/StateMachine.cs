using Welvirel.Base.Diagnostics.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Welvirel.Base.Util
{
    /// <summary>
    /// Basic class for condition objects for transition objects. Derived classes can provide some additional support for
    /// conditions.
    /// </summary>
    public class ConditionAbs
    {
        /// <summary>
        /// Checked by StateMachine.Run for each outgoing transition of the current state; the base
        /// class is never true on its own.
        /// </summary>
        public virtual bool IsConditionValid { get; protected set; }

        /// <summary>
        /// Called by the state machine just before the next state's OnEnterState, so a condition
        /// can reset itself.
        /// </summary>
        protected internal virtual void OnBeforeEnterState()
        {
        }
    }

    /// <summary>
    /// Internal state which can be entered by Transitions (transitions from transition.condition.isConditionValid and
    /// transition.predecessor = currentState) and left by transitions in the same manner.
    /// </summary>
    public class State : IdentifiableIfc
    {
        // stores references to transition objects representing possible outgoing transitions from this state
        List<Transition> m_transitions;

        public State(string id)
        {
            // The id must not be null or empty.
            Check.ArgumentNotNullOrEmptyString(id, "id");
            Id = id;
            this.m_transitions = new List<Transition>();
        }

        public ReadOnlyCollection<Transition> Transitions
        {
            // A read-only view of the live list, so transitions added later also show up in it.
            get { return this.m_transitions.AsReadOnly(); }
        }

        public string Id { get; private set; }

        public void AddTransition(Transition transition)
        {
            Check.ArgumentNotNull(transition, "transition");

            // The same Transition object must not be added twice; equal but separate objects are
            // allowed.
            Check.AssertException(!this.m_transitions.Contains(transition), "don't insert transitions twice");

            this.m_transitions.Add(transition);
        }

        // hooks:

        // called from state machine during transition into this state
        protected internal virtual void OnEnterState(State predecessor)
        {
        }

        // executed during each step as long as state hasn't been left
        protected internal virtual void OnRunState()
        {
        }

        // called from state machine during transition out of the state
        protected internal virtual void OnLeaveState(State nextState)
        {
        }
    }

    /// <summary>
    /// Represents transition from one state to another (transition can not set to another target as currently set)
    /// Transition may contain of a condition object in order to reach multiple targets from the same state using specific
    /// conditions.
    /// A condition may be true for more than one transition. If this happens, one of these transitions is executed arbitrary.
    /// </summary>
    public class Transition
    {
        // user provided term for turning state condition
        public ConditionAbs Condition { get; private set; }

        // reference to successor state which is to be entered when transition is executed
        public State NextState { get; private set; }

        public Transition(ConditionAbs condition, State nextState)
        {
            // Condition and next state are required, so Run never needs null checks on them.
            Check.ArgumentNotNull(condition, "condition");
            Check.ArgumentNotNull(nextState, "nextState");
            Condition = condition;
            NextState = nextState;
        }
    }

    /// <summary>
    /// Basic state machine starting in its initial state. 
    /// </summary>
    public class StateMachine
    {
        /// <summary>
        /// Only read while CurrentState is null; changing it later has no effect until the machine
        /// starts again.
        /// </summary>
        public State InitialState { get; set; }

        public State CurrentState { get; private set; }

        /// <summary>
        /// runs the machine. Implements the following algorithm:
        /// 1. search for an valid transition which can be executed and execute it
        /// 2. if no transition can be executed, run the state using hook.
        /// AssertException(false) if no initial state is available
        /// </summary>
        public virtual void Run()
        {
            // stores the transition to be taken
            Transition takeTransition = null;

            // On the first call the machine enters InitialState through an internal transition,
            // with no predecessor.
            if (CurrentState == null)
            {
                // initialize machine
                takeTransition = new Transition(new ConditionAbs(), this.InitialState);
            }
            else
            {
                // evaluate conditions of all transitions of the current state. if one condition holds, memo as possible transition
                foreach (Transition validTransition in this.CurrentState.Transitions)
                {
                    // The first valid transition in insertion order wins and the rest are skipped.
                    if (validTransition.Condition.IsConditionValid)
                    {
                        takeTransition = validTransition;
                        break;
                    }
                }
            }

            // if some transition can be taken, execute it
            if (takeTransition != null)
            {
                if (CurrentState != null)
                {
                    // Order: OnLeaveState of the old state, then the condition hook, then
                    // OnEnterState of the new state, then CurrentState is updated.
                    CurrentState.OnLeaveState(takeTransition.NextState);
                }
                takeTransition.Condition.OnBeforeEnterState();
                // Still sees the old CurrentState as predecessor; it is null on the first call.
                takeTransition.NextState.OnEnterState(CurrentState);
                CurrentState = takeTransition.NextState;
            }
            else
            {
                if (CurrentState != null)
                {
                    // OnRunState is only called when no transition fires, so a step never both
                    // enters a state and runs it.
                    CurrentState.OnRunState();
                }
                else
                {
                    // The state machine has to define an initial state.
                    Check.AssertException(false, "set initial state before calling run");
                }
            }
        }
    }
}
