/*
 * Defines a serializable exception type for asynchronous TCP connection failures, with the four
 * standard constructors that pass their arguments through to Exception.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class AsyncTCPConnectionException : Exception
{
    public AsyncTCPConnectionException()
    {
    }

    public AsyncTCPConnectionException(string message) : base(message)
    {
    }

    public AsyncTCPConnectionException(string message, Exception inner) : base(message, inner)
    {
    }

    protected AsyncTCPConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
