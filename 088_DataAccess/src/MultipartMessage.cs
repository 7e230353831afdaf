using System;
using System.IO;
#nullable disable
namespace DataAccess
{
	/// <summary>
	/// Reads and writes multipart MIME messages.
	/// </summary>
	internal class MultipartMessage : ConnectionBase
	{
		/// <summary>
		/// The input object is kept as the listener only when it implements WriteListener; any
		/// other value is ignored.
		/// </summary>
		public MultipartMessage(object inputObj, object parent)
			: base(parent)
		{
			if (inputObj is WriteListener) this.listener = (WriteListener) inputObj;
			// Reset also creates the main part, so every member that dereferences mainPart depends
			// on this call running in the constructor.
			this.Reset();
		}

		private string boundaryPrefix = "boundary";
		private int maxParts = 100;
		private byte[] headerBytes = EmptyBytes.hmj;
		private byte[] sourceData = EmptyBytes.hmj;
		private HexCodec codec;
		private int currentAction;
		private int lastAction;
		private bool dontQuoteBoundary;
		private bool includeHeaders;
		private bool allowBlankLine;
		private long totalLength;
		private int progressPercent;
		private bool dontFoldHeaders;
		private bool ignoreInvalidQp;
		private bool useLeadingCrlf = true;
		private string tempFilePath = "";
		private ObjectList3 parts = new ObjectList3();
		private MimeEntity mainPart;
		private DataStream inputStream;
		private DataStream outputStream;
		private WriteListener listener;
		private bool requireVersionHeader = false;
		private bool autoJapaneseCharset;
		private bool allowMissingBoundary;
		private bool sanitizeFilename = false;
		private string alternateCharsetNames = "";

		/// <summary>
		/// Restores every option to its default and replaces the codec, the parts list and the main
		/// part. alternateCharsetNames is not reset here, so it survives.
		/// </summary>
		private void Reset()
		{
			codec = new HexCodec(null, new Object());
			currentAction = 0;
			lastAction = 0;
			boundaryPrefix = "boundary";
			maxParts = 100;
			dontQuoteBoundary = false;
			includeHeaders = false;
			allowBlankLine = false;
			headerBytes = EmptyBytes.hmj;
			sourceData = EmptyBytes.hmj;
			totalLength = 0;
			progressPercent = 0;
			dontFoldHeaders = false;
			ignoreInvalidQp = false;
			useLeadingCrlf = true;
			tempFilePath = "";
			parts = new ObjectList3();
			inputStream = null;
			outputStream = null;
			requireVersionHeader = false;
			autoJapaneseCharset = false;
			allowMissingBoundary = false;
			sanitizeFilename = false;

			mainPart = CreateHeaderPart();
		}

		/// <summary>
		/// Whether header folding is turned off.
		/// </summary>
		public void SetFoldHeaders(bool b)
			{ dontFoldHeaders = b; }
		/// <summary>
		/// Whether header folding is turned off.
		/// </summary>
		public bool GetFoldHeaders()
			{ return dontFoldHeaders; }
		/// <summary>
		/// Determines whether or not to use alternate Japanese character sets  for encoding.
		/// </summary>
		public bool GetAutoJapaneseCharset()
			{ return autoJapaneseCharset; }
		/// <summary>
		/// Determines whether or not to use alternate Japanese character sets  for encoding.
		/// </summary>
		public void SetAutoJapaneseCharset(bool b)
			{ autoJapaneseCharset = b; }
		/// <summary>
		/// Set a flag to allow the use of a missing or malformed boundary.
		/// </summary>
		public bool GetAllowMissingBoundary()
			{ return allowMissingBoundary; }
		/// <summary>
		/// Set a flag to allow the use of a missing or malformed boundary.
		/// </summary>
		public void SetAllowMissingBoundary(bool b)
			{ allowMissingBoundary = b; }
		/// <summary>
		/// Whether file names are sanitized.
		/// </summary>
		public bool GetSanitizeFilename()
			{ return sanitizeFilename; }
		/// <summary>
		/// Whether file names are sanitized.
		/// </summary>
		public void SetSanitizeFilename(bool b)
			{ sanitizeFilename = b; }

