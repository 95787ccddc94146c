/*
 * Serializes and parses little-endian binary packets, each framed as a uint16 opcode followed by
 * the message fields in a fixed order. The static read consumes the opcode, builds the matching
 * server message and lets it pull its own fields. The static write emits the client message's id
 * and then lets it push its own fields. Every integer helper goes through readInt8/writeInt8 one
 * byte at a time, low byte first. Variable-length fields carry a uint16 byte-count prefix.
 * Messages are filled through chaining setters before writing, and their getters are used after
 * reading.
 */
using System;
using System.IO;
using System.Text;

// protocol AZ
public static class AZPackets {

    /** Константа для кодирования-декодирования строк */
    private static readonly Encoding ENCODING_DEFAULT = Encoding.GetEncoding("UTF-8");

    // Function for read field type int8 (1 bytes)
    private static byte readInt8(Stream buf) {
      // ReadByte returns -1 at end of stream, so a truncated packet raises EndOfStreamException
      // instead of becoming a 0xFF byte.
      int i = buf.ReadByte();
      if (i == -1) {
        throw new EndOfStreamException();
      }
      return (byte)i;
    }

      // Function for write field type int8 (1 bytes)
    private static void writeInt8(Stream buf, byte val) {
      buf.WriteByte(val);
    }

    // Function for read field type uint8 (1 bytes)
    private static short readUInt8(Stream buf) {
      // The result is always in 0..255; for example, byte 0xFF reads as 255, not -1.
      return (short)(readInt8(buf) & 0xFF);
    }

      // Function for write field type uint8 (1 bytes)
    private static void writeUInt8(Stream buf, short val) {
      // Only the low 8 bits are kept, so 300 goes out as 44; unchecked stops a checked build from
      // throwing.
      writeInt8(buf, unchecked((byte)val));
    }

    // Function for read field type uint16 (2 bytes)
    private static int readUInt16(Stream buf) {
      // readInt16 yields a signed short, and masking maps it back to 0..65535; for example, bytes
      // FF FF give -1, then 65535.
      return readInt16(buf) & 0xFFFF;
    }

      // Function for write field type uint16 (2 bytes)
    private static void writeUInt16(Stream buf, int val) {
      // Values above 65535 keep only their low 16 bits, so 65536 goes out as 00 00.
      writeInt16(buf, unchecked((short)val));
    }

    // Function for read field type uint32 (4 bytes)
    private static long readUInt32(Stream buf) {
      // The mask lifts the signed int into a long in 0..4294967295, so -1 becomes 4294967295.
      return readInt32(buf) & 0xFFFFFFFFL;
    }

      // Function for write field type uint32 (4 bytes)
    private static void writeUInt32(Stream buf, long val) {
      writeInt32(buf, unchecked((int)val));
    }

    // Function for read field type double (8 bytes)
    private static double readDouble(Stream buf) {
      // The eight bytes are assembled as a long, and BitConverter then reinterprets that bit
      // pattern as an IEEE double; both conversions use host byte order, so the bits survive
      // unchanged.
      return BitConverter.ToDouble(BitConverter.GetBytes(readInt64(buf)), 0);
    }

      // Function for write field type double (8 bytes)
    private static void writeDouble(Stream buf, double val) {
      // The double travels as its raw int64 bit pattern, so the wire order is little-endian
      // whatever the host order.
      writeInt64(buf, BitConverter.ToInt64(BitConverter.GetBytes(val), 0));
    }

    // Function for read field type float (4 bytes)
    private static float readFloat(Stream buf) {
      // Same bit-pattern reinterpretation as readDouble, done through a 4-byte int32.
      return BitConverter.ToSingle(BitConverter.GetBytes(readInt32(buf)), 0);
    }

      // Function for write field type float (4 bytes)
    private static void writeFloat(Stream buf, float val) {
      writeInt32(buf, BitConverter.ToInt32(BitConverter.GetBytes(val), 0));
    }

    // Function for read field type bool (1 bytes)
    private static bool readBoolean(Stream buf) {
      // Any byte other than 1, including 2 or 0xFF, reads as false.
      return readInt8(buf) == 1;
    }

      // Function for write field type bool (1 bytes)
    private static void writeBoolean(Stream buf, bool val) {
      writeInt8(buf, val ? (byte)1 : (byte)0);
    }

