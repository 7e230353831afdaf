/*
 * Parses an XML in-situ test request from the inbox directory into an InSituRequest, then
 * configures an As2Sender from it and sends. The setters fill the directory and participant fields
 * first. LoadTestCase parses a file and keeps the result in currentTest, which RunTest and the
 * sender/recipient getters read; MoveFileToArchive then moves that file to the archive. All parse
 * helpers share one xmlParser whose selection each ValidatePath call moves, so every helper
 * re-selects its own path before reading. Progress and errors are appended to DebugLog, and the
 * returned error strings embed it.
 */
using System;
using System.IO;

namespace DataAccess
{
	///<summary>Summary description for InSitu.</summary>
	internal sealed class InSituTestRunner : InstructionBase
	{
		/// <summary>
		/// Null until LoadTestCase succeeds; a failed load keeps the earlier value because the
		/// assignment never runs.
		/// </summary>
		private InSituRequest currentTest = null;
        
		public void SetParticipantId(string participantId) {
			ParticipantId = participantId;
		}

		/// <summary>
		/// The trailing backslash lets callers build paths by plain concatenation, e.g. "C:\in"
		/// becomes "C:\in\"; a value already ending in "\" is kept as is, and a null argument
		/// throws.
		/// </summary>
		public void SetConfigDirectory(string directory) {
			if (!directory.EndsWith("\\", StringComparison.Ordinal)) {
				directory += "\\";
			}
			ConfigDirectory = directory;
		}

		/// <summary>
		/// LoadTestCase and MoveFileToArchive join this directory directly with file names, and
		/// RunTest resolves certificate files against it.
		/// </summary>
		public void SetInboxDirectory(string directory) {
			if (!directory.EndsWith("\\", StringComparison.Ordinal)) {
				directory += "\\";
			}
			InboxDirectory = directory;
		}

		public string GetInboxDirectory() {
			return InboxDirectory;
		}

		/// <summary>
		/// RunTest joins this directory with each payload file name and checks the result with
		/// EnsureWithinDirectory.
		/// </summary>
		public void SetPayloadDirectory(string directory) {
			if (!directory.EndsWith("\\", StringComparison.Ordinal)) {
				directory += "\\";
			}
			PayloadDirectory = directory;
		}

		public string GetPayloadDirectory() {
			return PayloadDirectory;
		}

		/// <summary>
		/// The value gets the same trailing backslash as the directory setters.
		/// </summary>
		public void SetAs2Recipient(string value) {
			if (!value.EndsWith("\\", StringComparison.Ordinal)) {
				value += "\\";
			}
			As2Recipient = value;
		}

		public string GetAs2Recipient() {
			return As2Recipient;
		}

		/// <summary>
		/// Target of MoveFileToArchive, with the same trailing-backslash rule.
		/// </summary>
		public void SetArchiveDirectory(string directory) {
			if (!directory.EndsWith("\\", StringComparison.Ordinal)) {
				directory += "\\";
			}
			ArchiveDirectory = directory;
		}

		public string GetArchiveDirectory() {
			return ArchiveDirectory;
		}

		/// <summary>
		/// The value also gets a trailing backslash; RunTest passes it to sender.SetLoggerPath.
		/// </summary>
		public void SetSmtpRecipient(string value) {
			if (!value.EndsWith("\\", StringComparison.Ordinal)) {
				value += "\\";
			}
			SmtpRecipient = value;
		}
        
