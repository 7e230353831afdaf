/*
 * Parses a binary log file into event objects, one per ReadNextEvent call. Open loads the start of
 * the file into one 8 MiB array. The Read helpers take their value at bufferPosition, call Require
 * to compact and refill the array when too few bytes are left, and advance bufferPosition and
 * filePosition together. ReadNextEvent is a state machine: it checks the four-byte header, reads
 * the first event header to settle the format version, then alternates between event headers and
 * bodies. Table maps kept by id let later rows events decode their columns, and the format
 * description's post-header lengths choose the table id width.
 */
using System;
using System.IO;
using MelmeTro;
using System.Globalization;

#pragma warning disable 1591

namespace OAuthClient {
  internal class BinlogReader {
    private BinaryInputStream stream;
    /// <summary>
    /// Set once a read returns fewer bytes than asked; after that FillBuffer throws instead of
    /// reading again.
    /// </summary>
    private bool endOfFile;
    /// <summary>
    /// Count of valid bytes in buffer; the bytes from bufferPosition up to this count are unread.
    /// </summary>
    private int bufferLength;
    private int bufferPosition;
    /// <summary>
    /// Offset in the file, counted from 0 at Open and moved by every read or skip; compared with
    /// nextPosition to find where the current event ends.
    /// </summary>
    private int filePosition;
    /// <summary>
    /// Offset passed to Open; once the format description event is read, a value above 4 replaces
    /// filePosition.
    /// </summary>
    private int startPosition;
    /// <summary>
    /// ReadNextEvent state: 0 start, 1 header check, 2 first event header, 3 later headers, 4 event
    /// body, -1 finished.
    /// </summary>
    private int state;
    /// <summary>
    /// Header fields of the current event; they are copied onto the returned event object or used
    /// to size its body.
    /// </summary>
    private int eventTimestamp;
    private int eventType;
    private int eventServerId;
    private int eventSize;
    /// <summary>
    /// Set by the format description event; until then GetPostHeaderLength returns -1, so table ids
    /// are read as 6 bytes.
    /// </summary>
    private FormatDescriptionEvent formatDescription;
    /// <summary>
    /// Rows event under construction; ParseRowsBody works on this object, so it only makes sense
    /// right after ReadRowsEvent for the same event.
    /// </summary>
    private RowsEvent rowsEvent;
    /// <summary>
    /// When set, ReadRowsEvent reads only the table id; the caller must then call ParseRowsBody or
    /// SkipRemainder before the next ReadNextEvent, or the next header is read from inside the
    /// body.
    /// </summary>
    private bool skipRowBodies;
    /// <summary>
    /// File offset where the current event ends; the body readers skip up to it.
    /// </summary>
    private int nextPosition;
    private int eventFlags;

    /// <summary>
    /// Must run before ReadNextEvent. Reads as much of the file as fits into the buffer; a short
    /// read marks end of file, and a file that yields no bytes throws.
    /// </summary>
    public void Open(string path, int position) {
      PathSeparatorHolder file = new PathSeparatorHolder(path);
      if (!file.r() || !file.VU()) {
		throw new Exception("File not found, path: " + path);
	  }

      this.stream = new BinaryInputStream(file);
      int length = this.stream.j(this.buffer, 0, this.buffer.Length);
      if (length < this.buffer.Length) {
		this.endOfFile = true;
	  }

      if (length > 0) {
			this.bufferLength = length;
      } else {
		throw new Exception("This file is empty, path: " + path);
	  }

      // The start position is not applied here but only after the format description event has
      // been read.
      this.filePosition = 0;
      this.startPosition = position;
    }

    /// <summary>
    /// Called after each event. Compacts and reads more only when fewer than 8192 bytes of the
    /// array lie past the read position, so most events avoid the copy; after end of file it does
    /// nothing.
    /// </summary>
    private void RefillIfNeeded() {
      if (this.endOfFile) {
		return;
	  }

      if (this.buffer.Length - this.bufferPosition >= 8192) {
		return;
	  }

      this.FillBuffer();
    }

    /// <summary>
    /// Moves the unread bytes to the front of the array and fills the rest from the stream.
    /// Example: with 8 388 608 bytes loaded and the position at 8 388 000, 608 bytes move to index
    /// 0 and up to 8 388 000 more are read. A read shorter than asked sets endOfFile, and any later
    /// call throws.
    /// </summary>
    private void FillBuffer() {
      if (this.endOfFile) {
		throw new IOException("Unexpected EOF while parsing");
	  }

      int remaining = this.bufferLength - this.bufferPosition;
      BufferCopy.a(this.buffer, this.bufferPosition, this.buffer, 0, remaining);
      this.bufferLength = remaining;
      this.bufferPosition = 0;
      int free = this.buffer.Length - remaining;
      int read = this.stream.j(this.buffer, remaining, free);
      if (read < free) {
		this.endOfFile = true;
	  }

      if (read <= 0) {
		return;
	  }

      this.bufferLength += read;
    }

    public void SetSkipRowBodies(bool skip) {
      this.skipRowBodies = skip;
    }

    /// <summary>
    /// End offset of the event whose header was read last.
    /// </summary>
    public int GetNextPosition() {
      return this.nextPosition;
    }

    /// <summary>
    /// Looks up the same map that ReadTableMapEvent fills and ParseRowsBody reads.
    /// </summary>
    public TableMapEvent GetTableMap(long tableId) {
      return this.tableMaps.N(tableId);
    }

    public void Close() {
      if (this.stream == null) {
		return;
	  }

      this.stream.nyK();
    }

