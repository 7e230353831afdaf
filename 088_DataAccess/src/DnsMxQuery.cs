/*
 * Sends one DNS MX query over the base client and turns the reply into mail-server results.
 * StartQuery builds the query packet, sends it, and, when Timeout is positive, blocks on syncRoot
 * until the reply arrives or time runs out. ProcessResponse runs when a reply comes in. It reads
 * the answer records and calls OnMxResult once for each MX record, then stores the
 * lowest-preference server in mailServer. OnMxResult and OnError clear pendingId, which ends the
 * wait in StartQuery. Both also forward the event to the owner when the owner implements
 * IMxListener.
 */
namespace DataAccess {
	using System;
	using System.Text;
	using System.Threading;

	internal class DnsMxQuery : DnsClientBase {
		/// <summary>
		/// Holds the id of the query StartQuery is waiting on, or zero when nothing is pending.
		/// That is why QueryId never takes the value zero. OnMxResult clears it when the ids match,
		/// and OnError, a cancel and the end of StartQuery clear it too.
		/// </summary>
		private int pendingId;

		private IMxListener listener;

		private string mailServer = "";

		private string domain = "";

		/// <summary>
		/// Holds the id for the next query, kept in the range 1 to 32767 by the wrap logic in
		/// StartQuery.
		/// </summary>
		protected internal int QueryId = 1;

		private string statusMessage = "";

		/// <summary>
		/// The owner becomes the listener only if it implements IMxListener; otherwise results stay
		/// in this object's fields.
		/// </summary>
		public DnsMxQuery(object owner, object context) : base(owner, context) {
			if (owner is IMxListener) {
				listener = (IMxListener)owner;
			}
			ResetState();
		}

		public override void Reset() {
			ResetState();
		}

		private void ResetState() {
			this.mailServer = "";
			domain = "";
			QueryId = 1;
			pendingId = 0;
			this.statusMessage = "";
			try {
				// DNS servers listen on port 53. A ProtocolException from setting the port is
				// ignored so that construction and Reset still finish.
				SetPort(53);
			} catch (ProtocolException) {}
		}

		public void StartQuery(string address) {
			byte[] addressBytes;
			int labelStart;
			int labelLength;
			int dot;
			byte[] packet;
			int offset;
			object lockObject = syncRoot;
			bool lockTaken = false;
			try {
				Monitor.Enter(lockObject, ref lockTaken);
				// A null or empty address means cancel: the results and the pending id are cleared
				// and the client is deactivated. CancelQuery relies on this path.
				if (address == null || address.Length == 0) {
					this.mailServer = "";
					this.statusMessage = "";
					pendingId = 0;
					try {
						SetActive(false);
						return;
					} catch (ProtocolException) {
						return;
					}
				}
				// Only one waiting query is allowed at a time. A second call while pendingId is
				// set fails instead of sending.
				if (pendingId != 0) {
					throw new ProtocolException(530, "Busy performing current action.");
				}
				// With no timeout, pendingId stays zero, so the wait loop below never runs and the
				// call returns right after sending. The id is copied before QueryId is advanced,
				// so it matches the id written into the packet.
				if (Timeout > 0) {
					pendingId = QueryId;
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(lockObject);
				}
			}
			this.mailServer = "";
			this.statusMessage = "";
			domain = address;
			addressBytes = StringUtil2.GetBytes(address);
			labelStart = address.LastIndexOf('@') + 1;
			packet = new byte[13 + address.Length - labelStart + 5];
			offset = 0;
			packet[offset++] = ((byte)(QueryId >> 8));
			packet[offset++] = ((byte)(QueryId & 255));
			// The third byte sets the recursion-desired flag and the sixth sets the question count
			// to 1. The answer, authority and additional counts stay zero.
			packet[offset++] = 1;
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 1;
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 0;
			// Each dot-separated label is written as a length byte followed by its bytes. For
			// "example.com" this gives 7 "example" 3 "com".
			do {
				dot = address.IndexOf('.', labelStart);
				if (dot == -1) {
					labelLength = address.Length - labelStart;
				} else {
					labelLength = dot - labelStart;
				}
				packet[offset++] = ((byte)labelLength);
				ArrayUtil.Copy(addressBytes, labelStart, packet, offset, labelLength);
				offset += labelLength;
				labelStart = dot + 1;
			} while (dot != -1);
			// The zero ends the name. Type 15 asks for MX records and class 1 is the Internet
			// class.
			packet[offset++] = 0;
			packet[offset++] = 0;
			packet[offset++] = 15;
			packet[offset++] = 0;
			packet[offset++] = 1;
			// Advances the id within 15 bits and skips zero, which means "nothing pending". For
			// example, 32767 becomes 32768, the mask turns that into 0, and it is then bumped to
			// 1.
			QueryId++;
			QueryId &= 32767;
			if (QueryId == 0) {
				QueryId++;
			}
			try {
				long started = ArrayUtil.CurrentTimeMillis();
				if (!IsActive()) {
					SetActive(true);
				}
				this.Send(packet);
				lockObject = syncRoot;
				lockTaken = false;
				try {
					Monitor.Enter(lockObject, ref lockTaken);
					// The wait ends when a result or an error clears pendingId or the client goes
					// inactive. The remaining time is recomputed against the start time on each
					// pass, so repeated waits cannot exceed the deadline.
					while (IsActive() && pendingId != 0) {
						int remaining = (int)(started + Timeout * TimeoutScale - ArrayUtil.CurrentTimeMillis());
						if (remaining <= 0) {
							throw new ProtocolException(201, "Timeout.");
						}
						WaitSignal(remaining);
					}
					return;
				} finally {
					if (lockTaken) {
						Monitor.Exit(lockObject);
					}
				}
			} finally {
				// Clears the pending id whether the call ends normally, times out or fails to
				// send, so the next StartQuery is not rejected as busy.
				lockObject = syncRoot;
				lockTaken = false;
				try {
					Monitor.Enter(lockObject, ref lockTaken);
					pendingId = 0;
				} finally {
					if (lockTaken) {
						Monitor.Exit(lockObject);
					}
				}
			}
		}

