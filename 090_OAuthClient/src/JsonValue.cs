/*
 * Holds one node of a binary JSON document: scalar kinds carry a long or double, strings and
 * opaque values a cursor and byte length, and containers a cursor, byte size, element count and a
 * flag choosing the large entry format. GetKey and GetElement find entries in a container's bytes
 * at offsets relative to a base from StringDecoder.q, and build child values from them;
 * ElementCursor calls them by index. Both seek the shared cursor back to that base after reading.
 */
using OAuthClient;
using System;

namespace OAuthClient
{
    internal class JsonValue
    {
        private ko kind;
        private ByteCursor data;
        private long longValue;
        private double doubleValue;
        private int count;
        private int length;
        private int intValue;
        /// <summary>
        /// Chooses which entry sizes StringDecoder gives for the header, key and value entries.
        /// </summary>
        private bool isLarge;

        protected internal JsonValue(ko valueKind, ByteCursor cursor, int size, int elementCount, bool large)
        {
            kind = valueKind;
            data = cursor;
            length = size;
            count = elementCount;
            isLarge = large;
        }

        protected internal JsonValue(int typeCode, ByteCursor cursor, int size)
        {
            kind = ko.Opaque;
            intValue = typeCode;
            data = cursor;
            length = size;
        }

        protected internal JsonValue(ByteCursor cursor, int size)
        {
            kind = ko.String;
            data = cursor;
            length = size;
        }

        protected internal JsonValue(ko valueKind, long value)
        {
            kind = valueKind;
            longValue = value;
        }

        protected internal JsonValue(double value)
        {
            kind = ko.Double;
            doubleValue = value;
        }

        protected internal JsonValue(ko valueKind)
        {
            kind = valueKind;
        }


        protected internal ko GetKind()
        {
            return kind;
        }


        protected internal int GetIntValue()
        {
            return intValue;
        }


        /// <summary>
        /// Only String and Opaque values expose their cursor; all other kinds get null.
        /// </summary>
        protected internal ByteCursor GetData()
        {
            if (kind == ko.String || kind == ko.Opaque)
            {
                return data;
            }
            return null;
        }


        protected internal double GetDouble()
        {
            return doubleValue;
        }


        protected internal long ReadLong()
        {
            return longValue;
        }


        protected internal int GetLength()
        {
            return length;
        }


        protected internal long GetLongValue()
        {
            return longValue;
        }


        protected internal int GetCount()
        {
            return count;
        }


        protected internal JsonValue GetElement(int index)
        {
            if (index >= count)
            {
                throw new System.Exception("JSON wrapper: Invalid index: " + index + ". Index must be within the range of: " + count + ".");
            }
            int valueEntrySize = StringDecoder.M(isLarge);
            int entryOffset = GetValueEntryOffset(index);
            int start = StringDecoder.q.bf(StringDecoder.R);
            data.Seek(start + entryOffset);
            byte type = data.ReadByte();
            // Types 4, 5 and 6 are always stored inside the value entry, and 7 and 8 only in the
            // large format; their bytes are the rest of the entry after the type byte.
            if (IsInlined(type, isLarge))
            {
                return StringDecoder.D(type, data, valueEntrySize - 1);
            }
            int valueOffset = StringDecoder.c(data, isLarge);
            if (type == 0 || type == 1 || type == 2 || type == 3)
            {
                StringDecoder.q.r(StringDecoder.R + 1, start + valueOffset);
            }
            // The child must start after this value entry and must not start past the container's
            // length.
            if (length < valueOffset || valueOffset < entryOffset + valueEntrySize)
            {
                throw new System.Exception("JSON wrapper: Invalid value offset: " + valueOffset + ". Offset must be within a valid range.");
            }
            // Seeking back to the base leaves the shared cursor at a known place; the child gets
            // its own cursor over the same array.
            data.Seek(start);
            ByteCursor cursor = new ByteCursor(data.GetBytes(), start + valueOffset, length - valueOffset);
            return StringDecoder.F(type, cursor, length - valueOffset);
        }


        protected internal JsonValue GetKey(int index)
        {
            if (index >= count)
            {
                throw new System.Exception("JSON wrapper: Invalid index: " + index + ". Index must be within the range of: " + count + ".");
            }
            StringDecoder.E(isLarge);
            int keyEntrySize = StringDecoder.c(isLarge);
            int valueEntrySize = StringDecoder.M(isLarge);
            int entryOffset = GetKeyEntryOffset(index);
            int start = StringDecoder.q.bf(StringDecoder.R);
            data.Seek(start + entryOffset);
            int keyOffset = StringDecoder.c(data, isLarge);
            // The key length is a two-byte little-endian field after the offset.
            int keyLength = data.ReadUInt16LE();
            // The key must start after the full key-entry and value-entry tables and end within
            // the container; entryOffset plus the remaining key entries reaches the end of the key
            // table.
            if (keyOffset < entryOffset + (count - index) * keyEntrySize + count * valueEntrySize || length < keyOffset + keyLength)
            {
                throw new System.Exception("JSON wrapper: Invalid key offset or length during key extraction.");
            }
            data.Seek(start);
            return new JsonValue(new ByteCursor(data.GetBytes(), start + keyOffset, keyLength), keyLength);
        }


        private int GetKeyEntryOffset(int index)
        {
            return 2 * StringDecoder.E(isLarge) + index * StringDecoder.c(isLarge);
        }


        private int GetValueEntryOffset(int index)
        {
            // Layout: a header of 2 * StringDecoder.E(isLarge) bytes, then, for objects only,
            // count key entries of StringDecoder.c(isLarge) bytes, then value entries of
            // StringDecoder.M(isLarge) bytes each.
            int offset = 2 * StringDecoder.E(isLarge);
            if (kind == ko.Object)
            {
                offset += count * StringDecoder.c(isLarge);
            }
            return offset + StringDecoder.M(isLarge) * index;
        }


        private static bool IsInlined(byte type, bool large)
        {
            if (type != 4 && type != 5 && type != 6)
            {
                if (type != 7 && type != 8)
                {
                    return false;
                }
                return large;
            }
            return true;
        }
    }
}
