using System;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    /// <summary>
    /// Service installed in ExceptionHandler.
    /// </summary>
    public interface ExceptionHandlerServiceIfc
    {
        /// <summary>
        /// Returns true if the exception has been handled.
        /// </summary>
        bool HandleException(Exception toHandle);
    }
}