		internal override void CancelQuery() {
			StartQuery(null);
		}

		public void SetPort(int port) {
			SetRemotePort(port);
		}

		public string GetServerAddress() {
			return this.GetRemoteHost();
		}

		public virtual void SetServerAddress(string address) {
			SetRemoteHost(address);
		}

		public virtual string GetStatusMessage() {
			return this.statusMessage;
		}

		/// <summary>
		/// Appends the dotted name found at offset to name and returns the position just after that
		/// name in the message. When the name uses a compression pointer, the result is the
		/// position two bytes past the first pointer, not past the pointed-to labels. On truncated
		/// data the result is data.Length, or the saved position if a pointer was already followed.
		/// </summary>
		private int ReadDomainName(byte[] data, int offset, TextBuilder name) {
			if (offset >= data.Length) {
				return data.Length;
			}
			int next = 0;
			int jumps = 0;
			while (offset < data.Length && data[offset] != 0) {
				// A byte with either top bit set is read as a two-byte pointer, and its low 14
				// bits give the new offset.
				if ((data[offset] & 192) > 0) {
					// Limiting the number of jumps to the message length stops a chain of pointers
					// that loops back on itself.
					if (offset + 1 >= data.Length || ++jumps > data.Length) {
						return next > 0 ? next : data.Length;
					}
					if (next == 0) {
						next = offset + 2;
					}
					offset = StringUtil2.ReadBigEndian(data, offset, 2) & 16383;
				} else {
					int labelLength = data[offset];
					if (offset + 1 + labelLength > data.Length) {
						return next > 0 ? next : data.Length;
					}
					if (name.Length() > 0) {
						name.Append('.');
					}
					name.Append(StringUtil2.GetString(data, offset + 1, labelLength));
					offset += labelLength + 1;
				}
			}
			if (offset >= data.Length) {
				return next > 0 ? next : data.Length;
			}
			if (next > 0) {
				return next;
			}
			return offset + 1;
		}

