/*
 * Wraps a source stream and produces a quoted-printable style encoding of it on demand. Fill pulls
 * source bytes into a line buffer. It writes printable ASCII and tab as they are, and writes every
 * other byte, including '=' and a CR not followed by LF, as '=' plus two hex digits. A CR LF pair
 * ends the line through FlushLine. Encoded lines go into a 16384-byte output buffer, which Read
 * and ReadByte drain from readPos, calling Fill again only once it is empty.
 */
namespace DataAccess {
    internal sealed partial class Base64Encoder : DataStream {
        public Base64Encoder(DataStream source) {
            this.source = source;
        }

        public override int Read(byte[] data, int offset, int count) {
            // Fill runs only on an empty buffer, so restarting at offset 0 discards nothing. Here
            // -1 means the source is exhausted.
            if (available == 0) {
                readPos = 0;
                Fill();
                if (available == 0) {
                    return -1;
                }
            }
            int chunk = available > count ? count : available;
            ArrayUtil.Copy(output, readPos, data, offset, chunk);
            readPos += chunk;
            available -= chunk;
            return chunk;
        }

        public override int ReadAll(byte[] data) {
            return Read(data, 0, data.Length);
        }

        public override int ReadByte() {
            if (available == 0) {
                readPos = 0;
                Fill();
                if (available == 0) {
                    return -1;
                }
            }
            available--;
            return output[readPos++] & 255;
        }

        public override void Close() {
            source.Close();
        }

        private void FlushLine() {
            // A long line ends with a soft break '=', giving 75 bytes plus '=' for 76. If an
            // escape begins at index 73 or later, the line is cut before it so the escape is never
            // split. The remainder stays in line.
            int split = 75;
            if (lineLength > 76) {
                for (int index = 73; index < lineLength - 2; index++) {
                    if (line[index] == 61) {
                        split = index;
                        break;
                    }
                }
                ArrayUtil.Copy(line, 0, output, available, split);
                available += split;
                lineLength -= split;
                output[available++] = 61;
                ArrayUtil.Copy(line, split, line, 0, lineLength);
            } else if (lineLength > 0) {
                ArrayUtil.Copy(line, 0, output, available, lineLength);
                available += lineLength;
                lineLength = 0;
                // A space or tab at the very end of a hard line is rewritten as an escape. For
                // example, space 32 becomes '=' with the digits for 32 >> 4 = 2 and 32 & 15 = 0.
                byte last = output[available - 1];
                if (last == 32 || last == 9) {
                    output[available - 1] = 61;
                    output[available++] = HexDigits[last >> 4 & 15];
                    output[available++] = HexDigits[last & 15];
                }
            }
            output[available++] = 13;
            output[available++] = 10;
        }

        private void Fill() {
            int current = -1;
            if (pendingChar == -1) {
                current = source.ReadByte();
            } else {
                current = pendingChar;
                pendingChar = -1;
            }
            while (current != -1) {
                int next = -1;
                // If the byte after a CR is not LF, it is kept in next and processed on the
                // following turn rather than lost.
                if (current == 13 && (next = source.ReadByte()) == 10) {
                    FlushLine();
                    next = -1;
                    current = source.ReadByte();
                } else {
                    if (current >= 32 && current <= 60 || (current >= 62 && current <= 126 || current == 9)) {
                        line[lineLength++] = (byte)current;
                    } else {
                        line[lineLength++] = 61;
                        line[lineLength++] = HexDigits[current >> 4 & 15];
                        line[lineLength++] = HexDigits[current & 15];
                    }
                    if (lineLength > 76) {
                        FlushLine();
                    }
                    if (next == -1) {
                        current = source.ReadByte();
                    } else {
                        current = next;
                        next = -1;
                    }
                }
                // Filling stops about 100 bytes short of the 16384-byte buffer so that one more
                // flushed line still fits. The byte already read is parked in pendingChar for the
                // next Fill.
                if (available > 16284) {
                    pendingChar = current;
                    break;
                }
            }
            // At the end of the source, the last partial line is emitted without CR LF.
            if (pendingChar == -1 && lineLength > 0) {
                ArrayUtil.Copy(line, 0, output, available, lineLength);
                available += lineLength;
                lineLength = 0;
            }
        }

        private static byte[] HexDigits = new byte[]{48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65, 66, 67, 68, 69, 70};
        private int readPos;
        private int available;
        private int lineLength;
        private DataStream source;
        private byte[] output = new byte[16384];
        private int pendingChar = -1;
        private byte[] line = new byte[128];
    }
}
