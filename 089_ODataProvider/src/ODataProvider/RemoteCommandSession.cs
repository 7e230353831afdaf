/*
 * Runs one command over a remote session and forwards its output and errors to an owner
 * implementing ICommandHandler. The handler is taken at construction or Bind and cleared by
 * Detach; callbacks do nothing while it is null. ExecuteCommand and WaitForExit lock the same
 * object, so a run and its wait cannot interleave with another. WaitForExit loops until gkn is
 * true and throws code 1001 if Lr() turns false first.
 */
using System;

namespace ODataProvider {
	internal sealed class RemoteCommandSession : CommandSessionBase {
		private ICommandHandler handler;
		public RemoteCommandSession(object owner, object settings) : base(owner, settings) {
			// An owner that is not an ICommandHandler leaves handler null, so every forwarding
			// callback below is skipped.
			if (owner is ICommandHandler) {
				handler = (ICommandHandler)owner;
			}
			((ConnectionBase)this).C(true);
			((ConnectionBase)this).N(true);
			gkr = false;
			a = false;
		}
		/// <summary>
		/// Resets the class fields to their default (initial) values. Use this method to stop using the class and ensure
		/// no values are retained.
		/// </summary>
		public override void ResetState() {
			base.ResetState();
			gkr = false;
		}
		public override void Bind(object owner) {
			if (owner is ICommandHandler) {
				handler = (ICommandHandler)owner;
			}
			base.Bind(owner);
		}
		public override void Detach() {
			handler = null;
			base.Detach();
		}
		protected internal override string ProcessRequest(ArgumentReader request) {
			if (request.pa("CommandHasExited")) {
				// gkn is a bool, so the reply is "True" or "False".
				return gkn.ToString() ?? "";
			}
			else if (request.pa("CloseStdIn")) {
				try {
					WaitForExit();
				}
				finally {
					// es() still runs if WaitForExit throws.
					es();
				}
			}
			else {
				return base.ProcessRequest(request);
			}
			return "";
		}
		/// <summary>
		/// Executes a command on the server.
		/// </summary>
		public override void ExecuteCommand(string command) {
			lock (((Buffers)this).s) {
				// Captured before the run, so the finally block calls qr(false) only when Lr() was
				// false on entry and i was positive.
				bool disconnectAfter = !Lr() && ((ConnectionBase)this).i > 0;
				// Null or empty commands return silently, though the lock is still taken.
				if (command != null) {
					if (command.Length > 0) {
						try {
							P();
							// Ordinal check appends the suffix once; a command already ending with
							// it is left unchanged.
							if (!command.EndsWith(this.y(), StringComparison.Ordinal)) {
								command += this.y();
							}
							gkk = command;
							if (!Lr()) {
								qr(true);
							}
							// There is no timeout; this spins on ha() until Lr() is true.
							while (!Lr()) {
								ha();
							}
							if (((ConnectionBase)this).i == 0) {
								es();
							}
							gkm = uv("session");
							if (a) {
								A(gkm, gki, w, R, r, StringHelper.WN(V));
							}
							this.y(gkm, "exec", gkk);
							this.X();
							if (!StringHelper.ia(gkl)) {
								S(gkl);
							}
							gkm.xC();
							if (((ConnectionBase)this).i > 0) {
								WaitForExit();
							}
						}
						catch (Exception ex) {
							string errorMessage = "Error executing command: " + ProtocolException.K(ex);
							// Code 301 keeps the inner message without the prefix; every failure
							// is still rewrapped with code 1033.
							if (ex is ProtocolException && ((ProtocolException)ex).m() == 301) {
								errorMessage = ProtocolException.K(ex);
							}
							qU(new ProtocolException(ex, 1033, errorMessage));
						}
						finally {
							if (disconnectAfter) {
								qr(false);
							}
							if (((ConnectionBase)this).i > 0) {
								es();
							}
							((Buffers)this).y();
						}
					}
				}
			}
		}
		private void WaitForExit() {
			lock (((Buffers)this).s) {
				// gkn is tested after each ha() before Lr(), so an exit seen in the same step wins
				// over a disconnect.
				while (!gkn) {
					ha();
					if (gkn) {
						break;
					}
					else if (!Lr()) {
						gkm = null;
						string message = "Command execution failed: server disconnected before the process exited.";
						throw new ProtocolException(1001, message);
					}
				}
				try {
					if (gkm != null) {
						gkm.xt();
					}
				}
				catch (ProtocolException ex) {
					OnCommandError(ex.m(), ex.l());
				}
				finally {
					gkm = null;
				}
			}
		}
		public override void OnOutputLine(int code, string message) {
			if (handler != null) {
				handler.cp(code, message);
			}
		}
		public override void OnErrorLine(int code, string message) {
			if (handler != null) {
				handler.cD(code, message);
			}
		}
		public override void OnCommandError(int code, string message) {
			if (handler != null) {
				handler.cz(code, message);
			}
		}
		public override void OnStandardOutput(byte[] data) {
			if (handler != null) {
				handler.xG(data);
			}
		}
		public override void OnStandardError(byte[] data) {
			if (handler != null) {
				handler.xb(data);
			}
		}
	}
}