		/// <summary>
		/// Replies shorter than the 12-byte header are ignored. The response code sits in the low
		/// four bits of byte 3. Error codes set statusMessage and fall through to a single error
		/// report for the first question name. Code 0 parses the answers.
		/// </summary>
		public override void ProcessResponse(byte[] data, string host, int port) {
			TextBuilder queriedName = new TextBuilder();
			if (data.Length < 12) {
				return;
			}
			int id = StringUtil2.ReadBigEndian(data, 0, 2);
			int responseCode = data[3] & 15;
			int offset = 12;
			bool flag = false;
			switch (responseCode) {
			case 1:
				this.statusMessage = "Format error";
				break;
			case 2:
				this.statusMessage = "Server failure";
				break;
			case 3:
				this.statusMessage = "Name error";
				break;
			case 4:
				this.statusMessage = "Not implemented";
				break;
			case 5:
				this.statusMessage = "Refused";
				break;
			default:
				this.statusMessage = "Unknown Error";
				break;
			case 0:
				int questionCount = StringUtil2.ReadBigEndian(data, 4, 2);
				int answerCount = StringUtil2.ReadBigEndian(data, 6, 2);
				// The authority and additional counts are read but not used.
				StringUtil2.ReadBigEndian(data, 8, 2);
				StringUtil2.ReadBigEndian(data, 10, 2);
				// An answer count of zero is reported with code 100 and an empty server, and
				// mailServer is left unchanged.
				if (answerCount == 0) {
					this.statusMessage = "No mail servers were found.";
					OnMxResult(id, queriedName.ToText(), "", 0, 0, 100, this.statusMessage, flag);
					return;
				}
				string bestServer;
				int bestPreference;
				for (int q = 0; q < questionCount; q++) {
					// Each question is its name followed by 4 bytes of type and class, which are
					// skipped.
					offset = ReadDomainName(data, offset, queriedName) + 4;
				}
				lock (syncRoot) {
					bestServer = "";
					bestPreference = 65535;
					for (int a = 0; a < answerCount; a++) {
						TextBuilder serverName = new TextBuilder();
						offset = ReadDomainName(data, offset, serverName);
						// Each answer needs 10 fixed bytes after its name: type, class, TTL and
						// data length. If those bytes are missing, the loop stops and keeps what
						// it has found so far.
						if (offset + 10 > data.Length) {
							break;
						}
						int recordType = StringUtil2.ReadBigEndian(data, offset, 2);
						offset += 2;
						int recordClass = StringUtil2.ReadBigEndian(data, offset, 2);
						offset += 2;
						int ttl = StringUtil2.ReadBigEndian(data, offset, 4);
						offset += 4;
						int dataLength = StringUtil2.ReadBigEndian(data, offset, 2);
						offset += 2;
						// Only Internet-class MX records whose data fits in the message are used.
						// Their data is a 2-byte preference followed by the exchange name. Records
						// that are not MX are skipped using their data length.
						if (recordType == 15 && recordClass == 1 && dataLength >= 2 && offset + dataLength <= data.Length) {
							int preference = StringUtil2.ReadBigEndian(data, offset, 2);
							serverName = new TextBuilder();
							ReadDomainName(data, offset + 2, serverName);
							// A strictly lower preference wins, so when two servers tie, the first
							// one keeps its place. If no MX record matches, mailServer ends up
							// empty even though the status is "OK".
							if (preference < bestPreference) {
								bestPreference = preference;
								bestServer = serverName.ToText();
							}
							OnMxResult(id, queriedName.ToText(), serverName.ToText(), preference, ttl, responseCode, "OK", flag);
						}
						offset += dataLength;
					}
					this.mailServer = bestServer;
					this.statusMessage = "OK";
				}
				return;
			}
			ReadDomainName(data, offset, queriedName);
			OnMxResult(id, queriedName.ToText(), "", 0, 0, responseCode, this.statusMessage, flag);
		}

		public virtual int GetMaxRetries() {
			return 0;
		}

		/// <summary>
		/// A result whose id matches the pending query releases the waiter in StartQuery. Results
		/// are passed to the listener whether or not the id matches.
		/// </summary>
		public virtual void OnMxResult(int id, string queriedDomain, string server, int preference, int ttl, int code, string message, bool flag) {
			if (id == pendingId) {
				pendingId = 0;
				DictionaryHelper.NotifyAll(syncRoot);
			}
			if (listener != null) {
				listener.OnMxResult(id, queriedDomain, server, preference, ttl, code, message, flag);
			}
		}

		public override void OnError(int code, string message) {
			// Clears the pending id so the wait loop in StartQuery stops at its next check.
			pendingId = 0;
			if (listener != null) {
				listener.OnError(code, message);
			}
		}
	}
}
