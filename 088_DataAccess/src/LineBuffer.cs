/*
 * Accumulates received bytes and cuts them at delimiter into pieces capped at maxLineLength.
 * position marks the next unread byte, and callers repeat ReadLine until it returns null.
 */
namespace DataAccess
{
    internal sealed class LineBuffer
    {
        private ByteBuilder buffer = new ByteBuilder();
        public byte[] delimiter = EmptyBytes.hmj;
        public int maxLineLength = 2048;
        private int position;

        public bool HasDelimiter()
        {
            return delimiter.Length != 0;
        }

        public void Append(byte[] data)
        {
            buffer.C(data);
        }

        /// <summary>
        /// isFinal[0] is true only when the returned bytes end at a delimiter; pieces cut at
        /// maxLineLength report false. With no delimiter set, all unread bytes come back in one
        /// piece.
        /// </summary>
        public byte[] ReadLine(bool[] isFinal)
        {
            isFinal[0] = false;
            if ((buffer.U() - position) == 0)
            {
                if (position > 0)
                {
                    buffer.x();
                    position = 0;
                }
                return null;
            }

            if (delimiter.Length == 0)
            {
                byte[] d = buffer.mx(position);
                buffer.x();
                position = 0;
                return d;
            }

            // Example: with maxLineLength 2048, position 0 and a two-byte delimiter at 10, the
            // result is a 10-byte line with isFinal true, and position becomes 12.
            int pos = position + maxLineLength;
            if (pos > buffer.U())
            {
                pos = buffer.i(delimiter, position);
                if (pos < 0)
                {
                    // No delimiter yet: buffer.a(0, position) is called and position restarts at
                    // 0, keeping the unfinished tail for the next Append.
                    if (position > 0)
                    {
                        buffer.a(0, position);
                        position = 0;
                    }
                    return null;
                }

                isFinal[0] = true;

                byte[] d = StringUtil2.a(buffer.q(), position, pos - position);
                position = pos + delimiter.Length;
                return d;
            }

            else
            {
                int index = buffer.p(delimiter, position, pos);
                if (index < 0)
                {
                    // A full maxLineLength window holds no delimiter, so exactly that many bytes
                    // go out with isFinal false and position moves past them.
                    byte[] d = StringUtil2.a(buffer.q(), position, maxLineLength);
                    position += maxLineLength;
                    return d;
                }

                isFinal[0] = true;
                byte[] data = StringUtil2.a(buffer.q(), position, index - position);
                position = index + delimiter.Length;
                return data;
            }
        }
    }
}