		/// <summary>
		/// Intermal method to get (read) or set (writer) properties of the object.
		/// </summary>
		protected internal override string GetOrSetOption(SettingRequest p)
		{
			// For each option, S() selects a read, which returns the value as text; otherwise the
			// value is written and the method falls through to return an empty string.
			if (p.a("TempFilePath"))
			{
				if (p.S())
					return GetTempFilePath();
				else
					SetTempFilePath(p.T());
			}
			else if (p.a("MaxParts"))
			{
				if (p.S())
					return String.Concat(GetMaxParts());
				else
					SetMaxParts(p.J());
			}
			else if (p.a("IncludeHeaders"))
			{
				if (p.S())
					return includeHeaders.ToString() ?? "";
				else
					includeHeaders = p.b();
			}
			else if (p.a("RequireVersionHeader"))
			{
				if (p.S())
					return requireVersionHeader.ToString() ?? "";
				else
					requireVersionHeader = p.b();
			}
			else if (p.a("DontFoldHeaders"))
			{
				// DontFoldHeaders and FoldHeaders share one flag, with FoldHeaders reading and
				// writing it inverted.
				if (p.S())
					return GetFoldHeaders().ToString() ?? "";
				else
					SetFoldHeaders(p.b());
			}
			else if (p.a("FoldHeaders"))
			{
				if (p.S())
					return (!(GetFoldHeaders())).ToString() ?? "";
				else
					SetFoldHeaders(!(p.b()));
			}
			else if (p.a("DontQuoteBoundary"))
			{
				if (p.S())
					return (GetDontQuoteBoundary()).ToString() ?? "";
				else
					SetDontQuoteBoundary(p.b());
			}
			else if (p.a("AllowBlankLineBeforeHeaders"))
			{
				if (p.S())
					return (GetAllowBlankLine()).ToString() ?? "";
				else
					SetAllowBlankLine(p.b());
			}
			else if (p.a("IgnoreInvalidQPEncoding"))
			{
				if (p.S())
					return ignoreInvalidQp.ToString() ?? "";
				else
					ignoreInvalidQp = p.b();
			}
			else if (p.a("AutoJapaneseCharset"))
			{
				if (p.S())
					return (GetAutoJapaneseCharset()).ToString() ?? "";
				else
					SetAutoJapaneseCharset(p.b());
			}
			else if (p.a("AllowMissingBoundary"))
			{
				if (p.S())
					return (GetAllowMissingBoundary()).ToString() ?? "";
				else
					SetAllowMissingBoundary(p.b());
			}
			else if (p.a("SanitizeFilename"))
			{
				if (p.S())
					return (GetSanitizeFilename()).ToString() ?? "";
				else
					SetSanitizeFilename(p.b());
			}
			else if (p.a("AlternateCharsetNames"))
			{
				if (p.S())
					return alternateCharsetNames;
				else
					alternateCharsetNames = p.p();
			}
			else if (p.a("BodyOffset") && p.S())
			{
				if (mainPart == null) return "";

				return String.Concat(mainPart.StartOffset);
			}
			else if (p.a("PartsOffset") && p.S())
			{
				// For PartsOffset the part's EndOffset is returned, which ParseStream sets to
				// where the part's header block starts.
				MimeEntity cur_part = GetPart(p.a());
				if (cur_part == null) return "";

				return String.Concat(cur_part.EndOffset);
			}
			else if (p.a("PartsLength") && p.S())
			{
				MimeEntity cur_part = GetPart(p.a());
				if (cur_part == null) return "";

				return String.Concat(cur_part.PartLength);
			}
			else
			{
				return base.GetOrSetOption(p);
			}

			return "";
		}

		/// <summary>
		/// Set the maxiumum number of parts to split the input data into.
		/// </summary>
		public void SetMaxParts(int b)
		{
			// A value of -1 means no limit. Lowering the limit below the current count trims the
			// parts list to the new limit.
			maxParts = b;

			if (parts.Count > b && b!=-1)
				parts.f(b);
		}
		/// <summary>
		/// Gets the maxiumum number of parts to split the input data into.
		/// </summary>
		public int GetMaxParts()
		{ return maxParts; }

		/// <summary>
		/// Clear the multi-part mime message data.
		/// </summary>
		public void ClearParts()
		{
			// The main part is replaced rather than cleared, so its headers, boundary and data are
			// lost as well.
			parts.Clear();
			mainPart = CreateHeaderPart();
		}

		/// <summary>
		/// Retrieves a binary data array of the selected part to be written into a Byte array.
		/// </summary>
		public byte[] GetPartData(int a)
			{ return GetPart(a).LoadData(); }
		/// <summary>
		/// Decodes the multi-part mime message from the file named by the body data.
		/// </summary>
		public void ProcessFileSource() { RunAction(1); }
		/// <summary>
		/// Decodes the multi-part mime message held in the body data.
		/// </summary>
		public void ProcessBytesSource() { RunAction(2); }
		/// <summary>
		/// Encodes the multi-part mime message into the file named by the body data.
		/// </summary>
		public void WriteFilePart() { RunAction(3); }
		/// <summary>
		/// Encodes the multi-part mime message into the body data.
		/// </summary>
		public void WriteBytesPart() { RunAction(4); }
		/// <summary>
		/// Encodes the multi-part mime message into the given stream.
		/// </summary>
		public void SetPendingStream(DataStream aa)
		{
			outputStream = aa;
			RunAction(7);
		}
		/// <summary>
		/// Clears the multi-part mime message data.
		/// </summary>
		public void ClearAllParts() { RunAction(5); }

