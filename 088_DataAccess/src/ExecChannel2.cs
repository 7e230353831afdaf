/*
 * Runs one remote command over a "session" channel in exec mode and passes status, messages,
 * errors and stdout/stderr bytes to an ExecOutputSink when the owner is one. WriteText opens the
 * channel, sends the command, stdin and an optional stdin file, and, when Timeout is positive,
 * blocks in WaitForExit until the channel closes. With Timeout zero the call returns after
 * sending, and a later "CloseStdIn" request does the waiting. WriteText and WaitForExit both hold
 * syncRoot.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DataAccess {

	internal sealed class ExecChannel2 : TerminalChannel {
		private ExecOutputSink sink;

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public ExecChannel2(object owner, object context) : base(owner, context) {
			// Any other owner leaves sink null, so every callback below does nothing.
			if (owner is ExecOutputSink) {
				this.sink = (ExecOutputSink) owner;
			}
			EnableExecMode(true);
			EnableConnectionOption(true);
			DisconnectOnChannelClose = false;
			UseTerminal = false;
		}

		public override void Reset() {
			base.Reset();
			// Set again after base.Reset so a reset exec channel still keeps the connection when
			// the channel closes.
			DisconnectOnChannelClose = false;
		}

		public override void AttachSink(object owner) {
			if (owner is ExecOutputSink) {
				this.sink = (ExecOutputSink) owner;
			}
			base.AttachSink(owner);
		}

		public override void Release() {
			sink = null;
			base.Release();
		}

		protected internal override string HandleRequest(SettingRequest request) {
			if (request.Matches("CommandHasExited")) {
				// Reports the closed flag as text, "True" or "False".
				return ChannelClosed + "";
			}
			else if (request.Matches("CloseStdIn")) {
				try {
					WaitForExit();
				}
				finally {
					SyncState();
				}
			}
			else {
				return base.HandleRequest(request);
			}
			return "";
		}

		public override void WriteText(string command) {
			lock (syncRoot) {
				// Connects just for this call and disconnects in finally; with Timeout zero the
				// link stays up because the command may still be running.
				bool tempConnect = !IsConnected() && Timeout > 0;
				// A null or empty command does nothing, not even FinishCall.
				if (command != null && command.Length > 0) {
					try {
						ResetChannel();
						// For example, "ls" gets the end-of-line string appended; an ordinal
						// compare avoids culture rules.
						if (!command.EndsWith(GetCommandEol(), StringComparison.Ordinal)) {
							command += GetCommandEol();
						}

						PendingText = command;
						if (!IsConnected()) {
							SetConnected(true);
						}
						while (!IsConnected()) {
							DoEvents();
						}
						if (Timeout == 0) {
							SyncState();
						}
						Channel = OpenChannel("session");
						if (UseTerminal) {
							RequestPty(Channel, TerminalType, TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil2.xh(TerminalModes));
						}
						SendChannelRequest(Channel, "exec", PendingText);
						SendStdIn();
						if (!StringUtil2.TQ(PendingStdInFile)) {
							SendStdInFile(PendingStdInFile);
						}
						Channel.Complete();
						if (Timeout > 0) {
							WaitForExit();
						}
					}
					catch (Exception ex) {
						string message = "Error executing command: " + EdiException.J(ex);
						// Error code 301 keeps its own text without the prefix.
						if (ex is EdiException && ((EdiException) ex).GetCode() == 301) {
							message = EdiException.J(ex);
						}
						RaiseError(new EdiException(ex, 1033, message));
						return;
					}
					finally {
						// Runs even after the return in catch, so a temporary connection is always
						// dropped.
						if (tempConnect) {
							SetConnected(false);
						}
						if (Timeout > 0) {
							SyncState();
						}
						FinishCall();
					}
				}
			}
		}

		private void WaitForExit() {
			lock (syncRoot) {
				while (!ChannelClosed) {
					DoEvents();
					if (ChannelClosed) {
						break;
					}
					// The closed flag is checked first, so a disconnect after a clean close is not
					// an error.
					if (!IsConnected()) {
						Channel = null;
						string message = "Command execution failed: server disconnected before the process exited.";
						throw new EdiException(1001, message);
					}
				}
				try {
					if (Channel != null) {
						Channel.Close();
					}
				}
				catch (EdiException ex) {
					// Close failures go to OnError instead of propagating, and Channel is cleared
					// either way.
					OnError(ex.GetCode(), ex.GetText());
				}
				finally {
					Channel = null;
				}
			}
		}

		/// <summary>
		/// Each callback is forwarded only while a sink is attached.
		/// </summary>
		public override void OnStatus(int code, string text) {
			if (sink != null) {
				sink.OnStatus(code, text);
			}
		}

		public override void OnMessage(int code, string text) {
			if (sink != null) {
				sink.OnMessage(code, text);
			}
		}

		public override void OnError(int code, string text) {
			if (sink != null) {
				sink.OnError(code, text);
			}
		}

		public override void WriteErrorBytes(byte[] data) {
			if (sink != null) {
				sink.OnErrorData(data);
			}
		}

		public override void WriteOutputBytes(byte[] data) {
			if (sink != null) {
				sink.OnOutputData(data);
			}
		}
	}
}
