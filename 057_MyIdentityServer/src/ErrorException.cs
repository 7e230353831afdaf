/*
 * A sealed error type whose constructors pass the message and inner exception on to ErrorBase.
 */
using System;

namespace MyIdentity.Server;

internal sealed class ErrorException : ErrorBase
{
    public ErrorException()
    {
    }

    public ErrorException(string message) : base(message)
    {
    }

    /// <summary>
    /// A null innerException is allowed and is passed through unchanged.
    /// </summary>
    public ErrorException(string message, Exception? innerException) : base(message, innerException)
    {
    }
}