    /// <summary>
    /// Makes sure count unread bytes are in the array. A count larger than the whole array can
    /// never fit and throws at once; otherwise one FillBuffer call is made, which throws at end of
    /// file, and a result that is still short throws with both sizes.
    /// </summary>
    private void Require(int count) {
      int available = this.bufferLength - this.bufferPosition;
      if (available >= count) {
		return;
	  }

      if (this.buffer.Length < count) {
		throw new MIRORELException((string) null, "Insufficient incoming buffer to read.");
	  }

      this.FillBuffer();
      available = this.bufferLength - this.bufferPosition;
      if (available < count) {
		throw new MIRORELException((string) null, "Unread file size is " + available + ", but required size is " + count);
	  }
    }

    private void SkipByte() {
      this.Skip(1);
    }

    /// <summary>
    /// Like the other fixed-width readers, takes the value at the current position and advances in
    /// finally, so the position moves past the field even when decoding throws.
    /// </summary>
    private int ReadInt32() {
      this.Require(4);
      try {
			return ByteReader2.s(this.buffer, this.bufferPosition);
			} finally {
      this.bufferPosition += 4;
      this.filePosition += 4;
	  }
    }

    private int ReadByte() {
      this.Require(1);
      try {
			return ByteReader2.m(this.buffer, this.bufferPosition);
			} finally {
      ++this.bufferPosition;
      ++this.filePosition;
	  }
    }

    private int ReadUInt16() {
      this.Require(2);
      try {
			return ByteReader2.b(this.buffer, this.bufferPosition);
			} finally {
      this.bufferPosition += 2;
      this.filePosition += 2;
	  }
    }

    private int ReadUInt24() {
      this.Require(3);
      try {
			// Little-endian: bytes 0x01, 0x02, 0x03 give 0x030201.
			return (this.buffer[this.bufferPosition + 2] << 16) | (this.buffer[this.bufferPosition + 1] << 8) | this.buffer[this.bufferPosition];
			} finally {
      this.bufferPosition += 3;
      this.filePosition += 3;
	  }
    }

    /// <summary>
    /// Little-endian unsigned value of count bytes, one ReadByte per byte; count 2 with bytes 0x34,
    /// 0x12 gives 0x1234, and count 0 gives 0.
    /// </summary>
    private long ReadPacked(int count) {
      this.Require(count);
      long value = 0;
      for (int index = 0; index < count; ++index) {
		value |= (long) this.ReadByte() << (index << 3);
	  }

      return value;
    }

    private long ReadInt64() {
      this.Require(8);
      try {
			return ByteReader2.r(this.buffer, this.bufferPosition);
			} finally {
      // No second Require is needed, since the 8 bytes were just checked.
      this.Advance(8, false);
	  }
    }

    /// <summary>
    /// Bytes used for a run of decimal digits: 4 per full group of 9, plus 1 to 4 for the leftover
    /// digits by the table below. Example: 10 digits are one group and 1 leftover, 4 + 1 = 5 bytes;
    /// 0 digits take 0.
    /// </summary>
    private int GetDecimalByteCount(int digits) {
      int fullBytes = digits / 9 * 4;
      int leftover = digits % 9;
      int extraBytes = 0;
      switch (leftover) {
        case 1:
        case 2:
			extraBytes = 1;
			break;
        case 3:
        case 4:
			extraBytes = 2;
			break;
        case 5:
        case 6:
			extraBytes = 3;
			break;
        case 7:
        case 8:
			extraBytes = 4;
			break;
		}

      return fullBytes + extraBytes;
    }

    /// <summary>
    /// Writes value left-padded with zeros to width when pad is set. A zero with pad off writes
    /// nothing and returns false, which is how leading zero groups of the integer part are dropped;
    /// any other call returns true.
    /// </summary>
    private bool AppendDigits(TextBuilder2 builder, int width, int value, bool pad) {
      if (value == 0 && !pad) {
		return false;
	  }

      string text = StringUtil2.TE(value);
      if (pad) {
		int length = text.Length;
		if (width > length) {
		  for (int index = 0; index < width - length; ++index) {
			builder.nwd("0");
		  }
		}
	  }

      builder.nwd(text);
      return true;
    }

    /// <summary>
    /// Turns stored digit groups into text and returns how many characters it added. Fraction
    /// digits are full groups first, each padded to 9, then the leftover padded to its width.
    /// Integer digits are the leftover first, then full groups, with padding only after a digit has
    /// been written. Example: 12 integer digits with leftover value 1 and group 5 print "1" then
    /// "000000005".
    /// </summary>
    private int AppendDecimalDigits(TextBuilder2 builder, byte[] bytes, int digits, bool integerPart) {
      int startLength = builder.t();
      // Null or empty input adds nothing, so ReadDecimal then writes a lone 0 for the integer
      // part.
      if (bytes == null || bytes.Length == 0) {
		return 0;
	  }

      int groups = digits / 9;
      int leftover = digits % 9;
      int leftoverBytes = 0;
      int offset = 0;
      if (!integerPart) {
		for (int index = 0; index < groups; ++index) {
		  int group = ByteReader2.d(bytes, index * 4);
		  this.AppendDigits(builder, 9, group, true);
		  offset += 4;
		}
	  }

      if (leftover > 0) {
		int value = 0;
		switch (leftover) {
		  case 1:
		  case 2:
			leftoverBytes = 1;
			value = ByteReader2.m(bytes, offset);
			break;
		  case 3:
		  case 4:
			leftoverBytes = 2;
			value = ByteReader2.g(bytes, offset);
			break;
		  case 5:
		  case 6:
			leftoverBytes = 3;
			value = ByteReader2.P(bytes, offset);
			break;
		  case 7:
		  case 8:
			leftoverBytes = 4;
			value = ByteReader2.d(bytes, offset);
			break;
		}

		this.AppendDigits(builder, leftover, value, !integerPart);
	  }

      if (integerPart) {
		// Padding starts on only if the leftover wrote a digit; startLength excludes any sign
		// already in the builder.
		bool pad = builder.t() > startLength;
		for (int index = 0; index < groups; ++index) {
		  int group = ByteReader2.d(bytes, leftoverBytes + index * 4);
		  pad = this.AppendDigits(builder, 9, group, pad);
		}
	  }

      return builder.t() - startLength;
    }

