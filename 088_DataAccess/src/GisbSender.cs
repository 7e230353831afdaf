/*
 * Builds and logs an outbound GISB multipart/form-data post and checks the receipt the server
 * returns. PostMessage validates DataFrom, DataTo and the payload, loading the payload through
 * LoadPayloadFromSource when it is empty. BuildRequestBody then writes the form fields, the
 * payload as signed and/or encrypted by the PgpMimeProcessor, and any extra fields into
 * RequestBody, and sets the Content-Type header with the boundary. ProcessReceipt, fed from
 * ResponseHeaders and ResponseBytes or from LoadReceiptFile, verifies a PGP-signed receipt and
 * reads request-status and trans-id from it. Transfer callbacks forward to the owner's sinks and
 * write to the log according to logOptions.
 */
using System;
using System.IO;

namespace DataAccess {
  internal sealed partial class GisbSender : ComponentBase, IEbmsSettings, IEdiLogSink
{
	/// <summary>
	/// The owner becomes the event sink or log sink only when it implements IGisbEventSink or
	/// IEdiLogSink; otherwise those notifications are dropped. Log files are named from the
	/// %Timestamp%-sent pattern.
	/// </summary>
	public GisbSender(Object owner, Object context) : base(owner, context)
	{
		if (owner is IGisbEventSink)
		{
			eventSink = (IGisbEventSink) owner;
		}
		if (owner is IEdiLogSink)
		{
			notifier = (IEdiLogSink) owner;
		}
		pgp = new PgpMimeProcessor(this, context);
		Of("1.1");
		OH("IPWorks EDI GISBSender Component - www.vendor.example");
		Log = new LogFileWriter(this);
		Log.SetFileNamePattern("%Timestamp%-sent");
	}

	private static string receipt = "receipt";

	private static string request = "request";

	private static string payload = "payload";

	private static string all = "all";

	private static string status = "status";

	private static string errors = "errors";


	public bool SignData;

	public bool EncryptData;

	protected internal LogFileWriter Log;

	private bool dontQuoteBoundary;

	private bool allowBlankLineBeforeHeaders;

	private bool dontFoldHeaders;

	private bool extractResponse;

	private PgpMimeProcessor pgp;

	private bool contentTypeInReceiptPayload;

	private bool combineSignAndEncrypt;

	private IGisbEventSink eventSink;

	private IEdiLogSink notifier;

	private ByteBuilder requestCapture;

	private ByteBuilder sentCapture;

	private ObjectList3 formNames;

	private ObjectList3 formValues;

	protected internal byte[] RequestBody;

	public DefaultX12Settings Payload = new DefaultX12Settings();

	public string DataFrom = "";

	public string DataTo = "";

	public string Version = "1.6";

	public string ReceiptTo = "";

	public string ReceiptReportType = "gisb-acknowledgement-receipt";

	public string ReceiptSecuritySelection = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";

	public string ExtraHeaders = "";

	public string SignatureContentType = "";

	public byte[] ResponseBytes = EmptyBytes.hmj;

	public string TransactionId = "";

	public string RequestStatus = "";

	/// <summary>
	/// Comma-separated flags checked by HasLogFlag. The default enables status and errors logging
	/// but not payload logging.
	/// </summary>
	private string logOptions = "status,errors";

	public string ResponseHeaders = "";

	private ObjectList3 extraFields = new ObjectList3();

	private ObjectList3 headerNames = new ObjectList3();

	private ObjectList3 headerValues = new ObjectList3();

	public string Subject = "";

	protected internal string ErrorLog = "";

	private string contentType = "";

	private bool includeHeaders = true;

	private string messageHeaders = "";

	/// <summary>
	/// Restores the public defaults and clears the extra fields and header lists. Private flags set
	/// through GetOrSetProperty, such as dontQuoteBoundary, extractResponse, contentType and
	/// includeHeaders, keep their current values.
	/// </summary>
	public override void Reset()
	{
		base.WP();
		Payload = new DefaultX12Settings();
		Payload.E("X12");
		DataFrom = "";
		DataTo = "";
		Version = "1.6";
		ReceiptTo = "";
		ReceiptSecuritySelection = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		ReceiptReportType = "gisb-acknowledgement-receipt";
		ExtraHeaders = "";
		SignatureContentType = "";
		ResponseBytes = new byte[0];
		ResponseHeaders = "";
		SignData = false;
		EncryptData = false;
		TransactionId = "";
		Subject = "";
		logOptions = "status,errors";
		extraFields.Clear();
		headerNames.Clear();
		headerValues.Clear();
	}

