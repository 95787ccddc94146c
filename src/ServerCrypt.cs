/*
 * Abstract base for server ciphers: subclasses implement encode and decode over byte arrays, with
 * an optional RawLogStream writer.
 */
using System.IO;

public abstract class ServerCrypt
{
	protected StreamWriter rawLogStream;

	public StreamWriter RawLogStream
	{
		get { return rawLogStream; }
		set { rawLogStream = value; }
	}
	
	protected ServerCrypt()
	{
	}
	
	public abstract void encode(byte[] data, int from_offset);
	
	public abstract void decode(byte[] data, int length);

}