    /// <summary>
    /// Decodes a packed decimal with precision total digits, scale of them after the point, by
    /// building its text and parsing it. Example: precision 10, scale 2 reads 4 integer bytes for 8
    /// digits and 1 fraction byte for 2.
    /// </summary>
    private decimal ReadDecimal(int precision, int scale) {
      int intBytes = this.GetDecimalByteCount(precision - scale);
      int fracBytes = this.GetDecimalByteCount(scale);
      this.Require(intBytes + fracBytes);
      try {
		bool negative = false;
		byte[] intPart = new byte[intBytes];
		BufferCopy.a(this.buffer, this.bufferPosition, intPart, 0, intBytes);
		byte[] fracPart = new byte[fracBytes];
		BufferCopy.a(this.buffer, this.bufferPosition + intBytes, fracPart, 0, fracBytes);
		// The sign is the top bit of the first stored byte, taken from the fraction when there are
		// no integer bytes; a clear bit means negative, and then every byte is inverted to give
		// the magnitude.
		byte[] head = intBytes > 0 ? intPart : fracPart;
		if ((head[0] & 128) == 0) {
		  negative = true;
		  for (int index = 0; index < intPart.Length; ++index) {
			intPart[index] = (byte) ~intPart[index];
		  }

		  for (int index = 0; index < fracPart.Length; ++index) {
			fracPart[index] = (byte) ~fracPart[index];
		  }
		}

		// head is the same array as intPart or fracPart, so clearing the sign bit here keeps it
		// out of the digits.
		head[0] = (byte) (head[0] & 127);
		TextBuilder2 text = new TextBuilder2(negative ? "-" : "");
		int intDigits = this.AppendDecimalDigits(text, intPart, precision - scale, true);
		if (intDigits == 0) {
		  text.nwd("0");
		} else {
		  // More than 28 integer digits can exceed System.Decimal; 29 digits are compared as text
		  // with decimal.MaxValue, which orders correctly because both strings have the same
		  // length, and 30 or more throw.
		  if (intDigits > 28) {
			bool outOfRange = false;
			if (intDigits == 29) {
			  string digits = negative ? text.ToString().Substring(1) : text.ToString();
			  if (digits.CompareTo("79228162514264337593543950335") > 0) {
				outOfRange = true;
			  }
			} else {
			  outOfRange = true;
			}

			if (outOfRange) {
			  throw new Exception("The Decimal value is out of range, value: " + text.ToString());
			}
		  }
		}

		if (scale > 0) {
		  text.nwd(".");
		  this.AppendDecimalDigits(text, fracPart, scale, false);
		}

		// Parsed with the invariant culture so the point is read as the decimal separator.
		return Convert.ToDecimal(text.ToString(), CultureInfo.InvariantCulture);
		} finally {
      // Advance skips Require because the whole field was checked before decoding.
      this.Advance(intBytes + fracBytes, false);
	  }
    }

    private string ReadString(int length) {
      this.Require(length);
      try {
		return StringUtil2.EJ(this.buffer, this.bufferPosition, length, "utf-8");
		}
      finally {
		this.bufferPosition += length;
		this.filePosition += length;
	  }
    }

    private long ReadLengthEncoded() {
      return this.ReadLengthEncoded(false);
    }

    /// <summary>
    /// A first byte below 251 is the value itself; 252, 253 and 254 are followed by a 2-, 3- or
    /// 8-byte value; 251 and 255 throw.
    /// </summary>
    private long ReadLengthEncoded(bool flag) {
      int first = this.ReadByte();
      if (first < 251) {
		return first;
	  }

      if (first == 252) {
		return this.ReadUInt16();
	  }

      if (first == 253) {
		return this.ReadUInt24();
	  }

      if (first == 254) {
		return this.ReadInt64();
	  }

      throw new Exception("Invalid length-encoded integer");
    }

    /// <summary>
    /// The length is a single byte, so these strings hold at most 255 bytes.
    /// </summary>
    private string ReadLengthPrefixedString() {
      int length = this.ReadByte();
      return this.ReadString(length);
    }

    private byte[] ReadBytes(int count) {
      // A count of 0 returns an empty array without touching the buffer, which ReadFraction relies
      // on for other precisions.
      if (count == 0) {
		return new byte[0];
	  }

      this.Require(count);
      try {
		byte[] bytes = new byte[count];
		BufferCopy.a(this.buffer, this.bufferPosition, bytes, 0, count);
		return bytes;
		} finally {
      this.bufferPosition += count;
      this.filePosition += count;
	  }
    }

    private void Skip(int count) {
      this.Advance(count, true);
    }

    /// <summary>
    /// check is false only for callers that already ran Require for the same count.
    /// </summary>
    private void Advance(int count, bool check) {
      if (check) {
		this.Require(count);
	  }

      this.bufferPosition += count;
      this.filePosition += count;
    }

