/*
 * Two adapters on top of EbmsEdiComponent, one for the client side and one for the server side,
 * each holding its own settings and passing component events to an owner listener. Both read and
 * write settings through ConfigureProperty, keep recognized names in fields and pass any other
 * name to the base class. On the client, setting ResponseFile opens the file, takes its header
 * block unless headers were already given, gives the stream to the base as payload and then reads,
 * parses and checks the response. The server adapter also empties the pull message id and
 * timestamp whenever the receive state is cleared.
 */
using System;
using System.IO;
using System.Data;
namespace DataAccess {
	internal sealed class As4ClientAdapter : EbmsEdiComponent {
		private IAs4ClientListener listener;
		private string postToFile;
		private string messageHeaders;
		private string responseFile;
		private string responseHeaders;
		private bool includeHeaders = true;

		/// <summary>
		/// The listener is set only when the owner implements IAs4ClientListener; otherwise it
		/// stays null and every forwarding override below skips the listener.
		/// </summary>
		public As4ClientAdapter(object owner, object context) : base("AS4Client", owner, context) {
			if (owner is IAs4ClientListener) {
				listener = (IAs4ClientListener)owner;
			}
		}

		protected internal override TextPair CreateReceiptData(XmlTextParser parser, EdiDocumentNode node, int start, int end) {
			// The base result is stored in ReceiptBody as well as returned, so later code can read
			// it without rebuilding it.
			ReceiptBody = base.CreateReceiptData(parser, node, start, end);
			return ReceiptBody;
		}

		/// <summary>
		/// The order matters: the message must be read before it is parsed, and receive errors are
		/// raised only after parsing, for the pull message id.
		/// </summary>
		private void ProcessResponse() {
			ReadMessage();
			ParseMessage();
			ThrowReceiveErrors(GetPullMessageId());
		}

		/// <summary>
		/// A get returns the value as text; a set stores it and falls through to return an empty
		/// string; any unmatched name goes to the base class.
		/// </summary>
		protected internal override string ConfigureProperty(SettingRequest request) {
			if (request.Matches("AuthScheme")) {
				if (request.IsGet()) {
					return string.Concat(GetAuthScheme());
				}
				SetAuthScheme(request.GetInt());
			} else if (request.Matches("User")) {
				if (request.IsGet()) {
					return GetUser() ?? "";
				}
				SetUser(request.GetString());
			} else if (request.Matches("Password")) {
				if (request.IsGet()) {
					return GetPassword() ?? "";
				}
				SetPassword(request.GetString());
			} else if (request.Matches("PostToFile")) {
				if (request.IsGet()) {
					return postToFile;
				}
				postToFile = request.GetString();
			} else if (request.Matches("IncludeHeaders")) {
				if (request.IsGet()) {
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = request.GetBool();
			} else if (request.Matches("MessageHeaders") && request.IsGet()) {
				return messageHeaders;
			} else if (request.Matches("ResponseHeaders")) {
				if (request.IsGet()) {
					return responseHeaders;
				}
				responseHeaders = request.GetString();
			} else if (request.Matches("ResponseFile")) {
				if (request.IsGet()) {
					return responseFile;
				}
				// Declared outside the try so the finally block can close the stream even when
				// opening or processing fails.
				DataStream stream = null;
				responseFile = request.GetString();
				try {
					stream = new FileReadStream2(responseFile);
					// Headers are read from the file only when none were set beforehand; otherwise
					// the stream is handed over from its start.
					if (StringUtil2.IsNullOrEmpty(responseHeaders)) {
						responseHeaders = "";
						// Reads lines until an empty line or the end of the stream, rejoining each
						// with CRLF; lines "A: 1", "B: 2", "" give "A: 1\r\nB: 2\r\n", and the
						// stream is left just past the blank line.
						do {
							string line = EbmsEdiComponent.ReadLine(stream);
							if (line.Length <= 0) {
								break;
							}
							responseHeaders += line;
							responseHeaders += "\r\n";
						} while (stream.Available() > 0);
					}
					SetEdiData(responseHeaders);
					PayloadStream = stream;
					// Processing runs here because the finally block closes the payload stream as
					// soon as this block ends.
					ProcessResponse();
				} catch (Exception ex) {
					// Any failure while opening, reading or processing reaches the caller as an
					// EdiException wrapping the original.
					throw new EdiException(ex);
				} finally {
					if (stream != null) {
						try {
							// An IOException on close is ignored so it cannot replace an exception
							// already thrown or fail a run that succeeded.
							stream.Close();
						} catch (IOException) {
						}
					}
				}
			} else {
				return base.ConfigureProperty(request);
			}
			return "";
		}

		protected internal override void ClearReceiveState() {
			base.ClearReceiveState();
		}

		protected internal override void ResetState() {
			base.ResetState();
		}

		public override void WriteLog(string name, string text) {
			// The base log runs first, then the listener receives the same name and text.
			base.WriteLog(name, text);
			if (listener != null) {
				listener.OnLog(name, text);
			}
		}

		public override void OnSigningCertificateNeeded(string a, string b, string c, string d) {
			// The listener is told before the base handler runs.
			if (listener != null) {
				listener.OnSigningCertificateNeeded(a, b, c, d);
			}
			base.OnSigningCertificateNeeded(a, b, c, d);
		}

		public override void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data) {
			if (listener != null) {
				listener.OnEncryptionCertificateNeeded(a, b, c, data);
			}
			base.OnEncryptionCertificateNeeded(a, b, c, data);
		}

