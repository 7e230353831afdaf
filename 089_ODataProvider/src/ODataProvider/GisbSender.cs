/*
 * Builds a GISB-style multipart/form-data request that carries EDI data, and checks the receipt
 * that comes back. Callers set DataFrom, DataTo, EdiData, ReceiptTo and the sign and encrypt flags
 * directly, or set named options through HandleProperty. Post validates these settings and loads
 * the EDI bytes if they are not yet present. It then passes the payload, its Content-Type header
 * and the sign/encrypt choices to the shared security handler, and assembles the form parts into
 * EncodedPayload. ProcessReceipt splits out the receipt headers, checks a multipart/signed receipt
 * through the same handler, and reads the request status and transaction id. Events reach the
 * owner when it implements IEventListener or IEdiSink, and transfer bytes are logged according to
 * logOptions.
 */
namespace ODataProvider
{
	using System;
	
	/// <summary>
	/// As an IEdiSink it passes each sink call on to the owner's sink, if the owner has one. Owners
	/// that implement IEdiSink therefore see the same callbacks this object receives.
	/// </summary>
	internal sealed class GisbSender : AuthenticatorBase, IEdiProcessor, IEdiSink
	{
		/// <summary>
		/// Read by PreparePayload and LogTransmissionInfo. When both flags are true and
		/// PGPCombineSignAndEncrypt is on, or EdiVersion is "1.4", PreparePayload makes one
		/// combined call to the security handler instead of two.
		/// </summary>
		public bool SignEnabled;
		public bool EncryptEnabled;
		protected internal EdiLogWriter LogWriter;
		
		private bool dontQuoteBoundary;
		private bool allowBlankLineBeforeHeaders;
		private bool dontFoldHeaders;
		private bool extractResponse;
		/// <summary>
		/// Created once in the constructor and used both to build requests and to check receipts.
		/// Several HandleProperty options are stored only here and not in fields of this class.
		/// </summary>
		private EdiSecurityHandler securityHandler;
		private bool contentTypeInReceiptPayload;
		private bool combineSignAndEncrypt;
		private IEventListener eventListener;
		private IEdiSink sink;
		/// <summary>
		/// When non-null, these collect the raw bytes received and sent, alongside the .log output.
		/// </summary>
		private ByteBuffer receivedCapture;
		private ByteBuffer sentCapture;
		/// <summary>
		/// Parallel lists of form field names and values. AddFormField appends to both, so index i
		/// of one always matches index i of the other. BuildRequestBody creates new lists on each
		/// call.
		/// </summary>
		private ObjectList2 partNames;
		private ObjectList2 partValues;
		/// <summary>
		/// Set by BuildRequestBody to the encoded multipart body. PostToFile writes it after the
		/// request headers, or on its own.
		/// </summary>
		protected internal byte[] EncodedPayload;
		public X12FileWriter EdiData = new X12FileWriter();
		public string DataFrom = "";
		public string DataTo = "";
		public string EdiVersion = "1.6";
		public string ReceiptTo = "";
		public string ReceiptReportType = "gisb-acknowledgement-receipt";
		/// <summary>
		/// Sent as receipt-security-selection only when EdiVersion is not "1.4", ReceiptTo is set
		/// and this value is non-empty. ProcessReceipt also treats a non-empty value, together with
		/// a set ReceiptTo, as a demand for a signed receipt.
		/// </summary>
		public string ReceiptSecuritySelection = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		public string MessageId = "";
		public string SignatureContentType = "";
		/// <summary>
		/// Raw receipt body. ProcessReceipt may trim it, may replace it with the unwrapped signed
		/// content, and finally replaces it with the header text followed by the body.
		/// </summary>
		public byte[] ReceiptPayload = Buffers.Empty2;
		public string TransactionId = "";
		public string RequestStatus = "";
		/// <summary>
		/// Comma-separated option names, matched by ordinal substring search in IsLogEnabled. "all"
		/// anywhere in the text enables every option.
		/// </summary>
		private string logOptions = "status,errors";
		public string ReceiptHeaders = "";
		private static string LogAll = "all";
		
		/// <summary>
		/// Each item is cast to EdiVersionInfo in BuildRequestBody and sent as an extra form field
		/// after the data part, named by Standard() with Version() as the value.
		/// </summary>
		private ObjectList2 extraFields = new ObjectList2();
		private ObjectList2 headerNames = new ObjectList2();
		private ObjectList2 headerValues = new ObjectList2();
		public string ReceiptCustomHeaders = "";
		protected internal string ErrorLog = "";
		private string contentType = "";
		/// <summary>
		/// When true, PostToFile writes the request headers into the file. When false, it keeps
		/// them in messageHeaders for the MessageHeaders query.
		/// </summary>
		private bool includeHeaders = true;
		private string messageHeaders = "";
		
