namespace Welvirel.Base.Util
{
    /// <summary>
    /// Real threads and clock, or scheduled threads and simulated time for unit tests.
    /// </summary>
    public enum OperationMode
    {
        NORMAL_OPERATION,
        UNITTEST_OPERATION
    }
}
