/*
 * Declares an exception without extra data, signalling a buffer overflow.
 */
using System;

public class BufferOverflowException : System.Exception
{
    public BufferOverflowException()
    {
    }
}