		/// <summary>
		/// Set the path to the temporary file used in the Encode, and Decode methods.
		/// </summary>
		public void SetTempFilePath(string a)
			{ tempFilePath = StringUtil2.T(a); }

		/// <summary>
		/// Returns the path to the temporary file used in the Encode, and Decode methods.
		/// </summary>
		public string GetTempFilePath()
			{ return tempFilePath; }

		/// <summary>
		/// Gets the multi-part MIME message boundary used in the Encode, and Decode methods.
		/// </summary>
		public string GetBoundary()
			{ return mainPart.GetBoundary(); }
		/// <summary>
		/// Sets the multi-part MIME message boundary used in the Encode, and Decode methods.
		/// </summary>
		public void AddHeaderLine(string b)
			{ mainPart.SetBoundary(b); }
		/// <summary>
		/// Sets the Content-Type of the main part.
		/// </summary>
		public void SetContentType(string b)
		{
			if (b.Equals(mainPart.GetContentType()))
				return;

			mainPart.SetContentType(b);
		}
		/// <summary>
		/// Sets the type parameters of the main part.
		/// </summary>
		public void SetContentTransferEncoding(string b)
		{
			if (b.Equals(mainPart.GetTypeParams()))
				return;

			mainPart.SetTypeParams(b);
		}

		/// <summary>
		/// Gets the binary data array about to be decoded, or decoded in the Decode method.
		/// </summary>
		public byte[] GetBodyBytes()
		{
			// After a decode the main part holds the source rather than the assembled body. For a
			// decode, the body is re-read from the source using the main part's recorded offset
			// and length.
			if (lastAction != 2 && lastAction != 1)
				return mainPart.Data;

			// after decoding the main part holds no data, so assemble it
			try
			{
				byte[] source = mainPart.Data;
				WritePart(mainPart, false);
				byte[] body = mainPart.Data;
				mainPart.Data = source;
				return body;
			}
			catch (EdiException)
			{
				return EmptyBytes.hmj;
			}
		}
		/// <summary>
		/// Sets the binary data array about to be decoded, or set by the Decode method.
		/// </summary>
		public void SetBodyBytes(byte[] p)
		{
		    // Null is stored as an empty array, so Data is never null after this call.
		    mainPart.Data = p ?? EmptyBytes.hmj;
		}
		/// <summary>
		/// Gets the collection of MIMEHeader objects used in the Encode, and Decode methods.
		/// </summary>
		public ObjectList3 GetHeaders()
			{ return mainPart.GetHeaders(); }
		/// <summary>
		/// Gets the header text of the main part in the Encode, and Decode methods.
		/// </summary>
		public string GetContentType()
			{ return mainPart.GetHeaderText(); }

		/// <summary>
		/// Sets the header text of the main part in the Encode, and Decode methods.
		/// </summary>
		public void SetContentDescription(string b)
			{ mainPart.LoadHeaderText(b); }

		/// <summary>
		/// Whether the boundary is left unquoted.
		/// </summary>
		public bool GetDontQuoteBoundary()
			{ return dontQuoteBoundary; }

		/// <summary>
		/// Whether the boundary is left unquoted.
		/// </summary>
		public void SetDontQuoteBoundary(bool b)
			{ dontQuoteBoundary = b; }

		/// <summary>
		/// Allow a blank line before the headers of each MIME part (default is an error).
		/// </summary>
		public bool GetAllowBlankLine()
			{ return allowBlankLine; }

		/// <summary>
		/// Allow a blank line before the headers of each MIME part (default is an error).
		/// </summary>
		public void SetAllowBlankLine(bool b)
			{ allowBlankLine = b; }

		/// <summary>
		/// The MIME parts collection.
		/// </summary>
		public ObjectList3 GetParts()
			{ return parts; }

		/// <summary>
		/// Lookup MIMEPart in the array
		/// </summary>
		public MimeEntity GetPart(int _n)
		{
			// An index outside the range throws error 202 instead of an index exception.
			if (_n < 0 || _n >= parts.Count)
				throw new EdiException(202, "MIMEPart index was outside the bounds of the array.");

			return (MimeEntity) parts[_n];
		}

