/*
 * Counts events of four types and sends snapshots of them in an encrypted request. Record adds to
 * the counters under recordLock, then calls Send in its threshold mode. Send checks the enabled
 * switch, the DisableTelemetry connection property, the send interval and the count threshold;
 * TakeSnapshot then swaps in a zeroed record and passes the old one to ProxyCheckSender. The
 * sender serializes the fields as tagged, length-prefixed UTF-8, encrypts them with XteaCipher and
 * prefixes PayloadVersion. It issues the request through HttpRequestBuilder, configured from the
 * connection's proxy and firewall properties. Record, Send and the sender catch exceptions in
 * their work and only log them.
 */
namespace SqlFunctions {
	using System;
	using System.Threading;
	using EvdeFen.Sql;
	using System.Diagnostics;

	/// <summary>
	/// Provides flexibility to opt-in-and-out of api usage and test data collection.
	/// </summary>
	internal sealed class TelemetryReporter {
		/// <summary>
		/// Guards current and its counters. Record and TakeSnapshot both take it, so no count is
		/// added to a record after it has been swapped out.
		/// </summary>
		private static readonly object recordLock = new object();
		/// <summary>
		/// Serializes throttled sends in modes 3 and 4, so two threads that both pass the first
		/// interval check cannot both send.
		/// </summary>
		private static readonly object sendLock = new object();
		private static readonly byte PayloadVersion = 4;
		private static readonly String CheckUrl = "https://vcheck.example";
		private static readonly String CipherKey = "CIPHER_KEY_PLACEHOLDER";
		private static readonly String NodeIdVariable = "EVDEFEN_NODE_ID";
		private static readonly String AssemblyInfoVariable = "EVDEFEN_ASSEMBLY_INFO";
		/// <summary>
		/// Mode 4 sends only once CountType1 plus CountType2 reaches this value.
		/// </summary>
		private static readonly int MinimumCount = 10;
		/// <summary>
		/// 300000 ms, five minutes: the minimum gap between sends in modes 3 and 4.
		/// </summary>
		private static readonly int SendIntervalMillis = 300000;
		/// <summary>
		/// Switch for this reporter, set by SetEnabled; when false, Record and Send return at once.
		/// </summary>
		private bool enabled = true;
		/// <summary>
		/// -1 means nothing has been sent yet, so WasSentRecently returns false.
		/// </summary>
		private long lastSendTime = -1;
		private ILogger logger = null;
		private TelemetryRecord current;
		/// <summary>
		/// Values read from connection properties by ReadProxySettings; a property that cannot be
		/// read leaves its field null or 0.
		/// </summary>
		internal sealed class ProxySettings {
			public String Url;
			public int Retries;
			public int TimeoutSeconds;
			public String AutoDetect;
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

		internal sealed class ProxyCheckSender {
			private IDataConnection connection;
			private TelemetryRecord info;
			private ILogger logger;

			public ProxyCheckSender(IDataConnection _conn, TelemetryRecord info) {
				this.connection = _conn;
				this.info = info;
			}
		
			public void SetLogger(ILogger logger) {
				this.logger = logger;
			}

