/*
 * Counts usage (reads, writes, errors, connects) and periodically sends the counts, with fixed
 * process and product details captured at construction, to a check endpoint. RecordUsage adds to
 * the counters and asks SendReport to send in threshold mode. Each send snapshots and zeroes the
 * counters through CreateState, and sends only when reads plus writes are non-zero. CheckRequest
 * applies proxy and firewall settings from connection properties, serializes the snapshot into
 * tagged length-prefixed fields, encrypts them, prefixes a version byte and passes the encoded
 * result as the sid query parameter. Failures are caught and logged as warnings when a logger is
 * present.
 */
using System;
using System.Diagnostics;
using System.Threading;

using EvdeFen.Sql;

namespace DataAccess {
	internal sealed class VersionChecker {
		/// <summary>
		/// Static, so the interval and threshold checks in modes 3 and 4 are serialized across all
		/// instances.
		/// </summary>
		static readonly Object sendLock = new Object();
		static readonly byte PacketVersion = 4;
		static readonly String CheckUrl = "https://versioncheck.example";
		static readonly String CipherKey = "CIPHER_KEY_PLACEHOLDER";
		static readonly String NodeIdVariable = "CDATA_NODE_ID";
		static readonly String AssemblyInfoVariable = "CDATA_ASSEMBLY_INFO";
		/// <summary>
		/// Reads plus writes must reach this before mode 4 sends. Errors and connects do not count.
		/// </summary>
		static readonly int MinimumPending = 10;
		/// <summary>
		/// 300000 ms, that is five minutes, between sends in modes 3 and 4.
		/// </summary>
		static readonly int SendIntervalMillis = 300000;
		private bool enabled;
		/// <summary>
		/// -1 means nothing has been sent, which makes WasSentRecently false.
		/// </summary>
		private long lastSendTime;
		private ILogger logger;
		/// <summary>
		/// Fixed fields captured once. Every send clones it, so the counters and per-send keys
		/// never land here.
		/// </summary>
		private CheckState baseState;
		/// <summary>
		/// The four pending counters are only changed through Interlocked and are zeroed atomically
		/// by CreateState.
		/// </summary>
		private long pendingReads;
		private long pendingWrites;
		private long pendingErrors;
		private long pendingConnects;
		/// <summary>
		/// An environment variable may override nodeId. The flag is stored as "TRUE" or "FALSE" and
		/// workers as a decimal string, because every CheckState field except the counts is
		/// serialized as text.
		/// </summary>
		public VersionChecker(String nodeId, String product, bool flag, int workers, String token, String application) {
			this.enabled = true;
			this.lastSendTime = -1;
			this.baseState = new CheckState();
			this.baseState.NodeId = ResolveNodeId(nodeId);
			this.baseState.Product = product;
			this.baseState.Token = token;
			this.baseState.Flag = flag ? "TRUE" : "FALSE";
			this.baseState.Workers = workers + "";
			this.baseState.ProcessorCount = GetProcessorCount();
			this.baseState.RuntimeInfo = GetRuntimeInfo();
			this.baseState.Application = application;
			this.baseState.ProcessName = GetProcessName();
		}
		/// <summary>
		/// One send of one snapshot. It is created per send, so concurrent sends share no mutable
		/// state.
		/// </summary>
		internal sealed class CheckRequest {
			private IDataConnection connection;
			private CheckState state;
			private ILogger logger;
			public CheckRequest(IDataConnection connection, CheckState state) {
				this.connection = connection;
				this.state = state;
			}
			public void SetLogger(ILogger logger) {
				this.logger = logger;
			}
			/// <summary>
			/// Proxy settings apply only when ProxyAutoDetect is not "true" and ProxyServer is set.
			/// Firewall settings are independent of that. Auth schemes map basic 0, digest 1,
			/// proprietary 2, none 3, ntlm 4 and negotiate 5. Unrecognised names set nothing. The
			/// final pv call receives the endpoint with the encoded state, and any exception is
			/// logged, not thrown.
			/// </summary>
			public void SendCheck() {
				try {
					ProxyRequestBuilder builder = new ProxyRequestBuilder();
					CheckSettings settings = ReadSettings();
					builder.pl(settings.TimeoutSeconds);
					builder.o(settings.Retries);
					if (!StringUtil.Iq(settings.ProxyAutoDetect, "true") && !StringUtil.IsNullOrEmpty(settings.ProxyServer)) {
						builder.f(settings.ProxyServer, settings.ProxyPort);
						if (!StringUtil.IsNullOrEmpty(settings.ProxyAuthScheme)) {
							if (StringUtil.Iq(settings.ProxyAuthScheme, "basic")) {
								builder.pB(0);
							} else {
								if (StringUtil.Iq(settings.ProxyAuthScheme, "digest")) {
									builder.pB(1);
								} else {
									if (StringUtil.Iq(settings.ProxyAuthScheme, "proprietary")) {
										builder.pB(2);
									} else {
										if (StringUtil.Iq(settings.ProxyAuthScheme, "none")) {
											builder.pB(3);
										} else {
											if (StringUtil.Iq(settings.ProxyAuthScheme, "ntlm")) {
												builder.pB(4);
											} else {
												if (StringUtil.Iq(settings.ProxyAuthScheme, "negotiate")) {
													builder.pB(5);
												}
											}
										}
									}
								}
							}
						}
						if (!StringUtil.IsNullOrEmpty(settings.ProxyUser)) {
							builder.pn(settings.ProxyUser);
						}
						if (!StringUtil.IsNullOrEmpty(settings.ProxyPassword)) {
							builder.pn(settings.ProxyPassword);
						}
						if (!StringUtil.IsNullOrEmpty(settings.ProxySslType)) {
							// SSL types map auto 0, always 1, never 2 and tunnel 3. Other values
							// leave the builder's default.
							if (StringUtil.Iq(settings.ProxySslType, "auto")) {
								builder.pt(0);
							} else {
								if (StringUtil.Iq(settings.ProxySslType, "always")) {
									builder.pt(1);
								} else {
									if (StringUtil.Iq(settings.ProxySslType, "never")) {
										builder.pt(2);
									} else {
										if (StringUtil.Iq(settings.ProxySslType, "tunnel")) {
											builder.pt(3);
										}
									}
								}
							}
						}
						if (!StringUtil.IsNullOrEmpty(settings.ProxyExceptions)) {
							builder.pa("ProxyExceptionsList=" + settings.ProxyExceptions);
						}
					}
					if (!StringUtil.IsNullOrEmpty(settings.FirewallServer)) {
						builder.l();
						builder.l(settings.FirewallServer);
						builder.C(settings.FirewallPort);
						if (!StringUtil.IsNullOrEmpty(settings.FirewallUser)) {
							builder.h(settings.FirewallUser);
						}
						if (!StringUtil.IsNullOrEmpty(settings.FirewallPassword)) {
							builder.D(settings.FirewallPassword);
						}
						// Firewall types map none 0, tunnel 1, socks4 2 and socks5 3.
						if (StringUtil.Iq(settings.FirewallType, "none")) {
							builder.g(0);
						} else {
							if (StringUtil.Iq(settings.FirewallType, "tunnel")) {
								builder.g(1);
							} else {
								if (StringUtil.Iq(settings.FirewallType, "socks4")) {
									builder.g(2);
								} else {
									if (StringUtil.Iq(settings.FirewallType, "socks5")) {
										builder.g(3);
									}
								}
							}
						}
					}
					// If EncodeState fails at any stage, sid is sent as an empty string.
					builder.pv(settings.Endpoint + "/check?sid=" + EncodeState());
				} catch (Exception ex) {
					if (logger != null) {
						logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform SD fail, " + StringUtil.sw(ex));
					}
				}
			}
			/// <summary>
			/// Runs SendCheck on a new lowest-priority thread so the caller does not wait for the
			/// network. Failure to start the thread is only logged.
			/// </summary>
			public void StartSendAsync() {
				try {
					ThreadStart threadStart = SendCheck;
					Thread thread = new Thread(threadStart);
					thread.Priority = ThreadPriority.Lowest;
					thread.Start();
				} catch (Exception ex) {
					if (logger != null) {
						logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform SA fail, " + StringUtil.sw(ex));
					}
				}
			}
			/// <summary>
			/// Defaults to a 30-second timeout and one retry. Each property is read in its own try,
			/// so a property that throws leaves only its own field at the default: null for
			/// strings, 0 for ports.
			/// </summary>
			private CheckSettings ReadSettings() {
				CheckSettings settings = new CheckSettings();
				settings.Endpoint = VersionChecker.CheckUrl;
				settings.TimeoutSeconds = 30;
				settings.Retries = 1;
				try {
					settings.ProxyAutoDetect = this.connection.GetConnectionProperty("ProxyAutoDetect");
				} catch (Exception) {}
				try {
					settings.ProxyServer = this.connection.GetConnectionProperty("ProxyServer");
				} catch (Exception) {}
				try {
					settings.ProxyPort = StringUtil.Kh(this.connection.GetConnectionProperty("ProxyPort"), -1);
				} catch (Exception) {}
				try {
					settings.ProxyAuthScheme = this.connection.GetConnectionProperty("ProxyAuthScheme");
				} catch (Exception) {}
				try {
					settings.ProxyUser = this.connection.GetConnectionProperty("ProxyUser");
				} catch (Exception) {}
				try {
					settings.ProxyPassword = this.connection.GetConnectionProperty("ProxyPassword");
				} catch (Exception) {}
				try {
					settings.ProxySslType = this.connection.GetConnectionProperty("ProxySSLType");
				} catch (Exception) {}
				try {
					settings.ProxyExceptions = this.connection.GetConnectionProperty("ProxyExceptions");
				} catch (Exception) {}
				try {
					settings.FirewallServer = this.connection.GetConnectionProperty("FirewallServer");
				} catch (Exception) {}
				try {
					settings.FirewallPort = StringUtil.Kh(this.connection.GetConnectionProperty("FirewallPort"), -1);
				} catch (Exception) {}
				try {
					settings.FirewallUser = this.connection.GetConnectionProperty("FirewallUser");
				} catch (Exception) {}
				try {
					settings.FirewallPassword = this.connection.GetConnectionProperty("FirewallPassword");
				} catch (Exception) {}
				try {
					settings.FirewallType = this.connection.GetConnectionProperty("FirewallType");
				} catch (Exception) {}
				return settings;
			}
			/// <summary>
			/// The order of Add calls fixes each field's tag: Timestamp is 0, NodeId 1, up to
			/// PendingConnects 16. The stages are serialize, encrypt, prefix with PacketVersion,
			/// then StringUtil.Mx. A failing stage leaves its output null, later stages are skipped
			/// and "" is returned.
			/// </summary>
			private String EncodeState() {
				ItemList2<String> fields = new ItemList2<String>();
				fields.Add(this.state.Timestamp);
				fields.Add(this.state.NodeId);
				fields.Add(this.state.Product);
				fields.Add(this.state.RuntimeKey);
				fields.Add(this.state.OemKey);
				fields.Add(this.state.Token);
				fields.Add(this.state.Flag);
				fields.Add(this.state.Workers);
				fields.Add(this.state.RuntimeInfo);
				fields.Add(this.state.Application);
				fields.Add(this.state.ProcessName);
				fields.Add(this.state.Reserved);
				fields.Add(this.state.ProcessorCount + "");
				fields.Add(this.state.PendingReads + "");
				fields.Add(this.state.PendingWrites + "");
				fields.Add(this.state.PendingErrors + "");
				fields.Add(this.state.PendingConnects + "");
				byte[] array = null;
				try {
					array = SerializeFields(fields);
				} catch (Exception) {}
				byte[] array2 = null;
				if (array != null) {
					try {
						array2 = new XteaCipher(VersionChecker.CipherKey).Encrypt(array);
					} catch (Exception) {}
				}
				byte[] array3 = null;
				if (array2 != null) {
					try {
						array3 = new byte[1 + array2.Length];
						// The leading byte is PacketVersion (4), so the receiver can tell this
						// layout from others.
						array3[0] = VersionChecker.PacketVersion;
						Clock.CopyArray(array2, 0, array3, 1, array2.Length);
					} catch (Exception) {}
				}
				String result = "";
				if (array3 != null) {
					try {
						result = StringUtil.Mx(array3);
					} catch (Exception) {}
				}
				return result;
			}
			/// <summary>
			/// For each non-null field at index i it writes the tag byte i, a length prefix and the
			/// UTF-8 bytes. Null fields are omitted, so tags can have gaps. "abc" at index 2
			/// becomes 02 03 61 62 63. Tags fit in one byte only while there are fewer than 256
			/// fields.
			/// </summary>
			public byte[] SerializeFields(ItemList2<String> fields) {
				ByteBuffer buffer = new ByteBuffer();
				for (int i = 0, count = fields.GetCount(); i < count; i++) {
					String field = fields.GetAt(i);
					if (field != null) {
						byte[] array = StringUtil.Yu(field, "utf-8");
						buffer.AppendByte((byte)i);
						buffer.AppendBytes(EncodeLength(array.Length));
						buffer.AppendBytes(array);
					}
				}
				return buffer.ToArray();
			}
			/// <summary>
			/// Lengths below 251 take one byte. Below 65535 they take 252 plus 2 little-endian
			/// bytes, below 16777215 they take 253 plus 3 bytes, and anything larger takes 254 plus
			/// 8 bytes. 300 (0x012C) encodes as 252, 44, 1.
			/// </summary>
			public byte[] EncodeLength(long length) {
				byte[] array;
				if (length < 251) {
					array = new byte[1];
					array[0] = (byte)(255 & length);
				} else {
					if (length < 65535) {
						array = new byte[3];
						array[0] = 252;
						array[1] = (byte)(255 & length);
						array[2] = (byte)(255 & (length >> 8));
					} else {
						if (length < 16777215) {
							array = new byte[4];
							array[0] = 253;
							array[1] = (byte)(255 & length);
							array[2] = (byte)(255 & (length >> 8));
							array[3] = (byte)(255 & (length >> 16));
						} else {
							array = new byte[9];
							array[0] = 254;
							array[1] = (byte)(255 & length);
							array[2] = (byte)(255 & (length >> 8));
							array[3] = (byte)(255 & (length >> 16));
							array[4] = (byte)(255 & (length >> 24));
							array[5] = (byte)(255 & (length >> 32));
							array[6] = (byte)(255 & (length >> 40));
							array[7] = (byte)(255 & (length >> 48));
							array[8] = (byte)(255 & (length >> 56));
						}
					}
				}
				return array;
			}
		}
		/// <summary>
		/// Plain holder for connection-derived network settings. Ports come from StringUtil.Kh with
		/// a default of -1.
		/// </summary>
		internal sealed class CheckSettings {
			public String Endpoint;
			public int Retries;
			public int TimeoutSeconds;
			public String ProxyAutoDetect;
			public String ProxyServer;
			public int ProxyPort;
			public String ProxyAuthScheme;
			public String ProxyUser;
			public String ProxyPassword;
			public String ProxySslType;
			public String ProxyExceptions;
			public String FirewallServer;
			public int FirewallPort;
			public String FirewallUser;
			public String FirewallPassword;
			public String FirewallType;
		}
		/// <summary>
		/// Snapshot sent in one request. Clone copies every field one by one, so CreateState can
		/// overwrite counts and keys without touching baseState.
		/// </summary>
		internal sealed class CheckState {
			public String Timestamp;
			public String NodeId;
			public String Product;
			public String RuntimeKey;
			public String OemKey;
			public String Token;
			public String Flag;
			public String Workers;
			public String RuntimeInfo;
			public String Application;
			public String ProcessName;
			public String Reserved;
			public int ProcessorCount;
			public long PendingReads;
			public long PendingWrites;
			public long PendingErrors;
			public long PendingConnects;
			public CheckState Clone() {
				var copy = new CheckState();
				copy.Timestamp = this.Timestamp;
				copy.NodeId = this.NodeId;
				copy.Product = this.Product;
				copy.RuntimeKey = this.RuntimeKey;
				copy.OemKey = this.OemKey;
				copy.Token = this.Token;
				copy.Flag = this.Flag;
				copy.Workers = this.Workers;
				copy.RuntimeInfo = this.RuntimeInfo;
				copy.Application = this.Application;
				copy.ProcessName = this.ProcessName;
				copy.Reserved = this.Reserved;
				copy.ProcessorCount = this.ProcessorCount;
				copy.PendingReads = this.PendingReads;
				copy.PendingWrites = this.PendingWrites;
				copy.PendingErrors = this.PendingErrors;
				copy.PendingConnects = this.PendingConnects;
				return copy;
			}
		}
		/// <summary>
		/// Key setup takes the first 16 bytes of the key text's UTF-8 form, zero-filling when
		/// shorter. Those bytes are packed into four little-endian 32-bit words.
		/// </summary>
		internal sealed class XteaCipher {
			private uint[] key;
			public XteaCipher(String keyText) {
				byte[] array = new byte[16];
				try {
					byte[] array2 = StringUtil.Yu(keyText, "utf-8");
					Clock.CopyArray(array2, 0, array, 0, (array2.Length < 16) ? array2.Length : 16);
				} catch (Exception) {}
				this.key = new uint[4];
				int num = 0;
				for (int i = 0; i < 4; i++)
					this.key[i] = (uint)((array[num++] & 255) | ((array[num++] & 255) << 8) | ((array[num++] & 255) << 16) | ((array[num++] & 255) << 24));
			}
			/// <summary>
			/// Output layout: word 0 is the input byte length and stays unencrypted. After it, the
			/// data is packed big-endian and zero-padded to a whole number of 8-byte blocks, and
			/// those words are encrypted. A 10-byte input gives 2 blocks, so 4 data words plus the
			/// length word, 20 bytes out, beginning 0, 0, 0, 10. Null or empty input returns an
			/// empty array.
			/// </summary>
			public byte[] Encrypt(byte[] data) {
				if (data == null || data.Length < 1)
					return new byte[0];
				int num = (data.Length / 8 + ((data.Length % 8 == 0) ? 0 : 1)) * 2;
				uint[] array = new uint[num + 1];
				array[0] = (uint)data.Length;
				byte[] bytes = new byte[(num + 1) * 4];
				PackBytes(data, 0, array, 1);
				EncryptBlocks(array, 1, this.key);
				UnpackWords(array, 0, bytes, 0);
				return bytes;
			}
			/// <summary>
			/// Encrypts each pair of words starting at start with 32 rounds. Each round adds the
			/// constant to the running sum, then updates the first half from the second and the
			/// second from the new first. Operator precedence makes ((v &lt;&lt; 4) + k) ^ v, and
			/// uint overflow wraps.
			/// </summary>
			private void EncryptBlocks(uint[] words, int start, uint[] keyWords) {
				uint num;
				uint num2;
				uint num3;
				uint num4;
				for (int i = start, num5 = words.Length; i < num5; i += 2) {
					num = words[i];
					num2 = words[i + 1];
					num3 = 2654435769u;
					num4 = 0u;
					int num6 = 32;
					while (num6-- > 0) {
						num4 += num3;
						num += ((num2 << 4) + keyWords[0] ^ num2) + (num4 ^ num2 >> 5) + keyWords[1];
						num2 += ((num << 4) + keyWords[2] ^ num) + (num4 ^ num >> 5) + keyWords[3];
					}
					words[i] = num;
					words[i + 1] = num2;
				}
			}
			/// <summary>
			/// Packs bytes big-endian, four per word, shifting by 24, 16, 8 then 0. Zeroing the
			/// next word only when it exists avoids running past the array when the data exactly
			/// fills the last word. Untouched padding words stay zero.
			/// </summary>
			private void PackBytes(byte[] source, int sourceIndex, uint[] target, int targetIndex) {
				int num = 24;
				target[targetIndex] = 0u;
				int num2 = sourceIndex;
				int num3 = targetIndex;
				while (num2 < source.Length) {
					target[num3] |= (uint)((source[num2] & 255) << num);
					if (num == 0) {
						num3++;
						num = 24;
						if (num3 < target.Length)
							target[num3] = 0u;
					} else
						num -= 8;
					num2++;
				}
			}
			/// <summary>
			/// Writes words out big-endian, most significant byte first, until the whole target
			/// array is filled.
			/// </summary>
			private void UnpackWords(uint[] source, int sourceIndex, byte[] target, int targetIndex) {
				int num = 0;
				int num2 = target.Length;
				int num3 = sourceIndex;
				for (int i = targetIndex; i < num2; i++) {
					target[i] = (byte)((source[num3] >> 24 - 8 * num) & 255);
					num++;
					if (num == 4) {
						num = 0;
						num3++;
					}
				}
			}
		}
		/// <summary>
		/// Disabled globally through SetEnabled, or for a ProviderConnection whose
		/// GetMetadataSettings().Q is true. Every other connection is enabled.
		/// </summary>
		private bool IsEnabledFor(IDataConnection connection) {
			if (!enabled)
				return false;
			if (connection is ProviderConnection) {
				bool? q = ((ProviderConnection) connection).GetMetadataSettings().Q;
				if (q != null && q.Value)
					return false;
			}
			return true;
		}
		public void SetEnabled(bool enabled) {
			this.enabled = enabled;
		}
		/// <summary>
		/// Types 1 to 4 add to reads, writes, errors and connects. An unknown type is only logged,
		/// yet still falls through to the mode-4 send check.
		/// </summary>
		public void RecordUsage(IDataConnection connection, int type, int amount) {
			if (!IsEnabledFor(connection))
				return;
			try {
				switch (type) {
					case 1:
						Interlocked.Add(ref this.pendingReads, amount);
						break;
					case 2:
						Interlocked.Add(ref this.pendingWrites, amount);
						break;
					case 3:
						Interlocked.Add(ref this.pendingErrors, amount);
						break;
					case 4:
						Interlocked.Add(ref this.pendingConnects, amount);
						break;
					default:
						if (logger != null)
							logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform TK fail, Unknown type [" + type + "]");
						break;
				}
				SendReport(connection, 4);
			} catch (Exception ex) {
				if (logger != null)
					logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform TK fail, " + StringUtil.sw(ex));
			}
		}
		/// <summary>
		/// Mode 1 sends on the calling thread and mode 2 on a new thread, both unconditionally.
		/// Mode 3 sends asynchronously unless a send happened within the interval. Mode 4 also
		/// requires reads plus writes to reach MinimumPending.
		/// </summary>
		public void SendReport(IDataConnection connection, int mode) {
			if (!IsEnabledFor(connection))
				return;
			try {
				switch (mode) {
					case 1: {
							this.lastSendTime = Clock.UnixTimeMillis();
							CheckState state = CreateState(connection);
							if (HasActivity(state)) {
								CheckRequest request = new CheckRequest(connection, state);
								request.SetLogger(this.logger);
								request.SendCheck();
							}

							break;
						}
					case 2: {
							this.lastSendTime = Clock.UnixTimeMillis();
							CheckState state2 = CreateState(connection);
							if (HasActivity(state2)) {
								CheckRequest request2 = new CheckRequest(connection, state2);
								request2.SetLogger(this.logger);
								request2.StartSendAsync();
							}

							break;
						}
					case 3:
						// The unlocked check skips the lock in the common case. The recheck under
						// the lock lets only one of several concurrent callers stamp lastSendTime
						// and send.
						if (WasSentRecently())
							break;
						object obj = VersionChecker.sendLock;
						bool lockTaken = false;
						try {
							Monitor.Enter(obj, ref lockTaken);
							if (!WasSentRecently()) {
								// The time is stamped before the snapshot. A snapshot with no
								// reads or writes therefore still restarts the interval.
								this.lastSendTime = Clock.UnixTimeMillis();
								CheckState state3 = CreateState(connection);
								if (HasActivity(state3)) {
									CheckRequest request3 = new CheckRequest(connection, state3);
									request3.SetLogger(this.logger);
									request3.StartSendAsync();
								}
							}

							break;
						} finally {
							if (lockTaken)
								Monitor.Exit(obj);
						}
					case 4:
						// With 6 reads and 3 writes, 9 < 10, so nothing is sent. Once the sum
						// reaches 10 and 300000 ms have passed since the last send, one send
						// starts.
						if (IsBelowThreshold() || WasSentRecently())
							break;
						obj = VersionChecker.sendLock;
						lockTaken = false;
						try {
							Monitor.Enter(obj, ref lockTaken);
							if (!IsBelowThreshold() && !WasSentRecently()) {
								this.lastSendTime = Clock.UnixTimeMillis();
								CheckState state4 = CreateState(connection);
								if (HasActivity(state4)) {
									CheckRequest request4 = new CheckRequest(connection, state4);
									request4.SetLogger(this.logger);
									request4.StartSendAsync();
								}
							}

							break;
						} finally {
							if (lockTaken)
								Monitor.Exit(obj);
						}
					default:
						if (logger != null)
							logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform SD fail, Unknown send mode [" + mode + "]");
						break;
				}
			} catch (Exception ex) {
				if (logger != null)
					logger.Log(5, LogEntry2.Blank.WithPayload("TC"), "Warning: Perform SD fail, " + StringUtil.sw(ex));
			}
		}
		private bool IsBelowThreshold() {
			if (this.baseState != null && (Interlocked.Read(ref this.pendingReads) + Interlocked.Read(ref this.pendingWrites) < MinimumPending))
				return true;
			return false;
		}
		private bool WasSentRecently() {
			if (this.lastSendTime > -1 && (Clock.UnixTimeMillis() - this.lastSendTime < SendIntervalMillis))
				return true;
			return false;
		}
		/// <summary>
		/// Only reads and writes count. A snapshot holding just errors or connects is not sent, and
		/// its counts are not put back into the counters.
		/// </summary>
		private bool HasActivity(CheckState state) {
			if (state == null)
				return false;
			if (state.PendingReads + state.PendingWrites == 0)
				return false;
			return true;
		}
		/// <summary>
		/// Interlocked.Exchange takes each count and zeroes it in one step, so usage added
		/// concurrently goes into the next snapshot. RuntimeKey comes from the "rtk" property, ""
		/// if unread. OemKey becomes the OEMKey property when read and non-empty, otherwise null.
		/// </summary>
		private CheckState CreateState(IDataConnection connection) {
			CheckState state = baseState.Clone();
			state.PendingReads = Interlocked.Exchange(ref this.pendingReads, 0L);
			state.PendingWrites = Interlocked.Exchange(ref this.pendingWrites, 0L);
			state.PendingErrors = Interlocked.Exchange(ref this.pendingErrors, 0L);
			state.PendingConnects = Interlocked.Exchange(ref this.pendingConnects, 0L);
			String text = "";
			String str = null;
			if (connection != null) {
				try {
					text = connection.GetConnectionProperty("rtk");
				} catch (Exception) {
				}
				try {
					if (StringUtil.IsNullOrEmpty(state.OemKey)) {
						str = connection.GetConnectionProperty("OEMKey");
					}
					if (StringUtil.IsNullOrEmpty(str)) {
						str = null;
					}
				} catch (Exception) {
				}
			}
			// Stored as the decimal string of DateTimeValue.q().x() divided by 10000000.
			state.Timestamp = (DateTimeValue.q().x() / 10000000L) + "";
			state.RuntimeKey = text;
			state.OemKey = str;
			return state;
		}
		/// <summary>
		/// Returns -1 if the processor count cannot be read.
		/// </summary>
		private int GetProcessorCount() {
			int processorCount = -1;
			try {
				processorCount = Environment.ProcessorCount;
			} catch (Exception) {
			}

			return processorCount;
		}
		/// <summary>
		/// A non-empty value of the node-id environment variable replaces the given id. Otherwise
		/// the given id is kept, even if null.
		/// </summary>
		private String ResolveNodeId(String nodeId) {
			try {
				string environmentVariable = Environment.GetEnvironmentVariable(NodeIdVariable);
				if (!StringUtil.IsNullOrEmpty(environmentVariable)) {
					nodeId = environmentVariable;
				}

				return nodeId;
			} catch (Exception) {
			}

			return nodeId;
		}
		/// <summary>
		/// A non-empty assembly-info environment variable is returned as-is. Otherwise it returns
		/// "netstandard 2.0;" plus the runtime version, and "unknown" if reading either throws.
		/// </summary>
		private String GetRuntimeInfo() {
			string text = "unknown";
			try {
				string environmentVariable = Environment.GetEnvironmentVariable(AssemblyInfoVariable);
				if (!StringUtil.IsNullOrEmpty(environmentVariable)) {
					return environmentVariable;
				}

				text = "netstandard 2.0";
				return text + ";" + Environment.Version;
			} catch (Exception) {
			}

			return text;
		}
		private String GetProcessName() {
			return Process.GetCurrentProcess().ProcessName;
		}
	}
}