		/// <summary>
		/// Sets the selected parts Content-ID.
		/// </summary>
		public void SetPartHeader(int b, string d)
			{ GetPart(b).SetContentId(d); }
		/// <summary>
		/// Sets the selected parts Content-Type header value.
		/// </summary>
		public void SetPartContentType(int b, string d)
			{ GetPart(b).SetContentType(d); }
		/// <summary>
		/// Sets the selected parts type parameters.
		/// </summary>
		public void SetPartEncoding(int b, string d)
			{ GetPart(b).SetTypeParams(d); }
		/// <summary>
		/// Sets the selected parts Content-Disposition header value.
		/// </summary>
		public void SetPartLocation(int b, string d)
			{ GetPart(b).SetDisposition(d); }
		/// <summary>
		/// Sets the selected parts encoding index.
		/// </summary>
		public void SetPartOffset(int b, int d)
			{ GetPart(b).SetEncodingIndex(d); }

		/// <summary>
		/// Internal method to decode the selected part into a temporary file or memory.
		/// </summary>
		public void WritePart(MimeEntity p, bool b)
		{
			// Decodes part p from the source of the last decode into memory, or into a temporary
			// file when b is true. The source is reopened for a file or bytes decode, or reused
			// for a stream decode.
			DataStream pRIMARY_STREAM = null;
			int align = 0;

			try
			{
				bool is_input = true;

				switch (lastAction)
				{
					case 1:
						try
						{
							string in_file;
							if (TextEncoder.w().Length > 0)
								in_file = StringUtil2.Gh(sourceData, TextEncoder.w());
							else
								in_file = StringUtil2.xh(sourceData);

							pRIMARY_STREAM = new BufferedWriter(new FileReadStream2(in_file));
						}
						catch (System.IO.IOException)
						{
							throw new EdiException(303, "Could not open file \""+StringUtil2.xh(mainPart.Data)+"\".");
						}
						break;
					case 2:
						pRIMARY_STREAM = new MemoryInputStream(sourceData);
						break;
					case 6:
						pRIMARY_STREAM = inputStream;
						// For a stream decode, align holds the position read from the shared input
						// stream before the read. The finally block uses it to move the stream
						// back after reading.
						try { align = (int)(inputStream.uP()); } catch(System.IO.IOException) {}
						is_input = false;
						break;
				}

				// The source is positioned at the part's body start and limited to its cached body
				// length. The source is closed afterwards only when it was opened here.
				codec.v = new LimitedStream(pRIMARY_STREAM, p.StartOffset, p.CachedLength, is_input);
				TempFile temp = null;

				if (b)
				{
					try
					{
						temp = TempFile.p(tempFilePath);
						codec.ctl = new BufferedStream(new FileByteStream(temp));
					}
					catch (System.IO.IOException)
					{
						throw new EdiException(306, "Could not create temporary file.");
					}
				}
				else
				{
					codec.ctl = new MemoryOutputStream();
				}

				try
				{
					switch (p.GetEncodingIndex())
					{
						case 1:
							codec.LP(ignoreInvalidQp);
							break;
						case 2:
							codec.Lj();
							break;
						case 5:
							// An empty body skips the decoder calls entirely.
							if (p.CachedLength > 0)
							{
								codec.LV();
								codec.Li();
							}
							break;
						default:
							int n;
							// Encodings that are not recognised are copied through unchanged in 64
							// KB chunks.
							byte[] tmp = new byte[65536];
							while ((n = codec.v.Read(tmp)) > 0)
								codec.ctl.Nu(tmp, 0, n);
							break;
					}
				}
				catch (System.IO.IOException)
				{
					throw new EdiException(304, "Could not write to file.");
				}

				if (b)
					p.SetText(temp.Pw());
				else
					p.Data = ((MemoryOutputStream)codec.ctl).T();
			}
			finally
			{
				// The caller's input stream is not closed after a stream decode; only streams
				// opened here are closed.
				if (codec.v != null && 6!=lastAction)
				{
					try
					{
						codec.v.Close();
					}
					catch (System.IO.IOException)
					{ }
				}
				if (codec.ctl != null)
				{
					try
					{
						codec.ctl.Close();
					}
					catch (System.IO.IOException)
					{ }
				}

				if (6 == lastAction && inputStream != null)
				{
					try
					{
						inputStream.Seek(inputStream.uP() - align);
					}
					catch (System.IO.IOException) {}
				}

				codec.v = null;
				codec.ctl = null;
			}
		}
		/// <summary>
		/// Sets the selected parts data into file.
		/// </summary>
		public void SetPartFileName(int b, string d)
			{ GetPart(b).SetText(d); }
		/// <summary>
		/// Sets the selected parts data.
		/// </summary>
		public void SetPartBytes(int b, byte[] d)
			{ GetPart(b).SetData(d); }
		/// <summary>
		/// Loads the selected part headers from header text.
		/// </summary>
		public void SetPartDescription(int b, string d)
			{ GetPart(b).LoadHeaderText(d); }
		/// <summary>
		/// Retrieves the length of the selected part binary data array.
		/// </summary>
		public int GetPartLength(int b)
			{ return GetPart(b).GetDataLength(); }