    /// <summary>
    /// Returns the next event, or null once finished. Each state change recurses once to run the
    /// next state. A header is a 4-byte timestamp, a type byte, a 4-byte server id and a 4-byte
    /// size; above version 1 a 4-byte next-position field and 2 flag bytes follow.
    /// </summary>
    public BinlogEvent ReadNextEvent() {
      switch (this.state) {
        case 0:
			this.state = 1;
			return this.ReadNextEvent();
        case 1:
			// The first four bytes must equal BinlogMagic.
			byte[] magic = this.ReadBytes(4);
			for (int index = 0; index < BinlogReader.BinlogMagic.Length; ++index) {
			  if (magic[index] != BinlogReader.BinlogMagic[index]) {
				throw new Exception("This is not a Binlog file.");
			  }
			}

			this.state = 2;
			return this.ReadNextEvent();
        case 2:
			this.eventTimestamp = this.ReadInt32();
			this.eventType = this.ReadByte();
			this.eventServerId = this.ReadInt32();
			this.eventSize = this.ReadInt32();
			// The first event decides the format: a type-1 event of size 69 or 75 means version 1
			// or 3, a type-15 event means version 4, and anything else throws.
			if (this.eventType == 1) {
			  if (this.eventSize == 69) {
				this.binlogVersion = 1;
			  } else if (this.eventSize == 75) {
				this.binlogVersion = 3;
			  } else {
				throw new Exception("Invalid event size " + this.eventSize);
			  }
			} else if (this.eventType == 15) {
			  this.binlogVersion = 4;
			} else {
			  throw new Exception("Unexpected first event " + this.eventType);
			}

			if (this.binlogVersion > 1) {
			  // For the first event the end offset comes from the header's own next-position
			  // field.
			  this.nextPosition = this.ReadInt32();
			  this.eventFlags = this.ReadUInt16();
			}

			this.state = 4;
			return this.ReadNextEvent();
        case 3:
			int eventStart = this.filePosition;
			this.eventTimestamp = this.ReadInt32();
			this.eventType = this.ReadByte();
			this.eventServerId = this.ReadInt32();
			this.eventSize = this.ReadInt32();
			if (this.binlogVersion > 1) {
			  // Later events drop the stored next-position field and use where the header started
			  // plus the event size: a header at 120 with size 65 ends at 185.
			  this.ReadInt32();
			  this.nextPosition = eventStart + this.eventSize;
			  this.eventFlags = this.ReadUInt16();
			}

			this.state = 4;
			return this.ReadNextEvent();
        case 4:
			BinlogEvent binlogEvent = null;
			// Types with a reader of their own are parsed; the other types from 1 to 35 are
			// skipped to nextPosition and returned as plain BinlogEvent objects; any type outside
			// 1 to 35 throws.
			if (this.eventType == 1) {
			  binlogEvent = this.ReadStartEvent();
			} else if (this.eventType == 2) {
			  binlogEvent = this.ReadQueryEvent();
			} else if (this.eventType == 3) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 4) {
			  binlogEvent = this.ReadRotateEvent();
			} else if (this.eventType == 5) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 6) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 7) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 8) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 9) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 10) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 11) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 12) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 13) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 14) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 15) {
			  binlogEvent = this.ReadFormatDescriptionEvent();
			  this.formatDescription = binlogEvent as FormatDescriptionEvent;
			  // A start position beyond the 4-byte file header replaces filePosition here, after
			  // the format description event is read.
			  if (this.startPosition > 4) {
				this.filePosition = this.startPosition;
			  }
			} else if (this.eventType == 16) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 17) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 18) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 19) {
			  binlogEvent = this.ReadTableMapEvent();
			} else if (this.eventType == 20) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 21) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 22) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 23) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 24) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 25) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 26) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 27) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 28) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 29) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 30) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 31) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 32) {
			  binlogEvent = this.ReadRowsEvent();
			} else if (this.eventType == 33) {
			  binlogEvent = this.SkipEvent();
			} else if (this.eventType == 34) {
			  binlogEvent = this.SkipEvent();
			} else {
			  if (this.eventType != 35) {
				throw new Exception("Unknown event type " + this.eventType);
			  }

			  binlogEvent = this.SkipEvent();
			}

			// Header values are copied onto whichever object the body reader returned.
			binlogEvent.ServerId = this.eventServerId;
			binlogEvent.Timestamp = this.eventTimestamp;
			// Reading stops after a type-4 event or when every loaded byte is used; otherwise the
			// next call reads a header.
			if (this.eventType == 4 || this.bufferPosition >= this.bufferLength) {
			  this.state = -1;
			} else {
			  this.state = 3;
			}

			// The refill runs after the state is chosen, so the end check above sees only the
			// bytes already loaded.
			this.RefillIfNeeded();
			return binlogEvent;
        case -1:
			return null;
        default:
			return null;
      }
    }

    /// <summary>
    /// Above version 1 an 8-byte position comes first. The name length is the event size less the
    /// header, the position and a trailing 4 bytes; with version 4 and size 47 that is 47 - 19 - 8
    /// - 4 = 16 bytes.
    /// </summary>
    private BinlogEvent ReadRotateEvent() {
      RotateEvent rotate = new RotateEvent();
      if (this.binlogVersion > 1) {
		rotate.Position = this.ReadInt64();
	  }

      rotate.FileName = this.ReadString(this.eventSize - (this.binlogVersion > 1 ? 19 : 16) - (this.binlogVersion > 1 ? 8 : 0) - 4);
      rotate.TrailingInt32 = this.ReadInt32();
      return rotate;
    }

    /// <summary>
    /// Skips from the current offset to nextPosition and returns an event carrying only its type.
    /// </summary>
    private BinlogEvent SkipEvent() {
      if (this.binlogVersion < 1) {
		throw new Exception("This binlog version does not support skipping event " + this.eventType);
	  }

      BinlogEvent skipped = new BinlogEvent(this.eventType);
      this.Skip(this.nextPosition - this.filePosition);
      return skipped;
    }

    /// <summary>
    /// The version field read here replaces the one taken from the first event's size.
    /// </summary>
    private BinlogEvent ReadStartEvent() {
      StartEvent start = new StartEvent();
      start.BinlogVersion = this.ReadUInt16();
      start.ServerVersion = this.ReadString(50);
      start.CreateTimestamp = this.ReadInt32();
      this.binlogVersion = start.BinlogVersion;
      return start;
    }

    /// <summary>
    /// Besides the event fields, sets hasFractionalSeconds from the server version string, which
    /// changes how types 17, 18 and 19 are decoded.
    /// </summary>
    private BinlogEvent ReadFormatDescriptionEvent() {
      FormatDescriptionEvent format = new FormatDescriptionEvent();
      format.BinlogVersion = this.ReadUInt16();
      format.ServerVersion = this.ReadString(50);
      // Walks the dot-separated parts against 5, 6 and 4: a first part above 5 or a second above 6
      // sets the flag, a lower one clears it and an equal one moves on; a third part of 4 or more
      // sets it, below 4 clears it. Without a dot the flag keeps its value.
      if (format.ServerVersion.IndexOf('.') > 0) {
		string[] parts = format.ServerVersion.Split(new char[1] {
		'.'
	  });
		for (int index = 0; index < parts.Length; ++index) {
		  int number = StringUtil2.kW(parts[index], 0);
		  if (index == 0) {
			if (number > 5) {
			  this.hasFractionalSeconds = true;
			  break;
			}

			if (number >= 5) {
				continue;
			}

			this.hasFractionalSeconds = false;
			break;
		  }
		  if (index == 1) {
			if (number > 6) {
			  this.hasFractionalSeconds = true;
			  break;
			}

			if (number >= 6) {
				continue;
			}

			this.hasFractionalSeconds = false;
			break;
		  }

		  if (index != 2) {
			continue;
		  }

		  if (number < 4) {
			this.hasFractionalSeconds = false;
			break;
		  }

		  this.hasFractionalSeconds = true;
		}
	  }

      format.CreateTimestamp = this.ReadInt32();
      format.HeaderLength = this.ReadByte();
      // The rest of the event after the fixed fields is the table of post-header lengths, one byte
      // per event type, which GetPostHeaderLength indexes directly.
      format.EventTypeLengths = this.ReadBytes(this.eventSize - format.HeaderLength - 2 - 50 - 4 - 1);
      return format;
    }

    /// <summary>
    /// Reads the fixed fields, then the status block (only with version 4 or later), the database
    /// name and one byte after it, and takes the rest of the event except its last 4 bytes as the
    /// statement text.
    /// </summary>
    private BinlogEvent ReadQueryEvent() {
      QueryEvent query;
      query = new QueryEvent();
      query.SlaveProxyId = this.ReadInt32();
      query.ExecutionTime = this.ReadInt32();
      int databaseLength = this.ReadByte();
      query.ErrorCode = this.ReadUInt16();
      int statusLength = 0;
      if (this.binlogVersion >= 4) {
		statusLength = this.ReadUInt16();
	  }

      this.Skip(statusLength);
      query.Database = this.ReadString(databaseLength);
      this.SkipByte();
      query.Query = this.ReadString(this.RemainingInEvent() - 4);
      this.SkipToNextEvent();
      return query;
    }

    /// <summary>
    /// A post-header length of 6 for this event type means a 4-byte table id; any other length,
    /// including -1 before a format description is seen, means 6 bytes.
    /// </summary>
    private long ReadTableId() {
      if (this.GetPostHeaderLength(this.eventType) == 6) {
		return this.ReadPacked(4);
	  }

      return this.ReadPacked(6);
    }

    /// <summary>
    /// Reads a table's column types and metadata and keeps them by table id for ParseRowsBody, so a
    /// table map must come before the rows events that name it. ColumnMetas holds one int per raw
    /// metadata byte, later walked with GetMetaLength.
    /// </summary>
    private BinlogEvent ReadTableMapEvent() {
      TableMapEvent tableMap;
      tableMap = new TableMapEvent();
      tableMap.TableId = this.ReadTableId();
      tableMap.Flags = this.ReadUInt16();
      tableMap.Database = this.ReadLengthPrefixedString();
      this.SkipByte();
      tableMap.TableName = this.ReadLengthPrefixedString();
      this.SkipByte();
      int columnCount = (int) this.ReadLengthEncoded();
      // Each column needs at least its type byte, so a count above the bytes left in the event
      // cannot be valid.
      if (columnCount < 0 || columnCount > this.RemainingInEvent()) {
		throw new Exception("Invalid column count " + columnCount);
	  }

      tableMap.ColumnTypes = new int[columnCount];
      for (int index = 0; index < tableMap.ColumnTypes.Length; ++index) {
		tableMap.ColumnTypes[index] = this.ReadByte();
	  }

      int metaLength = (int) this.ReadLengthEncoded();
      if (metaLength < 0 || metaLength > this.RemainingInEvent()) {
		throw new Exception("Invalid column metadata length " + metaLength);
	  }

      tableMap.ColumnMetas = new int[metaLength];
      for (int index = 0; index < metaLength; ++index) {
		tableMap.ColumnMetas[index] = this.ReadByte();
	  }

      // One bit per column, rounded up: 10 columns take 2 bytes.
      int bitmapLength = (columnCount + 7) / 8;
      tableMap.NullBitmap = this.ReadBytes(bitmapLength);
      this.SkipToNextEvent();
      this.tableMaps.S(tableMap.TableId, tableMap);
      return tableMap;
    }

    /// <summary>
    /// The table id is always read; the body is parsed here only when skipRowBodies is off.
    /// </summary>
    private BinlogEvent ReadRowsEvent() {
      this.rowsEvent = new RowsEvent(this.eventType);
      this.rowsEvent.TableId = this.ReadTableId();
      if (!this.skipRowBodies) {
		this.ParseRowsBody();
	  }

      return this.rowsEvent;
    }

    /// <summary>
    /// Decodes the row images of the current rows event into object arrays, using the table map for
    /// its table id; a null column leaves null in the array. Types 24 and 31 carry a second image
    /// per row, added to NewRows at the same index as its first image in Rows.
    /// </summary>
    public void ParseRowsBody() {
      RowsEvent rows = this.rowsEvent;
      rows.Rows = new ItemList<object[]>();
      rows.NewRows = new ItemList<object[]>();
      rows.ColumnCount = this.ReadUInt16();
      if (this.eventType == 31 || this.eventType == 30 || this.eventType == 32) {
		// This extra-data block's length counts its own 2 bytes, so 2 is taken off.
		int extraLength = this.ReadUInt16();
		rows.ColumnBitmap = this.ReadBytes(extraLength - 2);
	  }

      // The column count is followed by a present-columns bitmap, and types 24 and 31 add a second
      // one; both are read and not kept.
      int columnCount = (int) this.ReadLengthEncoded();
      this.ReadBytes((columnCount + 7) / 8);
      if (this.eventType == 24 || this.eventType == 31) {
		this.ReadBytes((columnCount + 7) / 8);
	  }

      TableMapEvent tableMap = this.tableMaps.N(rows.TableId);
      if (tableMap == null) {
		throw new Exception("Unknown table id " + rows.TableId);
	  }

      // Rows may not name more columns than the table map describes, since types and metadata are
      // looked up per column.
      if (columnCount < 0 || columnCount > tableMap.ColumnTypes.Length) {
		throw new Exception("Invalid column count " + columnCount);
	  }

      // The loop runs at least once and continues while more than 4 bytes remain; the last 4 bytes
      // of the event are skipped as trailer.
      do {
		byte[] nullBitmap = this.ReadBytes((columnCount + 7) / 8);
		object[] values = new object[columnCount];
		int metaIndex = 0;
		for (int index = 0; index < columnCount; ++index) {
		  int metaLength = this.GetMetaLength(tableMap.ColumnTypes[index]);
		  // metaIndex advances for null columns too, so the next column finds its own metadata.
		  if (BinlogReader.IsBitSet(nullBitmap, index)) {
			metaIndex += metaLength;
		  } else {
			values[index] = this.ReadColumnValue(tableMap.ColumnTypes[index], tableMap.ColumnMetas, metaIndex);
			metaIndex += metaLength;
		  }
		}

		rows.Rows.Add(values);
		if (this.eventType == 24 || this.eventType == 31) {
		  byte[] newNullBitmap = this.ReadBytes((columnCount + 7) / 8);
		  object[] newValues = new object[columnCount];
		  metaIndex = 0;
		  for (int index = 0; index < columnCount; ++index) {
			int metaLength = this.GetMetaLength(tableMap.ColumnTypes[index]);
			if (BinlogReader.IsBitSet(newNullBitmap, index)) {
			  metaIndex += metaLength;
			} else {
			  newValues[index] = this.ReadColumnValue(tableMap.ColumnTypes[index], tableMap.ColumnMetas, metaIndex);
			  metaIndex += metaLength;
			}
		  }

		  rows.NewRows.Add(newValues);
		}
	  } while (this.RemainingInEvent() > 4);

      this.SkipToNextEvent();
    }

    /// <summary>
    /// Used after a rows event read with skipRowBodies set, to move to the next event without
    /// decoding rows.
    /// </summary>
    public void SkipRemainder() {
      this.SkipToNextEvent();
    }

    private double ReadDouble() {
      this.Require(8);
      try {
			return ByteReader2.A(this.buffer, this.bufferPosition);
			}
      finally {
		this.Skip(8);
	  }
    }

    private float ReadFloat() {
      this.Require(4);
      try {
			return ByteReader2.V(this.buffer, this.bufferPosition);
			}
      finally {
		this.Skip(4);
	  }
    }

    /// <summary>
    /// Number of table-map metadata bytes each column type uses; types not listed use none. These
    /// counts, in column order, give each column's metaIndex.
    /// </summary>
    private int GetMetaLength(int type) {
      switch (type) {
        case 0:
        case 246:
        case 254:
			return 2;
        case 4:
        case 5:
        case 245:
			return 1;
        case 13:
			return 0;
        case 15:
        case 16:
        case 253:
			return 2;
        case 17:
        case 18:
        case 19:
			return 1;
        case 247:
        case 248:
			return 2;
        case 252:
			return 1;
        default:
			return 0;
      }
    }

    /// <summary>
    /// Reads one non-null column value of the given type, using metas from metaIndex onward.
    /// </summary>
    private object ReadColumnValue(int type, int[] metas, int metaIndex) {
      int maxLength = 0;
      // For type 254 the first metadata byte may carry the real type with bits 4 and 5 cleared,
      // plus high bits of the maximum length. Example: metadata 206, 20 gives type 206 | 48 = 254
      // and maxLength 20 | 768 = 788, so the length prefix is 2 bytes. A first byte of 247 has
      // both bits set and is left alone.
      if (type == 254 && (metas[metaIndex] & 48) != 48) {
		type = metas[metaIndex] | 48;
		maxLength = metas[metaIndex + 1] | ((metas[metaIndex] & 48 ^ 48) << 4);
	  }

      switch (type) {
        case 0:
        case 246:
			return this.ReadDecimal(metas[metaIndex], metas[metaIndex + 1]);
        case 1:
			return this.ReadByte();
        case 2:
			return this.ReadUInt16();
        case 3:
			return this.ReadInt32();
        case 4:
			return this.ReadFloat();
        case 5:
			return this.ReadDouble();
        case 7:
			// Whole seconds only, with fraction 0.
			return new FractionalTimestamp(this.ReadInt32(), 0);
        case 12: {
			// The date and time are one decimal number: 20240315103045 gives 2024-03-15 10:30:45.
			long packedValue = this.ReadInt64();
			int datePart = (int) (packedValue / 1000000L);
			int timePart = (int) (packedValue % 1000000L);
			return new MysqlDateTime(datePart / 10000, (datePart % 10000) / 100, datePart % 100, timePart / 10000, (timePart % 10000) / 100, timePart % 100, 0);
		}
		case 8:
			return this.ReadInt64();
		case 9:
			return this.ReadUInt24();
		case 10: {
			// Three little-endian bytes: day in the low 5 bits, month in the next 4, year above.
			// Bytes 111, 208, 15 give year 2024, month 3, day 15.
			byte[] bytes = this.ReadBytes(3);
			int yearHigh = (bytes[2] & 255) << 7;
			int year = ((bytes[1] & 255) >> 1) + yearHigh;
			int month = ((bytes[1] & 1) << 3) + ((bytes[0] & 255) >> 5);
			int day = bytes[0] & 31;
			return new MysqlDateTime(year, month, day, 0, 0, 0, 0);
		}
		case 11: {
			bool isNegative = true;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int microseconds = 0;
			// A length byte of 0 gives MysqlTimeValue.Empty; 8 bytes hold days, sign, hours,
			// minutes and seconds, and 12 add microseconds; other lengths throw. A sign byte of 0
			// marks the value negative.
			int length = this.ReadByte();
			if (length == 0) {
			  return MysqlTimeValue.Empty;
			}

			switch (length) {
			  case 8:
			  case 12:
				int days = this.ReadInt32();
				isNegative = this.ReadByte() == 0;
				hours = this.ReadByte();
				minutes = this.ReadByte();
				seconds = this.ReadByte();
				if (length == 12) {
				  microseconds = this.ReadInt32();
				}

				return new MysqlTimeValue(days, isNegative, hours, minutes, seconds, microseconds);
			  default:
				throw new Exception("Invalid binary length for type " + type);
			}
		}
		  case 13:
			// The year is one byte counted from 1900.
			return this.ReadByte() + 1900;
		  case 15: {
			// The two metadata bytes give the declared length; below 256 the value has a 1-byte
			// length prefix, otherwise 2.
			long declaredLength = ByteReader2.b(new byte[] { (byte) metas[metaIndex], (byte) metas[metaIndex + 1] }, 0);
			long length;
			if (declaredLength < 256L) {
			  length = this.ReadByte();
			} else {
			  length = this.ReadUInt16();
			}

			return this.ReadString((int) length);
		  }
		  case 16: {
			// The length in bytes is the second metadata byte, plus one when the first is nonzero.
			int length = (metas[metaIndex] > 0 ? 1 : 0) + metas[metaIndex + 1];
			return this.ReadBytes(length);
		  }
		  case 17: {
			byte[] bytes = this.ReadBytes(4);
			// Without fractional-second support the four bytes are reversed before the big-endian
			// read below, which makes it read them as little-endian.
			if (!this.hasFractionalSeconds) {
			  byte swap = bytes[0];
			  bytes[0] = bytes[3];
			  bytes[3] = swap;
			  swap = bytes[1];
			  bytes[1] = bytes[2];
			  bytes[2] = swap;
			}

			int seconds = ((bytes[0] & 255) << 24) + ((bytes[1] & 255) << 16) + ((bytes[2] & 255) << 8) + (bytes[3] & 255);
			int fraction = this.ReadFraction(metas[metaIndex]);
			return new FractionalTimestamp(seconds, fraction);
		  }
		  case 18: {
			if (this.hasFractionalSeconds) {
			  byte[] bytes = this.ReadBytes(5);
			  // Five big-endian bytes: top bit ignored, 17 bits of year * 13 + month, then 5 bits
			  // day, 5 hour, 6 minute and 6 second. Example: 26315 = 2024 * 13 + 3 splits back
			  // into year 2024 and month 3.
			  int yearMonth = ((bytes[0] & 127) << 10) + ((bytes[1] & 255) << 2) + ((bytes[2] & 192) >> 6);
			  int year = yearMonth / 13;
			  int month = yearMonth - year * 13;
			  int day = (bytes[2] & 62) >> 1;
			  int hour = ((bytes[2] & 1) << 4) + ((bytes[3] & 240) >> 4);
			  int minute = ((bytes[3] & 15) << 2) + ((bytes[4] & 192) >> 6);
			  int second = bytes[4] & 63;
			  int fraction = this.ReadFraction(metas[metaIndex]);
			  return new MysqlDateTime(year, month, day, hour, minute, second, fraction);
			}

			// Older layout: two little-endian 4-byte decimal numbers, YYYYMMDD then hhmmss.
			int datePart = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16) + (this.ReadByte() << 24);
			int dayValue = datePart % 100;
			int monthValue = (datePart % 10000) / 100;
			int yearValue = datePart / 10000;
			int timePart = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16) + (this.ReadByte() << 24);
			int secondValue = timePart % 100;
			int minuteValue = (timePart % 10000) / 100;
			int hourValue = timePart / 10000;
			return new MysqlDateTime(yearValue, monthValue, dayValue, hourValue, minuteValue, secondValue, 0);
		  }
		  case 19: {
			if (this.hasFractionalSeconds) {
			  byte[] bytes = this.ReadBytes(3);
			  // Three big-endian bytes: a set top bit means non-negative, the next bit is ignored,
			  // then 10 bits of hours, 6 of minutes and 6 of seconds.
			  bool isNegative = ((bytes[0] & 128) >> 7) == 0;
			  int hourHigh = (bytes[0] & 63) << 4;
			  int hour = ((bytes[1] & 240) >> 4) + hourHigh;
			  int minute = ((bytes[1] & 15) << 2) + ((bytes[2] & 192) >> 6);
			  int second = bytes[2] & 63;
			  int fraction = this.ReadFraction(metas[metaIndex]);
			  return new MysqlTimeValue(0, isNegative, hour, minute, second, fraction);
			}

			// Older layout: a 3-byte count split by division; 90061 gives 1 day, 01:01:01.
			int packed = this.ReadByte() + (this.ReadByte() << 8) + (this.ReadByte() << 16);
			int secondValue = packed % 60;
			int minuteValue = (packed % 3600) / 60;
			int hourValue = (packed % 86400) / 3600;
			int dayValue = packed / 86400;
			return new MysqlTimeValue(dayValue, false, hourValue, minuteValue, secondValue, 0);
		  }
		  case 245: {
			// The first metadata byte gives the width of the length prefix.
			long length = this.ReadPacked(metas[metaIndex]);
			this.Require((int) length);
			string json = StringDecoder.E(this.buffer, this.bufferPosition, (int) length, "utf-8");
			this.Advance((int) length, true);
			return json;
		  }
		  case 247:
		  case 248:
			// The second metadata byte gives the value's width in bytes.
			return this.ReadPacked(metas[metaIndex + 1]);
		  case 252: {
			long length = this.ReadPacked(metas[metaIndex]);
			return this.ReadBytes((int) length);
		  }
		  case 253:
		  case 254: {
			// A first metadata byte of 247 or 248 means the value is read the same way as types
			// 247 and 248.
			if (metas[metaIndex] == 247 || metas[metaIndex] == 248) {
			  return this.ReadPacked(metas[metaIndex + 1]);
			}

			long length;
			// maxLength stays 0 unless type 254 was remapped at the top of this method, so other
			// values here take a 1-byte prefix.
			if (maxLength < 256) {
			  length = this.ReadByte();
			} else {
			  length = this.ReadUInt16();
			}

			string text = this.ReadString((int) length);
			return text;
		  }
		  case 255: {
			long length = this.ReadPacked(metas[metaIndex]);
			string text = this.ReadString((int) length);
			return text;
		  }
		  default:
			throw new Exception("Unknown MySQL data type " + type);
		}
    }

    /// <summary>
    /// Precision 1 to 6 reads 1, 2 or 3 big-endian bytes; any other precision reads no bytes and
    /// returns 0.
    /// </summary>
    private int ReadFraction(int precision) {
      int length = 0;
      if (precision == 1 || precision == 2) {
		length = 1;
	  } else if (precision == 3 || precision == 4) {
		length = 2;
	  } else if (precision == 5 || precision == 6) {
		length = 3;
	  }

      byte[] bytes = this.ReadBytes(length);
      int value = 0;
      for (int index = 0; index < bytes.Length; ++index) {
		byte current = bytes[index];
		value += (current & 255) << ((bytes.Length - 1 - index) * 8);
	  }

      // The bytes hold hundredths, ten-thousandths or millionths of a second; the value is returned
      // in microseconds.
      value *= length == 1 ? 10000 : length == 2 ? 100 : 1;

      return value;
    }

    /// <summary>
    /// Bit i is in byte i / 8 at position i % 8, lowest first: column 9 is mask 2 of byte 1.
    /// </summary>
    private static bool IsBitSet(byte[] bits, int bit) {
      int mask = 1 << bit % 8;
      return (bits[bit / 8] & 255 & mask) != 0;
    }

    /// <summary>
    /// Puts the position at nextPosition however much of the body was read.
    /// </summary>
    private void SkipToNextEvent() {
      int remaining = this.nextPosition - this.filePosition;
      this.Skip(remaining);
    }

    private int RemainingInEvent() {
      return this.nextPosition - this.filePosition;
    }

    /// <summary>
    /// Returns -1 before any format description event; otherwise indexes the post-header table by
    /// event type directly.
    /// </summary>
    private int GetPostHeaderLength(int type) {
      if (this.formatDescription == null) {
		return -1;
	  }

      return this.formatDescription.EventTypeLengths[type];
    }

    public BinlogReader() {
      this.hasFractionalSeconds = true;
    }
    /// <summary>
    /// Table maps by table id, filled by ReadTableMapEvent and read by ParseRowsBody and
    /// GetTableMap.
    /// </summary>
    private KeyValueMap<long, TableMapEvent> tableMaps = new KeyValueMap<long, TableMapEvent>();
    /// <summary>
    /// Single 8 MiB read buffer; Require rejects any field larger than this.
    /// </summary>
    private byte[] buffer = new byte[8388608];
    /// <summary>
    /// Starts at 1 and is set from the first event header and again by any start event.
    /// </summary>
    private int binlogVersion = 1;
    /// <summary>
    /// Chooses the newer or older layout for types 17, 18 and 19; set from the server version in
    /// the format description event.
    /// </summary>
    internal bool hasFractionalSeconds = true;

    /// <summary>
    /// Compared byte for byte with the first four bytes of the file.
    /// </summary>
    private static byte[] BinlogMagic = new byte[4] {
		254,
		98,
		105,
		110
	  };
        private static object[] ColumnTypeInfo = new object[]
    {
      0,
      2,
      "DECIMAL",
      1,
      0,
      "TINY",
      2,
      0,
      "SHORT",
      3,
      0,
      "LONG",
      4,
      1,
      "FLOAT",
      5,
      1,
      "DOUBLE",
      6,
      0,
      "NULL",
      7,
      0,
      "TIMESTAMP",
      8,
      0,
      "LONGLONG",
      9,
      0,
      "INT24",
      10,
      0,
      "DATE",
      11,
      0,
      "TIME",
      12,
      0,
      "DATETIME",
      13,
      0,
      "YEAR",
      14,
      0,
      "NEWDATE",
      15,
      2,
      "VARCHAR",
      16,
      0,
      "BIT",
      17,
      0,
      "TIMESTAMP2",
      18,
      0,
      "DATETIME2",
      19,
      0,
      "TIME2",
      245,
      1,
      "JSON",
      246,
      2,
      "NEWDECIMAL",
      247,
      2,
      "ENUM",
      248,
      2,
      "SET",
      249,
      0,
      "TINY_BLOB",
      250,
      0,
      "MEDIUM_BLOB",
      251,
      0,
      "LONG_BLOB",
      252,
      1,
      "BLOB",
      253,
      2,
      "VAR_STRING",
      254,
      2,
      "STRING",
      255,
      0,
      "GEOMETRY"
    };
  }
}
