using System.Diagnostics;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Contains all static utility methods.
    /// Runtime handling of Asserts in Debug mode and in your own code.
    /// Also checking of parameters and if code performing checks in a way that is consistent
    /// with debugging process like developing where detached system and runtime system
    /// may use different check behavior. Object can register itself
    /// in check class to handle problems. Multiple clients may register in check
    /// and you can replace the default handler if you wish. But always it is a
    /// one instance design.
    /// </summary>
    public sealed class Check
    {
        #region Public members

        /// <summary>
        /// Get the currently active assertion framework. This implementation is
        /// only about asserting, when extending Check this propert may get
        /// more interesting when creating another implemenatation.
        /// Of course assertion could be throwing an exception, and implementation
        /// can be changed runtime.
        /// </summary>
        /// <value>asserting implementation</value>
        public static CheckerIfc Implementation
        {
            // This creates implementation even if not needed, but
            // is safe enough for my needs.
            get
            {
                // Lazily creates the default checker on first use. This is not synchronized, so
                // two threads that start together may each build one, and only the last one is
                // kept.
                if (s_implementation == null)
                {
                    s_implementation = new DefaultChecker();
                }

                return s_implementation;
            }

            // Assigning null makes the next read fall back to a new DefaultChecker.
            set
            {
                s_implementation = value;
            }
        }

        /// <summary>
        /// Assertion, while Debugging in assertion is true just return else call  assertion handler if any.
        /// If difference is seen between debugging and non debugging sessions, feel free to call
        /// exception call in non debugging session, but this should not anyway occur.
        /// </summary>
        /// <param name="assertion">Assertion to test while debugging.</param>
        /// <remarks>Implementation, call this method if and only if in debug session.</remarks>
        [Conditional("DEBUG")]
        [Conditional("ASSERT_ALL")]
        public static void AssertDebug(bool assertion)
        {
            // Because of the Conditional attributes, calls to this method, including evaluation of
            // their arguments, are removed from builds that define neither DEBUG nor ASSERT_ALL.
            Implementation.AssertDebug(assertion);
        }

        /// <summary>
        /// Assertion while debugging, in assertion false call assertion handler.
        /// </summary>
        /// <param name="assertion">assertion to test</param>
        /// <param name="message">Message to use when reporting error</param>
        /// <remarks>Assure assert only in debug and assert all. Or in all compiles if one uses
        /// this methods parameters are checked in all builds, this is just general assert. If message
        /// is already in resource file just use static strings or message is not needed if no special case
        /// is to be checked.</remarks>
        [Conditional("ASSERT_ALL")]
        [Conditional("DEBUG")]
        public static void AssertDebug(bool assertion, string message)
        {
            Implementation.AssertDebug(assertion, message);
        }

        /// <summary>
        /// Asserting a warning message. If assertion if false print the
        /// current message.
        /// </summary>
        /// <param name="assertion">Check boolean</param>
        /// <remarks>Only defined at warning or as all</remarks>
        [Conditional("ASSERT_WARNING")]
        [Conditional("ASSERT_ALL")]
        public static void AssertWarning(bool assertion)
        {
            // Calls are compiled away unless ASSERT_WARNING or ASSERT_ALL is defined, so Debug
            // builds alone do not include warnings.
            Implementation.AssertWarning(assertion);
        }

        /// <summary>
        /// Assert warning with a certain message. This is one form of an assert message.
        /// If assertion is false show the message.
        /// </summary>
        /// <param name="assertion">Assertion, false indicating fault</param>
        /// <param name="message">User message</param>
        [Conditional("ASSERT_ALL")]
        [Conditional("ASSERT_WARNING")]
        public static void AssertWarning(bool assertion, string message)
        {
            Implementation.AssertWarning(assertion, message);
        }

        /// <summary>
        /// Assert exception, verifying values when user not yet using
        /// release build properly. Checking method paramters, for example at
        /// testing phase(unit tests).
        /// </summary>
        /// <param name="assertion">assertion. if assertion is false throw assertion exception</param>
        public static void AssertException(bool assertion)
        {
            // This has no Conditional attribute, so it runs in every build. With the default
            // checker a false assertion throws AssertionException.
            Implementation.AssertException(assertion);
        }

        /// <summary>
        /// Assertion exception with message. If assertion is false typically throw an exception.
        /// </summary>
        /// <param name="assertion">assertion. If false throw an exception</param>
        /// <param name="message">message passed with the assertion exception</param>
        public static void AssertException(bool assertion, string message)
        {
            Implementation.AssertException(assertion, message);
        }

        /// <summary>
        /// Assert a null or empty string. This could easily be used for
        /// methods that have guid for enumerating elements.
        /// </summary>
        /// <param name="argumentValue">Argument value string</param>
        /// <param name="argumentName">Parameter name</param>
        public static void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName)
        {
            // Checks for null first and then for empty; either failure reports the argument's
            // name.
            Implementation.ArgumentNotNullOrEmptyString(argumentValue, argumentName);
        }

        /// <summary>
        /// Assert not null for value, if value is null throw an assertion exception in
        /// assertion handler. Throwing assertion exception that may be needed in... 
        /// product like application as we need to check necessary things like this in certain places.
        /// </summary>
        /// <param name="argumentValue">Argument value</param>
        /// <param name="argumentName">Name of the variable</param>
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            // Whether a null throws depends on the installed implementation; the default one
            // throws AssertionException.
            Implementation.ArgumentNotNull(argumentValue, argumentName);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Private constructor to block initialization.
        /// </summary>
        private Check() { }

        /// <summary>
        /// Implementation instance.
        /// </summary>
        private static CheckerIfc s_implementation = null;

        #endregion
    }
}