		/// <summary>
		/// Splits the message in stream a, of total length b, into parts. Each part records
		/// EndOffset as the start of its headers, StartOffset as the start of its body,
		/// CachedLength as the body length and PartLength as the length from headers to boundary.
		/// </summary>
		internal void ParseStream(DataStream a, long b)
		{
			// An empty boundary makes the first read return everything up to the blank line that
			// ends the main headers, when the reader splits on it.
			BoundarySearchStream tmp_br = new BoundarySearchStream(new ProgressStream(a, b, 0, 100, this, syncRoot), EmptyBytes.e);

			// headerBytes is read from the stream only when the caller supplied no header text.
			if (headerBytes.Length == 0)
			{
				ByteBuilder first_line = new ByteBuilder();

				first_line.g(tmp_br.ReadAllBytes());
				first_line.C(EmptyBytes.hml);

				headerBytes = first_line.g();
			}

			ApplyPartHeaders(mainPart);

			if (requireVersionHeader)
			{
				ObjectList3 headers = mainPart.GetHeaders();
				string versionHeader = "";

				for (int h = 0; h < headers.Count; h++)
				{
					CommandLine2 pHdr = (CommandLine2) headers[h];

					if (pHdr.Matches("MIME-Version"))
					{
						versionHeader = pHdr.GetText();
						// Parenthesised comments are removed, so a header such as "1.0 (x)" is
						// accepted as 1.0.
						versionHeader = PatternMatcher.ReplaceMatches(versionHeader, "(\\([^\\)]*\\))", "").Trim();
						break;
					}
				}

				if (!versionHeader.Equals("1.0"))
					throw new EdiException(281, "Unknown MIME Version.");
			}

			mainPart.StartOffset = tmp_br.GetPosition();
			mainPart.EndOffset = tmp_br.GetPosition();

			// A message with no boundary becomes a single part covering everything after the
			// headers.
			if (GetBoundary().Length == 0)
			{
				mainPart.CachedLength = b - mainPart.StartOffset;
				mainPart.PartLength = b - mainPart.EndOffset;
				parts.Add(mainPart);
			}
			else
			{
				tmp_br.SetStrictBoundary(true);
				tmp_br.SetBoundary(StringUtil2.xu("--" + GetBoundary()));
				tmp_br.ReadAllText(TextEncoder);
				// The preamble length excludes the boundary and two more bytes. For a boundary
				// "b1" found at position 50 with the body starting at 10, the length is
				// 50-10-4=36.
				mainPart.CachedLength = tmp_br.GetPosition() - mainPart.StartOffset - (GetBoundary().Length + 2);
				String sep_str = "--" + GetBoundary();
				int sep_len = sep_str.Length + 2;

				// Parsing stops once maxParts parts are collected; -1 keeps parsing until the
				// closing delimiter.
				while (-1 == maxParts || parts.Count < maxParts)
				{
					tmp_br.SetStrictBoundary(false);
					tmp_br.SetBoundary(EmptyBytes.e);

					long part_start_offset = tmp_br.GetPosition();

					byte[] part_tmp = tmp_br.ReadAllBytes();

					// With blank lines allowed, one empty header block is skipped. When the next
					// line holds headers, a leading CRLF is put back so it parses the same way as
					// the normal case.
					if (0 == part_tmp.Length && GetAllowBlankLine())
					{
						part_tmp = tmp_br.ReadAllBytes();

						if (0 != part_tmp.Length && !ByteBuilder.o(part_tmp, StringUtil2.xu("--")) &&
								!ByteBuilder.o(part_tmp, EmptyBytes.hml))
						{
							ByteBuilder tmp_first_line = new ByteBuilder(EmptyBytes.hml);
							tmp_first_line.C(part_tmp);
							part_tmp = tmp_first_line.g();
						}
					}

					// A part starting with "--" follows the closing "--boundary--" delimiter and
					// ends the parse.
					if (ByteBuilder.o(part_tmp, StringUtil2.xu("--")))
						break;

					MimeEntity tmp_part = CreateNewPart();

					// The two leading bytes are the CRLF after the boundary line and are not part
					// of the headers, so the header offset is advanced by 2.
					if (ByteBuilder.o(part_tmp, EmptyBytes.hml))
					{
						ByteBuilder newline = new ByteBuilder();
						newline.a(part_tmp, 2, part_tmp.Length - 2);
						newline.C(EmptyBytes.hml);
						part_start_offset += 2;
						headerBytes = newline.g();
					}
					else
					{
						headerBytes = EmptyBytes.hmj;
					}

					ApplyPartHeaders(tmp_part);

					tmp_part.EndOffset = part_start_offset;
					tmp_part.StartOffset = tmp_br.GetPosition();

					tmp_br.SetStrictBoundary(true);
					tmp_br.SetBoundary(StringUtil2.xI(sep_str));
					if (!tmp_br.ReadUntilBoundary())
					{
						if (GetAllowMissingBoundary())
						{
							tmp_part.CachedLength = tmp_br.GetPosition() - tmp_part.StartOffset;
							tmp_part.PartLength = tmp_br.GetPosition() - tmp_part.EndOffset;

							AddPart(tmp_part);
							break;
						}
						else
						{
							throw new EdiException(282, "No MIME-boundary found.");
						}
					}

					// sep_len covers the delimiter and the CRLF that precedes it, so both lengths
					// stop before the line break that ends the body.
					tmp_part.CachedLength = tmp_br.GetPosition() - tmp_part.StartOffset - sep_len;
					tmp_part.PartLength = tmp_br.GetPosition() - tmp_part.EndOffset - sep_len;

					AddPart(tmp_part);
				}
			}

			try
			{
				// Moves the source back by every byte the search buffer read, because the parts
				// are later re-read from this stream by offset.
				a.Seek(-tmp_br.GetTotalRead());
			}
			catch (System.IO.IOException ioe)
			{
				throw new EdiException(ioe);
			}
		}

