/*
 * Gives an object a string identity that can only be read.
 */
using System;

namespace Welvirel.Base.Util
{
    public interface IdentifiableIfc
    {
        String Id { get; }
    }
}
