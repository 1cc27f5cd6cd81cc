using System;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Handles all the exceptions through the configurable handle exception plug-in for
    /// all calls. Please feel free to call this before hand
    /// handling the exception to get a coherent view of code exceptions. If
    /// exception is handled by this object then the daughter may either re-throw or
    /// conditionally throw this back to the upmost caller.
    /// </summary>
    public sealed class ExceptionHandler
    {
        #region Private constructor

        /// <summary>
        /// Private constructor because constructing the object is not allowed.
        /// </summary>
        private ExceptionHandler() { }

        #endregion

        #region Public members

        /// <summary>
        /// Gets or sets the exception handler implementation
        /// </summary>
        public static ExceptionHandlerServiceIfc Implementation
        {
            // There is no default here, unlike Check; null means no service is installed.
            get { return s_implementation; }
            set { s_implementation = value; }
        }

        /// <summary>
        /// Handle exception with the automatised service. <paramref name="toHandle"/>
        /// gets processed by the configured <see cref="Implementation"/> service.
        ///
        /// <ul>
        /// <li>For more detailed explanation please see the
        /// <see cref="ExceptionHandlerServiceIfc.HandleException"/></li>
        /// </ul>
        /// </summary>
        /// <param name="toHandle">What has been failing.</param>
        /// <returns>Accordingly the result from <see cref="Implementation"/>'s
        /// <see cref="ExceptionHandlerServiceIfc.HandleException"/>.
        /// </returns>
        public static bool HandleException(Exception toHandle)
        {
            // Without an installed service, every exception is reported as not handled, so callers
            // should rethrow or deal with it themselves.
            bool handled = false;
            if (Implementation != null)
            {
                handled = Implementation.HandleException(toHandle);
            }

            return handled;
        }

        #endregion

        #region Non public members

        /// <summary>
        /// Singleton member object for all the registered plugs.
        /// </summary>
        private static ExceptionHandlerServiceIfc s_implementation = null;

        #endregion
    }
}
