/*
 * Decodes quoted-printable style input in pieces. Each '=' followed by two hex digits becomes one
 * byte, '=' followed by CR LF is a soft line break that is dropped, and every other byte is copied
 * through. An escape cut off at the end of one call is kept in pending and placed in front of the
 * next call's data, so Decode can be fed a stream in chunks of any size.
 */
namespace DataAccess {
    internal sealed partial class Base64Decoder {
        /// <summary>
        /// Holds the unconsumed tail of the previous call. It starts empty and is replaced at the
        /// end of every successful Decode.
        /// </summary>
        internal byte[] pending = new byte[0];

        public byte[] Decode(byte[] data, int offset, int count) {
            byte[] single = new byte[1];
            byte[] input = new byte[pending.Length + count];
            ArrayUtil.Copy(pending, 0, input, 0, pending.Length);
            ArrayUtil.Copy(data, offset, input, pending.Length, count);
            ByteBuilder output = new ByteBuilder();
            int position = 0;
            byte[] hex = new byte[2];
            while (position < input.Length) {
                int next = position;
                int current = input[next++];
                if (current == 61) {
                    if (next >= input.Length) {
                        break;
                    }
                    int first = input[next++];
                    if (first == 61) {
                        // This handles '=' '=' CR LF followed by a digit, meaning an escape whose
                        // hex digits were pushed past a soft line break. At least three more bytes
                        // must be present; otherwise the whole sequence waits in pending.
                        if (next + 2 >= input.Length) {
                            break;
                        }
                        if (input[next++] == 13) {
                            if (input[next++] == 10) {
                                first = input[next++];
                            } else {
                                throw new EdiException(1, "Protocol error.");
                            }
                        } else {
                            throw new EdiException(1, "Protocol error.");
                        }
                    }
                    hex[0] = (byte)first;
                    if (next >= input.Length) {
                        break;
                    }
                    hex[1] = input[next++];
                    if (hex[0] == 13 && hex[1] == 10) {
                        position = next;
                    } else {
                        if ((hex[0] >= 48 && hex[0] <= 57 || (hex[0] >= 65 && hex[0] <= 70 || hex[0] >= 97 && hex[0] <= 102)) && (hex[1] >= 48 && hex[1] <= 57 || (hex[1] >= 65 && hex[1] <= 70 || hex[1] >= 97 && hex[1] <= 102))) {
                            // Lower-case letters map by subtracting 87, upper-case letters by 55
                            // and digits by 48. For example, '=' '3' 'D' gives 3 << 4 | 13 = 61.
                            int value = (byte)(hex[0] - (hex[0] > 96 ? 87 : hex[0] > 64 ? 55 : 48) << 4 & 240);
                            value |= (byte)(hex[1] - (hex[1] > 96 ? 87 : hex[1] > 64 ? 55 : 48) & 15);
                            single[0] = (byte)(value & 255);
                            output.Write(single, 0, 1);
                            position = next;
                        } else {
                            throw new EdiException(1, "Protocol error.");
                        }
                    }
                } else {
                    output.WriteByte(current);
                    position = next;
                }
            }
            // position stops at the start of any incomplete escape, so those bytes carry over to
            // the next call. A bad escape throws before this line and leaves pending unchanged.
            pending = StringUtil2.SubArray(input, position, input.Length - position);
            return output.ToArray();
        }
    }
}
