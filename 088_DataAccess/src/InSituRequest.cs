namespace DataAccess
{
	// The Drummond InSitu test model that InSituTestRunner parses from a test request file and AS2Sender and AS2Receiver act on,
	// as their calls use it (InSituTestRunner sets the short names, the AS2 components read the long ones; each long name
	// is the short one it stands for, by what the parser puts there)

	/// <summary>
	/// InSituTestRunner's base: the codes of an instruction's attributes. A report's Requirement: Y "Always", U "Optional",
	/// i "WhenFailed" (AS2Sender's Ignore and AS2Receiver's OnErrorOnly: no report when the step succeeded); an upload's
	/// Format: q "Transport", c "Payload" (AS2Sender's ThisPayload: the payload file itself is uploaded).
	/// </summary>
	internal class InstructionBase
	{
		public const int Y = 1;
		public const int U = 2;
		public const int i = 3;
		public const int q = 1;
		public const int c = 2;
		public const int Ignore = i;
		public const int OnErrorOnly = i;
		public const int ThisPayload = c;
	}

	/// <summary>A Report instruction: its Requirement Y (Kind, Mode) and its ResponseID fil, the name of the report file (Name, FileSuffix).</summary>
	internal class ReportInstruction
	{
		internal int Y;
		internal string fil = "";

		public int Kind { get { return Y; } }
		public int Mode { get { return Y; } }
		public string Name { get { return fil; } }
		public string FileSuffix { get { return fil; } }
	}

	/// <summary>An Upload instruction: a report with its Format Y (Kind) and the MultipartIndex i of the payload part (PayloadIndex, from 1).</summary>
	internal sealed class UploadInstruction : ReportInstruction
	{
		internal new int Y;
		internal int i;

		public new int Kind { get { return Y; } }
		public int PayloadIndex { get { return i; } }
	}

	/// <summary>The Send instructions: the status Report Y (StatusReport), the payload uploads fim (Uploads) and the transport upload fin (MdnReport).</summary>
	internal sealed class SendInstructions
	{
		internal ReportInstruction Y;
		internal ObjectList3 fim = new ObjectList3();
		internal UploadInstruction fin;

		public ReportInstruction StatusReport { get { return Y; } }
		public ObjectList3 Uploads { get { return fim; } }
		public UploadInstruction MdnReport { get { return fin; } }
	}

	/// <summary>
	/// The Receive instructions: the status Report Y (StatusReport), the payload uploads fio (Uploads), the transport upload
	/// fip (MdnUpload, HeaderUpload), the Verify reports of encryption i (DecryptionReport), signature U (SignatureReport)
	/// and compression q (DecompressionReport), the Content-Disposition checks fiq (FileNameReports), and ErrorReport, a
	/// report AS2Sender writes with the error text when one is given (the parser sets none).
	/// </summary>
	internal sealed class ReceiveInstructions
	{
		internal ReportInstruction Y;
		internal ObjectList3 fio = new ObjectList3();
		internal UploadInstruction fip;
		internal ReportInstruction i;
		internal ReportInstruction U;
		internal ReportInstruction q;
		internal ObjectList3 fiq = new ObjectList3();
		internal ReportInstruction ErrorReport;

		public ReportInstruction StatusReport { get { return Y; } }
		public ObjectList3 Uploads { get { return fio; } }
		public UploadInstruction MdnUpload { get { return fip; } }
		public UploadInstruction HeaderUpload { get { return fip; } }
		public ReportInstruction DecryptionReport { get { return i; } }
		public ReportInstruction SignatureReport { get { return U; } }
		public ReportInstruction DecompressionReport { get { return q; } }
		public ObjectList3 FileNameReports { get { return fiq; } }
	}

	/// <summary>
	/// An InSitu test request: its file name Y, protocol P (AS2 or AS1), payload file names G (PayloadFiles, and the names
	/// AS2Receiver expects: ExpectedFileNames) and content types C, originator i and recipient U (fjc/fjd: this participant is
	/// the one), TLS fir, SMTP To H, URL V, compression fis, signing fit (hash E, certificate W: SignerCertificateFile),
	/// encryption fiu (cipher m, certificate N), MDN fiv (signed fiw with certificate x: CertificateFile, sync fix, async over
	/// HTTPS fiy), AS2-From q and AS2-To c, the Send instructions of the payload O (SendInstructions) and of the MDN X, the
	/// Receive instructions of the MDN fja (ReceiveInstructions) and of the payload fiz (Instructions), and the EvaluateTest
	/// report fjb (FinalReport).
	/// </summary>
	internal sealed class InSituRequest
	{
		internal string Y = "";
		internal string P = "";
		internal ObjectList3 G = new ObjectList3();
		internal ObjectList3 C = new ObjectList3();
		internal string i = "";
		internal string U = "";
		internal bool fjc;
		internal bool fjd;
		internal bool fir;
		internal string H = "";
		internal bool fis;
		internal bool fit;
		internal bool fiu;
		internal string V = "";
		internal string m = "";
		internal string N = "";
		internal string E = "";
		internal string W = "";
		internal bool fiv;
		internal bool fiw;
		internal string x = "";
		internal bool fix;
		internal bool fiy;
		internal string q = "";
		internal string c = "";
		internal SendInstructions O;
		internal SendInstructions X;
		internal ReceiveInstructions fja;
		internal ReceiveInstructions fiz;
		internal ReportInstruction fjb;

		public ObjectList3 PayloadFiles { get { return G; } }
		public ObjectList3 ExpectedFileNames { get { return G; } }
		public string CertificateFile { get { return x; } }
		public string SignerCertificateFile { get { return W; } }
		public SendInstructions SendInstructions { get { return O; } }
		public ReceiveInstructions ReceiveInstructions { get { return fja; } }
		public ReceiveInstructions Instructions { get { return fiz; } }
		public ReportInstruction FinalReport { get { return fjb; } }
		// AS2Receiver matches a received message's AS2-From with PartnerId and its AS2-To with LocalId (a sent one the other way)
		public string PartnerId { get { return q; } }
		public string LocalId { get { return c; } }
	}
}