		protected internal virtual MimeEntity CreateHeaderPart()
		{
			return new MimeEntity(false, this);
		}

		protected internal virtual MimeEntity CreateNewPart()
		{
			return new MimeEntity(false, this);
		}

		private string BuildHeaderBlock(MimeEntity p)
		{
			// When no boundary is set, a random boundary is generated; it is given the boundary
			// prefix.
			if ((p == mainPart) && (GetBoundary().Length == 0))
				AddHeaderLine(boundaryPrefix + StringUtil2.xR(StringUtil2.M(1, StringUtil2.Tx(random.Next()))));

			if ((p == mainPart) && (p.GetContentType().Equals("")))
				p.SetContentType("multipart/mixed");

			TextBuffer2 builder = new TextBuffer2();

			ObjectList3 headers = p.GetHeaders();

			if (p == mainPart)
			{
				ObjectList3 cur_headers = p.GetHeaders();

				// MIME-Version is added to the main part only when it is missing, and it is placed
				// first.
				if (!HeaderParser2.i(cur_headers, "MIME-Version"))
					cur_headers.yd(new CommandLine2("MIME-Version", "1.0"), 0);
			}

			for (int h = 0; h < headers.Count; h++)
			{
				CommandLine2 pHdr = (CommandLine2) headers[h];
				string pLine = pHdr.GetCommand() + ": ";

				// Folding wraps header lines at 70 characters. When folding is off the width is
				// int.MaxValue, so each header stays on one line.
				if (!(dontFoldHeaders))
					builder.Py(TextEncoder.p(pLine, pHdr.GetText(), 70));
				else
					builder.Py(TextEncoder.p(pLine, pHdr.GetText(), int.MaxValue));

				builder.Py("\r\n");
			}

			return builder.S();
		}

		private void ApplyPartHeaders(MimeEntity p)
		{
			string mime_string = TextEncoder.i(headerBytes);
			ObjectList3 mime_headers = new ObjectList3();

			HeaderParser2.Y(mime_headers, mime_string);

			for (int h = 0; h < mime_headers.Count; h++)
			{
				CommandLine2 pHdr = (CommandLine2) mime_headers[h];
				pHdr.SetText(TextEncoder.Y(pHdr.GetText()));
			}

			int part_index = parts.Count;
			if (p == mainPart)
				part_index = -1;

			for (int h = 0; h < mime_headers.Count; h++)
			{
				CommandLine2 pHdr = (CommandLine2) mime_headers[h];

				NotifyHeaderWritten(part_index, pHdr.GetCommand(), StringUtil2.xu(pHdr.GetText()));
			}

			p.LoadHeaders(mime_headers, true, (p == mainPart));

			string cur_header = p.GetBodyText();
			// alternateCharsetNames is a ";"-separated list of "name:replacement" entries. A part
			// whose charset equals name gets replacement as its charset, and a later match
			// overrides an earlier one.
			if (alternateCharsetNames.Length > 0 && cur_header.Length > 0 && alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(cur_header.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":"))
			{
				string[] addl_charsets = StringUtil2.M(alternateCharsetNames, ";", true);

				for (int sCnt = 0; sCnt < addl_charsets.Length; sCnt++)
				{
					if (addl_charsets[sCnt].ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(cur_header.ToLower(System.Globalization.CultureInfo.InvariantCulture) + ":", StringComparison.Ordinal))
					{
						p.SetCharset(StringUtil2.GO(addl_charsets[sCnt], cur_header.Length + 1));
					}
				}
			}
		}

