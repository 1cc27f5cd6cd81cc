namespace Welvirel.Base.Util
{
    /// <summary>
    /// Handed out only to the owner of an EventSubject, so that only it can fire.
    /// </summary>
    public interface FireEventIfc<in T>
    {
        void FireEvent(T e);
    }
}
