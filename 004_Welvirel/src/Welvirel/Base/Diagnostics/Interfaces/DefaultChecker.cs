using System.Globalization;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Default implementation for checking the premises while development.
    /// Assert warning and assert debug do nothing visible. But assert exception
    /// still throws an exception and hence requires assertion exception check code in release
    /// builds, as removing the argument checking as a whole may cause
    /// undetected problems.
    /// </summary>
    internal class DefaultChecker : CheckerIfc
    {
        #region Public members

        /// <summary>
        /// The debug and warning asserts report through a hook that shows nothing. Only the
        /// exception asserts have an effect, which is to throw.
        /// </summary>
        public DefaultChecker() { }

        /// Assertion, while Debugging in assertion is true just return else call  assertion handler if any.
        /// If difference is seen between debugging and non debugging sessions, feel free to call
        /// exception call in non debugging session, but this should not anyway occur.
        public void AssertDebug(bool assertion)
        {
            if (!assertion)
            {
                TryToShowDebugAssert(string.Empty);
            }
        }

        public void AssertDebug(bool assertion, string message)
        {
            if (!assertion)
            {
                // A null message is turned into an empty one before it is handed to the hook.
                if (message == null)
                {
                    message = string.Empty;
                }

                TryToShowDebugAssert(message);
            }
        }

        public void AssertWarning(bool assertion)
        {
            if (!assertion)
            {
                TryToShowDebugAssert(string.Empty);
            }
        }

        public void AssertWarning(bool assertion, string message)
        {
            if (!assertion)
            {
                TryToShowDebugAssert(message);
            }
        }

        public void AssertException(bool assertion)
        {
            if (!assertion)
            {
                // The hook runs before the throw, so a hook that shows a message still lets the
                // exception be raised afterwards.
                TryToShowDebugAssert(string.Empty);
                throw new AssertionException();
            }
        }

        public void AssertException(bool assertion, string message)
        {
            if (!assertion)
            {
                TryToShowDebugAssert(message);
                throw new AssertionException(message);
            }
        }

        public void ArgumentNotNullOrEmptyString(string argumentValue, string argumentName)
        {
            // The null check must come first; otherwise reading Length on null would throw a
            // NullReferenceException instead of AssertionException.
            ArgumentNotNull(argumentValue, argumentName);
            if (argumentValue.Length == 0)
            {
                AssertException(
                    false,
                    string.Format(CultureInfo.InvariantCulture, "ArgumentNotNullOrEmptyString, String cannot be empty: {0}", argumentName));
            }
        }

        public void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null)
            {
                AssertException(false, string.Format(CultureInfo.InvariantCulture, "ArgumentNotNull, Argument cannot be null: {0}", argumentName));
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Hook for showing a debug assert; this implementation shows nothing.
        /// </summary>
        /// <param name="message">Possible message to show user.</param>
        private static void TryToShowDebugAssert(string message) { }

        #endregion
    }
}