		private void WritePartBodyAt(DataStream a, int b)
		{
			WritePartBody(a, GetPart(b));
		}

		/// <summary>
		/// Writes part b to stream a and advances the progress share by the part's fraction of
		/// totalLength. The data comes from a set data stream first, then a file name, then the
		/// in-memory bytes.
		/// </summary>
		private void WritePartBody(DataStream a, MimeEntity b)
		{
			try
			{
				DataStream pIN;

				if (null != b.GetDataSource())
				{
					pIN = b.GetDataSource();
				}
				else if (!StringUtil2.TQ(b.GetTextContent()))
				{
					try
					{
						pIN = new BufferedWriter(new FileReadStream2(b.GetTextContent()));
					}
					catch (System.IO.IOException)
					{
						throw new EdiException(4, "Could not open file \""+b.GetTextContent()+"\" for read.");
					}
				}
				else
				{
					pIN = new MemoryInputStream(b.Data);
				}

				int bLen = b.GetDataLength();
				// totalLength must be non-zero here; WriteMessage sets it to 1 plus the part
				// lengths. For example, a 50-byte part of 200 total moves progress by 25 points.
				int calcPct = (int)(bLen * 100L / totalLength);

				codec.v = new ProgressStream(pIN, bLen, progressPercent, progressPercent + calcPct, this, syncRoot);
				codec.ctl = a;

				progressPercent += calcPct;

				try
				{
					switch (b.GetEncodingIndex())
					{
						case 1:
							codec.Kf();
							break;
						case 2:
							codec.Lw();
							break;
						default:
							int n;
							byte[] tmp = new byte[20000];
							while ((n = codec.v.Read(tmp)) > 0)
								codec.ctl.Nu(tmp, 0, n);
							break;
					}
				}
				catch (System.IO.IOException)
				{
					throw new EdiException(304, "Could not write to file.");
				}
				return;
			}
			finally
			{
				if (codec.v != null)
				{
					try
					{
						codec.v.Close();
					}
					catch (System.IO.IOException)
					{ }
				}
				// The output stream a belongs to the caller and is not closed here; only the input
				// is closed.
				codec.v = null;
				codec.ctl = null;
			}
		}
		/// <summary>
		/// Whether a CRLF is written before the first boundary.
		/// </summary>
		internal void SetUseLeadingCrlf(bool b)
			{ useLeadingCrlf = b; }

		private static void WriteToStream(DataStream a, byte[] b)
		{
			WriteToStream(a, b, 0, b.Length);
		}

		private static void WriteToStream(DataStream p, byte[] t, int b, int l)
		{
			try
			{
				p.Nu(t, b, l);
			}
			catch (System.Exception e)
			{
				throw new EdiException(e, 304, "Could not write to file.");
			}
		}

		/// <summary>
		/// Writes the optional main headers, then each part as CRLF, headers, CRLF, body, CRLF and
		/// delimiter, then "--" and a CRLF. With no parts, only the headers are written.
		/// </summary>
		private void WriteMessage(DataStream aa)
		{
			string mime_prefix = BuildHeaderBlock(mainPart);

			if (includeHeaders)
				WriteToStream(aa, StringUtil2.xI(mime_prefix));

			if (parts.Count > 0)
			{
				if (useLeadingCrlf)
					WriteToStream(aa, EmptyBytes.hml);

				byte[] part_header = StringUtil2.xI("--" + GetBoundary());

				WriteToStream(aa, part_header);

				progressPercent = 0;
				// The length starts at 1 so a message whose parts are all empty does not divide by
				// zero.
				totalLength = 1;
				for (int h = 0; h < parts.Count; h++)
					totalLength += GetPartLength(h);

				for (int h = 0; h < parts.Count; h++)
				{
					MimeEntity pPart = GetPart(h);

					WriteToStream(aa, EmptyBytes.hml);
					WriteToStream(aa, StringUtil2.xI(BuildHeaderBlock(pPart)));
					WriteToStream(aa, EmptyBytes.hml);

					WritePartBodyAt(aa, h);

					WriteToStream(aa, EmptyBytes.hml);
					WriteToStream(aa, part_header);
				}

				WriteToStream(aa, StringUtil2.xI("--\r\n"));
			}
		}

