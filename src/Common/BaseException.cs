using System;

/// <summary>A program saját kivételeinek őse (ConfigException, BufferTooSmallException)</summary>
internal class BaseException : Exception
{
    public BaseException()
    {
    }

    public BaseException(string message) : base(message)
    {
    }

    public BaseException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
