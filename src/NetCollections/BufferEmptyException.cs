/*
 * Declares an exception without extra data, signalling an empty buffer.
 */
using System;
using Object = System.Object;

namespace NetCollections
{
    public class BufferEmptyException : Exception
    {
        public BufferEmptyException()
        {
        }
    }
}