		/// <summary>
		/// Forwarding only: the base handler is not called, so with no listener the event has no
		/// effect here.
		/// </summary>
		public override void OnErrorRaised(int code, string message) {
			if (listener != null) {
				listener.OnError(code, message);
			}
		}

		public override void OnWarningRaised(int code, string message) {
			if (listener != null) {
				listener.OnWarning(code, message);
			}
		}

		public override void OnStepCompleted(int step) {
			if (listener != null) {
				listener.OnStepCompleted(step);
			}
		}

		public override void OnProgressReported(int progress, string message) {
			if (listener != null) {
				listener.OnProgress(progress, message);
			}
		}

		public override void OnInfoRaised(string name, string message) {
			if (listener != null) {
				listener.OnInfo(name, message);
			}
		}

		public override void OnMessageSent(string a, string b, string c, string d, string e, bool flag) {
			if (listener != null) {
				listener.OnMessageSent(a, b, c, d, e, flag);
			}
		}

		public override void OnCodeReceived(int code) {
			if (listener != null) {
				listener.OnCodeReceived(code);
			}
		}

		public override void OnChunkReceived(int direction, long total, int count, byte[] data) {
			if (listener != null) {
				listener.OnChunkReceived(direction, total, count, data);
			}
		}

		public override void OnTokenEvent(string name, string[] values, string text, bool[] flags) {
			if (listener != null) {
				listener.OnTokenEvent(name, values, text, flags);
			}
		}
	}

	internal sealed class As4ServerAdapter : EbmsEdiComponent {
		private bool responseToString;
		private bool updateOriginalSoapMessage;
		private IAs4ServerListener listener;
		private bool usePrintWriter = true;
		private string responseToFile = "";
		private string responseHeaders = "";
		private string responseBody = "";
		private string requestFile = "";

		/// <summary>
		/// As on the client, the listener is set only if the owner implements IAs4ServerListener.
		/// </summary>
		public As4ServerAdapter(object owner, object context) : base("AS4Server", owner, context) {
			if (owner is IAs4ServerListener) {
				listener = (IAs4ServerListener)owner;
			}
		}

		protected internal override string ConfigureProperty(SettingRequest request) {
			if (request.Matches("UsePrintWriter")) {
				if (request.IsGet()) {
					return usePrintWriter.ToString();
				}
				usePrintWriter = request.GetBool();
			} else if (request.Matches("responseToFile")) {
				if (request.IsGet()) {
					return responseToFile ?? "";
				}
				responseToFile = request.GetString();
			} else if (request.Matches("responseToString")) {
				if (request.IsGet()) {
					return responseToString.ToString();
				}
				responseToString = request.GetBool();
				// Enabling responseToString also calls SetContentTransferEncoding(2); disabling it
				// leaves that setting as it was.
				if (responseToString) {
					SetContentTransferEncoding(2);
				}
			} else if (request.Matches("responseHeaders")) {
				if (request.IsGet()) {
					return responseHeaders ?? "";
				}
				responseHeaders = request.GetString();
			} else if (request.Matches("responseBody")) {
				if (request.IsGet()) {
					return responseBody ?? "";
				}
				responseBody = request.GetString();
			} else if (request.Matches("RequestFile")) {
				if (request.IsGet()) {
					return requestFile ?? "";
				}
				requestFile = request.GetString();
			} else if (request.Matches("updateOriginalSoapMessage")) {
				if (request.IsGet()) {
					return updateOriginalSoapMessage.ToString();
				}
				updateOriginalSoapMessage = request.GetBool();
			} else {
				return base.ConfigureProperty(request);
			}
			return "";
		}

		protected internal override void ClearReceiveState() {
			base.ClearReceiveState();
			// Besides the base reset, the pull message id and timestamp are set to empty strings.
			PullMessageId = "";
			PullMessageTimestamp = "";
		}

		public override void WriteLog(string name, string text) {
			base.WriteLog(name, text);
			if (listener != null) {
				listener.OnLog(name, text);
			}
		}

		public override void OnSigningCertificateNeeded(string a, string b, string c, string d) {
			if (listener != null) {
				listener.OnSigningCertificateNeeded(a, b, c, d);
			}
			base.OnSigningCertificateNeeded(a, b, c, d);
		}

		public override void OnEncryptionCertificateNeeded(string a, string b, string c, byte[] data) {
			if (listener != null) {
				listener.OnEncryptionCertificateNeeded(a, b, c, data);
			}
			base.OnEncryptionCertificateNeeded(a, b, c, data);
		}

		public override void OnProgressReported(int progress, string message) {
			if (listener != null) {
				listener.OnProgress(progress, message);
			}
		}

		public override void OnTokenEvent(string name, string[] values, string text, bool[] flags) {
			if (listener != null) {
				listener.OnTokenEvent(name, values, text, flags);
			}
		}

		public void SetPullAction(string value) {
			// The pull action text is passed straight to SetEdiData.
			SetEdiData(value);
		}
	}
}
