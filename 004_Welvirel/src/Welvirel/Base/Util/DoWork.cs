namespace Welvirel.Base.Util
{
    /// <summary>
    /// One step of a thread's work; the unit test scheduler calls it in turn with other threads.
    /// </summary>
    public delegate void DoWork();
}