		/// <summary>
		/// The owner is tested separately for each interface, so it may act as event listener,
		/// sink, both or neither. The null checks in the Notify and sink methods depend on this.
		/// </summary>
		public GisbSender(object owner, object context) : base(owner, context)
		{
			if (owner is IEventListener)
			{
				this.eventListener = (IEventListener) owner;
			}
			
			if (owner is IEdiSink)
			{
				this.sink = (IEdiSink) owner;
			}
			
			// Created before anything else in the constructor, because HandleProperty, the log
			// level methods and the payload setters all call into it.
			this.securityHandler = new EdiSecurityHandler(this, context);
			this.HG("1.1");
			this.GB("IPWorks EDI GISBSender Component - www.edi-components.example");
			this.LogWriter = new EdiLogWriter(this);
			this.LogWriter.g("%Timestamp%-sent");
		}
		
		/// <summary>
		/// Restores the public settings to the same values as the field initializers, with a new
		/// EdiData that is passed "X12" and a fresh empty ReceiptPayload. RequestStatus, ErrorLog,
		/// contentType, includeHeaders, combineSignAndEncrypt, the other private option flags and
		/// the security handler's own settings are not touched.
		/// </summary>
		public override void ResetState()
		{
			base.LO();
			this.EdiData = new X12FileWriter();
			this.EdiData.P("X12");
			this.DataFrom = "";
			this.DataTo = "";
			this.EdiVersion = "1.6";
			this.ReceiptTo = "";
			this.ReceiptSecuritySelection = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
			this.ReceiptReportType = "gisb-acknowledgement-receipt";
			this.MessageId = "";
			this.ReceiptPayload = new byte[0];
			this.SignatureContentType = "";
			this.ReceiptHeaders = "";
			this.SignEnabled = false;
			this.EncryptEnabled = false;
			this.TransactionId = "";
			this.ReceiptCustomHeaders = "";
			this.logOptions = "status,errors";
			this.extraFields.Clear();
			this.headerNames.Clear();
			this.headerValues.Clear();
		}
		
		/// <summary>
		/// Each recognised name works the same way. When arg.pM() is true, the current value is
		/// returned as text. Otherwise a value read from arg is stored and "" is returned. Names
		/// that match nothing fall through to the base class.
		/// </summary>
		protected internal override string HandleProperty(ArgumentReader arg)
		{
			if (arg.pa("DontQuoteBoundary"))
			{
				if (arg.pM())
				{
					return (this.dontQuoteBoundary).ToString();
				}
				
				this.dontQuoteBoundary = arg.pe();
				// The flag is also pushed into the security handler, so the MIME message and the
				// handler use the same boundary quoting.
				this.securityHandler.N(this.dontQuoteBoundary);
				return "";
			}
			if (arg.pa("AllowBlankLineBeforeHeaders"))
			{
				if (arg.pM())
				{
					return (this.allowBlankLineBeforeHeaders).ToString();
				}
				
				this.allowBlankLineBeforeHeaders = arg.pe();
				this.securityHandler.d(this.allowBlankLineBeforeHeaders);
				return "";
			}
			if (arg.pa("DontFoldHeaders"))
			{
				if (arg.pM())
				{
					return (this.dontFoldHeaders).ToString();
				}
				
				this.dontFoldHeaders = arg.pe();
				return "";
			}
			if (arg.pa("ExtractResponse"))
			{
				if (arg.pM())
				{
					return (this.extractResponse).ToString();
				}
				
				this.extractResponse = arg.pe();
				return "";
			}
			if (arg.pa("ContentType"))
			{
				if (arg.pM())
				{
					return this.contentType;
				}
				
				this.contentType = arg.pc();
				return "";
			}
			if (arg.pa("EncryptHeaders"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.X()).ToString();
				}
				
				this.securityHandler.Z(arg.pe());
				return "";
			}
			if (arg.pa("AuthScheme"))
			{
				if (arg.pM())
				{
					// Concatenating with "" turns the value from Yx into its text form;
					// PGPProviderType and LogLevel do the same.
					return "" + this.Yx();
				}
				
				this.Gm(arg.ph());
				return "";
			}
			if (arg.pa("Password"))
			{
				if (arg.pM())
				{
					return this.Lb();
				}
				
				this.ca(arg.pq());
				return "";
			}
			if (arg.pa("User"))
			{
				if (arg.pM())
				{
					return this.LG();
				}
				
				this.qz(arg.pq());
				return "";
			}
			if (arg.pa("LogFilename"))
			{
				if (arg.pM())
				{
					return this.GetLogFilename();
				}
				
				this.SetLogFilename(arg.pq());
				return "";
			}
			if (arg.pa("ContentTypeInReceiptPayload"))
			{
				if (arg.pM())
				{
					return (this.contentTypeInReceiptPayload).ToString();
				}
				
				this.contentTypeInReceiptPayload = arg.pe();
				return "";
			}
			if (arg.pa("SignHeaders"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.j()).ToString();
				}
				
				this.securityHandler.wR(arg.pe());
				return "";
			}
			if (arg.pa("VerifyHeaders"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.Z()).ToString();
				}
				