		/// <summary>
		/// Encode, Decode, Merge, or Split the multi-part mime message.
		/// </summary>
		public void RunAction(int a) { PerformAction(a); }

		private void PerformAction(int p)
		{
			// Only the busy check runs under the lock. A second call made while an action runs
			// fails with error 284 instead of waiting.
			lock (syncRoot)
			{
				if (0 != currentAction)
					throw new EdiException(284, "Busy performing current action.");

				currentAction = p;
			}

			DataStream PRIMARY_STREAM = null;
			DataStream aFinalStream = null;

			try
			{
				switch (p)
				{
					case 1:
						// The main part's Data holds the file name for a file decode. It is kept
						// in sourceData because ClearParts replaces the main part, and WritePart
						// reopens the file from it later.
						sourceData = mainPart.Data;

						string in_file;
						if (TextEncoder.w().Length > 0)
						{
							headerBytes = StringUtil2.GL(GetContentType(), TextEncoder.w());
							in_file = StringUtil2.Gh(sourceData, TextEncoder.w());
						}
						else
						{
							headerBytes = StringUtil2.xu(GetContentType());
							in_file = StringUtil2.xh(sourceData);
						}

						PRIMARY_STREAM = new BufferedWriter(new FileReadStream2(in_file));
						ClearParts();
						// The source is put back on the new main part, so GetBodyBytes and a
						// repeat decode still see it.
						mainPart.Data = sourceData;

						ParseStream(PRIMARY_STREAM, new TempFile(in_file).a());
						break;
					case 2:
						sourceData = mainPart.Data;

						if (TextEncoder.w().Length > 0)
						{
							headerBytes = StringUtil2.GL(GetContentType(), TextEncoder.w());
						}
						else
						{
							headerBytes = StringUtil2.xu(GetContentType());
						}

						PRIMARY_STREAM = new MemoryInputStream(mainPart.Data);
						ClearParts();
						mainPart.Data = sourceData;

						ParseStream(PRIMARY_STREAM, sourceData.Length);
						break;
					case 6:
						sourceData = mainPart.Data;

						if (TextEncoder.w().Length > 0)
						{
							headerBytes = StringUtil2.GL(GetContentType(), TextEncoder.w());
						}
						else
						{
							headerBytes = StringUtil2.xu(GetContentType());
						}
						PRIMARY_STREAM = inputStream;
						ClearParts();
						mainPart.Data = sourceData;

						// uP() is the only length passed as the total for a stream decode.
						ParseStream(PRIMARY_STREAM, PRIMARY_STREAM.uP());
						break;
					case 3:
						aFinalStream = new BufferedStream(new FileByteStream(StringUtil2.xh(mainPart.Data)));
						WriteMessage(aFinalStream);

						break;
					case 4:
							aFinalStream = new MemoryOutputStream();
							WriteMessage(aFinalStream);

							mainPart.Data = ((MemoryOutputStream)aFinalStream).T();
						break;
					case 7:
							aFinalStream = outputStream;
							WriteMessage(aFinalStream);
						break;
					case 5:
						ClearParts();
						break;
				} // end case
			}
			catch (System.IO.IOException)
			{
				throw new EdiException(303, "Could not open file.");
			}
			finally
			{
				if (PRIMARY_STREAM != null && 6!=p)
				{
					try
					{
						PRIMARY_STREAM.Close();
					}
					catch (System.IO.IOException)
					{ }
				}

				if (aFinalStream != null)
				{
					try
					{
						aFinalStream.Close();
					}
					catch (System.IO.IOException)
					{ }
				}

				PRIMARY_STREAM = null;
				aFinalStream = null;
				// lastAction records which source the current offsets refer to, and WritePart uses
				// it to reopen that source. It is updated even when the action throws.
				lastAction = p;

				currentAction = 0;
			}

		}

		private static System.Random random = new System.Random();

		/// <summary>
		/// Notifies the listener of a header parsed for the main part or a part.
		/// </summary>
		public virtual void NotifyHeaderWritten(int p0, string p1, byte[] p2)
		{
			if (listener != null)
				listener.tB(p0, p1, p2);
		}

		/// <summary>
		/// Event fired on progress change encoding or decoding the data stream.
		/// </summary>
		public virtual void NotifyProgress(int p)
		{
			if (listener != null)
				listener.cL(p);
		}

		/// <summary>
		/// Adds a part created in the Decode method to the parts collection.
		/// </summary>
		public virtual void AddPart(MimeEntity pPart)
		{
			parts.Add(pPart);
		}
	}
}
