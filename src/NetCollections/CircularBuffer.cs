/*
 * A fixed-size ring of bytes: received data is put at the tail and frames are taken from the head.
 * Putting more than the free space throws BufferOverflowException; taking more than is stored
 * throws BufferEmptyException. Not thread-safe: NetworkManager locks it.
 */
namespace NetCollections
{
    public class CircularBuffer
    {
        private byte[] buffer;
        private int head;
        private int count;

        public CircularBuffer(int capacity)
        {
            buffer = new byte[capacity];
        }

        public int Count
        {
            get { return count; }
        }

        public void clear()
        {
            head = 0;
            count = 0;
        }

        public void put(byte[] src, int offset, int length)
        {
            if (count + length > buffer.Length)
                throw new BufferOverflowException();
            for (int i = 0; i < length; i++)
            {
                buffer[(head + count + i) % buffer.Length] = src[offset + i];
            }
            count += length;
        }

        public byte get()
        {
            if (count == 0)
                throw new BufferEmptyException();
            byte b = buffer[head];
            head = (head + 1) % buffer.Length;
            count--;
            return b;
        }

        public void get(byte[] dst, int length)
        {
            if (length > count)
                throw new BufferEmptyException();
            for (int i = 0; i < length; i++)
            {
                dst[i] = get();
            }
        }

        /// <summary>
        /// The first two stored bytes as a little-endian ushort, left in the buffer.
        /// </summary>
        public ushort peekUShort()
        {
            if (count < 2)
                throw new BufferEmptyException();
            return (ushort)(buffer[head] | buffer[(head + 1) % buffer.Length] << 8);
        }
    }
}