			/// <summary>
			/// Proxy options are applied only when ProxyAutoDetect is not "true" and a proxy server
			/// is set. Firewall options are applied whenever a firewall server is set,
			/// independently of the proxy. Auth scheme, SSL type and firewall type strings are
			/// mapped to numeric codes, and an unrecognised string passes no code. Any exception is
			/// logged at level 5 and swallowed.
			/// </summary>
			public void SendCheck() {
				try {
					HttpRequestBuilder pi = new HttpRequestBuilder();
					ProxySettings cpi = this.ReadProxySettings();
					pi.XB(cpi.TimeoutSeconds);
					pi.XX(cpi.Retries);
					if (!StringUtil2.ch(cpi.AutoDetect, "true") && !StringUtil2.ge(cpi.ProxyServer)) {
						pi.d(cpi.ProxyServer, cpi.ProxyPort);
						if (!StringUtil2.ge(cpi.ProxyAuthScheme)) {
							if (StringUtil2.ch(cpi.ProxyAuthScheme, "basic")) {
								pi.XQ(0);
							} else if (StringUtil2.ch(cpi.ProxyAuthScheme, "digest")) {
								pi.XQ(1);
							} else if (StringUtil2.ch(cpi.ProxyAuthScheme, "proprietary")) {
								pi.XQ(2);
							} else if (StringUtil2.ch(cpi.ProxyAuthScheme, "none")) {
								pi.XQ(3);
							} else if (StringUtil2.ch(cpi.ProxyAuthScheme, "ntlm")) {
								pi.XQ(4);
							} else if (StringUtil2.ch(cpi.ProxyAuthScheme, "negotiate")) {
								pi.XQ(5);
							}
						}
						if (!StringUtil2.ge(cpi.ProxyUser)) {
							pi.XP(cpi.ProxyUser);
						}
						if (!StringUtil2.ge(cpi.ProxyPassword)) {
							pi.XP(cpi.ProxyPassword);
						}
						if (!StringUtil2.ge(cpi.ProxySslType)) {
							if (StringUtil2.ch(cpi.ProxySslType, "auto")) {
								pi.XF(0);
							} else if (StringUtil2.ch(cpi.ProxySslType, "always")) {
								pi.XF(1);
							} else if (StringUtil2.ch(cpi.ProxySslType, "never")) {
								pi.XF(2);
							} else if (StringUtil2.ch(cpi.ProxySslType, "tunnel")) {
								pi.XF(3);
							}
						}
						if (!StringUtil2.ge(cpi.ProxyExceptions)) {
							pi.Xz("ProxyExceptionsList=" + cpi.ProxyExceptions);
						}
					}
					if (!StringUtil2.ge(cpi.FirewallServer)) {
						pi.s();
						pi.i(cpi.FirewallServer);
						pi.z(cpi.FirewallPort);
						if (!StringUtil2.ge(cpi.FirewallUser)) {
							pi.XN(cpi.FirewallUser);
						}
						if (!StringUtil2.ge(cpi.FirewallPassword)) {
							pi.a(cpi.FirewallPassword);
						}
						if (StringUtil2.ch(cpi.FirewallType, "none")) {
							pi.m(0);
						} else if (StringUtil2.ch(cpi.FirewallType, "tunnel")) {
							pi.m(1);
						} else if (StringUtil2.ch(cpi.FirewallType, "socks4")) {
							pi.m(2);
						} else if (StringUtil2.ch(cpi.FirewallType, "socks5")) {
							pi.m(3);
						}
					}
					pi.cX(cpi.Url + "/check?sid=" + this.BuildSessionId());
				} catch (Exception e) {
					if (this.logger != null) {
						this.logger.Log(5, "TS", "Warning: Perform SD fail, " + StringUtil2.QA(e));
					}
				}
			}

			/// <summary>
			/// Runs SendCheck on a new lowest-priority thread and returns without waiting; only a
			/// failure to start the thread is logged here.
			/// </summary>
			public void SendAsync() {
				try {
					Thread thread = new Thread(new ThreadStart(this.SendCheck));
					thread.Priority = ThreadPriority.Lowest;
					thread.Start();
				} catch (Exception e) {
					if (this.logger != null) {
						this.logger.Log(5, "TS", "Warning: Perform SA fail, " + StringUtil2.QA(e));
					}
				}
			}