	/// <summary>
	/// Dispatches a named setting. When setting.S() is true, the current value is returned as text;
	/// otherwise the new value is applied and "" is returned. Boolean values come back through
	/// bool.ToString, so as "True" or "False". Names not matched here go to the base class.
	/// </summary>
	protected internal override string GetOrSetProperty(SettingRequest setting)
	{
		if (setting.a("DontQuoteBoundary"))
		{
			if (setting.S())
			{
				return dontQuoteBoundary.ToString() + "";
			}
			dontQuoteBoundary = setting.b();
			pgp.SetNoBoundaryQuotes(dontQuoteBoundary);
		}
		else if (setting.a("AllowBlankLineBeforeHeaders"))
		{
			if (setting.S())
			{
				return allowBlankLineBeforeHeaders.ToString() + "";
			}
			allowBlankLineBeforeHeaders = setting.b();
			pgp.SetLegacyFormat(allowBlankLineBeforeHeaders);
		}
		else if (setting.a("DontFoldHeaders"))
		{
			if (setting.S())
			{
				return dontFoldHeaders.ToString() + "";
			}
			dontFoldHeaders = setting.b();
		}
		else if (setting.a("ExtractResponse"))
		{
			if (setting.S())
			{
				return extractResponse.ToString() + "";
			}
			extractResponse = setting.b();
		}
		else if (setting.a("ContentType"))
		{
			if (setting.S())
			{
				return contentType;
			}
			contentType = setting.p();
		}
		else if (setting.a("EncryptHeaders"))
		{
			if (setting.S())
			{
				return pgp.GetBuildHeaderBlock().ToString() + "";
			}
			pgp.SetBuildHeaderBlock(setting.b());
		}
		else if (setting.a("AuthScheme"))
		{
			if (setting.S())
			{
				return "" + bC();
			}
			aq(setting.J());
		}
		else if (setting.a("Password"))
		{
			if (setting.S())
			{
				return cN();
			}
			ey(setting.T());
		}
		else if (setting.a("User"))
		{
			if (setting.S())
			{
				return cX();
			}
			eN(setting.T());
		}
		else if (setting.a("LogFilename"))
		{
			if (setting.S())
			{
				return GetLogFilename();
			}
			SetLogFilename(setting.T());
		}
		else if (setting.a("ContentTypeInReceiptPayload"))
		{
			if (setting.S())
			{
				return contentTypeInReceiptPayload.ToString() + "";
			}
			contentTypeInReceiptPayload = setting.b();
		}
		else if (setting.a("SignHeaders"))
		{
			if (setting.S())
			{
				return pgp.GetNormalizeSignedContent().ToString() + "";
			}
			pgp.SetNormalizeSignedContent(setting.b());
		}
		else if (setting.a("VerifyHeaders"))
		{
			if (setting.S())
			{
				return pgp.GetNormalizeOnVerify().ToString() + "";
			}
			pgp.SetNormalizeOnVerify(setting.b());
		}
		else if (setting.a("PGPProvider"))
		{
			if (setting.S())
			{
				return GetPgpProvider();
			}
			SetPgpProvider(setting.p());
		}
		else if (setting.a("PGPProviderType"))
		{
			if (setting.S())
			{
				return "" + pgp.GetCryptoMode();
			}
			pgp.SetCryptoMode(setting.J());
		}
		else if (setting.a("PGPCombineSignAndEncrypt"))
		{
			if (setting.S())
			{
				return combineSignAndEncrypt.ToString() + "";
			}
			combineSignAndEncrypt = setting.b();
		}
		else if (setting.a("ValidatePGPParams"))
		{
			if (setting.S())
			{
				return pgp.GetCheckSignatureHeader().ToString() + "";
			}
			pgp.SetCheckSignatureHeader(setting.b());
		}
		else if (setting.a("LogLevel"))
		{
			if (setting.S())
			{
				return "" + GetLogLevel();
			}
			SetLogLevel(setting.J());
		}
		else if (setting.a("AllowOldPacketType"))
		{
			if (setting.S())
			{
				return pgp.GetAllowSignatureOnly().ToString() + "";
			}
			pgp.SetAllowSignatureOnly(setting.b());
		}
		else if (setting.a("ForceV3Signature"))
		{
			if (setting.S())
			{
				return pgp.GetUseAsciiArmor().ToString() + "";
			}
			pgp.SetUseAsciiArmor(setting.b());
		}
		else if (setting.a("PostToFile"))
		{
			if (setting.S())
			{
				return "";
			}
			// Setting PostToFile builds the request and writes it to the named file instead of
			// storing a value.
			PostToFile(setting.p());
		}
		else if (setting.a("LogOptions"))
		{
			if (setting.S())
			{
				return GetLogOptions();
			}
			// The options are lowercased before they are stored, because HasLogFlag matches the
			// lowercase flag names ordinally.
			SetLogOptions(setting.p().ToLower(System.Globalization.CultureInfo.InvariantCulture));
		}
		else if (setting.a("IncludeHeaders"))
		{
			if (setting.S())
			{
				if (!includeHeaders)
				{
					return "False";
				}
				return "True";
			}
			includeHeaders = setting.b();
		}
		else if (setting.a("MessageHeaders") && setting.S())
		{
			return messageHeaders;
		}
		else if (setting.a("ProcessReceiptFile"))
		{
			if (setting.S())
			{
				return "";
			}
			// Setting ProcessReceiptFile loads the file into ResponseHeaders and ResponseBytes and
			// then runs ProcessReceipt on them, so receipt errors surface from the set call.
			LoadReceiptFile(setting.p());
			ProcessReceipt();
		}
		else if (setting.a("IncludeMIMEHeadersForPayload"))
		{
			if (setting.S())
			{
				return pgp.GetIncludeHeaders().ToString() + "";
			}
			pgp.SetIncludeHeaders(setting.b());
		}
		else
		{
			return base.GetOrSetProperty(setting);
		}
		return "";
	}