    // Function for read field type bytes (Variable)
    private static byte[] readBytes(Stream buf) {
      // The prefix is a uint16, so a field holds at most 65535 bytes, and a prefix of 0 gives an
      // empty array.
      int len = readUInt16(buf);
      var tmp = new byte[len];
      // A stream may hand the bytes over in several reads; only a read of nothing is end of stream.
      int res = 0;
      while (res < len) {
        int read = buf.Read(tmp, res, len - res);
        if (read <= 0) {
          throw new EndOfStreamException();
        }
        res += read;
      }
      return tmp;
    }

      // Function for write field type bytes (Variable)
    private static void writeBytes(Stream buf, byte[] val) {
      // The prefix counts bytes, not characters, and readBytes reads exactly that many back.
      writeUInt16(buf, val.Length);
      buf.Write(val, 0, val.Length);
    }

    // Function for read field type string (Variable)
    private static String readString(Stream buf) {
      // For multi-byte characters, the byte count in the prefix is larger than the decoded string
      // length.
      return ENCODING_DEFAULT.GetString(readBytes(buf));
    }

      // Function for write field type string (Variable)
    private static void writeString(Stream buf, String val) {
      // For example, "é" encodes to two bytes, giving 02 00 C3 A9 on the wire; a null string makes
      // GetBytes throw.
      writeBytes(buf, ENCODING_DEFAULT.GetBytes(val));
    }

    // Function for read field type int16 (2 bytes)
    private static short readInt16(Stream buf) {
      // The first byte is the low byte, so bytes 34 12 give 0x1234.
      byte i1 = readInt8(buf);
      byte i2 = readInt8(buf);
      // The shift produces an int, and the cast to short turns bit 15 into the sign, so bytes 00
      // 80 give -32768.
      return unchecked((short)(i2 << 8 | i1 & 0xFF));
    }

    // Function for write field type int16 (2 bytes)
    private static void writeInt16(Stream buf, short val) {
      // The low byte goes first, so 0x1234 is written as 34 12.
      writeInt8(buf, unchecked((byte)val));
      writeInt8(buf, unchecked((byte)(val >> 8)));
    }

      // Function for read field type int32 (4 bytes)
    private static int readInt32(Stream buf) {
      byte i1 = readInt8(buf);
      byte i2 = readInt8(buf);
      byte i3 = readInt8(buf);
      byte i4 = readInt8(buf);
      // i4 shifted by 24 lands in the sign bit, so bytes 01 00 00 80 give int.MinValue + 1.
      return unchecked((int)(i4 << 24 | (i3 & 0xFF) << 16 | (i2 & 0xFF) << 8 | i1 & 0xFF));
    }

      // Function for write field type int32 (4 bytes)
    private static void writeInt32(Stream buf, int val) {
      // The least significant byte goes first, so 0x01020304 is written as 04 03 02 01.
      writeInt8(buf, unchecked((byte)val));
      writeInt8(buf, unchecked((byte)(val >> 8)));
      writeInt8(buf, unchecked((byte)(val >> 16)));
      writeInt8(buf, unchecked((byte)(val >> 24)));
    }

      // Function for read field type int64 (8 bytes)
    private static long readInt64(Stream buf) {
      byte i1 = readInt8(buf);
      byte i2 = readInt8(buf);
      byte i3 = readInt8(buf);
      byte i4 = readInt8(buf);
      byte i5 = readInt8(buf);
      byte i6 = readInt8(buf);
      byte i7 = readInt8(buf);
      byte i8 = readInt8(buf);
      // i8 is cast to long before shifting because an int shift uses only the low 5 bits of the
      // count (56 & 31 = 24), which would put the top byte in the wrong place.
      return unchecked((long)i8 << 56 | (i7 & 0xFFL) << 48 | (i6 & 0xFFL) << 40 | (i5 & 0xFFL) << 32 | (i4 & 0xFFL) << 24 | (i3 & 0xFFL) << 16 | (i2 & 0xFFL) << 8 | i1 & 0xFFL);
    }

      // Function for write field type int64 (8 bytes)
    private static void writeInt64(Stream buf, long val) {
      // Same low-byte-first order as writeInt32, extended to eight bytes.
      writeInt8(buf, unchecked((byte)val));
      writeInt8(buf, unchecked((byte)(val >> 8)));
      writeInt8(buf, unchecked((byte)(val >> 16)));
      writeInt8(buf, unchecked((byte)(val >> 24)));
      writeInt8(buf, unchecked((byte)(val >> 32)));
      writeInt8(buf, unchecked((byte)(val >> 40)));
      writeInt8(buf, unchecked((byte)(val >> 48)));
      writeInt8(buf, unchecked((byte)(val >> 56)));
    }