			/// <summary>
			/// The 30-second timeout and single retry are fixed. Each property is read in its own
			/// try, so a failing read leaves only that field unset. Ports are parsed by
			/// StringUtil2.z with -1 passed as the fallback.
			/// </summary>
			private ProxySettings ReadProxySettings() {
				ProxySettings cpi = new ProxySettings();

				cpi.Url = TelemetryReporter.CheckUrl;
				cpi.TimeoutSeconds = 30;
				cpi.Retries = 1;

				try {
					cpi.AutoDetect = this.connection.GetConnectionProperty("ProxyAutoDetect");
				} catch (Exception) {
				}
				try {
					cpi.ProxyServer = this.connection.GetConnectionProperty("ProxyServer");
				} catch (Exception) {
				}

				try {
					cpi.ProxyPort = StringUtil2.z(this.connection.GetConnectionProperty("ProxyPort"), -1);
				} catch (Exception) {
				}

				try {
					cpi.ProxyAuthScheme = this.connection.GetConnectionProperty("ProxyAuthScheme");
				} catch (Exception) {
				}
					
				try {
					cpi.ProxyUser = this.connection.GetConnectionProperty("ProxyUser");
				} catch (Exception) {
				}

				try {
					cpi.ProxyPassword = this.connection.GetConnectionProperty("ProxyPassword");
				} catch (Exception) {
				}
					
				try {
					cpi.ProxySslType = this.connection.GetConnectionProperty("ProxySSLType");
				} catch (Exception) {
				}
					
				try {
					cpi.ProxyExceptions = this.connection.GetConnectionProperty("ProxyExceptions");
				} catch (Exception) {
				}
						
				try {
					cpi.FirewallServer = this.connection.GetConnectionProperty("FirewallServer");
				} catch (Exception) {
				}
					
				try {
					cpi.FirewallPort = StringUtil2.z(this.connection.GetConnectionProperty("FirewallPort"), -1);
				} catch (Exception) {
				}
					
				try {
					cpi.FirewallUser = this.connection.GetConnectionProperty("FirewallUser");
				} catch (Exception) {
				}
					
				try {
					cpi.FirewallPassword = this.connection.GetConnectionProperty("FirewallPassword");
				} catch (Exception) {
				}
					
				try {
					cpi.FirewallType = this.connection.GetConnectionProperty("FirewallType");
				} catch (Exception) {
				}					

				return cpi;
			}

			/// <summary>
			/// Lists 12 text fields, then 5 counts as text, so tags run 0 to 16 in this order. The
			/// bytes are serialized, encrypted with XteaCipher, prefixed with PayloadVersion and
			/// turned into text by StringUtil2.os. A failure at any step leaves the result empty.
			/// </summary>
			private string BuildSessionId() {
				ItemList<string> list = new ItemList<string>();

				list.Add(this.info.Timestamp);
				list.Add(this.info.NodeId);
				list.Add(this.info.Product);
				list.Add(this.info.RuntimeKey);
				list.Add(this.info.OemKey);
				list.Add(this.info.AssemblyInfo);
				list.Add(this.info.Enabled);
				list.Add(this.info.Code);
				list.Add(this.info.Runtime);
				list.Add(this.info.Host);
				list.Add(this.info.ProcessName);
				list.Add(this.info.Extra);

				list.Add("" + this.info.ProcessorCount);
				list.Add("" + this.info.CountType1);
				list.Add("" + this.info.CountType2);
				list.Add("" + this.info.CountType3);
				list.Add("" + this.info.CountType4);

				byte[] bytes = null;

				try {
					bytes = this.Serialize(list);
				} catch (Exception) {
				}

				byte[] buf = null;
				if(bytes != null) {
					try {
						buf = new XteaCipher(TelemetryReporter.CipherKey).Encrypt(bytes);
					} catch (Exception) {
					}
				}

				byte[] buf2 = null;
				if(buf != null) {
					try {
						buf2 = new byte[1 + buf.Length];
						buf2[0] = TelemetryReporter.PayloadVersion;
						SystemHelpers.CopyArray(buf, 0, buf2, 1, buf.Length);
					} catch (Exception) {
					}
				}

				string s = "";
				if(buf2 != null) {
					try {
						s = StringUtil2.os(buf2);
					} catch (Exception) {
					}
				}

				return s;
			}

			/// <summary>
			/// Writes each non-null item as its index byte, an EncodeLength prefix and its UTF-8
			/// bytes. Null items are skipped but keep their index, so tags still identify fields.
			/// Example: item 2 = "abc" gives 02 03 61 62 63.
			/// </summary>
			public byte[] Serialize(ItemList<string> list) {
				ByteWriter bOut = new ByteWriter();

				for(int i = 0, sz = list.CM(); i < sz; ++i) {
					string p = list.hx(i);
					if(p != null) {
						byte[] bs = StringUtil2.QS(p, "utf-8");

						bOut.a((byte) i);
						bOut.u(this.EncodeLength(bs.Length));
						bOut.u(bs);
					}
				}
		
				return bOut.Y();
			}