	public string GetLogOptions()
	{
		return logOptions;
	}

	public void SetLogOptions(string val)
	{
		logOptions = val;
	}

	/// <summary>
	/// Substring test on logOptions, where "all" anywhere enables every flag. With the default
	/// "status,errors", HasLogFlag("status") is true and HasLogFlag("payload") is false. Because
	/// this is a substring match, any option text that contains the flag name also counts.
	/// </summary>
	protected internal bool HasLogFlag(string str)
	{
		if (logOptions.IndexOf(all, System.StringComparison.Ordinal) != -1)
		{
			return true;
		}
		if (logOptions.IndexOf(str, System.StringComparison.Ordinal) == -1)
		{
			return false;
		}
		return true;
	}

	public string GetDataFrom()
	{
		return DataFrom;
	}

	public void SetDataFrom(string val)
	{
		DataFrom = val;
	}

	public string GetDataTo()
	{
		return DataTo;
	}

	public void SetDataTo(string val)
	{
		DataTo = val;
	}

	public string GetPgpProvider()
	{
		return pgp.GetStatusText();
	}

	public void SetPgpProvider(string val)
	{
		pgp.SetUnsupportedValue(val);
	}

	public void SetVersion(string val)
	{
		Version = val;
	}

	public void SetEncryptData(bool val)
	{
		EncryptData = val;
	}

	public void SetSignData(bool val)
	{
		SignData = val;
	}

	public string GetLogText()
	{
		return Log.GetDirectoryPattern();
	}

	public void AddLogLine(string strNew)
	{
		Log.SetDirectoryPattern(strNew);
	}

	public void SetReceiptSecurity(string val)
	{
		ReceiptSecuritySelection = val;
	}

	public void SetReceiptTo(string val)
	{
		ReceiptTo = val;
	}

	public void SetReceiptReportType(string val)
	{
		ReceiptReportType = val;
	}

	public void SetSubject(string value)
	{
		Subject = value;
	}

	public string GetLogFilename()
	{
		return Log.GetFileNamePattern();
	}

	public void SetLogFilename(string val)
	{
		Log.SetFileNamePattern(val);
	}

	public override int GetLogLevel()
	{
		return pgp.GetSecurityLevel();
	}

	public override void SetLogLevel(int level)
	{
		pgp.SetSecurityLevel(level);
	}

	public void SetSignedBytes(byte[] ab)
	{
		pgp.SetSignerKey(ab);
	}

	public void SetVerifiedBytes(byte[] ab)
	{
		pgp.SetSignerCertificate(ab);
	}

	public override void OnRequestLine(int connectionId, string message)
	{
		if (eventSink != null)
		{
			eventSink.rH(connectionId, message);
		}
	}

	public override void OnResponseStatus(int connectionId, string message)
	{
		if (eventSink != null)
		{
			eventSink.rr(connectionId, message);
		}
	}

	public override void OnResponseHeader(int connectionId, string stream)
	{
		if (eventSink != null)
		{
			eventSink.rv(connectionId, stream);
		}
	}

