using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welvirel.Base.Diagnostics.Interfaces;


namespace Welvirel.Base.Util {
    /// <summary>
    /// Implements the observer pattern with strongly and weakly referenced listeners.
    /// Any weak reference is checked if its target is still alive or not.
    /// In the later case the observer is removed.
    /// </summary>
    public sealed class EventSubject<T> : FireEventIfc<T>
    {
        /// <summary>
        /// A strong listener is kept alive by this subject until it is removed.
        /// </summary>
        private LinkedList<EventListenerIfc<T>> m_strongEventListeners;
        /// <summary>
        /// A weak listener can be collected; dead entries are removed lazily by CleanupWeakEvents.
        /// </summary>
        private LinkedList<WeakReference> m_weakEventListeners;

        // warning: List returned is a copy of weak events registered. Elements can be registered
        // by add/remove methods.
        public System.Collections.ObjectModel.ReadOnlyCollection<EventListenerIfc<T>> WeakEvents
        {
            get {
                // Dead weak listeners that are collected after cleanup still show up here as null
                // entries.
                return GetCopyOfWeakEventList().AsReadOnly();
            }
        }

        // Warning: List returned is a copy of registered events. Elements can be registered
        // by add/remove methods.
        public System.Collections.ObjectModel.ReadOnlyCollection<EventListenerIfc<T>> StrongEvents
        {
            get {
                return GetCopyOfStrongEventList().AsReadOnly();
            }
        }

        public object Owner { get; private set; }

        /// <summary>
        /// The out parameter gives the owner the firing interface, which is implemented explicitly
        /// and so cannot be called through the class type.
        /// </summary>
        public EventSubject(object owner, out FireEventIfc<T> value)
        {
            Check.ArgumentNotNull(owner, "owner");
            
            Owner = owner;
            m_strongEventListeners = new LinkedList<EventListenerIfc<T>>();
            m_weakEventListeners = new LinkedList<WeakReference>();
            value = this;
        }

        public void AddWeakEventListener(EventListenerIfc<T> listener)
        {
            CleanupWeakEvents();
            foreach (WeakReference weakListener in m_weakEventListeners)
            {
                // Compares references only; a second registration of the same object is ignored.
                if (weakListener.Target as EventListenerIfc<T> == listener)
                {
                    // listener already registered: program continues because otherwise no event can be fired during UT
                    return;
                }
            }
            // add listener since not listener wasn't found
            m_weakEventListeners.AddLast(new WeakReference(listener));
        }

        public void RemoveWeakEventListener(EventListenerIfc<T> listener)
        {
            CleanupWeakEvents();
            foreach (WeakReference weakListener in m_weakEventListeners)
            {
                if (weakListener.Target as EventListenerIfc<T> == listener)
                {
                    // Safe here because the loop returns right after changing the list.
                    m_weakEventListeners.Remove(weakListener);
                    return;
                }
            }
            // listener not found which cannot be removed. This shouldn't occur during normal operation
        }

        public void AddStrongEventListener(EventListenerIfc<T> listener)
        {
            foreach (EventListenerIfc<T> strongListener in m_strongEventListeners)
            {
                // Adding the same listener twice has no effect, so it is notified only once per
                // event.
                if (strongListener == listener)
                {
                    // listener already registered: program continues because otherwise no event can be fired during UT
                    return;
                }
            }
            // add listener since not listener wasn't found
            m_strongEventListeners.AddLast(listener);
        }

        public void RemoveStrongEventListener(EventListenerIfc<T> listener)
        {
            foreach (EventListenerIfc<T> strongListener in m_strongEventListeners)
            {
                if (strongListener == listener)
                {
                    // Removing during foreach is safe only because of the return right after it.
                    m_strongEventListeners.Remove(strongListener);
                    return;
                }
            }
            // listener not found which cannot be removed. This shouldn't occur during normal operation
        }

        private void CleanupWeakEvents()
        {
            LinkedListNode<WeakReference> node = m_weakEventListeners.First;
            while (node != null)
            {
                if (!node.Value.IsAlive)
                {
                    LinkedListNode<WeakReference> nextNode = node.Next;
                    // The next node is saved first, because a removed node no longer links to the
                    // rest of the list.
                    node.List.Remove(node);
                    node = nextNode;
                }
                else
                {
                    node = node.Next;
                }
            }
        }

        private void FireEvents(List<EventListenerIfc<T>> handlers, T e)
        {
            foreach (EventListenerIfc<T> listener in handlers)
            {
                // can be null pointer if reference has released
                if (listener != null)
                {
                    // FireEvent notifies strong listeners first, then weak ones; a listener
                    // registered both ways is called twice.
                    listener.OnReceiveEvent(this, e);
                }
            }
        }

        private List<EventListenerIfc<T>> GetCopyOfWeakEventList()
        {
            CleanupWeakEvents();

            // A snapshot, so listeners may add or remove themselves while an event is being fired.
            List<EventListenerIfc<T>> copy = new List<EventListenerIfc<T>>(m_weakEventListeners.Count);

            foreach (WeakReference weakListener in m_weakEventListeners)
            {
                // Also copy null pointers into fired list as these null pointers are handled by FireEvents
                copy.Add(weakListener.Target as EventListenerIfc<T>);
            }
            return copy;
        }

        private List<EventListenerIfc<T>> GetCopyOfStrongEventList()
        {
            // Copied so that handlers can change the registrations during FireEvent.
            return new List<EventListenerIfc<T>>(m_strongEventListeners);
        }

        void FireEventIfc<T>.FireEvent(T e)
        {
            // Both lists are copied before any listener runs, so changes made by a listener apply
            // only to the next event.
            List<EventListenerIfc<T>> listeners = GetCopyOfStrongEventList();
            List<EventListenerIfc<T>> weakEventListeners = GetCopyOfWeakEventList();

            FireEvents(listeners, e);
            FireEvents(weakEventListeners, e);
        }
    }
}