		/// <summary>
		/// Returns null when the element's ParticipantID differs from ParticipantId, or on any
		/// exception; a missing attribute reads as "" and so matches only an empty ParticipantId.
		/// </summary>
		public ReportInstruction ParseReportInstruction(string path) {
			try {
				ReportInstruction instruction = new ReportInstruction();
				xmlParser.ValidatePath(path);

				if (!GetAttributeValue(path, "ParticipantID").Equals(ParticipantId)) {
					return null;
				}

				string requirement = GetAttributeValue(path, "Requirement");
				string responseId = GetAttributeValue(path, "ResponseID");

				// Always, Optional and WhenFailed map to InstructionBase.Y, U and i; any other
				// value leaves instruction.Y at its default.
				if (requirement.Equals("Always")) {
					instruction.Y = InstructionBase.Y;
				} else if (requirement.Equals("Optional")) {
					instruction.Y = InstructionBase.U;
				} else if (requirement.Equals("WhenFailed")) {
					instruction.Y = InstructionBase.i;
				}

				instruction.fil = responseId;
				return instruction;
			}
			catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Builds on ParseReportInstruction, so a participant mismatch also gives null here; Format
		/// Transport or Payload then sets upload.Y to InstructionBase.q or c, the two values the
		/// send and receive parsers sort uploads by.
		/// </summary>
		public UploadInstruction ParseUploadInstruction(string path) {
			try {
				ReportInstruction report = ParseReportInstruction(path);
				if (report == null) return null;
				UploadInstruction upload = new UploadInstruction();
				((ReportInstruction)upload).Y = report.Y;
				upload.fil = report.fil;
				string format = GetAttributeValue(path, "Format");

				if (format.Equals("Transport")) {
					upload.Y = InstructionBase.q;
				} else if (format.Equals("Payload")) {
					upload.Y = InstructionBase.c;
				}

				// When MultipartIndex is missing, GetAttributeValue yields "", Convert.ToInt32("")
				// throws FormatException, and the empty catch leaves upload.i at its default.
				try {
					string appliesToPath = path + "/AppliesTo";
					upload.i = Convert.ToInt32(GetAttributeValue(appliesToPath, "MultipartIndex"));
				}
				catch {
				}
				return upload;
			} catch (Exception ex) {
				DebugLog = DebugLog + "[InSitu.cs] ParseUploadInstructions - Error: " + ex.Message + "\r\n";
				return null;
			}
		}

		//Parse Upload and Report instructions
		public SendInstructions ParseSendInstructions(string path) {
			// The check runs before the element is selected because GetAttributeValue selects the
			// path itself; a mismatch returns null rather than an empty SendInstructions.
			if (!GetAttributeValue(path, "ParticipantID").Equals(ParticipantId)) {
				return null;
			}

			SendInstructions instructions = new SendInstructions();
			xmlParser.ValidatePath(path);

			// count is read once in the initializer, so the ValidatePath calls and nested parses
			// inside the loop, which move the selection, don't change the bound; children are
			// addressed by 1-based position as path/[1], path/[2] and so on.
			for (int count = xmlParser.GetSelectedNodes().Count, index = 1; index <= count; index++) {
				string childPath = path + "/[" + index + "]";
				xmlParser.ValidatePath(childPath);
				string name = xmlParser.GetDomName();

				// A later Report child replaces an earlier one.
				if (name.Equals("Report")) {
					instructions.Y = ParseReportInstruction(childPath);
				} else if (name.Equals("Upload")) {
					UploadInstruction upload = ParseUploadInstruction(childPath);

					// Payload-format uploads accumulate in fim, a Transport-format upload replaces
					// fin, and null results are dropped.
					if (upload != null) {
						if (upload.Y == InstructionBase.c) {
							instructions.fim.Add(upload);
						} else if (upload.Y == InstructionBase.q) {
							instructions.fin = upload;
						}
					}
				}
			}

			return instructions;
		}

		//Parse Receive instructions
		public ReceiveInstructions ParseReceiveInstructions(string path) {
			// Same participant check and child walk as ParseSendInstructions, storing into fio and
			// fip.
			if (!GetAttributeValue(path, "ParticipantID").Equals(ParticipantId)) {
				return null;
			}

			ReceiveInstructions instructions = new ReceiveInstructions();
			xmlParser.ValidatePath(path);

			for (int count = xmlParser.GetSelectedNodes().Count, index = 1; index <= count; index++) {
				string childPath = path + "/[" + index + "]";
				xmlParser.ValidatePath(childPath);
				string name = xmlParser.GetDomName();

				if (name.Equals("Report")) {
					instructions.Y = ParseReportInstruction(childPath);
				} else if (name.Equals("Upload")) {
					UploadInstruction upload = ParseUploadInstruction(childPath);

					if (upload != null) {
						if (upload.Y == InstructionBase.c) {
							instructions.fio.Add(upload);
						} else if (upload.Y == InstructionBase.q) {
							instructions.fip = upload;
						}
					}
				}
			}

			// Second pass over the same children for Verify elements; an exception here is logged
			// and the instructions gathered so far are still returned.
			try {
				xmlParser.ValidatePath(path);

				for (int verifyCount = xmlParser.GetSelectedNodes().Count, verifyIndex = 1; verifyIndex <= verifyCount; verifyIndex++) {
					string verifyPath = path + "/[" + verifyIndex + "]";
					xmlParser.ValidatePath(verifyPath);

					if (xmlParser.GetDomName().Equals("Verify")) {
						string aspect = GetAttributeValue(verifyPath, "VerificationAspect");

						// Encryption, Signature and Compression each overwrite one field, while
						// every Content-Disposition check is appended to fiq.
						if (aspect.Equals("Encryption")) {
							instructions.i = ParseReportInstruction(verifyPath);
						} else if (aspect.Equals("Signature")) {
							instructions.U = ParseReportInstruction(verifyPath);
						} else if (aspect.Equals("Compression")) {
							instructions.q = ParseReportInstruction(verifyPath);
						} else if (aspect.Equals("Content-Disposition")) {
							ReportInstruction dispositionCheck = ParseReportInstruction(verifyPath);
							instructions.fiq.Add(dispositionCheck);
						}
					}
				}
			} catch (Exception ex) {
				DebugLog = DebugLog + "[InSitu.cs] ParseReceiveInstructions - Error: " + ex.Message + "\r\n";
			}

			return instructions;
		}

		/// <summary>
		/// Any failure is logged with the path and attribute name and turned into "", so callers
		/// can't tell a missing element from a missing or empty attribute.
		/// </summary>
		private string GetAttributeValue(string path, string attributeName) {
			try {
				xmlParser.ValidatePath(path);
				return FindAttributeValue(attributeName);
			} catch (Exception ex) {
				DebugLog = DebugLog + "[InSitu.cs] GetAttrValue(" + path + ", " + attributeName + ") - Error: " + ex.Message + "\r\n";
				return "";
			}
		}

		//Helper method for getting xml attribute value
		private string FindAttributeValue(string attributeName) {
			// Scans the currently selected node and returns f() of the first attribute whose C()
			// equals attributeName exactly; no match gives "".
			foreach (HtmlAttribute attribute in xmlParser.GetAttributes()) {
				if (attribute.C().Equals(attributeName)) {
					return attribute.f();
				}
			}
			return "";
		}

		/// <summary>
		/// Returns filePath unchanged when its full path lies under baseDirectory, and throws
		/// otherwise; an empty baseDirectory means the current directory, and a null or empty
		/// filePath skips the check.
		/// </summary>
		private static string EnsureWithinDirectory(string baseDirectory, string filePath) {
			if (string.IsNullOrEmpty(filePath)) {
				return filePath;
			}
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
			// The added separator makes the prefix test match whole directory names: base "C:\pay"
			// becomes "C:\pay\", so "C:\payload2\a.txt" is rejected while "C:\pay\a.txt" passes,
			// as does nothing that resolves above the base through "..".
			if (!basePath.EndsWith("\\", StringComparison.Ordinal) && !basePath.EndsWith("/", StringComparison.Ordinal)
				&& !basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)) {
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(filePath);
			if (!fullPath.StartsWith(basePath, StringComparison.Ordinal)) {
				throw new Exception("File is outside of its directory: " + filePath);
			}
			return filePath;
		}

		/// <summary>
		/// Case-insensitive: "True" and "1" give true; "", "yes" and anything else give false, so
		/// an absent attribute counts as false.
		/// </summary>
		private bool ParseBool(string value) {
			value = value.ToLower();
			return (value.Equals("true") || value.Equals("1"));
		}

		//Main method for parsing InSitu test
		public InSituRequest ParseTestCase(string fileName) {
			// Exceptions thrown here outside the MDN blocks propagate to LoadTestCase, so the
			// protocol, role, algorithm and directory checks abort the whole parse.
			DebugLog = DebugLog + "[InSitu.cs] Parse XML requested. Filename: " + fileName + "\r\n";

			InSituRequest test = new InSituRequest();
			test.fjb = null;

			// Ends any earlier parse and enables DOM building before loading fileName, so every
			// later path lookup works on this file.
			xmlParser.Finish();
			xmlParser.SetBuildDom(true);
			xmlParser.ParseFile(fileName);

			xmlParser.ValidatePath(DescriptionPath + "/TargetParticipant");

			xmlParser.GetDomText();

			// Only AS2 and AS1 pass, which is why the header branch further down always takes one
			// of its two arms.
			test.P = GetAttributeValue(DescriptionPath + "/Reason", "Protocol");
            
			if (!test.P.Equals("AS2") && !test.P.Equals("AS1")) {
				throw new Exception("Wrong protocol.");
			}
			// A Multipart-Related payload adds one entry per PayloadPart child, otherwise the
			// Payload element gives one; G and C are filled in step, so index n of each describes
			// the same part, as RunTest expects.
			if (GetAttributeValue(TransmissionPath + "/Payload", "Type").Equals("Multipart-Related")) {
				xmlParser.ValidatePath(TransmissionPath + "/Payload");

				for (int count = xmlParser.GetSelectedNodes().Count, index = 1; index <= count; index++) {
					xmlParser.ValidatePath(TransmissionPath + "/Payload/" + ("[" + index + "]"));

					if (xmlParser.GetDomName().Equals("PayloadPart")) {
						string partFileName = GetAttributeValue(TransmissionPath + "/Payload/" + ("[" + index + "]"), "Filename");
						test.G.Add((partFileName));
						// Type is lowercased behind "application/", e.g. "XML" gives
						// "application/xml" and "Binary" becomes "application/octet-stream"; a
						// missing Type leaves just "application/".
						string contentType = "application/" + GetAttributeValue(TransmissionPath + "/Payload/" + ("[" + index + "]"), "Type").ToLower();

						if (contentType.Equals("application/binary")) {
							contentType = "application/octet-stream";
						}

						test.C.Add(contentType);
					}
				}
			} else {
				test.G.Add((GetAttributeValue(TransmissionPath + "/Payload", "Filename")));
				string singleContentType = "application/" + GetAttributeValue(TransmissionPath + "/Payload", "Type").ToLower();

				if (singleContentType.Equals("application/binary")) {
					singleContentType = "application/octet-stream";
				}
				test.C.Add(singleContentType);
			}

		    // Prints the payload directory's file names; GetFiles throws when the directory
		    // doesn't exist, aborting the parse.
		    DirectoryInfo payloadDirectory = new DirectoryInfo(GetPayloadDirectory());
		    foreach (var file in payloadDirectory.GetFiles())
		    {
		        Console.WriteLine(file.Name);
		    }

			test.i = GetAttributeValue(TransmissionPath + "/Originator", "ParticipantID");
			test.U = GetAttributeValue(TransmissionPath + "/Recipient", "ParticipantID");
			test.fjd = false;
			test.fjc = false;

			// ParticipantId can match the originator (fjc), the recipient (fjd) or both; matching
			// neither rejects the test.
			if (test.i.Equals(ParticipantId)) {
				test.fjc = true;
			}

			if (test.U.Equals(ParticipantId)) {
				test.fjd = true;
			}

			DebugLog = DebugLog + "[InSitu.cs] Sender: " + test.i + "; Receiver: " + test.U + "\r\n";

			if (!test.fjc && !test.fjd) {
				throw new Exception("Target system is not the originator or recipient.");
			}

			// Absent settings read as false through ParseBool; V keeps the HTTP URL and H the SMTP
			// To address.
			test.fir = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/Transport/HTTP", "TLS"));
			test.H = GetAttributeValue(TransmissionPath + "/Settings/Transport/SMTP", "To");
			test.fis = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity", "Compression"));
			test.fit = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity", "Signed"));
			test.fiu = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity", "Encrypted"));
			test.V = GetAttributeValue(TransmissionPath + "/Settings/Transport/HTTP", "URL");

			DebugLog = DebugLog + "[InSitu.cs] Security: SSL: " + test.fir.ToString() + " Compression: " + test.fis.ToString() + "Sign: " + test.fit.ToString() + " Encrypt: " + test.fiu.ToString() + "\r\n";

			// Only 3DES and SHA-1 are accepted, and certificate names are read only when the
			// matching flag is on; RunTest resolves N against InboxDirectory.
			if (test.fiu) {
				test.m = GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/SymmetricAlgorithm", "Name");

				if (!test.m.Equals("3DES")) {
					throw new Exception("Unsupported symmetric algorithm.");
				}
				test.N = GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/EncryptionCertificate", "Filename");
			}

			if (test.fit) {
				test.E = GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/HashAlgorithm", "Name");

				if (!test.E.Equals("SHA-1")) {
					throw new Exception("Unsupported hashing algorithm.");
				}
				test.W = GetAttributeValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/SigningCertificate", "Filename");
			}

			// MDN presence is decided by whether selecting the MDN element throws: success sets
			// fiv with Signed (fiw), its certificate x and Sync (fix); an exception leaves fiv
			// false.
			try {
				xmlParser.ValidatePath(TransmissionPath + "/Settings/MDN");
				test.fiw = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/MDN", "Signed"));

				if (test.fiw) {
					test.x = GetAttributeValue(TransmissionPath + "/Settings/MDN/SigningCertificate", "Filename");
				}
				test.fix = ParseBool(GetAttributeValue(TransmissionPath + "/Settings/MDN", "Sync"));
				test.fiv = true;
			}
			catch (Exception) {
				test.fiv = false;
			}

			if (test.fiv && !test.fix) {
				try {
					string deliveryOption = GetAttributeValue(TransmissionPath + "/Settings/MDN", "Receipt-Delivery-Option");

					if (deliveryOption.Equals("")) {
						DebugLog += "[InSitu.cs] Error: No Receipt-Delivery-Option for async MDN.\r\n";
						test.fiy = false;
					} else {
						DebugLog = DebugLog + "[InSitu.cs] ReceiptDeliveryOption in test case: " + deliveryOption + "\r\n";
						test.fiy = !(deliveryOption.ToUpper().IndexOf("HTTPS", StringComparison.Ordinal) == -1);
					}
				}
				catch (Exception) { }
			}

			// AS2 reads AS2-From/AS2-To and AS1 reads AS-From/AS-To, both into q and c, which the
			// getters and RunTest use as sender and recipient.
			if (test.P == "AS2") {
				test.q = GetAttributeValue(TransmissionPath + "/Settings/Headers", "AS2-From");
				test.c = GetAttributeValue(TransmissionPath + "/Settings/Headers", "AS2-To");
			} else if (test.P == "AS1") {
				test.q = GetAttributeValue(TransmissionPath + "/Settings/Headers", "AS-From");
				test.c = GetAttributeValue(TransmissionPath + "/Settings/Headers", "AS-To");
			}

			DebugLog = DebugLog + "[InSitu.cs] AS2From: " + test.q + "; AS2To: " + test.c + "\r\n";

			xmlParser.ValidatePath(InstructionsPath);

			// Only instructions addressed to ParticipantId count, and the role picks which: as
			// originator Send Payload (O) and Receive MDN (fja), as recipient Send MDN (X) and
			// Receive Payload (fiz); a later match overwrites an earlier one.
			for (int count = xmlParser.GetSelectedNodes().Count, index = 1; index <= count; index++) {
				string instructionPath = InstructionsPath + "/[" + index + "]";

				if (GetAttributeValue(instructionPath, "ParticipantID").Equals(ParticipantId)) {
					// Re-selected before reading the name because the nested parsers of earlier
					// iterations moved the selection.
					xmlParser.ValidatePath(instructionPath);
					string name = xmlParser.GetDomName();

					if (name.Equals("Send")) {
						if (test.fjc && GetAttributeValue(instructionPath, "DataType").Equals("Payload")) {
							test.O = ParseSendInstructions(instructionPath);
						}

						if (test.fjd && GetAttributeValue(instructionPath, "DataType").Equals("MDN")) {
							test.X = ParseSendInstructions(instructionPath);
						}
					}
					if (name.Equals("Receive")) {
						if (test.fjc && GetAttributeValue(instructionPath, "DataType").Equals("MDN")) {
							test.fja = ParseReceiveInstructions(instructionPath);
						}

						if (test.fjd && GetAttributeValue(instructionPath, "DataType").Equals("Payload")) {
							test.fiz = ParseReceiveInstructions(instructionPath);
						}
					}

					// fjb starts null and stays so when no EvaluateTest element is addressed to
					// this participant.
					if (name.Equals("EvaluateTest")) {
						test.fjb = ParseReportInstruction(instructionPath);
					}
				}
			}

			DebugLog += "[InSitu.cs] XML was successfully parsed.\r\n";
			return test;
		}

		/// <summary>
		/// Any parse failure is rethrown as a new exception carrying DebugLog with a tab before
		/// each line break; the original exception isn't attached. Y is set only after a successful
		/// parse, and MoveFileToArchive reads it back.
		/// </summary>
		public void LoadTestCase(string testCaseName)
		{
			try
			{
                String testCasePath = InboxDirectory + testCaseName;
				currentTest = ParseTestCase(testCasePath);
			}
			catch
			{
				throw new Exception("Could not parse test! DebugInfo: " + DebugLog.Replace("\r\n", "\t\r\n"));
			}
			currentTest.Y = testCaseName;
		}
		
		/// <summary>
		/// Returns "" rather than null when nothing has been loaded.
		/// </summary>
		public string GetTestCaseRecipient()
		{
			if (currentTest != null)
				return currentTest.c;
			return "";
		}

		public string GetTestCaseSender()
		{
			if (currentTest != null)
				return currentTest.q;
			return "";
		}

		/// <summary>
		/// A copy failure, such as an existing archive file of that name, returns its message at
		/// once and leaves the inbox file alone; a delete failure is appended after " | ". An empty
		/// result means both steps worked.
		/// </summary>
		public string MoveFileToArchive(InSituRequest test)
		{
			string testFileName = test.Y;
			String errors = "";

			try
			{
				File.Copy(InboxDirectory + testFileName, ArchiveDirectory + testFileName);
			}
			catch (Exception copyError)
			{
				errors += copyError.Message;
				return errors;
			}

			try
			{
				File.Delete(InboxDirectory + testFileName);
			}
			catch (Exception deleteError)
			{
				errors += " | " + deleteError.Message;
			}

			return errors;
		}
        
		/// <summary>
		/// Setup failures come back as " ERROR: " plus DebugLog and send failures with the sender's
		/// debug info, both as strings rather than exceptions; "OK" means Send returned.
		/// </summary>
		public string RunTest(As2Sender sender)
		{
			try
			{
				// The "self" profile from ConfigDirectory supplies the signing key and async MDN
				// URLs used below.
				ProfileManager profile = new ProfileManager(null, this);
				profile.SetDataDirectory(ConfigDirectory);
				profile.LoadPartner("self");

				if (currentTest == null)
					throw new Exception("No test case!");

			    MimeContent document = sender.GetOutgoingDocument();
                // The first payload file becomes the outgoing document with C[0] as its type and
                // the rest become attachments; an EnsureWithinDirectory exception ends the run in
                // the first catch.
                document.SetContentId(EnsureWithinDirectory(PayloadDirectory, PayloadDirectory + (string)currentTest.G[0]));
				document.SetContentType((string)currentTest.C[0]);

				if (currentTest.G.Count > 1)
				{
					for (int index = 1; index < currentTest.G.Count; index++)
					{
						MimeBodyPart attachment = new MimeBodyPart(EnsureWithinDirectory(PayloadDirectory, PayloadDirectory + (string)currentTest.G[index]));
						sender.GetAttachmentList().Add(attachment);
					}
				}

				sender.As2From = currentTest.q;
				sender.As2To = currentTest.c;
				sender.SetLoggerPath(SmtpRecipient);
                DebugLog = DebugLog + "[InSitu.cs] Performing test. AS2From: " + sender.As2From + "; AS2To = " + sender.As2To + "\r\n";

				if (profile.GetOrganization() == null)
                    throw new Exception("Could not load personal information.");
				// Receives V, read from the HTTP URL attribute of the test case.
				sender.ad((string)currentTest.V);

				if (currentTest.fir)
					sender.yV(true);
				if (currentTest.fis)
					sender.SetCompressionFormat(1);

				// Signing uses the profile's GetEncryptionKey result.
				if (currentTest.fit)
                    sender.SetSigningCert(profile.GetEncryptionKey());
                
				// Without encryption the algorithm is set to ""; with it the recipient list is
				// cleared so the certificate named by N in InboxDirectory is the only entry.
				if (!currentTest.fiu)
					sender.SetEncryptionAlgorithm("");
				else
				{
					sender.CryptoEngine.GetRecipients().Clear();
					sender.CryptoEngine.GetRecipients().Add(new CertificateHandle(EnsureWithinDirectory(InboxDirectory, Path.Combine(InboxDirectory, currentTest.N))));
				}

				// Notifications go to As2From; unsigned MDNs pass "" to
				// SetDispositionOptionsFromHash, signed ones use certificate x, and for async MDNs
				// fiy chooses the AsyncMDNSSLUrl setting over GetAsyncMdnUrl.
				if (currentTest.fiv)
				{
					sender.SetDispositionNotificationTo(sender.As2From);
					if (!currentTest.fiw)
						sender.SetDispositionOptionsFromHash("");
					else
						sender.SetReceiptSignerCert(new CertificateHandle(EnsureWithinDirectory(InboxDirectory, Path.Combine(InboxDirectory, currentTest.x))));

                    if (!currentTest.fix)
                    {
                        if (currentTest.fiy)
                        {
                            String secureUrl = profile.GetSetting("AsyncMDNSSLUrl");
                            sender.SetReceiptDeliveryOption(secureUrl);
                        }
                        else
                        {
                            sender.SetReceiptDeliveryOption(profile.GetAsyncMdnUrl());
                        }
                    }
				}

				DebugLog += "[InSitu.cs] Set all InSitu configuration.";
				sender.SetInSituTest(currentTest);
				sender.SetInSituInfo(this);
			}
			catch (Exception ex)
			{
				return " ERROR: " + ex.Message + "; \r\nDebug Info: " + DebugLog;
			}

			try
			{
				sender.Send();
				DebugLog += "[InSitu.cs] InSitu test was successful.";
				return "OK";
			}
			catch (Exception ex)
			{
				return "[InSitu.cs] ERROR in InSitu: " + sender.Qj("debuginfo") + " - " + ex.Message;
			}
		}
		/// <summary>
		/// Compared with ParticipantID attributes during parsing; the empty default matches
		/// elements lacking that attribute.
		/// </summary>
		public string ParticipantId = "";
		public string ConfigDirectory = "";
		public string InboxDirectory = "";
		public string PayloadDirectory = "";
		public string As2Recipient = "";
		public string ArchiveDirectory = "";
		public string SmtpRecipient = "";
		public string Protocol = "";
		public string SymmetricAlgorithm = "";
		public string HashAlgorithm = "";
		public string EncryptionCertificateFile = "";
		public string SigningCertificateFile = "";
        /// <summary>
        /// Shared by all parse methods; its current selection is the implicit state between
        /// ValidatePath and the reads after it.
        /// </summary>
        private XmlTextParser xmlParser = new XmlTextParser(null, new Object());
		/// <summary>
		/// Absolute roots that ParseTestCase extends with child paths such as /Payload.
		/// </summary>
		private static string DescriptionPath = "/InSituTestRequest/Description";
		private static string TransmissionPath = "/InSituTestRequest/Transmission";
		private static string InstructionsPath = "/InSituTestRequest/Instructions";
		/// <summary>
		/// Only appended to in this class, and embedded in the error strings of LoadTestCase and
		/// RunTest.
		/// </summary>
		public string DebugLog = "";

		public InSituTestRunner()
		{
		}
	}
}