			/// <summary>
			/// Lengths under 251 take one byte. Larger ones use a marker byte 252, 253 or 254,
			/// followed by 2, 3 or 8 little-endian bytes. Example: 300 = 0x12C gives 252, 0x2C,
			/// 0x01. 65535 itself fails the second test and gets the 4-byte form.
			/// </summary>
			public byte[] EncodeLength(long n) {
				byte[] bs;

				if(n < 251) {
					bs = new byte[1];
					bs[0] = (byte) (0xFF & n);
				} else if(n < 65535) {
					bs = new byte[3];
					bs[0] = (byte) 252;
					bs[1] = (byte)(0xFF & n);
					bs[2] = (byte)(0xFF & n >> 8);
				} else if(n < 16777215) {
					bs = new byte[4];
					bs[0] = (byte) 253;
					bs[1] = (byte)(0xFF & n);
					bs[2] = (byte)(0xFF & n >> 8);
					bs[3] = (byte)(0xFF & n >> 16);
				} else {
					bs = new byte[9];
					bs[0] = (byte) 254;
					bs[1] = (byte)(0xFF & n);
					bs[2] = (byte)(0xFF & n >> 8);
					bs[3] = (byte)(0xFF & n >> 16);
					bs[4] = (byte)(0xFF & n >> 24);
					bs[5] = (byte)(0xFF & n >> 32);
					bs[6] = (byte)(0xFF & n >> 40);
					bs[7] = (byte)(0xFF & n >> 48);
					bs[8] = (byte)(0xFF & n >> 56);
				}

				return bs;
			}
		}

		/// <summary>
		/// One reporting period: identity strings, per-send keys filled at snapshot time, and
		/// counters for the four event types.
		/// </summary>
		internal sealed class TelemetryRecord {
			public String Timestamp;
			public String NodeId;
			public String Product;
			public String RuntimeKey;
			public String OemKey;
			public String AssemblyInfo;
			public String Enabled;
			public String Code;
			public String Runtime;
			public String Host;
			public String ProcessName;
			public String Extra;
			public int ProcessorCount;
			public long CountType1;
			public long CountType2;
			public long CountType3;
			public long CountType4;

			public TelemetryRecord Clone() {
				TelemetryRecord ui = new TelemetryRecord();

				ui.Timestamp = this.Timestamp;
				ui.NodeId = this.NodeId;
				ui.Product = this.Product;
				ui.RuntimeKey = this.RuntimeKey;
				ui.OemKey = this.OemKey;
				ui.AssemblyInfo = this.AssemblyInfo;
				ui.Enabled = this.Enabled;
				ui.Code = this.Code;
				ui.Runtime = this.Runtime;
				ui.Host = this.Host;
				ui.ProcessName = this.ProcessName;
				ui.Extra = this.Extra;
				ui.ProcessorCount = this.ProcessorCount;
				ui.CountType1 = this.CountType1;
				ui.CountType2 = this.CountType2;
				ui.CountType3 = this.CountType3;
				ui.CountType4 = this.CountType4;

				return ui;
			}
		}

		/// <summary>
		/// Beyond the node id, version is stored as Product, oemKey as AssemblyInfo and custom as
		/// Host. nativeProcess becomes text in Code, and trial becomes TRUE or FALSE. Timestamp,
		/// RuntimeKey and OemKey stay null until TakeSnapshot fills them.
		/// </summary>
		public TelemetryReporter(string product, string version, bool trial, int nativeProcess, string oemKey, string custom) {
			current = new TelemetryRecord();

			// The product argument is the node id unless EVDEFEN_NODE_ID is set and non-empty.
			current.NodeId = this.ResolveNodeId(product);
			current.Product = version;
			current.AssemblyInfo = oemKey;
			current.Enabled = trial ? "TRUE" : "FALSE";
			current.Code = "" + nativeProcess;
			current.ProcessorCount = this.GetProcessorCount();
			current.Runtime = this.GetRuntimeInfo();
			current.Host = custom;
			current.ProcessName = this.GetProcessName();
		}