				this.securityHandler.wS(arg.pe());
				return "";
			}
			if (arg.pa("PGPProvider"))
			{
				if (arg.pM())
				{
					return this.GetPgpProvider();
				}
				
				this.SetPgpProvider(arg.pc());
				return "";
			}
			if (arg.pa("PGPProviderType"))
			{
				if (arg.pM())
				{
					return "" + (this.securityHandler.N());
				}
				
				this.securityHandler.wI(arg.ph());
				return "";
			}
			if (arg.pa("PGPCombineSignAndEncrypt"))
			{
				if (arg.pM())
				{
					return (this.combineSignAndEncrypt).ToString();
				}
				
				this.combineSignAndEncrypt = arg.pe();
				return "";
			}
			if (arg.pa("ValidatePGPParams"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.d()).ToString();
				}
				
				this.securityHandler.ww(arg.pe());
				return "";
			}
			if (arg.pa("LogLevel"))
			{
				if (arg.pM())
				{
					return "" + (this.GetLogLevel());
				}
				
				this.SetLogLevel(arg.ph());
				return "";
			}
			if (arg.pa("AllowOldPacketType"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.wI()).ToString();
				}
				
				this.securityHandler.wc(arg.pe());
				return "";
			}
			if (arg.pa("ForceV3Signature"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.ww()).ToString();
				}
				
				this.securityHandler.wm(arg.pe());
				return "";
			}
			// Write-only option. Reading returns "", while setting it runs a full Post and writes
			// the result to the given path.
			if (arg.pa("PostToFile"))
			{
				if (arg.pM())
				{
					return "";
				}
				
				this.PostToFile(arg.pc());
				return "";
			}
			if (arg.pa("LogOptions"))
			{
				if (arg.pM())
				{
					return this.GetLogOptions();
				}
				
				// Lower-cased with the invariant culture so that the ordinal substring checks in
				// IsLogEnabled match the lower-case option names.
				this.SetLogOptions(arg.pc().ToLower(System.Globalization.CultureInfo.InvariantCulture));
				return "";
			}
			if (arg.pa("IncludeHeaders"))
			{
				if (arg.pM())
				{
					if (! this.includeHeaders)
					{
						return "False";
					}
					else
					{
						return "True";
					}
				}
				
				this.includeHeaders = arg.pe();
				return "";
			}
			// Read-only. A set request is not matched here and falls through to the base class.
			if (arg.pa("MessageHeaders") && arg.pM())
			{
				return this.messageHeaders;
			}
			// Write-only. Setting it loads the file, splitting headers from body, and then
			// validates the result as a receipt. A ProtocolException from either step reaches the
			// caller.
			if (arg.pa("ProcessReceiptFile"))
			{
				if (arg.pM())
				{
					return "";
				}
				
				this.LoadReceiptFile(arg.pc());
				this.ProcessReceipt();
				return "";
			}
			if (arg.pa("IncludeMIMEHeadersForPayload"))
			{
				if (arg.pM())
				{
					return (this.securityHandler.g()).ToString();
				}
				
				this.securityHandler.j(arg.pe());
				return "";
			}
			return base.HandleProperty(arg);
		}
		
		public string GetLogOptions()
		{
			return logOptions;
		}
		
		public void SetLogOptions(string options)
		{
			this.logOptions = options;
		}
		
		/// <summary>
		/// Plain substring search. For example, "status,errors" enables "status" and "errors" but
		/// not "payload", and any text containing "all" enables everything.
		/// </summary>
		protected internal bool IsLogEnabled(string option)
		{
			return (logOptions.IndexOf(LogAll, StringComparison.Ordinal) != -1 || (logOptions.IndexOf(option, StringComparison.Ordinal) != -1));
		}
		
		public string GetDataFrom()
		{
			return this.DataFrom;
		}
		
		public void SetDataFrom(string value)
		{
			this.DataFrom = value;
		}
		
		public string GetDataTo()
		{
			return this.DataTo;
		}
		
		public void SetDataTo(string value)
		{
			this.DataTo = value;
		}
		
		public string GetPgpProvider()
		{
			return this.securityHandler.wR();
		}
		
		public void SetPgpProvider(string value)
		{
			this.securityHandler.wV(value);
		}
		
		public void SetEdiVersion(string value)
		{
			this.EdiVersion = value;
		}
		
		public void SetEncryptEnabled(bool value)
		{
			this.EncryptEnabled = value;
		}
		
		public void SetSignEnabled(bool value)
		{
			this.SignEnabled = value;
		}
		
		public string GetLogPath()
		{
			return this.LogWriter.l();
		}
		
		public void SetLogPath(string value)
		{
			this.LogWriter.y(value);
		}
		
		public void SetReceiptSecurity(string value)
		{
			this.ReceiptSecuritySelection = value;
		}
		
		public void SetReceiptTo(string value)
		{
			this.ReceiptTo = value;
		}
		
		public void SetReceiptReportType(string value)
		{
			this.ReceiptReportType = value;
		}
		
		public void SetReceiptCustomHeaders(string value)
		{
			this.ReceiptCustomHeaders = value;
		}
		
		public string GetLogFilename()
		{
			return this.LogWriter.N();
		}
		
		public void SetLogFilename(string value)
		{
			this.LogWriter.g(value);
		}
		
		/// <summary>
		/// The log level lives only in the security handler; this class keeps no copy of it.
		/// </summary>
		public override int GetLogLevel()
		{
			return this.securityHandler.R();
		}
		
		public override void SetLogLevel(int level)
		{
			this.securityHandler.R(level);
		}
		
		/// <summary>
		/// Both payload setters store their value only in the security handler.
		/// </summary>
		public void SetSignaturePayload(byte[] value)
		{
			this.securityHandler.S(value);
		}
		
		public void SetEncryptionPayload(byte[] value)
		{
			this.securityHandler.m(value);
		}
		
		/// <summary>
		/// Each Notify method below passes its arguments unchanged to the owner's listener. It does
		/// nothing when the owner is not an IEventListener.
		/// </summary>
		public override void NotifyStatusCode(int code, string description)
		{
			if (this.eventListener != null)
			{
				this.eventListener.Je(code, description);
			}
		}
		
		public override void NotifyErrorCode(int code, string description)
		{
			if (this.eventListener != null)
			{
				this.eventListener.Jh(code, description);
			}
		}
		
		public override void NotifyEventCode(int code, string description)
		{
			if (this.eventListener != null)
			{
				this.eventListener.JL(code, description);
			}
		}
		
		public override void NotifyHeader(string field, string value)
		{
			if (this.eventListener != null)
			{
				this.eventListener.JI(field, value);
			}
		}
		
		public override void NotifyMessage(string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.Fx(message);
			}
		}
		
		public override void NotifyBody(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (this.eventListener != null)
			{
				this.eventListener.q(data, first, second, third, flags);
			}
		}
		
		/// <summary>
		/// Base handling runs first. For phase 0 only, the bytes in caa are added to the .log
		/// output after a begin marker, and to receivedCapture. Exceptions are swallowed so that
		/// logging cannot abort the request.
		/// </summary>
		public override void OnRequestBegin(int phase)
		{
			base.OnRequestBegin(phase);
			if (phase == 0)
			{
				try
				{
					if (IsLogEnabled(LogStatus))
					{
						this.LogWriter.S(".log", "---BEGIN REQUEST---\r\n");
						this.LogWriter.H(".log", this.caa);
					}
					
					if (this.receivedCapture != null)
					{
						this.receivedCapture.H(this.caa);
					}
				}
				catch (Exception )
				{
				}
			}
		}
		
		/// <summary>
		/// Does nothing unless status logging is on. Phase 0 writes the end-of-request and
		/// begin-of-response markers. Any other phase writes the Yd, IA and IR values, separated by
		/// CRLF, and only when ExtractResponse is set. Exceptions are swallowed.
		/// </summary>
		public override void OnResponseEnd(int phase)
		{
			if (! IsLogEnabled(LogStatus))
			{
				return;
			}
			try
			{
				if (phase == 0)
				{
					this.LogWriter.S(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
				}
				else if (this.extractResponse)
				{
					this.LogWriter.S(".log", Yd());
					this.LogWriter.S(".log", "\r\n");
					this.LogWriter.S(".log", IA());
					this.LogWriter.S(".log", "\r\n");
					this.LogWriter.H(".log", IR());
				}
			}
			catch (Exception )
			{
			}
		}
		
		public override void NotifyChunk(int kind, long total, int percent, byte[] data)
		{
			if (this.eventListener != null)
			{
				this.eventListener.UO(kind, total, percent, data);
			}
		}
		
		/// <summary>
		/// Sent bytes go to the .log output only while ExtractResponse is off. When endOfLine is
		/// set, NV()'s bytes are added after the data in both the capture and the log. The base
		/// class is called last.
		/// </summary>
		public override void OnDataSent(byte[] data, bool endOfLine)
		{
			if (this.sentCapture != null)
			{
				this.sentCapture.H(data);
				if (endOfLine)
				{
					this.sentCapture.H(NV());
				}
			}
			
			if (!this.extractResponse && IsLogEnabled(LogStatus))
			{
				try
				{
					this.LogWriter.H(".log", data);
					if (endOfLine)
					{
						this.LogWriter.H(".log", NV());
					}
				}
				catch (Exception )
				{
				}
			}
			
			base.OnDataSent(data, endOfLine);
		}
		
		/// <summary>
		/// Unlike sent data, received data is logged whenever status logging is on, whatever
		/// ExtractResponse says.
		/// </summary>
		public override void OnDataReceived(int kind, byte[] data)
		{
			if (this.receivedCapture != null)
			{
				this.receivedCapture.H(data);
			}
			
			if (IsLogEnabled(LogStatus))
			{
				try
				{
					this.LogWriter.H(".log", data);
				}
				catch (Exception )
				{
				}
			}
			
			base.OnDataReceived(kind, data);
		}
		
		public void NotifyFileData(string name, byte[] data)
		{
			if (this.eventListener != null)
			{
				this.eventListener.JY(name, data);
			}
		}
		
		/// <summary>
		/// Passes the line to the owner's sink and, when status logging is on, writes it to .log
		/// followed by Buffers.hdp. Unlike the transfer hooks, this method does not catch log
		/// writer exceptions.
		/// </summary>
		public void LogLine(string line)
		{
			if (this.sink != null)
			{
				this.sink.LogLine(line);
			}
			
			if (IsLogEnabled(LogStatus))
			{
				this.LogWriter.S(".log", line + Buffers.hdp);
			}
		}
		
		/// <summary>
		/// Like the other sink methods here, it relays the call unchanged and does nothing when the
		/// owner has no sink.
		/// </summary>
		public void NotifyMultiHeader(string tag, string name, string[] values)
		{
			if (this.sink != null)
			{
				this.sink.NotifyMultiHeader(tag, name, values);
			}
		}
		
		public void NotifyPair(string name, string value)
		{
			if (this.sink != null)
			{
				this.sink.NotifyPair(name, value);
			}
		}
		
		public void NotifyTriple(string first, string second, string third)
		{
			if (this.sink != null)
			{
				this.sink.NotifyTriple(first, second, third);
			}
		}
		
		public void NotifyIntField(string name, int value)
		{
			if (this.sink != null)
			{
				this.sink.NotifyIntField(name, value);
			}
		}
		
		public void NotifyNumeric(long position, int count, int total, bool[] flags)
		{
			if (this.sink != null)
			{
				this.sink.NotifyNumeric(position, count, total, flags);
			}
		}
		
		/// <summary>
		/// Linear search that returns the first index whose name matches under StringHelper.SQ, or
		/// -1. With duplicate names the earliest wins, and headerValues at the same index holds its
		/// value.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			int index = 0;
			for (; (index < this.headerNames.Count); index++)
			{
				if ((StringHelper.SQ(name, (string) this.headerNames[index])))
				{
					return index;
				}
			}
			
			return - 1;
		}
		
		/// <summary>
		/// Only these four names are looked up; any other entries in headerNames are ignored here.
		/// </summary>
		private void ApplyRequestHeaders()
		{
			int index;
			if ((index = this.FindHeaderIndex("Accept")) != - 1)
			{
				this.Gd((string) this.headerValues[index]);
			}
			if ((index = this.FindHeaderIndex("From")) != - 1)
			{
				this.Gu((string) this.headerValues[index]);
			}
			if ((index = this.FindHeaderIndex("Referer")) != - 1)
			{
				this.Gl((string) this.headerValues[index]);
			}
			if ((index = this.FindHeaderIndex("Pragma")) != - 1)
			{
				this.Gf((string) this.headerValues[index]);
			}
		}
		
		/// <summary>
		/// Writes TransactionId to target and returns true only for the name "TransactionId" as
		/// matched by SQ. Any other name returns false and leaves target untouched.
		/// </summary>
		public bool WriteTransactionId(EdiValueSink target, string name)
		{
			if (StringHelper.SQ(name, "TransactionId"))
			{
				target.pa(this.TransactionId);
			}
			else
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The target line appears only when YA() is non-empty. The receipt line ends without CRLF,
		/// and Post's next marker begins with one.
		/// </summary>
		private void LogTransmissionInfo()
		{
			if (! (YA().Equals("")))
			{
				this.LogWriter.S(".log", "OUTGOING TRANSMISSION TO " + YA() + "\r\n");
			}
			this.LogWriter.S(".log", "Originator: " + this.GetDataFrom() + "\r\n");
			this.LogWriter.S(".log", "Recipient: " + this.GetDataTo() + "\r\n");
			this.LogWriter.S(".log", "Signature: " + (this.SignEnabled ? "on" : "off") + "\r\n");
			this.LogWriter.S(".log", "Encryption: " + (this.EncryptEnabled ? "on" : "off") + "\r\n");
			if (! (this.ReceiptTo.Equals("")))
			{
				this.LogWriter.S(".log", "Receipt Requested to " + this.ReceiptTo);
			}
		}
		
		/// <summary>
		/// Data of up to 1000000 bytes is logged whole. Larger data logs only the first 10000 bytes
		/// plus a note. For example, 2500000 bytes logs 10000 bytes followed by "Full length was
		/// 2500000 bytes."
		/// </summary>
		private void LogEdiData()
		{
			this.LogWriter.S(".log", "\r\n---BEGIN EDI DATA---\r\n");
			byte[] data = this.EdiData.u();
			if (data.Length <= 1000000)
			{
				this.LogWriter.H(".log", data);
			}
			else
			{
				byte[] head = new byte[10000];
				Clock2.A(data, 0, head, 0, head.Length);
				this.LogWriter.H(".log", head);
				this.LogWriter.S(".log", "\r\n\r\nEDI data truncated at " + head.Length + " bytes. Full length was " + data.Length + " bytes.");
			}
			this.LogWriter.S(".log", "\r\n---END EDI DATA---\r\n\r\n");
		}
		/// <summary>
		/// Reads the ByteSink from EdiData.K() in 4096-byte chunks, or opens a FileInputStream on
		/// EdiData.B() when K() is null. All bytes are then stored back into EdiData through C. The
		/// input is closed when this method opened it, or when cfn is set. Any IOException becomes
		/// a ProtocolException with code 751.
		/// </summary>
		public void LoadEdiStream()
		{
			try
			{
				ByteBuffer buffer = new ByteBuffer();
				byte[] chunk = new byte[4096];
				int read = 0;
				ByteSink input;
				if ((input = this.EdiData.K()) == null)
				{
					input = new FileInputStream(this.EdiData.B());
				}
				
				while ((read = input.JI(chunk)) > 0)
				{
					buffer.Ma(chunk, 0, read);
				}
				
				this.EdiData.C(buffer.K());
				if ((this.EdiData.K() == null || cfn))
				{
					input.hV();
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new ProtocolException(751, ProtocolException.K(ex));
			}
		}
		
		private void AddFormField(string name, string value)
		{
			this.partNames.Add(name);
			this.partValues.Add(value);
		}
		
		/// <summary>
		/// Content type precedence: the ContentType option first, then application/edi-x12 when
		/// EdiData.y() is "X12", and otherwise application/octet-stream. The boolean passed first
		/// to wq and MF is false only for version "1.4". For example, version "1.6" with both flags
		/// on and no combine option calls wq(true) and then MF(true, false).
		/// </summary>
		private void PreparePayload()
		{
			string payloadType = "application/octet-stream";
			if (this.contentType.Length > 0)
			{
				payloadType = this.contentType;
			}
			else if (this.EdiData.y().Equals("X12"))
			{
				payloadType = "application/edi-x12";
			}
			
			this.securityHandler.g(this.EdiData.u());
			this.securityHandler.X("Content-Type: " + payloadType + "\r\n");
			
			if (this.SignEnabled && this.EncryptEnabled)
			{
				if (this.combineSignAndEncrypt || this.EdiVersion.Equals("1.4"))
				{
					this.securityHandler.MF(! (this.EdiVersion.Equals("1.4")), true);
					return;
				}
			}
			if (this.SignEnabled)
			{
				this.securityHandler.wq(! (this.EdiVersion.Equals("1.4")));
			}
			if (this.EncryptEnabled)
			{
				this.securityHandler.MF(! (this.EdiVersion.Equals("1.4")), false);
			}
		}
		
		/// <summary>
		/// Parts are added in this order: from, to, version and the receipt fields (except for
		/// version 1.4), input-format, then the input-data part, then receipt-security-selection
		/// and any extraFields. EncodedPayload and the request Content-Type header are then taken
		/// from the finished message, with the boundary quoted unless DontQuoteBoundary is set.
		/// </summary>
		private void BuildRequestBody()
		{
			MimeMessage message = new MimeMessage(null, new object());
			message.BO(false);
			message.BB(this.dontQuoteBoundary);
			message.j(this.dontFoldHeaders);
			this.partNames = new ObjectList2();
			this.partValues = new ObjectList2();
			this.AddFormField("from", this.DataFrom);
			this.AddFormField("to", this.DataTo);
			if (! (this.EdiVersion.Equals("1.4")))
			{
				this.AddFormField("version", this.EdiVersion);
			}
			
			// Receipt fields need both a version other than "1.4" and a ReceiptTo. With EdiVersion
			// "1.4" and ReceiptTo set, neither field is sent.
			if ((! (this.EdiVersion.Equals("1.4")) && ! (this.ReceiptTo.Equals(""))))
			{
				this.AddFormField("receipt-disposition-to", this.ReceiptTo);
				this.AddFormField("receipt-report-type", this.ReceiptReportType);
			}
			
			this.AddFormField("input-format", this.EdiData.y());
			int count = this.partNames.Count;
			string fileName;
			byte[] payload;
			Adapter part;
			for (int index = 0; index < count; index++)
			{
				string fieldHeader = "Content-Disposition: form-data; name=\"" + ((string) this.partNames[index]) + "\"\r\n";
				byte[] fieldBytes = StringHelper.WM((string) this.partValues[index]);
				Adapter fieldPart = new Adapter(fieldHeader, 0, fieldBytes);
				message.YO().Add(fieldPart);
			}
			
			// Both lists are cleared here, so the second loop emits only the fields added after
			// the data part.
			this.partNames.Clear();
			this.partValues.Clear();
			this.PreparePayload();
			fileName = this.EdiData.v();
			// The file name falls back to edi.dat when EdiData.v() is empty. The security
			// handler's m() text follows the Content-Disposition line as further part headers.
			string dataHeader = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + ((fileName.Length > 0) ? fileName : "edi.dat") + "\"\r\n" + this.securityHandler.m();
			payload = this.securityHandler.S();
			part = new Adapter(dataHeader, 0, payload);
			message.YO().Add(part);
			
			if ((! (this.EdiVersion.Equals("1.4")) && ! (this.ReceiptTo.Equals("")) && this.ReceiptSecuritySelection.Length > 0))
			{
				this.AddFormField("receipt-security-selection", this.ReceiptSecuritySelection);
			}
			
			for (int fieldIndex = 0; fieldIndex < this.extraFields.Count; fieldIndex++)
			{
				EdiVersionInfo field = (EdiVersionInfo) this.extraFields[fieldIndex];
				this.AddFormField(field.Standard(), field.Version());
			}
			
			count = this.partNames.Count;
			for (int trailerIndex = 0; trailerIndex < count; trailerIndex++)
			{
				string trailerHeader = "Content-Disposition: form-data; name=\"" + ((string) this.partNames[trailerIndex]) + "\"\r\n";
				byte[] trailerBytes = StringHelper.WM((string) this.partValues[trailerIndex]);
				Adapter trailerPart = new Adapter(trailerHeader, 0, trailerBytes);
				message.YO().Add(trailerPart);
			}
			
			message.IT();
			this.EncodedPayload = message.Ik();
			if (this.dontQuoteBoundary)
			{
				this.JF("Content-Type: multipart/form-data; boundary=" + message.Ix());
			}
			else
			{
				this.JF("Content-Type: multipart/form-data; boundary=\"" + message.Ix() + "\"");
			}
		}
		
		/// <summary>
		/// Checks run before any header or body work: DataFrom, then DataTo, then the EDI data.
		/// After that come payload logging, Ka(null), Hm(0), ApplyRequestHeaders and finally
		/// BuildRequestBody, with the status log markers around it.
		/// </summary>
		public void Post()
		{
			if (! (this.GetLogPath().Equals("")))
			{
				this.LogWriter.K();
			}
			else
			{
				this.LogWriter.i();
			}
			if (this.DataFrom.Equals(""))
			{
				throw new ProtocolException(651, "You must set DataFrom before posting.");
			}
			if (this.DataTo.Equals(""))
			{
				throw new ProtocolException(651, "You must set DataTo before posting.");
			}
			// Data is loaded lazily, only when no bytes are present yet and either a stream or a
			// file name is set. The next check then rejects data that is still empty.
			if (this.EdiData.u().Length == 0)
			{
				if (this.EdiData.K() != null || ! (this.EdiData.B().Equals("")))
				{
					this.LoadEdiStream();
				}
			}
			if (this.EdiData.u().Length == 0)
			{
				throw new ProtocolException(651, "You must set GISBData before posting.");
			}
			if (IsLogEnabled(LogPayload) && this.EdiData.u().Length != 0)
			{
				this.LogWriter.H(".dat", this.EdiData.u());
			}
			this.Ka(null);
			this.Hm(0);
			this.ApplyRequestHeaders();
			if (IsLogEnabled(LogStatus))
			{
				this.LogTransmissionInfo();
				this.LogWriter.S(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
			}
			this.BuildRequestBody();
			if (IsLogEnabled(LogStatus))
			{
				this.LogWriter.S(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				this.LogEdiData();
			}
		}
		
		/// <summary>
		/// Finds name + "=" case-insensitively and takes the text up to the next "*". Returns ""
		/// when either marker is missing. For example, text "request-status=ok*trans-id=7*" with
		/// name "request-status" gives start 0 and end 17, so Mc is passed 15 and 17, the bounds of
		/// "ok".
		/// </summary>
		private string ExtractReceiptValue(string text, string name)
		{
			string lowerText = text.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int start;
			if ((start = lowerText.IndexOf(name.ToLower(System.Globalization.CultureInfo.InvariantCulture) + "=", StringComparison.Ordinal)) == - 1)
			{
				return "";
			}
			int end;
			if ((end = lowerText.IndexOf("*", start, StringComparison.Ordinal)) == - 1)
			{
				return "";
			}
			return (StringHelper.Mc(text, (start + 1 + name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Length), end));
		}
		
		/// <summary>
		/// With ContentTypeInReceiptPayload on, leading header lines in ReceiptPayload are scanned
		/// for a Content-Type, which is merged into ReceiptHeaders. A multipart/signed receipt must
		/// name pgp-signature and pass the handler's check, and its unwrapped content and headers
		/// then replace the originals. An unsigned receipt is rejected when a signed one was
		/// requested. Finally, RequestStatus and TransactionId are read from the body, and any
		/// status other than ok throws.
		/// </summary>
		public void ProcessReceipt()
		{
			if (this.contentTypeInReceiptPayload)
			{
				ByteBuffer remaining = new ByteBuffer(this.ReceiptPayload);
				int separator = remaining.Vi(Buffers.hdo);
				// Each pass looks at the text before the next Buffers.hdo. Lines before
				// Content-Type are dropped from the payload one by one. The loop stops when no
				// separator remains or one sits at position 0, and in that case ReceiptPayload is
				// left unchanged.
				while (separator > 0)
				{
					string headerLine = remaining.S(0, separator);
					string headerName;
					headerName = HttpHeaders.P(headerLine);
					headerName = headerName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (headerName.Equals("content-type"))
					{
						string headerValue;
						headerValue = HttpHeaders.H(HttpHeaders.A(headerLine));
						ObjectList2 headers = new ObjectList2();
						HttpHeaders.N(headers, this.ReceiptHeaders);
						HttpHeader existing;
						existing = HttpHeaders.d(headers, "content-type");
						if (existing != null)
						{
							existing.N(headerValue);
						}
						else
						{
							headers.Add(new HttpHeader(headerName, headerValue));
						}
						
						this.ReceiptHeaders = HttpHeaders.m(headers);
						this.ReceiptPayload = remaining.VE(separator + Buffers.hdo.Length);
						break;
					}
					
					remaining = new ByteBuffer(remaining.VE(separator + Buffers.hdo.Length));
					separator = remaining.Vi(Buffers.hdo);
				}
			}
			// headerText starts as the receipt headers, is replaced by the handler's unwrapped
			// headers for signed receipts, and is placed in front of the final payload.
			string headerText = this.ReceiptHeaders;
			string lowerHeaders = this.ReceiptHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string receiptText;
			byte[] combined;
			if (lowerHeaders.IndexOf("multipart/signed", StringComparison.Ordinal) != - 1)
			{
				if (lowerHeaders.IndexOf("pgp-signature", StringComparison.Ordinal) == - 1)
				{
					string message = "The receipt was signed with a protocol other than PGP.";
					throw new ProtocolException(733, message);
				}
				
				this.SignatureContentType = "application/pgp-signature";
				this.securityHandler.g(this.ReceiptPayload);
				this.securityHandler.X(this.ReceiptHeaders);
				// The finally block writes the end marker even when validation throws, so the .log
				// markers stay paired.
				try
				{
					if (IsLogEnabled(LogStatus))
					{
						this.LogWriter.S(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					
					if (! this.securityHandler.wS())
					{
						throw new ProtocolException(732, "The signature could not be validated.");
					}
				}
				finally
				{
					if (IsLogEnabled(LogStatus))
					{
						this.LogWriter.S(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				this.ReceiptPayload = this.securityHandler.S();
				lowerHeaders = this.securityHandler.m().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				headerText = this.securityHandler.m();
			}
			else
			{
				// An unsigned receipt is accepted only when ReceiptTo or ReceiptSecuritySelection
				// is empty.
				if (! (this.ReceiptTo.Equals("")) && ! (this.ReceiptSecuritySelection.Equals("")))
				{
					throw new ProtocolException(0, "A signed receipt was requested, but not provided.");
				}
			}
			
			// receiptText is taken before ReceiptPayload is replaced, so the status fields are
			// parsed from the body alone and not from the prepended headers.
			receiptText = StringHelper.WN(this.ReceiptPayload);
			combined = new ByteBuffer().H(StringHelper.WM(headerText)).H(this.ReceiptPayload).K();
			this.ReceiptPayload = combined;
			this.RequestStatus = this.ExtractReceiptValue(receiptText, "request-status");
			this.TransactionId = this.ExtractReceiptValue(receiptText, "trans-id");
			// An empty RequestStatus, produced by a missing field, also fails this check.
			if (! this.RequestStatus.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("ok"))
			{
				throw new ProtocolException(662, "Bad request status reported by server: " + this.RequestStatus);
			}
		}
		
		/// <summary>
		/// Runs Post first, so validation errors surface before the file is created. Any failure
		/// while writing is added to ErrorLog, logged according to the options and rethrown as a
		/// ProtocolException with code 1224. The stream is closed in every case, and a close error
		/// is ignored.
		/// </summary>
		private void PostToFile(string path)
		{
			this.Post();
			FileOutputStream output = null;
			try
			{
				output = new FileOutputStream(new SchemaPath(path));
				if (this.includeHeaders)
				{
					output.qb(this.KV("POST"));
				}
				else
				{
					this.messageHeaders = this.Km("POST");
				}
				output.rL(this.EncodedPayload, 0, this.EncodedPayload.Length);
			}
			catch (Exception ex)
			{
				this.ErrorLog = this.ErrorLog + "[GISBSender] ERROR: " + ProtocolException.K(ex) + "\r\n";
				if (IsLogEnabled(LogStatus))
				{
					this.LogWriter.S(".log", "\r\n\r\nFAILURE: " + ProtocolException.K(ex) + "\r\n");
				}
				if (IsLogEnabled(LogErrors))
				{
					this.LogWriter.S(".err", "FAILURE: " + ProtocolException.K(ex) + "\r\n");
				}
				throw new ProtocolException(1224, ProtocolException.K(ex));
			}
			finally
			{
				try
				{
					if (output != null)
					{
						output.hV();
					}
				}
				catch (System.IO.IOException )
				{
				}
			}
		}
		
		/// <summary>
		/// Reads the whole file in 4096-byte chunks, then splits at the first Buffers.hdo. Bytes
		/// before it become ReceiptHeaders as text, and bytes after it become ReceiptPayload. A
		/// separator at position 0 gives empty headers. Read failures and a missing separator raise
		/// code 305, while a ProtocolException raised during reading passes through unchanged.
		/// </summary>
		private void LoadReceiptFile(string path)
		{
			ByteSink input = null;
			ByteBuffer content = new ByteBuffer();
			try
			{
				input = new FileInputStream(path);
				byte[] chunk = new byte[4096];
				int read = input.JI(chunk);
				while (read > 0)
				{
					content.Ma(chunk, 0, read);
					read = input.JI(chunk);
				}
			}
			catch (ProtocolException pex)
			{
				throw pex;
			}
			catch (Exception ex)
			{
				throw new ProtocolException(305, "Failed to process Receipt file (" + ProtocolException.K(ex) + ").");
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.hV();
						input = null;
					}
					catch (Exception )
					{
					}
				}
			}
			
			int separator = content.Vi(Buffers.hdo);
			if (separator >= 0)
			{
				this.ReceiptHeaders = StringHelper.Wj(content.g(0, separator));
				this.ReceiptPayload = content.VE(separator + Buffers.hdo.Length);
			}
			else
			{
				throw new ProtocolException(305, "Cannot find headers separator(CRLFCRLF) of Receipt file.");
			}
		}
		
		/// <summary>
		/// Option names tested with IsLogEnabled. The default logOptions enables only status and
		/// errors.
		/// </summary>
		private static string LogStatus = "status";
		private static string LogErrors = "errors";
		private static string LogRequest = "request";
		private static string LogPayload = "payload";
		private static string LogReceipt = "receipt";
	}
}
