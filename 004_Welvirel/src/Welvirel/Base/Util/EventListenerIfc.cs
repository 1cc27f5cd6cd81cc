/*
 * Callback that EventSubject invokes with itself as sender and the event value.
 */
namespace Welvirel.Base.Util {
    public interface EventListenerIfc < in T > {
        void OnReceiveEvent(object sender, T e);
    }
}