		public void SetEnabled(bool toggle) {
			enabled = toggle;
		}

		/// <summary>
		/// Adds _number to the counter for types 1 to 4 under recordLock, then calls Send in mode
		/// 4, which sends only once past the threshold and interval. An unknown type is logged, but
		/// Send still runs.
		/// </summary>
		public void Record(IDataConnection _conn, int _type, int _number) {
			if(!this.IsEnabledFor(_conn)) {
				return;
			}
			try {
				lock(recordLock) {
					switch(_type) {
						case 1 :
							current.CountType1 = current.CountType1 + _number;
							break;
						case 2 :
							current.CountType2 = current.CountType2 + _number;
							break;
						case 3 :
							current.CountType3 = current.CountType3 + _number;
							break;
						case 4 :
							current.CountType4 = current.CountType4 + _number;
							break;
						default :
							if (logger != null) {
								logger.Log(5, "TC", "Warning: Perform TK fail, Unknown type [" + _type + "]");
							}
							break;
					}
				}
				this.Send(_conn, 4);
			} catch (Exception e) {
				if (logger != null) {
					logger.Log(5, "TC", "Warning: Perform TK fail, " + StringUtil2.QA(e));
				}
			}
		}

		/// <summary>
		/// Modes 1 and 2 send at once, synchronously and on a background thread respectively,
		/// ignoring the interval. Mode 3 sends at most once per SendIntervalMillis, and mode 4 also
		/// needs CountType1 plus CountType2 of at least MinimumCount. Every mode that takes a
		/// snapshot sets lastSendTime first and clears the counters, even when HasActivity then
		/// skips the send.
		/// </summary>
		public void Send(IDataConnection _conn, int _mode) {
			if(!this.IsEnabledFor(_conn)) {
				return;
			}
			try {
				switch(_mode) {
					case 1 :
						lastSendTime = SystemHelpers.NowUnixMillis();
						TelemetryRecord info = this.TakeSnapshot(_conn);
						if(this.HasActivity(info)) {
							ProxyCheckSender c = new ProxyCheckSender(_conn, info);
							c.SetLogger(logger);
							c.SendCheck();
						}
						break;
					case 2 :
						lastSendTime = SystemHelpers.NowUnixMillis();
						TelemetryRecord info2 = this.TakeSnapshot(_conn);
						if(this.HasActivity(info2)) {
							ProxyCheckSender t = new ProxyCheckSender(_conn, info2);
							t.SetLogger(logger);
							t.SendAsync();
						}
						break;
					case 3 :
							// Checked once without the lock for a cheap exit, then again inside
							// sendLock, because another thread may have sent in between.
							if (this.WasSentRecently()) {
								break;
							}
							lock (sendLock) {
								if (this.WasSentRecently()) {
									break;
								}
								lastSendTime = SystemHelpers.NowUnixMillis();
								TelemetryRecord info3 = this.TakeSnapshot(_conn);
								if(this.HasActivity(info3)) {
									ProxyCheckSender f = new ProxyCheckSender(_conn, info3);
									f.SetLogger(logger);
									f.SendAsync();
								}
							}
						return;
					case 4 :
							// Example: CountType1 6 and CountType2 3 sum to 9, below 10, so
							// nothing is sent and the counts keep growing.
							if (this.IsBelowThreshold() || this.WasSentRecently()) {
								return;
							}
							lock (sendLock) {
								if (this.IsBelowThreshold() || this.WasSentRecently()) {
									break;
								}
								lastSendTime = SystemHelpers.NowUnixMillis();
								TelemetryRecord info4 = this.TakeSnapshot(_conn);
								if(this.HasActivity(info4)) {
									ProxyCheckSender i = new ProxyCheckSender(_conn, info4);
									i.SetLogger(logger);
									i.SendAsync();
								}
							}
						return;
					default :
						if (logger != null) {
							logger.Log(5, "TC", "Warning: Perform SD fail, Unknown send mode [" + _mode + "]");
						}
						break;
				}
			} catch (Exception e) {
				if (logger != null) {
					logger.Log(5, "TC", "Warning: Perform SD fail, " + StringUtil2.QA(e));
				}
			}
		}

