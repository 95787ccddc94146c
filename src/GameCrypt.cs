/*
 * Stream cipher for an established game connection that stays idle until setKey supplies a key.
 * encode scrambles outgoing bytes in place and decode unscrambles incoming ones. Each XORs every
 * byte with a key byte and the previous ciphertext byte, then advances four key bytes by the
 * number of bytes processed. Both sides must therefore handle every packet in order to stay in
 * step. When the inherited rawLogStream is set, decode logs the buffer as hex before and after
 * decoding.
 */
using System;

public class GameCrypt : ServerCrypt
{
    private byte[] key_rec, key_send;
    bool doCode = false;

    /// <summary>
    /// Stores the caller's array itself, not a copy, so later key rolling changes that array. It
    /// does not enable coding, which only setKey does.
    /// </summary>
    public byte[] ReceiveKey { set { key_rec = value; } }
    public byte[] SendKey { set { key_send = value; } }

    /// <summary>
    /// Copies the key into separate send and receive arrays so the two directions roll
    /// independently. The key needs at least 8 bytes, because indexes up to 7 are read.
    /// </summary>
    public void setKey(byte[] key){
        key_send = new byte[key.Length];
        key_rec = new byte[key.Length];
        Array.Copy(key, 0, key_rec, 0, key.Length);
        Array.Copy(key, 0, key_send, 0, key.Length);
        doCode = true;
    }

    public override void encode(byte[] data, int from_offset){
        if(!doCode || key_send == null)
            return;

        int prev = 0;
        int pos = 0;
        for (int index = from_offset; index < data.Length; index++){
            int cipher = (data[index] & 0xFF);
            data[index] = (byte)(cipher ^ (key_send[7 - (pos++ & 7)] & 0xFF) ^ prev);
            prev = data[index];
        }

        // Challenge Key
        long newSend = key_send[3] & 0xFF;
        newSend |= (key_send[1] << 8) & 0xFF00;
        newSend |= (key_send[2] << 16) & 0xFF0000;
        newSend |= (key_send[0] << 24) & 0xFF000000;
        newSend += data.Length - from_offset;
        key_send[0] = (byte)(newSend & 0xFF);
        key_send[1] = (byte)((newSend >> 8) & 0xFF);
        key_send[2] = (byte)((newSend >> 16) & 0xFF);
        key_send[3] = (byte)((newSend >> 24) & 0xFF);
    }

    public override void decode(byte[] data, int length){
        if(rawLogStream != null)
            WriteRawLog(data, length, "encoded data");

        if(!doCode || key_rec == null)
            return;

        int prev = 0;
        int pos = 0;
        for (int index = 0; index < length; index++){
            int cipher = (data[index] & 0xFF);
            data[index] = (byte)(cipher ^ (key_rec[pos++ & 7] & 0xFF) ^ prev);
            prev = cipher;
        }

        long newRecv = key_rec[3] & 0xFF;
        newRecv |= (key_rec[2] << 8) & 0xFF00;
        newRecv |= (key_rec[1] << 16) & 0xFF0000;
        newRecv |= (key_rec[0] << 24) & 0xFF000000;
        newRecv += length;
        key_rec[2] = (byte)(newRecv & 0xFF);
        key_rec[1] = (byte)((newRecv >> 8) & 0xFF);
        key_rec[0] = (byte)((newRecv >> 16) & 0xFF);
        key_rec[3] = (byte)((newRecv >> 24) & 0xFF);

        if(rawLogStream != null)
            WriteRawLog(data, length, "decoded data");
    }

    /// <summary>
    /// Writes one line holding the size, the label and every byte as two uppercase hex digits, then
    /// flushes so the line is kept even if the process stops.
    /// </summary>
    public void WriteRawLog (byte[] msgBuffer, int packetSize, string prefix) {
        System.Text.StringBuilder data = new System.Text.StringBuilder();
        for (int i = 0; i < packetSize; ++i) {
            data.Append (msgBuffer [i].ToString ("X2"));
        }

        rawLogStream.WriteLine (" size:" + packetSize + " " + prefix + ":" + data.ToString ());
        rawLogStream.Flush ();
    }
}
