/*
 * An exception type that adds no members and hands its message and inner exception to
 * BaseException.
 */
using System;

internal sealed class ConfigException : BaseException
{
    public ConfigException()
    {
    }

    public ConfigException(string message) : base(message)
    {
    }

    public ConfigException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