    // Read Packet with Opcode
    public static Common.ServerMessage read(Stream buff) {
      // Every incoming packet starts with a uint16 opcode that selects which class parses the
      // rest.
      int opcode = readUInt16(buff);
      switch (opcode) {
      // A new instance is made per packet and filled by its own read, so no state carries over
      // between messages.
      case AZPackets.CharacterNotifications.ID: {
		var msg = new AZPackets.CharacterNotifications();
		msg.read(buff);
		return msg;
	}
      case AZPackets.SelectMercenaryClassResult.ID: {
		var msg = new AZPackets.SelectMercenaryClassResult();
		msg.read(buff);
		return msg;
	}
      // Unknown opcodes return null and leave the packet body unread, so callers must check for
      // null.
      default:
        return null;
      }
    }

    // Write Packet with Opcode
    public static void write(Common.ClientMessage message, Stream buff) {
	// Write PacketID
      writeUInt16(buff, message.id());
      // The opcode has to come before the body because the receiving side dispatches on it before
      // parsing any fields.
      message.write(buff);
    }

    /// <summary>
    /// A 6-byte value of an int16 server part and an int32 object part, written inline with no
    /// length prefix wherever a message refers to a mercenary.
    /// </summary>
    public class Address {
        private short _serverAddress;
        private int _objectAddress;

        public Address() {

        }

        public short getServerAddress() {
            return _serverAddress;
        }

        /// <summary>
        /// Setters return this so calls can be chained.
        /// </summary>
        public AZPackets.Address setServerAddress(short val) {
            _serverAddress = val;
            return this;
        }

        public int getObjectAddress() {
            return _objectAddress;
        }

        public AZPackets.Address setObjectAddress(int val) {
            _objectAddress = val;
            return this;
        }

        /// <summary>
        /// The field order must mirror write: two bytes, then four.
        /// </summary>
        public void read(Stream readFunctionArg) {
            // read field: int16 serverAddress
            _serverAddress = AZPackets.readInt16(readFunctionArg);
            // read field: int32 objectAddress
            _objectAddress = AZPackets.readInt32(readFunctionArg);
        }
        public void write(Stream writeFunctionArg) {
            // write field: int16 serverAddress
            AZPackets.writeInt16(writeFunctionArg, _serverAddress);
            // write field: int32 objectAddress
            AZPackets.writeInt32(writeFunctionArg, _objectAddress);
        }

        /// <summary>
        /// Enclosing messages print this through StringBuilder.Append(object), which calls
        /// ToString.
        /// </summary>
        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("Address {");
            builder.Append("serverAddress=");
            builder.Append(this._serverAddress);
            builder.Append(",");
            builder.Append("objectAddress=");
            builder.Append(this._objectAddress);

            builder.Append("}");

