using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace DataAccess
{
    // 087's BinlogEventReader: reads a downloaded MySQL binlog file event by event (CdcNameParser's reader).
    internal class BinlogEventReader
    {
        /// <summary>
        /// Fills the whole buffer at once. A short read marks end of file, so RefillBuffer never
        /// reads again. The start position is stored here but applied only after the format
        /// description event has been read.
        /// </summary>
        public void Open(string path, int startPosition)
        {
            if (!File.Exists(path))
            {
                throw new Exception("File not found, path: " + path);
            }
            this.stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            int read = this.stream.ReadAtLeast(buffer, buffer.Length, false);
            // A read shorter than the buffer means the file has no more bytes to give.
            if (read < buffer.Length)
            {
                endOfFile = true;
            }
            if (read > 0)
            {
                lastIndex = read - 1;
            }
            else
            {
                // An empty file is rejected here, so later code can assume at least one buffered
                // byte.
                throw new Exception("This file is empty, path: " + path);
            }
            filePosition = 0;
            this.startPosition = startPosition;
        }
        /// <summary>
        /// Runs once after each event. When fewer than 8192 bytes lie between the cursor and the
        /// end of the buffer, those bytes are moved to the front and the freed space is filled from
        /// the file. Example: with offset 8383000, the last 5608 bytes move to index 0 and up to
        /// 8382999 new bytes are appended.
        /// </summary>
        private void RefillBuffer()
        {
            if (endOfFile)
            {
                return;
            }
            int remaining = buffer.Length - offset;
            if (remaining < 8192)
            {
                Array.Copy(buffer, offset, buffer, 0, remaining);
                // lastIndex becomes inclusive again and counts only the moved bytes, before the
                // new read extends it.
                lastIndex = remaining - 1;
                offset = 0;
                int free = buffer.Length - remaining;
                int read = this.stream.ReadAtLeast(buffer.AsSpan(remaining, free), free, false);
                if (read < free)
                {
                    endOfFile = true;
                }
                if (read > 0)
                {
                    lastIndex += read;
                }
            }
        }
        public void SetSkipRowsBody(bool skip)
        {
            skipRowsBody = skip;
        }
        public int GetNextPosition()
        {
            return nextPosition;
        }
        public TableMapEvent GetLastTableMap()
        {
            return lastTableMap;
        }
        public void Close()
        {
            if (stream != null)
            {
                stream.Dispose();
            }
        }
        /// <summary>
        /// Buffered bytes run from offset to lastIndex inclusive, hence the +1.
        /// </summary>
        private void EnsureAvailable(int count)
        {
            if (lastIndex - offset + 1 < count)
            {
                throw new ProviderException((string) null, "Insufficient incoming buffer to read.");
            }
        }
        private void SkipByte()
        {
            Skip(1);
        }
        /// <summary>
        /// Turns a 64-bit length into an int only when it is non-negative and fits in what is
        /// buffered. Larger or negative lengths throw instead of overflowing the cast.
        /// </summary>
        private int ToAvailableCount(long count)
        {
            if (count < 0 || count > lastIndex - offset + 1)
            {
                throw new ProviderException((string) null, "Insufficient incoming buffer to read.");
            }
            return (int) count;
        }
        /// <summary>
        /// Each fixed-size reader moves offset and filePosition together in finally, so the value
        /// is taken at the old offset. Both cursors must always advance by the same amount.
        /// </summary>
        private int ReadInt32()
        {
            EnsureAvailable(4);
            try
            {
                return BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset));
            }
            finally
            {
                offset += 4;
                filePosition += 4;
            }
        }
        private int ReadUInt8()
        {
            EnsureAvailable(1);
            try
            {
                return buffer[offset];
            }
            finally
            {
                offset++;
                filePosition++;
            }
        }
        private int ReadUInt16()
        {
            EnsureAvailable(2);
            try
            {
                return BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(offset));
            }
            finally
            {
                offset += 2;
                filePosition += 2;
            }
        }
        private int ReadUInt24()
        {
            EnsureAvailable(3);
            try
            {
                // Little-endian 3-byte value: byte 0 is lowest. Example: 01 02 03 gives 0x030201.
                return (int)buffer[offset + 2] << 16 | (int)buffer[offset + 1] << 8 | (int)buffer[offset];
            }
            finally
            {
                offset += 3;
                filePosition += 3;
            }
        }
        private long ReadInt64()
        {
            EnsureAvailable(8);
            try
            {
                return BinaryPrimitives.ReadInt64LittleEndian(buffer.AsSpan(offset));
            }
            finally
            {
                Advance(8, false);
            }
        }
        /// <summary>
        /// A packed decimal stores every full group of 9 digits in 4 bytes, and 1 to 8 leftover
        /// digits in 1 to 4 bytes. Example: 14 digits give 1*4 + 3 (for 5 leftover) = 7 bytes. Zero
        /// digits give 0.
        /// </summary>
        private int GetDecimalBytes(int digits)
        {
            int size = digits / 9 * 4;
            int leftover = digits % 9;
            int extra = 0;
            switch (leftover)
            {
                case 1:
                case 2:
                    extra = 1;
                    break;
                case 3:
                case 4:
                    extra = 2;
                    break;
                // An event must lie wholly inside this buffer, because the reader refills it only
                // between events. Events larger than 8 MiB (8388608 bytes) cannot be read.
                case 5:
                case 6:
                    extra = 3;
                    break;
                case 7:
                case 8:
                    extra = 4;
                    break;
            }
            return size + extra;
        }
        /// <summary>
        /// Returns false only when a zero value is suppressed because padding is off. The integer
        /// part uses this to drop leading zero groups until the first non-zero digit.
        /// </summary>
        private bool AppendDigits(StringBuilder builder, int width, int value, bool pad)
        {
            if (value == 0 && !pad)
            {
                return false;
            }
            string digits = value.ToString(CultureInfo.InvariantCulture);
            if (pad)
            {
                int length = digits.Length;
                if (width > length)
                {
                    for (int k = 0; k < width - length; k++)
                    {
                        builder.Append("0");
                    }
                }
            }
            builder.Append(digits);
            return true;
        }
        /// <summary>
        /// The integer part is stored with its leftover digits first, then full groups. The
        /// fraction part is stored with full groups first, then leftover digits. So the loops run
        /// in opposite orders depending on integerPart. Returns how many characters were appended;
        /// null or empty data appends nothing.
        /// </summary>
        private int AppendDecimalPart(StringBuilder builder, byte[] data, int digits, bool integerPart)
        {
            int startLength = builder.Length;
            if (data == null || data.Length == 0)
            {
                return 0;
            }
            int groups = digits / 9;
            int leftover = digits % 9;
            int leftoverBytes = 0;
            int index = 0;
            // Fraction groups are always padded to 9 digits, so 5 stays as 000000005 behind the
            // point.
            if (!integerPart)
            {
                for (int k = 0; k < groups; k++)
                {
                    int group = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(k * 4));
                    AppendDigits(builder, 9, group, true);
                    index += 4;
                }
            }
            if (leftover > 0)
            {
                int value = 0;
                switch (leftover)
                {
                    case 1:
                    case 2:
                        leftoverBytes = 1;
                        value = data[index];
                        break;
                    case 3:
                    case 4:
                        leftoverBytes = 2;
                        value = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(index));
                        break;
                    case 5:
                    case 6:
                        leftoverBytes = 3;
                        value = data[index] << 16 | data[index + 1] << 8 | data[index + 2];
                        break;
                    case 7:
                    case 8:
                        leftoverBytes = 4;
                        value = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(index));
                        break;
                }
                // Leftover fraction digits are padded to their own width. Leftover integer digits
                // are not padded, so they carry no leading zeros.
                AppendDigits(builder, leftover, value, !integerPart);
            }
            if (integerPart)
            {
                // Once a digit has been appended (a leading minus sign does not count), later
                // integer groups are zero-padded to 9 digits. This keeps inner zeros such as
                // 1000000000.
                bool started = builder.Length > startLength;
                for (int k = 0; k < groups; k++)
                {
                    int group = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(leftoverBytes + k * 4));
                    started = AppendDigits(builder, 9, group, started);
                }
            }
            return builder.Length - startLength;
        }
        /// <summary>
        /// Precision and scale come from the two table map metadata bytes of the column. The
        /// integer part has precision - scale digits. Example: DECIMAL(10,2) reads 4 + 1 bytes for
        /// the 8 integer digits and 1 byte for the 2 fraction digits.
        /// </summary>
        private decimal ReadDecimal(int precision, int scale)
        {
            int integerSize = GetDecimalBytes(precision - scale);
            int fractionSize = GetDecimalBytes(scale);
            EnsureAvailable(integerSize + fractionSize);
            try
            {
                bool negative = false;
                byte[] integerBytes = new byte[integerSize];
                Array.Copy(buffer, offset, integerBytes, 0, integerSize);
                byte[] fractionBytes = new byte[fractionSize];
                Array.Copy(buffer, offset + integerSize, fractionBytes, 0, fractionSize);
                StringBuilder text;
                int digitCount;
                // In this encoding the top bit of the first byte is set for non-negative values.
                // When it is clear, the value is negative and every byte is inverted to get the
                // magnitude back. The top bit is then cleared so it is not read as a digit. With
                // no integer digits the first byte is the fraction's.
                byte[] head = integerSize > 0 ? integerBytes : fractionBytes;
                if ((head[0] & 128) == 0)
                {
                    negative = true;
                    for (int k = 0; k < integerBytes.Length; k++)
                    {
                        integerBytes[k] = (byte) ~integerBytes[k];
                    }
                    for (int k = 0; k < fractionBytes.Length; k++)
                    {
                        fractionBytes[k] = (byte) ~fractionBytes[k];
                    }
                }
                head[0] = (byte) (head[0] & 127);
                text = new StringBuilder(negative ? "-" : "");
                digitCount = AppendDecimalPart(text, integerBytes, precision - scale, true);
                if (digitCount == 0)
                {
                    text.Append("0");
                }
                else if (digitCount > 28)
                {
                    // decimal.MaxValue, 79228162514264337593543950335, has 29 digits. Longer
                    // integer parts can never fit. At exactly 29 digits, comparing the strings is
                    // a valid numeric comparison because the lengths are equal.
                    bool outOfRange = false;
                    if (digitCount == 29)
                    {
                        if ((negative ? text.ToString().Substring(1) : text.ToString()).CompareTo("79228162514264337593543950335") > 0)
                        {
                            outOfRange = true;
                        }
                    }
                    else
                    {
                        outOfRange = true;
                    }
                    if (outOfRange)
                    {
                        throw new Exception("The Decimal value is out of range, value: " + text.ToString());
                    }
                }
                if (scale > 0)
                {
                    text.Append(".");
                    AppendDecimalPart(text, fractionBytes, scale, false);
                }
                // Invariant culture keeps '.' as the separator whatever the machine locale is.
                return Convert.ToDecimal(text.ToString(), CultureInfo.InvariantCulture);
            }
            finally
            {
                Advance(integerSize + fractionSize, false);
            }
        }
        private string ReadString(int length)
        {
            EnsureAvailable(length);
            try
            {
                return Encoding.UTF8.GetString(buffer, offset, length);
            }
            finally
            {
                offset += length;
                filePosition += length;
            }
        }
        private string ReadLengthEncodedString()
        {
            long length = ReadLengthEncoded(true);
            return ReadString(ToAvailableCount(length));
        }
        private long ReadLengthEncodedInteger()
        {
            return ReadLengthEncoded(false);
        }
        /// <summary>
        /// One byte below 251 is the value itself. 252, 253 and 254 prefix a 2-, 3- and 8-byte
        /// value. 251 and 255 are rejected. With skipZeroBytes, zero bytes right after a one-byte
        /// length are skipped before the data.
        /// </summary>
        private long ReadLengthEncoded(bool skipZeroBytes)
        {
            int first = ReadUInt8();
            if (first < 251)
            {
                if (skipZeroBytes)
                {
                    while (buffer[offset] == 0)
                    {
                        Skip(1);
                    }
                }
                return first;
            }
            if (first == 252)
            {
                return ReadUInt16();
            }
            if (first == 253)
            {
                return ReadUInt24();
            }
            if (first == 254)
            {
                return ReadInt64();
            }
            throw new Exception("Invalid length-encoded integer");
        }
        private string ReadShortString()
        {
            int length = ReadUInt8();
            return ReadString(length);
        }
        private byte[] ReadBytes(int count)
        {
            if (count == 0)
            {
                return new byte[0];
            }
            EnsureAvailable(count);
            try
            {
                byte[] result = new byte[count];
                Array.Copy(buffer, offset, result, 0, count);
                return result;
            }
            finally
            {
                offset += count;
                filePosition += count;
            }
        }
        private void Skip(int count)
        {
            Advance(count, true);
        }
        private void Advance(int count, bool check)
        {
            if (check)
            {
                EnsureAvailable(count);
            }
            offset += count;
            filePosition += count;
        }
        /// <summary>
        /// State machine. 0 is start, 1 checks the 4-byte file magic, 2 reads the first event
        /// header and fixes the binlog version, 3 reads later headers, 4 decodes the body, and -1
        /// means finished, so null is returned. Each call returns one event.
        /// </summary>
        public BinlogEvent ReadEvent()
        {
            int current = state;
            switch (current)
            {
                case 0:
                    state = 1;
                    return ReadEvent();
                case 1:
                    byte[] magic = ReadBytes(4);
                    for (int k = 0; k < MagicHeader.Length; k++)
                    {
                        if (magic[k] != MagicHeader[k])
                        {
                            throw new Exception("This is not a Binlog file.");
                        }
                    }
                    state = 2;
                    return ReadEvent();
                case 2:
                    timestamp = ReadInt32();
                    eventType = ReadUInt8();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();
                    // The first event decides the header layout. A start event of size 69 means
                    // version 1 and size 75 means version 3. A format description event means
                    // version 4. Anything else stops reading.
                    if (eventType == 1)
                    {
                        if (eventSize == 69)
                        {
                            binlogVersion = 1;
                        }
                        else if (eventSize == 75)
                        {
                            binlogVersion = 3;
                        }
                        else
                        {
                            throw new Exception("Invalid event size " + eventSize);
                        }
                    }
                    else if (eventType == 15)
                    {
                        binlogVersion = 4;
                    }
                    else
                    {
                        throw new Exception("Unexpected first event " + eventType);
                    }
                    // Versions above 1 add next position and flags, for a 19-byte header instead
                    // of 13. Skipping and remaining-byte counts depend on nextPosition, so version
                    // 1 headers leave it unset.
                    if (binlogVersion > 1)
                    {
                        nextPosition = ReadInt32();
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    return ReadEvent();
                case 3:
                    timestamp = ReadInt32();
                    eventType = ReadUInt8();
                    serverId = ReadInt32();
                    eventSize = ReadInt32();
                    if (binlogVersion > 1)
                    {
                        nextPosition = ReadInt32();
                        eventFlags = ReadUInt16();
                    }
                    state = 4;
                    return ReadEvent();
                case 4:
                    BinlogEvent binlogEvent;
                    // Types 1 to 35: start, query, rotate, format description, table map and rows events are read, the rest skipped.
                    switch (eventType)
                    {
                        case 1:
                            binlogEvent = ReadStartEvent();
                            break;
                        case 2:
                            binlogEvent = ReadQueryEvent();
                            break;
                        case 4:
                            binlogEvent = ReadRotateEvent();
                            break;
                        case 15:
                            binlogEvent = ReadFormatDescriptionEvent();
                            formatDescription = (FormatDescriptionEvent) binlogEvent;
                            // After the format description event, filePosition is set to the requested start position when it is
                            // past the 4-byte magic. Later remaining-byte counts are then measured from that value.
                            if (startPosition > 4)
                            {
                                filePosition = startPosition;
                            }
                            break;
                        case 19:
                            binlogEvent = ReadTableMapEvent();
                            // Row events are decoded against the most recent table map.
                            lastTableMap = (TableMapEvent) binlogEvent;
                            break;
                        case 20:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                        case 25:
                        case 30:
                        case 31:
                        case 32:
                            binlogEvent = ReadRowsEvent();
                            break;
                        default:
                            if (eventType < 3 || eventType > 35)
                            {
                                throw new Exception("Unknown event type " + eventType);
                            }
                            binlogEvent = SkipEvent();
                            break;
                    }
                    binlogEvent.ServerId = serverId;
                    binlogEvent.Timestamp = timestamp;
                    // A rotate event ends this file. So does a cursor that has passed the last
                    // buffered byte.
                    if (eventType == 4 || offset > lastIndex)
                    {
                        state = -1;
                    }
                    else
                    {
                        state = 3;
                    }
                    RefillBuffer();
                    return binlogEvent;
                case -1:
                    return null;
                default:
                    return null;
            }
        }
        /// <summary>
        /// The name length is the event size minus the header (19 or 16 bytes), the 8-byte position
        /// when present, and the 4-byte trailing checksum. Example: a version 4 event of 60 bytes
        /// gives 60 - 19 - 8 - 4 = 29 bytes of name.
        /// </summary>
        private BinlogEvent ReadRotateEvent()
        {
            RotateEvent rotateEvent = new RotateEvent();
            if (binlogVersion > 1)
            {
                rotateEvent.Position = ReadInt64();
            }
            rotateEvent.NextFileName = ReadString(eventSize - (binlogVersion > 1 ? 19 : 16) -  (binlogVersion > 1 ? 8 : 0) - 4);
            rotateEvent.Checksum = ReadInt32();
            return rotateEvent;
        }
        /// <summary>
        /// Skips the body by moving to the next event position given in the header.
        /// </summary>
        private BinlogEvent SkipEvent()
        {
            if (binlogVersion < 1)
            {
                throw new Exception("This binlog version does not support skipping event " + eventType);
            }
            BinlogEvent skipped = new BinlogEvent(eventType);
            Skip(nextPosition - filePosition);
            return skipped;
        }
        private BinlogEvent ReadStartEvent()
        {
            StartEventV3 startEvent = new StartEventV3();
            startEvent.BinlogVersion = ReadUInt16();
            startEvent.ServerVersion = ReadString(50);
            startEvent.CreateTimestamp = ReadInt32();
            // A start event replaces the version guessed from the event size with the one it
            // declares.
            binlogVersion = startEvent.BinlogVersion;
            return startEvent;
        }
        /// <summary>
        /// Server versions above 5.6.4 turn on the newer packed temporal formats (DATETIME2,
        /// TIMESTAMP2, TIME2 and their fractions). Examples: "5.6.3" gives false, "5.6.4" and
        /// "5.7.0" give true, "8.0" gives true on the first part. Without a '.', the default stays
        /// as it was.
        /// </summary>
        private BinlogEvent ReadFormatDescriptionEvent()
        {
            FormatDescriptionEvent formatEvent = new FormatDescriptionEvent();
            formatEvent.BinlogVersion = ReadUInt16();
            formatEvent.ServerVersion = ReadString(50);
            if (formatEvent.ServerVersion.IndexOf('.') > 0)
            {
                string[] parts = formatEvent.ServerVersion.Split('.');
                for (int index = 0; index < parts.Length; index++)
                {
                    int number = StringUtil.Kh(parts[index], 0);
                    if (index == 0)
                    {
                        if (number > 5)
                        {
                            useNewTimeFormat = true;
                            break;
                        }
                        if (number >= 5)
                        {
                            continue;
                        }
                        useNewTimeFormat = false;
                        break;
                    }
                    if (index == 1)
                    {
                        if (number > 6)
                        {
                            useNewTimeFormat = true;
                            break;
                        }
                        if (number >= 6)
                        {
                            continue;
                        }
                        useNewTimeFormat = false;
                        break;
                    }
                    if (index == 2)
                    {
                        if (number < 4)
                        {
                            useNewTimeFormat = false;
                            break;
                        }
                        useNewTimeFormat = true;
                    }
                }
            }
            formatEvent.CreateTimestamp = ReadInt32();
            formatEvent.HeaderLength = ReadUInt8();
            // What remains after header, binlog version (2), server version (50), create time (4)
            // and header length (1) is the table of post-header lengths. It is indexed directly by
            // event type.
            formatEvent.PostHeaderLengths = ReadBytes(eventSize - formatEvent.HeaderLength - 2 - 50 - 4 - 1);
            return formatEvent;
        }
        /// <summary>
        /// The status block is present only for version 4 and later. A terminator byte follows the
        /// database name. The statement runs to the event end minus the 4-byte checksum.
        /// </summary>
        private BinlogEvent ReadQueryEvent()
        {
            QueryEvent queryEvent = new QueryEvent { ThreadId = ReadInt32(), ExecutionTime = ReadInt32() };
            int databaseLength = ReadUInt8();
            queryEvent.ErrorCode = ReadUInt16();
            int statusLength = 0;
            if (binlogVersion >= 4)
            {
                statusLength = ReadUInt16();
            }
            Skip(statusLength);
            queryEvent.Database = ReadString(databaseLength);
            SkipByte();
            queryEvent.Statement = ReadString(GetRemainingEventBytes() - 4);
            SkipToNextEvent();
            return queryEvent;
        }
        /// <summary>
        /// A post-header length of 6 means the event uses a 4-byte table id. Otherwise the id takes
        /// 6 bytes. Without a format description the length is -1, so 6 bytes are read.
        /// </summary>
        private byte[] ReadTableId()
        {
            if (GetPostHeaderLength(eventType) == 6)
            {
                return ReadBytes(4);
            }
            return ReadBytes(6);
        }
        private BinlogEvent ReadTableMapEvent()
        {
            TableMapEvent tableMap = new TableMapEvent();
            tableMap.TableId = ReadTableId();
            tableMap.Flags = ReadUInt16();
            tableMap.DatabaseName = ReadShortString();
            SkipByte();
            tableMap.TableName = ReadShortString();
            SkipByte();
            int columnCount = ToAvailableCount(ReadLengthEncodedInteger());
            tableMap.ColumnTypes = new int[columnCount];
            int index;
            for (int column = 0; column < tableMap.ColumnTypes.Length; column++)
            {
                tableMap.ColumnTypes[column] = ReadUInt8();
            }
            int metadataLength = ToAvailableCount(ReadLengthEncodedInteger());
            tableMap.ColumnMeta = new int[metadataLength];
            for (index = 0; index < metadataLength; index++)
            {
                tableMap.ColumnMeta[index] = ReadUInt8();
            }
            // One null bit per column, rounded up to whole bytes. Example: 9 columns give 2 bytes.
            index = (columnCount + 7) / 8;
            tableMap.NullBitmap = ReadBytes(index);
            SkipToNextEvent();
            return tableMap;
        }
        /// <summary>
        /// With skipRowsBody set, only the event header is consumed. The caller must then call
        /// ReadRowsBody or SkipRemainingBytes before the next ReadEvent.
        /// </summary>
        private BinlogEvent ReadRowsEvent()
        {
            currentRowsEvent = new RowsEvent(eventType);
            if (!skipRowsBody)
            {
                ReadRowsBody();
            }
            return currentRowsEvent;
        }
        public void ReadRowsBody()
        {
            RowsEvent rowsEvent = currentRowsEvent;
            rowsEvent.Rows = new List<object[]>();
            rowsEvent.AfterRows = new List<object[]>();
            rowsEvent.TableId = ReadTableId();
            rowsEvent.Flags = ReadUInt16();
            // These types carry an extra-data block whose length field counts its own 2 bytes,
            // hence the -2.
            if (eventType == 31 || eventType == 30 || eventType == 32)
            {
                int extraLength = ReadUInt16();
                rowsEvent.ExtraData = ReadBytes(extraLength - 2);
            }
            long columnCountValue = ReadLengthEncodedInteger();
            TableMapEvent tableMap = lastTableMap;
            // The row may not name more columns than the last table map, because its types and
            // metadata index that map.
            if (tableMap == null || tableMap.ColumnTypes == null || columnCountValue < 0 || columnCountValue > tableMap.ColumnTypes.Length)
            {
                throw new Exception("Invalid column count " + columnCountValue);
            }
            int columnCount = (int) columnCountValue;
            // The columns-present bitmap is consumed and not used. Update types (24 and 31) carry
            // a second one for the after image.
            ReadBytes((columnCount + 7) / 8);
            if (eventType == 24 || eventType == 31)
            {
                ReadBytes((columnCount + 7) / 8);
            }
            // At least one row is always read. Rows continue until only the 4-byte checksum is
            // left in the event.
            do
            {
                byte[] nullBitmap = ReadBytes((columnCount + 7) / 8);
                object[] row = new object[columnCount];
                int metadataIndex = 0;
                for (int column = 0; column < columnCount; column++)
                {
                    int metadataSize = GetMetadataSize(tableMap.ColumnTypes[column]);
                    if (IsBitSet(nullBitmap, column))
                    {
                        // Metadata is advanced even for null columns, so later columns still find
                        // their own metadata bytes.
                        metadataIndex += metadataSize;
                    }
                    else
                    {
                        row[column] = ReadColumnValue(tableMap.ColumnTypes[column], tableMap.ColumnMeta, metadataIndex);
                        metadataIndex += metadataSize;
                    }
                }
                rowsEvent.Rows.Add(row);
                // For update events every before image is directly followed by its after image,
                // and both are stored at the same list index.
                if (eventType == 24 || eventType == 31)
                {
                    byte[] afterBitmap = ReadBytes((columnCount + 7) / 8);
                    object[] afterRow = new object[columnCount];
                    metadataIndex = 0;
                    for (int afterColumn = 0; afterColumn < columnCount; afterColumn++)
                    {
                        int afterMetadataSize = GetMetadataSize(tableMap.ColumnTypes[afterColumn]);
                        if (IsBitSet(afterBitmap, afterColumn))
                        {
                            metadataIndex += afterMetadataSize;
                        }
                        else
                        {
                            afterRow[afterColumn] = ReadColumnValue(tableMap.ColumnTypes[afterColumn], tableMap.ColumnMeta, metadataIndex);
                            metadataIndex += afterMetadataSize;
                        }
                    }
                    rowsEvent.AfterRows.Add(afterRow);
                }
            } while (GetRemainingEventBytes() > 4);
            SkipToNextEvent();
        }
        public void SkipRemainingBytes()
        {
            SkipToNextEvent();
        }
        private double ReadDoubleValue()
        {
            EnsureAvailable(8);
            try
            {
                return BinaryPrimitives.ReadDoubleLittleEndian(buffer.AsSpan(offset));
            }
            finally
            {
                Skip(8);
            }
        }
        private float ReadFloatValue()
        {
            EnsureAvailable(4);
            try
            {
                return BinaryPrimitives.ReadSingleLittleEndian(buffer.AsSpan(offset));
            }
            finally
            {
                Skip(4);
            }
        }
        /// <summary>
        /// The number of metadata bytes each column type takes in the table map. It must match what
        /// ReadColumnValue consumes, or every later column reads the wrong metadata.
        /// </summary>
        private int GetMetadataSize(int columnType)
        {
            switch (columnType)
            {
                case 15:
                case 253:
                case 254:
                    return 2;
                case 252:
                    return 1;
                case 16:
                    return 2;
                case 0:
                case 246:
                    return 2;
                case 4:
                case 5:
                    return 1;
                case 247:
                case 248:
                    return 2;
                case 17:
                case 18:
                case 19:
                    return 1;
                case 13:
                    return 0;
                default:
                    return 0;
            }
        }
        private object ReadColumnValue(int columnType, int[] metadata, int metadataIndex)
        {
            switch (columnType)
            {
                case 15:
                case 247:
                case 248:
                case 253:
                case 254:
                case 255:
                    // A first metadata byte of 247 or 248 marks an enum or set stored under a
                    // string type, read here as a single byte.
                    if (metadata[metadataIndex] == 247 || metadata[metadataIndex] == 248)
                    {
                        return ReadUInt8();
                    }
                    return ReadLengthEncodedString();
                case 249:
                case 250:
                case 251:
                case 252:
                    {
                        long length = ReadLengthEncoded(true);
                        return ReadBytes(ToAvailableCount(length));
                    }
                case 16:
                    {
                        int length = (metadata[metadataIndex] > 0 ? 1 : 0) + metadata[metadataIndex + 1];
                        if (length > 1)
                        {
                            return ReadBytes(length);
                        }
                        return ReadUInt8();
                    }
                case 0:
                case 246:
                    return ReadDecimal(metadata[metadataIndex], metadata[metadataIndex + 1]);
                case 1:
                    return ReadUInt8();
                case 2:
                    return ReadUInt16();
                case 9:
                    return ReadUInt24();
                case 3:
                    return ReadInt32();
                case 8:
                    return ReadInt64();
                case 5:
                    return ReadDoubleValue();
                case 4:
                    return ReadFloatValue();
                case 13:
                    // YEAR is stored as an offset from 1900.
                    return ReadUInt8() + 1900;
                case 10:
                    {
                        // The 3 bytes hold day in bits 0-4, month in bits 5-8 and year from bit 9
                        // up. Example: 2024-01-05 is 2024*512 + 1*32 + 5 = 1036325.
                        byte[] date = ReadBytes(3);
                        int year = ((date[2] & 255) << 7) + ((date[1] & 254) >> 1);
                        int month = ((date[1] & 1) << 3) + ((date[0] & 224) >> 5);
                        int day = date[0] & 31;
                        return new MySqlDateTime(year, month, day, 0, 0, 0, 0);
                    }
                case 7:
                    // The old TIMESTAMP is 4 little-endian bytes of seconds since the Unix epoch.
                    return new MySqlTimestamp(ReadInt32(), 0);
                case 12:
                    {
                        // The old DATETIME is 8 little-endian bytes holding the decimal number
                        // YYYYMMDDhhmmss. Example: 20240105123000 gives 2024-01-05 12:30:00.
                        long packedValue = ReadInt64();
                        int datePart = (int) (packedValue / 1000000L);
                        int timePart = (int) (packedValue % 1000000L);
                        return new MySqlDateTime(datePart / 10000, (datePart % 10000) / 100, datePart % 100, timePart / 10000, (timePart % 10000) / 100, timePart % 100, 0);
                    }
                case 18:
                    if (useNewTimeFormat)
                    {
                        // Big-endian 40 bits after the sign bit. Year and month are packed as
                        // year*13 + month, followed by 5 bits of day, 5 of hour, 6 of minute and 6
                        // of second. Example: 2024-05 packs to 26317.
                        byte[] packed = ReadBytes(5);
                        int yearMonth = ((packed[0] & 127) << 10) + ((packed[1] & 255) << 2) + ((packed[2] & 192) >> 6);
                        int year = yearMonth / 13;
                        int month = yearMonth % 13;
                        int day = (packed[2] & 62) >> 1;
                        int hour = ((packed[2] & 1) << 4) + ((packed[3] & 240) >> 4);
                        int minute = ((packed[3] & 15) << 2) + ((packed[4] & 192) >> 6);
                        int second = packed[4] & 63;
                        int microsecond = ReadFractionalSeconds(metadata[metadataIndex]);
                        return new MySqlDateTime(year, month, day, hour, minute, second, microsecond);
                    }
                    else
                    {
                        // The old format stores the date as the decimal number YYYYMMDD and the
                        // time as HHMMSS. Example: 20240105 gives 2024, 1, 5.
                        int packedDate = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16) + (ReadUInt8() << 24);
                        int day = packedDate % 100;
                        int month = (packedDate % 10000) / 100;
                        int year = packedDate / 10000;
                        int packedClock = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16) + (ReadUInt8() << 24);
                        int second = packedClock % 100;
                        int minute = (packedClock % 10000) / 100;
                        int hour = packedClock / 10000;
                        return new MySqlDateTime(year, month, day, hour, minute, second, 0);
                    }
                case 17:
                    {
                        byte[] raw = ReadBytes(4);
                        int temp;
                        // Newer files store the seconds big-endian. Older ones are little-endian,
                        // so the bytes are reversed first and one assembly serves both.
                        if (!useNewTimeFormat)
                        {
                            temp = raw[0];
                            raw[0] = raw[3];
                            raw[3] = (byte) temp;
                            temp = raw[1];
                            raw[1] = raw[2];
                            raw[2] = (byte) temp;
                        }
                        int seconds = ((raw[0] & 255) << 24) + ((raw[1] & 255) << 16) +  ((raw[2] & 255) << 8) + (raw[3] & 255);
                        temp = ReadFractionalSeconds(metadata[metadataIndex]);
                        return new MySqlTimestamp(seconds, temp);
                    }
                case 11:
                    {
                        bool isNegative = true;
                        int hours = 0;
                        int minutes = 0;
                        int seconds = 0;
                        int microseconds = 0;
                        // 0 means zero time. 8 holds days, sign, hours, minutes and seconds, and
                        // 12 adds microseconds. A non-zero sign byte is taken as not negative.
                        int length = ReadUInt8();
                        if (length == 0)
                        {
                            return MySqlTime.Zero;
                        }
                        switch (length)
                        {
                            case 8:
                            case 12:
                                {
                                    int days = ReadInt32();
                                    int sign;
                                    if (ReadUInt8() != 0)
                                    {
                                        sign = 0;
                                    }
                                    else
                                    {
                                        sign = 1;
                                    }
                                    isNegative = sign != 0;
                                    hours = ReadUInt8();
                                    minutes = ReadUInt8();
                                    seconds = ReadUInt8();
                                    if (length == 12)
                                    {
                                        microseconds = ReadInt32();
                                    }
                                    return new MySqlTime(days, isNegative, hours, minutes, seconds, microseconds);
                                }
                        }
                        throw new Exception("Invalid binary length for type " + columnType);
                    }
                case 19:
                    if (useNewTimeFormat)
                    {
                        byte[] timeBytes = ReadBytes(3);
                        // A clear top bit is taken as negative. Hours use 10 bits, then 6 bits of
                        // minutes and 6 bits of seconds.
                        bool negative = (timeBytes[0] & 128) >> 7 == 0;
                        int hours = ((timeBytes[0] & 63) << 4) + ((timeBytes[1] & 240) >> 4);
                        int minutes = ((timeBytes[1] & 15) << 2) + ((timeBytes[2] & 192) >> 6);
                        int seconds = timeBytes[2] & 63;
                        int microseconds = ReadFractionalSeconds(metadata[metadataIndex]);
                        return new MySqlTime(0, negative, hours, minutes, seconds, microseconds);
                    }
                    // The old TIME is read as a 3-byte total of seconds. Example: 90061 gives 1
                    // day, 1 hour, 1 minute, 1 second.
                    int packedTime = ReadUInt8() + (ReadUInt8() << 8) + (ReadUInt8() << 16);
                    int secondPart = packedTime % 60;
                    int minutePart = (packedTime % 3600) / 60;
                    int hourPart = (packedTime % 86400) / 3600;
                    return new MySqlTime(packedTime / 86400, false, hourPart, minutePart, secondPart, 0);
                default:
                    throw new Exception("Unknown MySQL data type " + columnType);
            }
        }
        /// <summary>
        /// Precision 1-2 takes 1 byte, 3-4 takes 2 and 5-6 takes 3, all big-endian. Precision 0 or
        /// out of range reads nothing and gives 0. The bytes hold hundredths, ten-thousandths or
        /// millionths of a second; the value is returned in microseconds.
        /// </summary>
        private int ReadFractionalSeconds(int precision)
        {
            int size = 0;
            if (precision == 1 || precision == 2)
            {
                size = 1;
            }
            else if (precision == 3 || precision == 4)
            {
                size = 2;
            }
            else if (precision == 5 || precision == 6)
            {
                size = 3;
            }
            byte[] data = ReadBytes(size);
            int value = 0;
            for (int k = 0; k < data.Length; k++)
            {
                byte current = data[k];
                value += (current & 255) <<  (data.Length - 1 - k) * 8;
            }
            return value * (size == 1 ? 10000 : size == 2 ? 100 : 1);
        }
        /// <summary>
        /// Bits run lowest first within each byte. Example: index 10 tests byte 1 with mask 4.
        /// </summary>
        private static bool IsBitSet(byte[] bitmap, int index)
        {
            int mask = 1 << index % 8;
            return (bitmap[index / 8] & 255 & mask) != 0;
        }
        private void SkipToNextEvent()
        {
            // Skipping relies on nextPosition and filePosition sharing one origin, and fails when
            // the remainder is not buffered.
            int remaining = nextPosition - filePosition;
            Skip(remaining);
        }
        private int GetRemainingEventBytes()
        {
            return nextPosition - filePosition;
        }
        private int GetPostHeaderLength(int type)
        {
            if (formatDescription != null)
            {
                return formatDescription.PostHeaderLengths[type];
            }
            return -1;
        }

        private byte[] buffer = new byte[8388608];
        private int timestamp;
        private int eventType;
        private int serverId;
        private int eventSize;
        private FileStream stream;
        private bool endOfFile;
        private int lastIndex;
        private int offset;
        private int filePosition;
        private int startPosition;
        private int state;
        private FormatDescriptionEvent formatDescription;
        private TableMapEvent lastTableMap;
        private RowsEvent currentRowsEvent;
        private bool skipRowsBody;
        private int nextPosition;
        private int binlogVersion = 1;
        internal bool useNewTimeFormat = true;
        private int eventFlags;
        private static byte[] MagicHeader = new byte[]
        {
            (byte) 254,
            98,
            105,
            110
        };
    }

    // 087's MySqlDateTime: a DATE or DATETIME value as stored in the log.
    internal sealed class MySqlDateTime
    {
        public static MySqlDateTime Zero = new MySqlDateTime(0, 0, 0, 0, 0, 0, 0);
        public readonly int Year, Month, Day, Hour, Minute, Second, Microsecond;

        public MySqlDateTime(int year, int month, int day, int hour, int minute, int second, int microsecond)
        {
            Year = year;
            Month = month;
            Day = day;
            Hour = hour;
            Minute = minute;
            Second = second;
            Microsecond = microsecond;
        }
    }

    // 087's MySqlTime: a TIME value as stored in the log.
    internal sealed class MySqlTime
    {
        public static MySqlTime Zero = new MySqlTime(0, true, 0, 0, 0, 0);
        public readonly int Days, Hours, Minutes, Seconds, Microseconds;
        public readonly bool IsNegative;

        public MySqlTime(int days, bool isNegative, int hours, int minutes, int seconds, int microseconds)
        {
            Days = days;
            IsNegative = isNegative;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Microseconds = microseconds;
        }
    }

    // 087's MySqlTimestamp: a TIMESTAMP2 value, seconds since the Unix epoch and a fraction.
    internal sealed class MySqlTimestamp
    {
        public readonly int Seconds, Fraction;

        public MySqlTimestamp(int seconds, int fraction)
        {
            Seconds = seconds;
            Fraction = fraction;
        }
    }

    // 087's BinlogEvent: an event's type, time and server.
    internal class BinlogEvent
    {
        public readonly int EventType;
        public int Timestamp;
        public int ServerId;

        public BinlogEvent(int eventType)
        {
            EventType = eventType;
        }
    }

    // 087's StartEventV3.
    internal class StartEventV3 : BinlogEvent
    {
        public int BinlogVersion;
        public string ServerVersion;
        public int CreateTimestamp;

        public StartEventV3() : base(1)
        {
        }
    }

    // 087's FormatDescriptionEvent: the header length and each event type's post-header length.
    internal class FormatDescriptionEvent : BinlogEvent
    {
        public int BinlogVersion;
        public string ServerVersion;
        public int CreateTimestamp;
        public int HeaderLength;
        public byte[] PostHeaderLengths;

        public FormatDescriptionEvent() : base(15)
        {
        }
    }

    // 087's RotateEvent: the next binlog file.
    internal class RotateEvent : BinlogEvent
    {
        public long Position;
        public string NextFileName;
        public int Checksum;

        public RotateEvent() : base(4)
        {
        }
    }

    // 087's QueryEvent.
    internal class QueryEvent : BinlogEvent
    {
        public int ThreadId;
        public int ExecutionTime;
        public int ErrorCode;
        public string Database;
        public string Statement;

        public QueryEvent() : base(2)
        {
        }
    }

    // 087's TableMapEvent: the database, table and column types that the next rows events refer to.
    internal class TableMapEvent : BinlogEvent
    {
        public byte[] TableId;
        public int Flags;
        public string DatabaseName;
        public string TableName;
        public int[] ColumnTypes;
        public int[] ColumnMeta;
        public byte[] NullBitmap;

        public TableMapEvent() : base(19)
        {
        }
    }

    // 087's RowsEvent: the rows of a write, update (after images in AfterRows) or delete event.
    internal class RowsEvent : BinlogEvent
    {
        public byte[] TableId;
        public int Flags;
        public byte[] ExtraData;
        public List<object[]> Rows;
        public List<object[]> AfterRows;

        public RowsEvent(int eventType) : base(eventType)
        {
        }
    }
}