	public override void OnHeaderPair(string requestLine, string responseLine)
	{
		if (eventSink != null)
		{
			eventSink.re(requestLine, responseLine);
		}
	}

	public override void OnStatusMessage(string newCookie)
	{
		if (eventSink != null)
		{
			eventSink.Qd(newCookie);
		}
	}

	public override void OnBodyPart(byte[] requestBytes, string headers, string output, string lastUrl, bool[] filenameEncoded)
	{
		if (eventSink != null)
		{
			eventSink.v(requestBytes, headers, output, lastUrl, filenameEncoded);
		}
	}

	/// <summary>
	/// Phase 0 writes the request marker and ces to the log and appends ces to requestCapture.
	/// Logging failures are swallowed so they cannot abort the transfer.
	/// </summary>
	public override void OnBeginRequest(int phase)
	{
		base.OnBeginRequest(phase);
		if (phase == 0)
		{
			try
			{
				if (HasLogFlag(status))
				{
					Log.WriteText(".log", "---BEGIN REQUEST---\r\n");
					Log.WriteBytes(".log", ces);
				}
				if (requestCapture != null)
				{
					requestCapture.C(ces);
				}
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Does nothing unless status logging is on. Phase 0 closes the request section and opens the
	/// response section. Later phases write bT, Mh and bZ only when extractResponse is set.
	/// </summary>
	public override void OnEndResponse(int phase)
	{
		if (!HasLogFlag(status))
		{
			return;
		}
		try
		{
			if (phase == 0)
			{
				Log.WriteText(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
			}
			else if (extractResponse)
			{
				Log.WriteText(".log", bT());
				Log.WriteText(".log", "\r\n");
				Log.WriteText(".log", Mh());
				Log.WriteText(".log", "\r\n");
				Log.WriteBytes(".log", bZ());
			}
		}
		catch (Exception)
		{
		}
	}

	public override void OnDataTransfer(int direction, long dataflowSize, int a, byte[] data)
	{
		if (eventSink != null)
		{
			eventSink.tN(direction, dataflowSize, a, data);
		}
	}

	/// <summary>
	/// Bytes go to sentCapture when it exists, with VO() appended when newCookie is set. The raw
	/// log copy is skipped in extractResponse mode, where OnEndResponse writes to the log instead.
	/// </summary>
	public override void OnDataSent(byte[] cookie, bool newCookie)
	{
		if (sentCapture != null)
		{
			sentCapture.C(cookie);
			if (newCookie)
			{
				sentCapture.C(VO());
			}
		}
		if (!extractResponse && HasLogFlag(status))
		{
			try
			{
				Log.WriteBytes(".log", cookie);
				if (newCookie)
				{
					Log.WriteBytes(".log", VO());
				}
			}
			catch (Exception)
			{
			}
		}
		base.OnDataSent(cookie, newCookie);
	}

	/// <summary>
	/// Received data is appended to requestCapture and, with status logging on, written to the log
	/// before the base class handles it.
	/// </summary>
	public override void OnDataReceived(int direction, byte[] data)
	{
		if (requestCapture != null)
		{
			requestCapture.C(data);
		}
		if (HasLogFlag(status))
		{
			try
			{
				Log.WriteBytes(".log", data);
			}
			catch (Exception)
			{
			}
		}
		base.OnDataReceived(direction, data);
	}

	public void OnNamedPartReceived(string idx, byte[] val)
	{
		if (eventSink != null)
		{
			eventSink.ru(idx, val);
		}
	}

	/// <summary>
	/// Forwards the message to the log sink, and also writes it to the .log file when status
	/// logging is on.
	/// </summary>
	public void NotifyMessage(string message)
	{
		if (notifier != null)
		{
			notifier.jF(message);
		}
		if (HasLogFlag(status))
		{
			Log.WriteText(".log", message + EmptyBytes.hmm);
		}
	}

	public void NotifyHeaders(string idx, string email, string[] val)
	{
		if (notifier != null)
		{
			notifier.BB(idx, email, val);
		}
	}

	public void NotifyPair(string email, string message)
	{
		if (notifier != null)
		{
			notifier.HX(email, message);
		}
	}

	public void NotifyTriple(string idx, string tag, string val)
	{
		if (notifier != null)
		{
			notifier.BK(idx, tag, val);
		}
	}

	public void NotifyCode(string idx, int val)
	{
		if (notifier != null)
		{
			notifier.HN(idx, val);
		}
	}

	public void NotifyProgress(long charactersWritten, int charsSent, int charsLeft, bool[] cancel)
	{
		if (notifier != null)
		{
			notifier.yt(charactersWritten, charsSent, charsLeft, cancel);
		}
	}

	/// <summary>
	/// Linear search of headerNames using StringUtil2.Gd. Returns the first matching index, which
	/// also indexes headerValues, or -1 when there is no match.
	/// </summary>
	public int FindHeaderIndex(string name)
	{
		for (int i = 0; i < headerNames.Count; i++)
		{
			if (StringUtil2.Gd(name, (string) headerNames[i]))
			{
				return i;
			}
		}
		return -1;
	}

	private void ApplyStandardHeaders()
	{
		int index;
		if ((index = FindHeaderIndex("Accept")) != -1)
		{
			aX((string) headerValues[index]);
		}
		if ((index = FindHeaderIndex("From")) != -1)
		{
			az((string) headerValues[index]);
		}
		if ((index = FindHeaderIndex("Referer")) != -1)
		{
			OO((string) headerValues[index]);
		}
		if ((index = FindHeaderIndex("Pragma")) != -1)
		{
			Ob((string) headerValues[index]);
		}
	}

	/// <summary>
	/// Supplies TransactionId to buffer.Py only for the record type TransactionId; any other name
	/// returns false and leaves buffer untouched.
	/// </summary>
	public bool TryGetTransactionId(TextBuffer2 buffer, string recordType)
	{
		if (StringUtil2.Gd(recordType, "TransactionId"))
		{
			buffer.Py(TransactionId);
		}
		else
		{
			return false;
		}
		return true;
	}

	private void LogTransmissionInfo()
	{
		if (!bh().Equals(""))
		{
			Log.WriteText(".log", "OUTGOING TRANSMISSION TO " + bh() + "\r\n");
		}
		Log.WriteText(".log", "Originator: " + GetDataFrom() + "\r\n");
		Log.WriteText(".log", "Recipient: " + GetDataTo() + "\r\n");
		Log.WriteText(".log", "Signature: " + (SignData ? "on" : "off") + "\r\n");
		Log.WriteText(".log", "Encryption: " + (EncryptData ? "on" : "off") + "\r\n");
		if (!ReceiptTo.Equals(""))
		{
			Log.WriteText(".log", "Receipt Requested to " + ReceiptTo);
		}
	}

	/// <summary>
	/// Payloads of up to 1,000,000 bytes are logged whole. Larger ones log only the first 10,000
	/// bytes plus a note of the full length; for example, a 2,500,000-byte payload logs 10,000
	/// bytes.
	/// </summary>
	private void LogEdiData()
	{
		Log.WriteText(".log", "\r\n---BEGIN EDI DATA---\r\n");
		byte[] data = Payload.f();
		if (data.Length <= 1000000)
		{
			Log.WriteBytes(".log", data);
		}
		else
		{
			byte[] head = new byte[10000];
			ArrayUtil.C(data, 0, head, 0, head.Length);
			Log.WriteBytes(".log", head);
			Log.WriteText(".log", "\r\n\r\nEDI data truncated at " + head.Length + " bytes. " + "Full length was " + data.Length + " bytes.");
		}
		Log.WriteText(".log", "\r\n---END EDI DATA---\r\n\r\n");
	}

	/// <summary>
	/// Reads Payload.g(), or a FileReadStream2 on Payload.n() when that is null, in 4096-byte
	/// chunks, and passes the collected bytes to Payload.T. IO failures become EdiException 751.
	/// </summary>
	public void LoadPayloadFromSource()
	{
		ByteBuilder buffer;
		try
		{
			buffer = new ByteBuilder();
			byte[] chunk = new byte[4096];
			int count = 0;
			DataStream reader = Payload.g();
			if (reader == null)
			{
				reader = new FileReadStream2(Payload.n());
			}
			while ((count = reader.rG(chunk)) > 0)
			{
				buffer.S(chunk, 0, count);
			}
			Payload.T(buffer.g());
			// The reader is closed when Payload.g() is null after the bytes are stored, or when
			// base.N is set.
			if (Payload.g() == null || base.N)
			{
				reader.uZ();
			}
		}
		catch (IOException e)
		{
			throw new EdiException(751, EdiException.J(e));
		}
	}

	private void AddFormField(string name, string value)
	{
		formNames.Add((Object) name);
		formValues.Add((Object) value);
	}

	/// <summary>
	/// Picks the MIME type: the ContentType setting if it is non-empty, application/edi-x12 for
	/// X12, otherwise application/octet-stream. Signing and encryption run as one ProcessOutbound
	/// call when both are on and either combining is requested or Version is 1.4; otherwise signing
	/// runs before encryption. The first argument is true for every version except 1.4.
	/// </summary>
	private void PreparePayload()
	{
		string mimeType = "application/octet-stream";
		if (contentType.Length > 0)
		{
			mimeType = contentType;
		}
		else if (Payload.U().Equals("X12"))
		{
			mimeType = "application/edi-x12";
		}
		pgp.SetPayload(Payload.f());
		pgp.SetContentType("Content-Type: " + mimeType + "\r\n");
		if (SignData && EncryptData && (combineSignAndEncrypt || Version.Equals("1.4")))
		{
			pgp.ProcessOutbound(!Version.Equals("1.4"), true);
		}
		else
		{
			if (SignData)
			{
				pgp.ProcessSigned(!Version.Equals("1.4"));
			}
			if (EncryptData)
			{
				pgp.ProcessOutbound(!Version.Equals("1.4"), false);
			}
		}
	}

	/// <summary>
	/// Parts are written in this order: from and to; version, receipt-disposition-to and
	/// receipt-report-type (none of these for 1.4, and the receipt fields only when ReceiptTo is
	/// set); input-format; the input-data file part; then receipt-security-selection and the extra
	/// fields. formNames and formValues are cleared after the first group, so the loop after the
	/// payload emits only the later fields.
	/// </summary>
	private void BuildRequestBody()
	{
		MultipartMessage message = new MultipartMessage(null, new object());
		message.SetUseLeadingCrlf(false);
		message.SetDontQuoteBoundary(dontQuoteBoundary);
		message.SetFoldHeaders(dontFoldHeaders);
		formNames = new ObjectList3();
		formValues = new ObjectList3();
		AddFormField("from", DataFrom);
		AddFormField("to", DataTo);
		if (!Version.Equals("1.4"))
		{
			AddFormField("version", Version);
		}
		if (!Version.Equals("1.4") && !ReceiptTo.Equals(""))
		{
			AddFormField("receipt-disposition-to", ReceiptTo);
			AddFormField("receipt-report-type", ReceiptReportType);
		}
		AddFormField("input-format", Payload.U());
		for (int i = 0; i < formNames.Count; i++)
		{
			string header = "Content-Disposition: form-data; name=\"" + (string) formNames[i] + "\"\r\n";
			byte[] body = StringUtil2.xu((string) formValues[i]);
			MimeEntity part = new MimeEntity(header, 0, body);
			message.GetParts().Add((Object) part);
		}
		formNames.Clear();
		formValues.Clear();
		// Must run before the input-data part is built, because that part takes its content type
		// and bytes from pgp.
		PreparePayload();
		string fileName = Payload.k();
		// An empty Payload.k() falls back to the file name edi.dat.
		string dataHeader = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + ((fileName.Length > 0) ? fileName : "edi.dat") + "\"\r\n" + pgp.GetContentType();
		byte[] data = pgp.GetPayload();
		MimeEntity dataPart = new MimeEntity(dataHeader, 0, data);
		message.GetParts().Add((Object) dataPart);
		if (!Version.Equals("1.4") && !ReceiptTo.Equals("") && ReceiptSecuritySelection.Length > 0)
		{
			AddFormField("receipt-security-selection", ReceiptSecuritySelection);
		}
		for (int j = 0; j < extraFields.Count; j++)
		{
			StringPair2 field = (StringPair2) extraFields[j];
			AddFormField(field.GetFirstValue(), field.GetSecondValue());
		}
		for (int k = 0; k < formNames.Count; k++)
		{
			string header = "Content-Disposition: form-data; name=\"" + (string) formNames[k] + "\"\r\n";
			byte[] body = StringUtil2.xu((string) formValues[k]);
			MimeEntity part = new MimeEntity(header, 0, body);
			message.GetParts().Add((Object) part);
		}
		message.WriteBytesPart();
		RequestBody = message.GetBodyBytes();
		// The boundary is quoted in the Content-Type header unless DontQuoteBoundary is set; the
		// same flag was given to the message that wrote the body.
		if (dontQuoteBoundary)
		{
			rv("Content-Type: multipart/form-data; boundary=" + message.GetBoundary());
		}
		else
		{
			rv("Content-Type: multipart/form-data; boundary=\"" + message.GetBoundary() + "\"");
		}
	}

	/// <summary>
	/// Validation happens before anything is built. DataFrom and DataTo must be set (error 651),
	/// and an empty payload is first loaded from its source, failing with 651 if it is still empty.
	/// The payload is written to .dat when payload logging is on. The standard headers are then
	/// applied and the body built, with the OpenPGP step bracketed by log markers.
	/// </summary>
	public void PostMessage()
	{
		// A log file is created only when the directory pattern is non-empty; otherwise the log
		// path is cleared.
		if (!GetLogText().Equals(""))
		{
			Log.CreateLogFile();
		}
		else
		{
			Log.ClearPath();
		}
		if (DataFrom.Equals(""))
		{
			throw new EdiException(651, "You must set DataFrom before posting.");
		}
		if (DataTo.Equals(""))
		{
			throw new EdiException(651, "You must set DataTo before posting.");
		}
		if (Payload.f().Length == 0 && (Payload.g() != null || !Payload.n().Equals("")))
		{
			LoadPayloadFromSource();
		}
		if (Payload.f().Length == 0)
		{
			throw new EdiException(651, "You must set GISBData before posting.");
		}
		if (HasLogFlag(payload) && Payload.f().Length != 0)
		{
			Log.WriteBytes(".dat", Payload.f());
		}
		aS(null);
		ON(0L);
		ApplyStandardHeaders();
		if (HasLogFlag(status))
		{
			LogTransmissionInfo();
			Log.WriteText(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
		}
		BuildRequestBody();
		if (HasLogFlag(status))
		{
			Log.WriteText(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
			LogEdiData();
		}
	}

	/// <summary>
	/// Case-insensitive lookup of key= in text, returning the original-case characters up to the
	/// next "*". For the text "request-status=ok*trans-id=42*" and the key trans-id, start is 18,
	/// the value begins at 27 and ends at the "*" at 29, giving "42". A missing key or a missing
	/// terminator returns "".
	/// </summary>
	private string GetReportValue(string text, string key)
	{
		string lower = text.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		string search = key.ToLower(System.Globalization.CultureInfo.InvariantCulture) + "=";
		int start = lower.IndexOf(search, System.StringComparison.Ordinal);
		if (start == -1)
		{
			return "";
		}
		int end = lower.IndexOf("*", start, System.StringComparison.Ordinal);
		if (end == -1)
		{
			return "";
		}
		return StringUtil2.o(text, start + 1 + key.ToLower(System.Globalization.CultureInfo.InvariantCulture).Length, end);
	}

	/// <summary>
	/// When ContentTypeInReceiptPayload is set, the leading lines of ResponseBytes are scanned up
	/// to each EmptyBytes.e separator. The first Content-Type line replaces or adds the
	/// content-type in ResponseHeaders, and everything after it becomes the body. The scan stops if
	/// a separator is found at offset 0.
	/// </summary>
	public void ProcessReceipt()
	{
		string text;
		if (contentTypeInReceiptPayload)
		{
			ByteBuilder buffer = new ByteBuilder(ResponseBytes);
			int index = buffer.o(EmptyBytes.e);
			while (index > 0)
			{
				string line = buffer.bb(0, index);
				string name = HeaderParser2.w(line).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (name.Equals("content-type"))
				{
					string value = HeaderParser2.S(HeaderParser2.D(line));
					ObjectList3 headers = new ObjectList3();
					HeaderParser2.Y(headers, ResponseHeaders);
					CommandLine2 header = HeaderParser2.U(headers, "content-type");
					if (header != null)
					{
						header.SetText(value);
					}
					else
					{
						headers.Add((Object) new CommandLine2(name, value));
					}
					ResponseHeaders = HeaderParser2.M(headers);
					ResponseBytes = buffer.mx(index + EmptyBytes.e.Length);
					break;
				}
				else
				{
					buffer = new ByteBuilder(buffer.mx(index + EmptyBytes.e.Length));
					index = buffer.o(EmptyBytes.e);
				}
			}
		}
		text = ResponseHeaders;
		string lowerHeaders = ResponseHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		// A multipart/signed receipt must use pgp-signature (else error 733) and must verify (else
		// error 732). The verified payload and its content type then replace the response body and
		// header text. An unsigned receipt fails only when a receipt was requested with a security
		// selection.
		if (lowerHeaders.IndexOf("multipart/signed", System.StringComparison.Ordinal) != -1)
		{
			if (lowerHeaders.IndexOf("pgp-signature", System.StringComparison.Ordinal) == -1)
			{
				string message = "The receipt was signed with a protocol other than PGP.";
				throw new EdiException(733, message);
			}
			SignatureContentType = "application/pgp-signature";
			pgp.SetPayload(ResponseBytes);
			pgp.SetContentType(ResponseHeaders);
			try
			{
				if (HasLogFlag(status))
				{
					Log.WriteText(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
				}
				if (!pgp.VerifySignature())
				{
					throw new EdiException(732, "The signature could not be validated.");
				}
			}
			finally
			{
				if (HasLogFlag(status))
				{
					Log.WriteText(".log", "\r\n---END PROCESS OPENPGP---\r\n");
				}
			}
			ResponseBytes = pgp.GetPayload();
			lowerHeaders = pgp.GetContentType().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			text = pgp.GetContentType();
		}
		else if (!ReceiptTo.Equals("") && !ReceiptSecuritySelection.Equals(""))
		{
			throw new EdiException(0, "A signed receipt was requested, but not provided.");
		}
		// body is decoded before the header text is prepended, so report values are read from the
		// payload alone, while ResponseBytes ends up holding the header text followed by the
		// payload. Any request-status other than ok, compared case-insensitively, throws 662.
		string body = StringUtil2.xh(ResponseBytes);
		byte[] combined = new ByteBuilder().C(StringUtil2.xu(text)).C(ResponseBytes).g();
		ResponseBytes = combined;
		RequestStatus = GetReportValue(body, "request-status");
		TransactionId = GetReportValue(body, "trans-id");
		if (!RequestStatus.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("ok"))
		{
			throw new EdiException(662, "Bad request status reported by server: " + RequestStatus);
		}
	}

	/// <summary>
	/// Builds the request through PostMessage. When IncludeHeaders is on, the headers from
	/// aa("POST") are written to the file; otherwise z("POST") is stored in messageHeaders for the
	/// MessageHeaders setting. RequestBody follows either way. Failures are appended to ErrorLog,
	/// logged according to the status and errors flags, and rethrown as error 1224; the file stream
	/// is closed in all cases.
	/// </summary>
	private void PostToFile(string fileName)
	{
		PostMessage();
		FileByteStream stream = null;
		try
		{
			stream = new FileByteStream(new TempFile(fileName));
			if (includeHeaders)
			{
				stream.vr(aa("POST"));
			}
			else
			{
				messageHeaders = z("POST");
			}
			stream.Nu(RequestBody, 0, RequestBody.Length);
		}
		catch (Exception ex)
		{
			ErrorLog = ErrorLog + "[GISBSender] ERROR: " + EdiException.J(ex) + "\r\n";
			if (HasLogFlag(status))
			{
				Log.WriteText(".log", "\r\n\r\nFAILURE: " + EdiException.J(ex) + "\r\n");
			}
			if (HasLogFlag(errors))
			{
				Log.WriteText(".err", "FAILURE: " + EdiException.J(ex) + "\r\n");
			}
			throw new EdiException(1224, EdiException.J(ex));
		}
		finally
		{
			try
			{
				if (stream != null)
				{
					stream.uZ();
				}
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// Reads the whole receipt file in 4096-byte chunks. An EdiException passes through unchanged,
	/// and any other failure becomes error 305. The bytes before the first EmptyBytes.e separator
	/// become ResponseHeaders and those after it become ResponseBytes; a file with no separator
	/// throws 305.
	/// </summary>
	private void LoadReceiptFile(string receiptFile)
	{
		DataStream reader = null;
		ByteBuilder buffer = new ByteBuilder();
		try
		{
			reader = new FileReadStream2(receiptFile);
			byte[] chunk = new byte[4096];
			int i = reader.rG(chunk);
			while (i > 0)
			{
				buffer.S(chunk, 0, i);
				i = reader.rG(chunk);
			}
		}
		catch (EdiException ex)
		{
			throw ex;
		}
		catch (Exception ex)
		{
			throw new EdiException(305, "Failed to process Receipt file (" + EdiException.J(ex) + ").");
		}
		finally
		{
			if (reader != null)
			{
				try
				{
					reader.uZ();
					reader = null;
				}
				catch (Exception)
				{
				}
			}
		}
		int index = buffer.o(EmptyBytes.e);
		if (index >= 0)
		{
			ResponseHeaders = StringUtil2.xR(buffer.g(0, index));
			ResponseBytes = buffer.mx(index + EmptyBytes.e.Length);
			return;
		}
		throw new EdiException(305, "Cannot find headers separator(CRLFCRLF) of Receipt file.");
	}

}
}