            return builder.ToString();
        }
    }

    /// <summary>
    /// Outgoing only: the class has write and no read, so AZPackets.read never produces it.
    /// </summary>
    public class BuyAndEquip : Common.Message, Common.ClientMessage {
        public const int ID = 0x043C;

        private int _item_resource_id;
        /// <summary>
        /// Records whether the optional count was given, and the same flag is sent on the wire as
        /// its presence byte.
        /// </summary>
        private bool _item_count_set = false;
        private int _item_count;
        private AZPackets.Address _mercenary;

        public BuyAndEquip() {

        }

        public int getItemResourceId() {
            return _item_resource_id;
        }

        public AZPackets.BuyAndEquip setItemResourceId(int val) {
            _item_resource_id = val;
            return this;
        }

        public bool hasItemCount() {
        return _item_count_set;
        }

        /// <summary>
        /// Throws InvalidOperationException when no count was set, keeping an unset count distinct
        /// from 0.
        /// </summary>
        public int getItemCount() {
            if (!_item_count_set) {
                throw new InvalidOperationException("Variable not init");
            }
            return _item_count;
        }

        /// <summary>
        /// Setting any value, even 0, marks the count present, and nothing in the class clears the
        /// flag again.
        /// </summary>
        public AZPackets.BuyAndEquip setItemCount(int val) {
            _item_count = val;
            _item_count_set = true;
            return this;
        }

        public AZPackets.Address getMercenary() {
            return _mercenary;
        }

        public AZPackets.BuyAndEquip setMercenary(AZPackets.Address val) {
            _mercenary = val;
            return this;
        }

        /// <summary>
        /// Body layout is int32 id, bool flag, a uint16 count only when the flag is set, then the
        /// 6-byte Address; with a count the body is 4+1+2+6 = 13 bytes, and without it, 11.
        /// </summary>
        public void write(Stream writeFunctionArg) {
            // write field: int32 item_resource_id
            AZPackets.writeInt32(writeFunctionArg, _item_resource_id);
            // write field: bool item_count_set
            AZPackets.writeBoolean(writeFunctionArg, _item_count_set);
            // The receiver relies on the flag byte to know whether two count bytes follow; the
            // count keeps only its low 16 bits (70000 goes out as 4464), and _mercenary must be
            // set beforehand because it is dereferenced next.
            if (_item_count_set) {
            // write field: uint16 item_count
            AZPackets.writeUInt16(writeFunctionArg, _item_count);}
            // write field: Address mercenary
            _mercenary.write(writeFunctionArg);
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[C] 0x043c BuyAndEquip {");
            builder.Append("item_resource_id=");
            builder.Append(this._item_resource_id);
            builder.Append(",");
            builder.Append("item_count=");
            // Prints <NOT_SET> rather than calling getItemCount, which would throw.
            if (!_item_count_set) {
                builder.Append("<NOT_SET>");
            }
            else {
                builder.Append(this._item_count);
            }
            builder.Append(",");
            builder.Append("mercenary=");
            // A null mercenary appends nothing here.
            builder.Append(this._mercenary);

            builder.Append("}");

            return builder.ToString();
        }

        /// <summary>
        /// Returns the opcode that AZPackets.write puts ahead of the body.
        /// </summary>
        public int id() {
            return ID;
        }

    }


    /// <summary>
    /// Incoming only: the class has read and no write, and AZPackets.read builds it for opcode
    /// 0x051E.
    /// </summary>
    public class SelectMercenaryClassResult : Common.Message, Common.ServerMessage {
        public const int ID = 0x051E;

        private AZPackets.Address _mercenary;
        private int _subclassId;
        private AZPackets.SelectMercenaryClassResult.Result _result;

        public SelectMercenaryClassResult() {

        }

        public AZPackets.Address getMercenary() {
            return _mercenary;
        }

        public AZPackets.SelectMercenaryClassResult setMercenary(AZPackets.Address val) {
            _mercenary = val;
            return this;
        }

        public int getSubclassId() {
            return _subclassId;
        }

        public AZPackets.SelectMercenaryClassResult setSubclassId(int val) {
            _subclassId = val;
            return this;
        }

        public AZPackets.SelectMercenaryClassResult.Result getResult() {
            return _result;
        }

        public AZPackets.SelectMercenaryClassResult setResult(AZPackets.SelectMercenaryClassResult.Result val) {
            _result = val;
            return this;
        }

        /// <summary>
        /// Consumes a 6-byte Address, an int32 subclass and an int16 result, for 12 bytes after the
        /// opcode.
        /// </summary>
        public void read(Stream readFunctionArg) {
            // read field: Address mercenary
            _mercenary = new AZPackets.Address();
            _mercenary.read(readFunctionArg);
            // read field: int32 subclassId
            _subclassId = AZPackets.readInt32(readFunctionArg);
            // read field: Result result
            short result = AZPackets.readInt16(readFunctionArg);
            // The cast does not validate, so a wire value such as 7 becomes an unnamed Result that
            // prints as "7".
            _result = (AZPackets.SelectMercenaryClassResult.Result)result;
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[S] 0x051e SelectMercenaryClassResult {");
            builder.Append("mercenary=");
            builder.Append(this._mercenary);
            builder.Append(",");
            builder.Append("subclassId=");
            builder.Append(this._subclassId);
            builder.Append(",");
            builder.Append("result=");
            builder.Append(this._result);

            builder.Append("}");

            return builder.ToString();
        }

        public int id() {
            return ID;
        }

        /// <summary>
        /// The enum is backed by short to match the int16 on the wire.
        /// </summary>
        public enum Result : short {
          OK = 0,
          ERROR = 1
        }
    }

    /// <summary>
    /// Outgoing request whose body is only the character name as a length-prefixed UTF-8 string.
    /// </summary>
    public class GetCharacterNotifications : Common.Message, Common.ClientMessage {
        public const int ID = 0x0413;

        private string _character_name;

        public GetCharacterNotifications() {

        }

        public string getCharacterName() {
            return _character_name;
        }

        public AZPackets.GetCharacterNotifications setCharacterName(string val) {
            _character_name = val;
            return this;
        }

        /// <summary>
        /// For example, "Bob" is written as 03 00 42 6F 62.
        /// </summary>
        public void write(Stream writeFunctionArg) {
            // write field: string character_name
            AZPackets.writeString(writeFunctionArg, _character_name);
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[C] 0x0413 GetCharacterNotifications {");
            builder.Append("character_name=");
            builder.Append(this._character_name);

            builder.Append("}");

            return builder.ToString();
        }

        public int id() {
            return ID;
        }

    }


    /// <summary>
    /// Incoming reply for opcode 0x0414 carrying a name followed by a uint16-counted array of int32
    /// codes.
    /// </summary>
    public class CharacterNotifications : Common.Message, Common.ServerMessage {
        public const int ID = 0x0414;

        private string _character_name;
        /// <summary>
        /// Starts as an empty list so getNotificationCodes and ToString work before any read.
        /// </summary>
        private System.Collections.Generic.IList<int> _notification_codes = new System.Collections.Generic.List<int>(0);

        public CharacterNotifications() {

        }

        public string getCharacterName() {
            return _character_name;
        }

        public AZPackets.CharacterNotifications setCharacterName(string val) {
            _character_name = val;
            return this;
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later addNotificationCodes calls change
        /// that list.
        /// </summary>
        public AZPackets.CharacterNotifications setNotificationCodes(System.Collections.Generic.IList<int> val) {
            _notification_codes = val;
            return this;
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller show up in this message.
        /// </summary>
        public System.Collections.Generic.IList<int> getNotificationCodes() {
        return _notification_codes;
        }

        public AZPackets.CharacterNotifications addNotificationCodes(int val) {
            _notification_codes.Add(val);
            return this;
        }

        /// <summary>
        /// Layout is string, uint16 count, then count int32 values; for example, name "A" with
        /// codes {7} is 01 00 41 01 00 07 00 00 00.
        /// </summary>
        public void read(Stream readFunctionArg) {
            // read field: string character_name
            _character_name = AZPackets.readString(readFunctionArg);
            // read field: uint16 notification_codes-count
            int var_notification_codes_size = AZPackets.readUInt16(readFunctionArg);
            // read field: int32 _notification_codes[notification_codes_size]
            {
              // Replaces any list set earlier, with its capacity preallocated from the count.
              _notification_codes = new System.Collections.Generic.List<int>(var_notification_codes_size);
              int var_notification_codes;
              // At most 65535 codes, since the count is a uint16; a count of 0 leaves an empty
              // list.
              for (int var_anonymous_i0 = 0; var_anonymous_i0 < var_notification_codes_size; var_anonymous_i0++) {
                var_notification_codes = AZPackets.readInt32(readFunctionArg);
                _notification_codes.Add(var_notification_codes);
              }
            }
        }

        public override string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append("[S] 0x0414 CharacterNotifications {");
            builder.Append("character_name=");
            builder.Append(this._character_name);
            builder.Append(",");
            builder.Append("notification_codes=");
            builder.Append("[");
            // Each code is followed by a comma, and the last one is trimmed afterwards.
            foreach (var item in _notification_codes) {
                builder.Append(item);
                builder.Append(",");
            }
            // The trailing comma is removed only when at least one code was appended, so an empty
            // list prints [].
            if (_notification_codes.Count > 0) {
                builder.Remove(builder.Length - 1, 1);
            }
            builder.Append("]");

            builder.Append("}");

            return builder.ToString();
        }

        public int id() {
            return ID;
        }

    }

    /// <summary>
    /// Splits messages by direction: client messages can serialize themselves, server messages can
    /// parse themselves, and both expose their opcode through id.
    /// </summary>
    public static class Common {

      public interface ClientMessage : Message {
        /// <summary>
        /// Writes only the body, because AZPackets.write has already emitted the opcode.
        /// </summary>
        void write(Stream buff);
      }

      public interface Message {
        int id();
      }

      public interface ServerMessage : Message {
        /// <summary>
        /// Reads only the body, because AZPackets.read has already consumed the opcode.
        /// </summary>
        void read(Stream buff);
      }
    }
}
