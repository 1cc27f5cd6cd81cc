/*
 * Declares three kinds of assertion, debug, warning and exception, each in a plain form and one
 * with a message, plus two argument guards that take the argument's value first and its name
 * second.
 */
namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Assertion implementation used by Check.
    /// </summary>
    public interface CheckerIfc
    {
        void AssertDebug(bool assertion);

        void AssertDebug(bool assertion, string message);

        void AssertWarning(bool assertion);

        void AssertWarning(bool assertion, string message);

        void AssertException(bool assertion);

        void AssertException(bool assertion, string message);

        void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName);

        void ArgumentNotNull(object argumentValue, string argumentName);
    }
}