		/// <summary>
		/// DisableTelemetry is parsed with StringUtil2.cS, defaulting to false. A null connection
		/// or a failed property read leaves sending enabled.
		/// </summary>
		private bool IsEnabledFor(IDataConnection _conn) {
			if (!enabled) {
				return false;
			}
			if (_conn != null) {
				try {
					if (StringUtil2.cS(_conn.GetConnectionProperty("DisableTelemetry"), false)) {
						return false;
					}
				} catch (Exception) {}
			}
			return true;
		}

		private bool IsBelowThreshold() {
			if (current != null && current.CountType1 + current.CountType2 < MinimumCount) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Example: after a send at time T, a check at T + 299999 ms is recent, and one at T +
		/// 300000 is not.
		/// </summary>
		private bool WasSentRecently() {
			if(lastSendTime > -1 && SystemHelpers.NowUnixMillis() - lastSendTime < SendIntervalMillis) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only counters 1 and 2 count as activity. A record holding only types 3 or 4 is not sent,
		/// and TakeSnapshot has already cleared those counts.
		/// </summary>
		private bool HasActivity(TelemetryRecord info) {
			if(info == null) {
				return false;
			}
			if(info.CountType1 + info.CountType2 == 0) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Under recordLock, hands back the live record and installs a copy with the counters
		/// zeroed and the per-send keys cleared, so later Record calls never touch the returned
		/// object. Outside the lock it sets Timestamp to UTC ticks divided by 10,000,000 and
		/// RuntimeKey from the rtk property, empty if that property is unavailable. OemKey comes
		/// from the OEMKey property, with an empty value stored as null.
		/// </summary>
		private TelemetryRecord TakeSnapshot(IDataConnection _conn) {
			TelemetryRecord info;

			lock(recordLock) {
				info = current;
				current = current.Clone();
				current.Timestamp = null;
				current.RuntimeKey = null;
				current.OemKey = null;
				current.CountType1 = 0;
				current.CountType2 = 0;
				current.CountType3 = 0;
				current.CountType4 = 0;
			}

			string s = "";
			string t = null;
			if(_conn != null) {
				try {
					s = _conn.GetConnectionProperty("rtk");
				} catch (Exception) {
				}
				try {
					if(StringUtil2.ge(info.OemKey)) {
						t = _conn.GetConnectionProperty("OEMKey");
					}
					if(StringUtil2.ge(t)) {
						t = null;
					}
				} catch (Exception) {
				}
			}

			info.Timestamp = "" + DateValue.UtcNow().GetTicks() / 10000000;
			info.RuntimeKey = s;
			info.OemKey = t;
			
			return info;
		}

		/// <summary>
		/// Returns -1 when the processor count cannot be read.
		/// </summary>
		private int GetProcessorCount() {
			int i = -1;
			try {
				i = Environment.ProcessorCount;
			} catch (Exception) {
			}
			return i;
		}

		private String ResolveNodeId(String s) {
			try {
				string str = Environment.GetEnvironmentVariable(NodeIdVariable);
				if(!StringUtil2.ge(str)) {
					s = str;
				}
			} catch (Exception) {
			}
			return s;
		}

		/// <summary>
		/// Without an override, the result is the fixed runtime text, ';' and Environment.Version.
		/// If the environment read throws, unknown remains.
		/// </summary>
		private String GetRuntimeInfo() {
			string s = "unknown";
			try {
				// A non-empty EVDEFEN_ASSEMBLY_INFO overrides the detected runtime string.
				s = Environment.GetEnvironmentVariable(AssemblyInfoVariable);
				if(!StringUtil2.ge(s)) {
					return s;
				}

				s = "netstandard 2.0";
				s = s + ";" + Environment.Version;
			} catch (Exception) {
			}

			return s;
		}

		private String GetProcessName() {
			return Process.GetCurrentProcess().ProcessName;
		}

		/// <summary>
		/// Builds four 32-bit key words from the first 16 UTF-8 bytes of the password, zero-padded
		/// and read little-endian, and encrypts data in pairs of words.
		/// </summary>
		internal sealed class XteaCipher {
			private uint[] key;

			public XteaCipher(string password) {
				byte[] buffer = new byte[16];
				try {
					byte[] bs = StringUtil2.QS(password, "utf-8");
					SystemHelpers.CopyArray(bs, 0, buffer, 0, bs.Length < 16 ? bs.Length : 16);
				} catch (Exception) {
				}
			
				this.key = new uint[4];
				int i = 0;
				for(int j = 0 ; j < 4 ; ++j) {
					this.key[j] = (uint) ((buffer[i++] & 0xFF) | (buffer[i++] & 0xFF) << 8 | (buffer[i++] & 0xFF) << 16) | (uint)((buffer[i++] & 0xFF) << 24);
				}
			}

			/// <summary>
			/// Word 0 holds the input length unencrypted. It is followed by the input packed
			/// big-endian and padded to a multiple of 8 bytes. Pairs from word 1 onward are
			/// encrypted, then every word is written out big-endian. Example: 10 bytes give n = 4
			/// data words, 5 words in all, and 20 output bytes. Null or empty input returns an
			/// empty array.
			/// </summary>
			public byte[] Encrypt(byte[] bArray) {
				if(bArray == null || bArray.Length < 1) {
					return new byte[0];
				}

				int n = (bArray.Length / 8 + ((bArray.Length % 8) == 0 ? 0 : 1)) * 2;
				uint[] buf = new uint[n + 1];
				buf[0] = (uint) bArray.Length;

				byte[] bArray2 = new byte[(n + 1) * 4];
				PackBytes(bArray, 0, buf, 1);
				this.EncryptBlocks(buf, 1, this.key);
				this.UnpackWords(buf, 0, bArray2, 0);

				return bArray2;
			}

			/// <summary>
			/// Each pair of words gets 32 rounds: 0x9E3779B9 is added to sum, then z is mixed into
			/// y and y into z using the four key words. n is even, so the pairs end exactly at the
			/// array's end.
			/// </summary>
			private void EncryptBlocks(uint[] buf, int offset, uint[] key) {
				uint y, z, sum;
				uint Zi = 0x9E3779B9;

				for(int i = offset, n = buf.Length ; i < n ; i += 2) {
					y = buf[i];
					z = buf[i + 1];
					sum = 0;
					int q;
					for(q = 32 ; q-- > 0 ; ) {
						sum += Zi;
						y += ((z << 4) + key[0] ^ z) + (sum ^ z >> 5) + key[1];
						z += ((y << 4) + key[2] ^ y) + (sum ^ y >> 5) + key[3];
			        }
					buf[i] = y;
					buf[i + 1] = z;
				}
			}

			/// <summary>
			/// Fills each word from its most significant byte down. The bound check stops a fresh
			/// word being cleared past the end when the input exactly fills the last word.
			/// </summary>
			private void PackBytes(byte[] bArray, int offset, uint[] buff, int number) {
				int n = 24;
				buff[number] = 0;

				for(int i = offset, j = number ; i < bArray.Length ; ++i) {
					buff[j] |= (uint)((bArray[i] & 0xFF) << n);
					if(n == 0) {
						++j;
						n = 24;
						if(j < buff.Length) {
							buff[j] = 0;
						}
					} else {
						n -= 8;
					}
				}
			}

			/// <summary>
			/// Writes bytes most significant first, moving to the next word after every four.
			/// </summary>
			private void UnpackWords(uint[] buf, int offset, byte[] bArray, int number) {
				int n = 0;
				int k = bArray.Length;
				for(int i = offset, j = number ; j < k ; ++j) {
					bArray[j] = (byte)(buf[i] >> 24 - 8 * n & 0xFF);
					++n;
					if(n == 4) {
						n = 0;
						++i;
					}
				}
			}
		}
	}
}
