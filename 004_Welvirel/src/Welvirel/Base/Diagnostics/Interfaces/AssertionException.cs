/*
 * Exception type for failed assertions; it adds no members and only passes the message, inner
 * exception or serialization data on to the Exception constructors.
 */
using System;

namespace Welvirel.Base.Diagnostics.Interfaces
{
    [Serializable]
    public class AssertionException : Exception
    {
        public AssertionException() { }

        public AssertionException(string message) : base(message) { }

        public AssertionException(string message, Exception inner) : base(message, inner) { }

        protected AssertionException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
