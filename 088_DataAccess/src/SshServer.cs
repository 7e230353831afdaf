/*
 * Configures and runs an SSH server endpoint. It also drives an interactive shell over a session
 * channel, and supplies shared request formats and session-channel state. SshServer holds
 * algorithm lists, authentication, logging, keep-alive and alternate-certificate settings, and
 * exposes them as named text settings through ConfigureParameter. CreateConnection copies those
 * settings into each new SftpChannelBase. Connection and channel events are forwarded to an
 * optional ServerEventListener, and a server-wide channel table is kept in step with them.
 * TerminalShellChannel sends output to an optional TerminalOutputSink and waits for a configured
 * shell prompt, answering extra user and password prompts on the way.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace DataAccess
{
	internal partial class SshServer : SecureServer
	{
		/// <summary>
		/// Primary host key handed to every new connection. SetActive refuses to start while it is
		/// null or has no private key, and its key type decides which public key algorithms
		/// GetPublicKeyAlgorithms can offer.
		/// </summary>
		private CertificateHandle certificate;
		/// <summary>
		/// When true, NotifyChannelClose closes the channel itself before telling the listener.
		/// </summary>
		private bool shutdownChannelOnEof;
		private int gssapiMechanisms;
		private bool logDebug;
		/// <summary>
		/// Set only when the owner passed to the constructor implements ServerEventListener. Every
		/// On and Notify method checks it for null, so events are simply dropped without one.
		/// </summary>
		private ServerEventListener listener;
		/// <summary>
		/// Zero or less turns off the per-connection idle ticks in CheckReceiveTimeouts. It is
		/// written through SetIdleTimeout and copied into each connection at creation.
		/// </summary>
		private int keepAliveInterval;
		private bool fireAuthRequestAfterSig;
		
		/// <summary>
		/// Preference-ordered algorithm lists that start from the AlgorithmNames defaults. The list
		/// setters replace them with filtered arrays, and Initialize puts the defaults back.
		/// </summary>
		string[]	keyExchangeAlgorithms = AlgorithmNames.NonGssKeyExchangeAlgorithms;
		string[]	publicKeyAlgorithms = AlgorithmNames.HostKeyAlgorithmOrder;
		string[]	encryptionAlgorithms = AlgorithmNames.CipherAlgorithmOrder;
		string[]	macAlgorithms = AlgorithmNames.MacAlgorithmOrder;
		string[]	compressionAlgorithms = AlgorithmNames.CompressionAlgorithmOrder;
		
		/// <summary>
		/// Server-wide table of live channels keyed by channel name. NotifyChannelAdded fills it,
		/// NotifyChannelRemoved and OnDisconnected remove entries, and GetChannel reads it for
		/// channel-scoped settings such as AcceptData.
		/// </summary>
		Hashtable channels = new System.Collections.Hashtable();
		
		/// <summary>
		/// Assigned only by IsAllowedClient after the value has matched versionPattern, and copied
		/// to each connection as its local version.
		/// </summary>
		string serverSshVersion = "";
		string authenticationMethods = "password,publickey";
		/// <summary>
		/// 1073741824 is 2^30. The value is handed unchanged to each new connection through
		/// SetRekeyThreshold.
		/// </summary>
		long rekeyThreshold = 1073741824;
		
		ObjectList3 configItems = new ObjectList3();
		
		string userName = "";
		string kerberosSpn = "";
		int maxAuthAttempts = 3;
		int maxPacketSize = 16384; // 16KB
		bool utf8Auth = true;
		
		int keepAliveCountMax = 5;
		int logLevel = 1;
		/// <summary>
		/// Comma-separated wildcard patterns that IsAllowedClient checks version strings against.
		/// Initialize does not reset it, so a custom pattern stays in force after ResetState.
		/// </summary>
		string versionPattern = "*SSH-1.99-*,*SSH-2.0-*";
		/// <summary>
		/// Stored through FilterSignatureAlgorithms when set, filtered again when read, and passed
		/// to each connection as comma text.
		/// </summary>
		string[] pubKeyAuthSigAlgorithms = new string[]{"ssh-rsa","rsa-sha2-256","rsa-sha2-512","x509v3-sign-rsa","ssh-dss","x509v3-sign-dss","ecdsa-sha2-nistp256","ecdsa-sha2-nistp384","ecdsa-sha2-nistp521","ssh-ed25519"};
		bool sendExtInfoCReply = true;
		/// <summary>
		/// Passed as is to SetStrictKexMode on every new connection, and read and written as a
		/// number through UseStrictKeyExchange.
		/// </summary>
		int useStrictKex = 1;
		
		
		/// <summary>
		/// Extra host key handles addressed by index through the AltSSHCert* settings. Their
		/// algorithms are appended after the primary certificate's, and each connection receives
		/// the whole list through SetAdditionalKeys.
		/// </summary>
		ObjectList3 altCertificates = new ObjectList3();
		
		/// <summary>
		/// The listener must be captured before Initialize runs, because Initialize does not touch
		/// it.
		/// </summary>
		public SshServer(object owner, object host) : base(owner, host)
		{
			if (owner is ServerEventListener)
			{
				listener = (ServerEventListener) owner;
			}
			Initialize();
		}
		
		/// <summary>
		/// Restores defaults for the constructor and for ResetState. Fields not assigned here keep
		/// their current values across a reset, including versionPattern, keepAliveInterval,
		/// keepAliveCountMax, maxPacketSize, logDebug, sendExtInfoCReply, useStrictKex,
		/// pubKeyAuthSigAlgorithms and altCertificates.
		/// </summary>
		private void  Initialize()
		{
			this.channels = new System.Collections.Hashtable();
			keyExchangeAlgorithms = AlgorithmNames.NonGssKeyExchangeAlgorithms;
			publicKeyAlgorithms = AlgorithmNames.HostKeyAlgorithmOrder;
			this.encryptionAlgorithms = AlgorithmNames.CipherAlgorithmOrder;
			macAlgorithms = AlgorithmNames.MacAlgorithmOrder;
			compressionAlgorithms = AlgorithmNames.CompressionAlgorithmOrder;
			certificate = null;
			serverSshVersion = "";
			this.authenticationMethods = "password,publickey";
			shutdownChannelOnEof = false;
			rekeyThreshold = 1073741824;
			configItems = new ObjectList3();
			this.userName = "";
			gssapiMechanisms = 0;
			this.kerberosSpn = "";
			maxAuthAttempts = 3;
			utf8Auth = true;
			logLevel = 1;
			em(22);
			// Goes through the SetThrottleLevel override, which rejects only negative values.
			SetThrottleLevel(60);
			
			// The default version string is set through IsAllowedClient, so it must match the
			// current versionPattern or error 1002 is thrown from here.
			IsAllowedClient("SSH-2.0-IPWorks SSH Daemon 2022");
			SetPreservingState(true);
			SetSessionKey(EmptyBytes.hml);
		}

		/// <summary>
		/// Returns the Utf8Auth setting.
		/// </summary>
		public bool AcceptLoop()
		{
			return utf8Auth;
		}
		
		public CertificateHandle GetServerCertificate()
		{
			return certificate;
		}
		
		public ObjectList3 GetAltCertificates()
		{
			return altCertificates;
		}
		
		public string[] GetCompressionAlgorithms()
		{
			return compressionAlgorithms;
		}
		
		/// <summary>
		/// Returns the encryption list filtered again on read. It backs the SSHEncryptionAlgorithms
		/// setting and each new connection's encryption list.
		/// </summary>
		public string[] GetPortRange()
		{
			return AlgorithmNames.FilterCipherAlgorithms(this.encryptionAlgorithms);
		}
		
		public string[] GetKeyExchangeAlgorithms()
		{
			return AlgorithmNames.FilterKeyExchangeAlgorithms(keyExchangeAlgorithms);
		}
		
		/// <summary>
		/// Returns the filtered MAC list. SetActive calls base.IsListening instead, which is a
		/// different member.
		/// </summary>
		public string[] IsListening()
		{
			return AlgorithmNames.FilterMacAlgorithms(macAlgorithms);
		}
		
		public string[] GetPubKeyAuthSigAlgorithms()
		{
			return AlgorithmNames.FilterSignatureAlgorithms(pubKeyAuthSigAlgorithms);
		}
		
		public string[] GetPublicKeyAlgorithms()
		{
			return GetPublicKeyAlgorithmsFor(certificate, true);
		}
		
		/// <summary>
		/// Gathers the algorithms that cert and, when requested, the alternates can sign with, then
		/// narrows the configured publicKeyAlgorithms to them. Example: a self-signed RSA primary
		/// gives rsa-sha2-256, rsa-sha2-512 and ssh-rsa, and an alternate on Curve256 adds
		/// ecdsa-sha2-nistp256. The result is whatever FilterAlgorithms returns for the configured
		/// list against those four names.
		/// </summary>
		public string[] GetPublicKeyAlgorithmsFor(CertificateHandle cert, bool withAlternates)
		{
			ObjectList3 q = new ObjectList3();
			
			// Index 0 is the given certificate and indices 1..Count are the alternates (when they
			// are asked for), so the primary certificate's algorithms come first; duplicates are
			// dropped, keeping first-seen order.
			for (int i = 0; i < (withAlternates ? altCertificates.Count : 0) + 1; i++)
			{
				string[] algos = GetCertificateAlgorithms(i == 0?cert:(CertificateHandle) altCertificates[i - 1]);
				if (algos!=null)
				{
					for (int j = 0; j < algos.Length; j++)
					{
						if (!q.Contains(algos[j]))
							q.Add(algos[j]);
					}
				}
			}
			
			// If no certificate yields a recognised key, the configured list is returned
			// unfiltered.
			if (q.Count == 0)
				return publicKeyAlgorithms;
			
			// When FilterAlgorithms throws EdiException, an empty array comes back instead, and
			// CreateConnection turns that into error 1005.
			try
			{
				return AlgorithmNames.FilterAlgorithms(publicKeyAlgorithms,"public key", ((string[])q.ToArray(typeof(string))));
			}
			catch (EdiException)
			{
				return new string[0];
			}
		}
		
		/// <summary>
		/// Each text getter hands its array to StringUtil2.Gk with a comma separator.
		/// ConfigureParameter uses these getters to answer reads.
		/// </summary>
		public string GetCompressionAlgorithmsText()
		{
			return StringUtil2.Gk(",", GetCompressionAlgorithms());
		}
		
		public string GetBoundPort()
		{
			return StringUtil2.Gk(",", this.GetPortRange());
		}
		
		public string GetKeyExchangeAlgorithmsText()
		{
			return StringUtil2.Gk(",", this.GetKeyExchangeAlgorithms());
		}
		
		public string GetBindExclusively()
		{
			return StringUtil2.Gk(",", IsListening());
		}
		
		public string GetPublicKeyAlgorithmsText()
		{
			return StringUtil2.Gk(",", GetPublicKeyAlgorithms());
		}
		
		public string GetPubKeyAuthSigAlgorithmsText()
		{
			return StringUtil2.Gk(",", this.GetPubKeyAuthSigAlgorithms());
		}
		
		public bool IsSendExtInfoCReply()
		{
			return sendExtInfoCReply;
		}
		
		public int GetKeepAliveInterval()
		{
			return keepAliveInterval;
		}
		
		public int GetKeepAliveCountMax()
		{
			return this.keepAliveCountMax;
		}
		
		public int GetMaxPacketSize()
		{
			return maxPacketSize;
		}
		
		public bool IsFireAuthRequestAfterSig()
		{
			return fireAuthRequestAfterSig;
		}
		
		public int GetMaxAuthAttempts()
		{
			return maxAuthAttempts;
		}
		
		public string GetUserName()
		{
			return userName;
		}
		
		/// <summary>
		/// A null value is stored as the empty string.
		/// </summary>
		public void SetUserName(string value)
		{
			userName = value != null?value:"";
		}
		
		public ObjectList3 GetConfigItems()
		{
			return configItems;
		}
		
		public int GetGssapiMechanisms()
		{
			return gssapiMechanisms;
		}
		
		public void  SetGssapiMechanisms(int value)
		{
			gssapiMechanisms = value;
		}
		public override string cs()
		{
			return kerberosSpn;
		}
		public void  IsHostName(string value)
		{
			kerberosSpn = value;
		}
		public override int GetLogLevel()
		{
			return logLevel;
		}
		public override void  SetLogLevel(int value)
		{
			logLevel = value;
		}
		public bool IsLogDebug()
		{
			return logDebug;
		}
		public void  SetRekeyThreshold(long value)
		{
			rekeyThreshold = value;
		}
		public long GetRekeyThreshold()
		{
			return rekeyThreshold;
		}
		/// <summary>
		/// Only keepAliveInterval takes effect here: CheckReceiveTimeouts reads it, and
		/// CreateConnection copies it into new connections.
		/// </summary>
		public void  SetIdleTimeout(int value)
		{
			keepAliveInterval = value;
			ApplyKeepAliveInterval(value);
		}
		/// <summary>
		/// The base state is reset first, then this class's defaults are reapplied.
		/// </summary>
		public override void  ResetState()
		{
			base.ResetState();
			Initialize();
		}
		
		/// <summary>
		/// Serves named settings as text. When pn.S() is true, the matching branch returns the
		/// current value. Otherwise it applies pn's value and the method falls through to return
		/// "". Names that no branch matches go to the base class. Branches guarded by "&amp;&amp;
		/// pn.S()" are read-only here, so a write to such a name drops through to the base class.
		/// </summary>
		protected internal override string ConfigureParameter(SettingRequest pn)
		{
			if (pn.a("ServerSSHVersion") || pn.a("ServerSSHVersionString"))
			{
				if (pn.S())
				{
					return GetRemoteSshVersion();
				}
				else
				{
					IsAllowedClient(pn.T());
				}
			}
			else if ((pn.a("ClientSSHVersion") || pn.a("ClientSSHVersionString")) && pn.S())
			{
				// The connection is looked up by the id from pn.Y(). An unknown id yields "".
				string connectionId = pn.Y();
				SftpChannelBase conn = (SftpChannelBase) base.GetConnection(connectionId);
				if (conn != null)
					return conn.ReadLine();
			}
			else if (pn.a("ShutdownChannelOutputOnEOF") || pn.a("ShutdownChannelOnEOF"))
			{
				if (pn.S())
				{
					return (shutdownChannelOnEof).ToString();
				}
				else
				{
					shutdownChannelOnEof = pn.b();
				}
			}
			else if (pn.a("SSHEncryptionAlgorithms"))
			{
				if (pn.S())
				{
					return GetBoundPort();
				}
				else
				{
					SetEncryptionAlgorithms(pn.T());
				}
			}
			else if (pn.a("SSHMacAlgorithms"))
			{
				if (pn.S())
				{
					return GetBindExclusively();
				}
				else
				{
					SetMacAlgorithms(pn.T());
				}
			}
			else if (pn.a("SSHCompressionAlgorithms"))
			{
				if (pn.S())
				{
					return GetCompressionAlgorithmsText();
				}
				else
				{
					SetCompressionAlgorithms(pn.T());
				}
			}
			else if (pn.a("SSHKeyExchangeAlgorithms"))
			{
				if (pn.S())
				{
					return GetKeyExchangeAlgorithmsText();
				}
				else
				{
					SetKeyExchangeAlgorithms(pn.T());
				}
			}
			else if (pn.a("SSHPublicKeyAlgorithms"))
			{
				if (pn.S())
				{
					return GetPublicKeyAlgorithmsText();
				}
				else
				{
					SetPublicKeyAlgorithms(pn.T());
				}
			}
			else if (pn.a("GSSAPIMechanisms"))
			{
				if (pn.S())
				{
					return "" + GetGssapiMechanisms();
				}
				else
				{
					SetGssapiMechanisms(pn.J());
				}
			}
			else if (pn.a("KerberosSPN"))
			{
				if (pn.S())
				{
					return this.cs();
				}
				else
				{
					IsHostName(pn.T());
				}
			}
			else if (pn.a("LogDebug"))
			{
				if (pn.S())
				{
					return (logDebug).ToString();
				}
				else
				{
					logDebug = pn.b();
				}
			}
			else if (pn.a("LogSSHPackets"))
			{
				// Reading reports true when logLevel is above 1. Writing true sets 3, and writing
				// false caps the level at 1. For example, 3 becomes 1, while 0 stays 0.
				if (pn.S())
				{
					return (logLevel > 1).ToString();
				}
				else
				{
					if (pn.b())
					{
						logLevel=3;
					}
					else
					{
						logLevel = (logLevel < 1?logLevel:1);
					}
				}
			}
			else if (pn.a("LogSSHPacketsBytes"))
			{
				// Same pattern with a cap of 2: writing false turns 3 into 2 and leaves 1
				// unchanged. Reading reports true only above 2.
				if (pn.S())
				{
					return (logLevel > 2).ToString();
				}
				else
				{
					if (pn.b())
						logLevel=3;
					else
						logLevel = (logLevel < 2?logLevel:2);
				}
			}
			else if (pn.a("KeyRenegotiationThreshold"))
			{
				if (pn.S())
				{
					return GetRekeyThreshold() + "";
				}
				else
				{
					SetRekeyThreshold(pn.R());
				}
			}
			else if (pn.a("MaxAuthAttempts"))
			{
				if (pn.S())
				{
					return maxAuthAttempts + "";
				}
				else
				{
					maxAuthAttempts = pn.J();
				}
			}
			else if (pn.a("UserAuthBanner"))
			{
				// Per-connection setting. When no connection has this id, both reads and writes
				// fall through to return "".
				string connectionId = pn.Y();
				SftpChannelBase conn = (SftpChannelBase) base.GetConnection(connectionId);
				if (conn != null)
				{
					if (pn.S())
					{
						return conn.g();
					}
					conn.b(pn.T());
				}
			}
			else if (pn.a("KeyboardInteractivePrompts"))
			{
				string connectionId = pn.Y();
				SftpChannelBase conn = (SftpChannelBase) base.GetConnection(connectionId);
				if (conn != null)
				{
					if (pn.S())
					{
						return conn.b();
					}
					conn.l(pn.T());
				}
			}
			else if (pn.a("AcceptData") && !StringUtil2.TQ(pn.Y()))
			{
				if (pn.S())
				{
					return GetChannel(pn.Y()).IsActive().ToString();
				}
				else
				{
					GetChannel(pn.Y()).SetActive(pn.b());
				}
			}
			else if (pn.a("Utf8Auth"))
			{
				if (pn.S())
				{
					return (utf8Auth).ToString();
				}
				else
				{
					utf8Auth = pn.b();
				}
			}
			else if (pn.a("SSHKeepAliveInterval"))
			{
				if (pn.S())
				{
					return keepAliveInterval + "";
				}
				else
				{
					SetIdleTimeout(pn.J());
				}
			}
			else if (pn.a("SSHKeepAliveCountMax"))
			{
				if (pn.S())
				{
					return keepAliveCountMax + "";
				}
				else
				{
					keepAliveCountMax = pn.J();
				}
			}
			else if (pn.a("LogLevel"))
			{
				if (pn.S())
				{
					return logLevel + "";
				}
				else
				{
					logLevel = pn.J();
				}
			}
			else if (pn.a("SSHVersionPattern"))
			{
				if (pn.S())
				{
					return versionPattern;
				}
				else
				{
					versionPattern = pn.p();
				}
			}
			else if (pn.a("SSHPubKeyAuthSigAlgorithms"))
			{
				if (pn.S())
				{
					return GetPubKeyAuthSigAlgorithmsText();
				}
				else
				{
					SetPubKeyAuthSigAlgorithms(pn.T());
				}
			}
			else if (pn.a("SendExtInfoCReply"))
			{
				if (pn.S())
				{
					return (sendExtInfoCReply).ToString();
				}
				else
				{
					sendExtInfoCReply = pn.b();
				}
			}
			else if (pn.a("AltSSHCertCount"))
			{
				// Reading returns the current number of alternate certificates.
				if (pn.S())
				{
					return altCertificates.Count + "";
				}
				int count = pn.J();
				// Growth path. With 1 handle present and count 3, two empty CertificateHandle
				// objects are added, so indexes 1 and 2 can then be configured. Any other count
				// goes to altCertificates.f.
				if (count > 0 && altCertificates.Count < count)
				{
					while (count > 0 && altCertificates.Count < count)
					{
						altCertificates.Add(new CertificateHandle());
					}
				}
				else
				{
					altCertificates.f(count);
				}
			}
			else if (pn.a("AltSSHCertStoreType"))
			{
				// The index comes from pn.a(). An index at or past Count returns "" for both reads
				// and writes, so AltSSHCertCount must be raised first.
				int index = pn.a();
				if (index >= altCertificates.Count)
				{
					return "";
				}
				if (pn.S())
				{
					return ((CertificateHandle) altCertificates[index]).GetStoreType() + "";
				}
				((CertificateHandle) altCertificates[index]).SetStoreType(pn.J());
			}
			else if (pn.a("AltSSHCertStore"))
			{
				int index = pn.a();
				if (index >= altCertificates.Count)
				{
					return "";
				}
				if (pn.S())
				{
					return StringUtil2.xR(((CertificateHandle) altCertificates[index]).GetStoreBytes());
				}
				((CertificateHandle) altCertificates[index]).SetStoreBytes(StringUtil2.xI(pn.p()));
			}
			else if (pn.a("AltSSHCertStorePassword"))
			{
				int index = pn.a();
				if (index >= altCertificates.Count)
				{
					return "";
				}
				if (pn.S())
				{
					return ((CertificateHandle) altCertificates[index]).GetPassword();
				}
				((CertificateHandle) altCertificates[index]).SetPassword(pn.p());
			}
			else if (pn.a("AltSSHCertSubject"))
			{
				// Reading this setting returns GetIssuerName of the handle, while writing passes
				// the value to LoadFromStore.
				int index = pn.a();
				if (index >= altCertificates.Count)
				{
					return "";
				}
				if (pn.S())
				{
					return ((CertificateHandle) altCertificates[index]).GetIssuerName();
				}
				((CertificateHandle) altCertificates[index]).LoadFromStore(pn.p());
			}
			else if (pn.a("MaxPacketSize"))
			{
				if (pn.S())
				{
					return maxPacketSize + "";
				}
				else
				{
					maxPacketSize = pn.J();
				}
			}
			else if (pn.a("FireAuthRequestAfterSig"))
			{
				if (pn.S())
				{
					return (fireAuthRequestAfterSig).ToString();
				}
				else
				{
					fireAuthRequestAfterSig = pn.b();
				}
			}
			else if (pn.a("UseStrictKeyExchange"))
			{
				if (pn.S())
				{
					return useStrictKex + "";
				}
				else
				{
					useStrictKex = pn.J();
				}
			}
			else if (pn.a("NegotiatedStrictKex") && pn.S())
			{
				string connectionId = pn.Y();
				SftpChannelBase conn = (SftpChannelBase) base.GetConnection(connectionId);
				if (conn != null)
				{
					return conn.IsRemoteStrictKex().ToString();
				}
			}
			else
			{
				return base.ConfigureParameter(pn);
			}
			return "";
		}
		
		public string GetRemoteSshVersion()
		{
			return this.serverSshVersion;
		}
		
		/// <summary>
		/// Accepts a version string only if SshTransport.MatchesAnyPattern finds it in
		/// versionPattern. Otherwise it throws error 1002 and leaves serverSshVersion unchanged.
		/// </summary>
		public void IsAllowedClient(string value)
		{
			if (!SshTransport.MatchesAnyPattern(value, versionPattern))
			{
				string emsg = "Unrecognized remote SSH version string format: " + value;
				throw new EdiException(1002, emsg);
			}
			serverSshVersion = value;
		}
		
		public string GetAuthenticationMethods()
		{
			return authenticationMethods;
		}
		
		public void  SetAuthenticationMethods(string value)
		{
			authenticationMethods = value;
		}
		
		/// <summary>
		/// Negative values throw error 202, and zero is accepted.
		/// </summary>
		public override void SetThrottleLevel(int value)
		{
			if (value < 0)
			{
				throw new EdiException(202,"DefaultTimeout must be a positive value.");
			}
			else
				base.SetThrottleLevel(value);
		}

		/// <summary>
		/// Each text setter passes the comma-separated value to StringUtil2.M and hands the
		/// resulting array to the matching list setter below.
		/// </summary>
		public void SetCompressionAlgorithms(string value)
		{
			SetCompressionAlgorithmsList(StringUtil2.M(value, ",", true));
		}
		
		public void SetEncryptionAlgorithms(string value)
		{
			SetEncryptionAlgorithmsList(StringUtil2.M(value, ",", true));
		}
		
		public void SetKeyExchangeAlgorithms(string value)
		{
			SetKeyExchangeAlgorithmsList(StringUtil2.M(value, ",", true));
		}

		public void  SetMacAlgorithms(string value)
		{
			SetMacAlgorithmsList(StringUtil2.M(value, ",", true));
		}
		
		public void SetPublicKeyAlgorithms(string value)
		{
			SetPublicKeyAlgorithmsList(StringUtil2.M(value, ",", true));
		}
		
		public void SetPubKeyAuthSigAlgorithms(string value)
		{
			SetPubKeyAuthSigAlgorithmsList(StringUtil2.M(value, ",", true));
		}

		/// <summary>
		/// Each list setter stores only what its AlgorithmNames filter returns. Several getters
		/// filter again on read, so the defaults pass through the same filter.
		/// </summary>
		public void SetCompressionAlgorithmsList(string[] value)
		{
			compressionAlgorithms = AlgorithmNames.FilterCompressionAlgorithms(value);
		}
		
		public void SetEncryptionAlgorithmsList(string[] value)
		{
			this.encryptionAlgorithms = AlgorithmNames.FilterCipherAlgorithms(value);
		}
		
		public void SetKeyExchangeAlgorithmsList(string[] value)
		{
			keyExchangeAlgorithms = AlgorithmNames.FilterKeyExchangeAlgorithms(value);
		}
		
		public void  SetMacAlgorithmsList(string[] value)
		{
			macAlgorithms = AlgorithmNames.FilterMacAlgorithms(value);
		}
		
		public void SetPublicKeyAlgorithmsList(string[] value)
		{
			publicKeyAlgorithms = AlgorithmNames.FilterHostKeyAlgorithms(value);
		}
		
		public void SetPubKeyAuthSigAlgorithmsList(string[] value)
		{
			pubKeyAuthSigAlgorithms = AlgorithmNames.FilterSignatureAlgorithms(value);
		}
		
		/// <summary>
		/// Does nothing when value already equals base.IsListening(). Starting needs a certificate
		/// with a private key, or it throws 1301.
		/// </summary>
		public override void SetActive(bool value)
		{
			if (value == base.IsListening())
			{
				return ;
			}
			if (value)
			{
				if (certificate == null || !certificate.HasPrivateKey())
				{
					throw new EdiException(1301, "No server certificate specified or no private key found.");
				}
			}
			base.SetActive(value);
			ApplyKeepAliveInterval(keepAliveInterval);
		}

		/// <summary>
		/// Throws error 1021 for an unknown id rather than returning null.
		/// </summary>
		public SshChannel GetChannel(string channelId)
		{
			if (!channels.ContainsKey(channelId))
			{
				throw new EdiException(1021, "Invalid channel id.");
			}
			else
				return (SshChannel) DictionaryUtil.Y(channels, channelId);
		}

		/// <summary>
		/// Sends close and then EOF on the channel found by id, so an unknown id throws 1021 before
		/// anything is sent.
		/// </summary>
		public void CloseChannel(string channelId)
		{
			SshChannel c = GetChannel(channelId);
			c.SendClose();
			c.SendEof();
		}
		
		protected internal void  ApplyKeepAliveInterval(int value)
		{
		}
		
		/// <summary>
		/// Builds a connection from a snapshot of the current settings, so changes made later to
		/// scalar settings do not reach connections that already exist.
		/// </summary>
		protected internal override ChannelBase CreateConnection(System.Net.Sockets.Socket socket, string connectionId)
		{
			SftpChannelBase connNew = new SftpChannelBase(this, socket, connectionId);
			connNew.SetHostKey(certificate);
			connNew.SetAdditionalKeys(altCertificates);
			
			connNew.SetCompressionList(GetCompressionAlgorithms());
			connNew.SetEncryptionList(GetPortRange());
			connNew.SetKexList(this.GetKeyExchangeAlgorithms());
			connNew.SetMacList(IsListening());
			
			string[] AvailableClientAlgorithms = GetPublicKeyAlgorithms();
			// An empty list means neither the certificate nor the alternates matches any
			// configured public key algorithm. The connection is abandoned with error 1005 before
			// it is returned.
			if (AvailableClientAlgorithms.Length == 0)
			{
				throw new EdiException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
			}
			connNew.SetPublicKeyList(AvailableClientAlgorithms);
			
			connNew.SetSignatureAlgorithms(GetPubKeyAuthSigAlgorithmsText());
			connNew.SetReexchangeAllowed(IsSendExtInfoCReply());
			connNew.SetLocalVersion(serverSshVersion);
			
			connNew.J(GetGssapiMechanisms());
			connNew.g(cs());
			connNew.Qj("LogDebug=" + IsLogDebug().ToString());
			connNew.SetLogLevel(GetLogLevel());
			connNew.E(GetAuthenticationMethods());
			connNew.SetRekeyThreshold(GetRekeyThreshold());
			connNew.q(maxAuthAttempts);
			connNew.SetMaxPacketSize(GetMaxPacketSize());
			connNew.SetKeepAliveInterval(GetKeepAliveInterval());
			connNew.SetKeepAliveCountMax(GetKeepAliveCountMax());
			connNew.SetSuppressReplies(IsFireAuthRequestAfterSig());
			((SshTransport) connNew).SetStrictKexMode(useStrictKex);
			
			// When base.p() is non-empty, it is joined to the connection id with "_" and passed to
			// the connection's E.
			if (base.p().Length > 0)
			{
				((ConnectionBase) connNew).E(base.p() + "_" + connectionId);
			}
			return connNew;
		}
		/// <summary>
		/// After the base timeout handling, each connection with a positive keep-alive interval
		/// gets OnIdleTick, but only when the server-wide interval is also positive.
		/// </summary>
		internal override void CheckReceiveTimeouts(int ticks)
		{
			base.CheckReceiveTimeouts(ticks);
			if (keepAliveInterval > 0)
			{
				// The loop enumerates a Clone of connections, so connections added or removed
				// while ticking do not change the table being enumerated.
				Hashtable Connections = (Hashtable)connections.Clone();
				IEnumerator ise = DictionaryUtil.h(Connections);
				while (ise.MoveNext())
				{
					object key = ise.Current;
					SftpChannelBase cc = (SftpChannelBase) DictionaryUtil.Y(Connections,key);
					if (cc != null && cc.GetKeepAliveInterval() > 0)
						cc.OnIdleTick(ticks);
				}
			}
		}

		/// <summary>
		/// Each accepted connection has ResetCryptoState called on it before it starts.
		/// </summary>
		protected internal override void StartConnection(object connection)
		{
			((SftpChannelBase) connection).ResetCryptoState();
		}

		/// <summary>
		/// Maps a certificate to the host key algorithm names its key can serve. Key types and
		/// curves outside the listed cases fall through to null, and GetPublicKeyAlgorithmsFor
		/// skips null.
		/// </summary>
		private string[] GetCertificateAlgorithms(CertificateHandle CurrentCert)
		{
			if (CurrentCert == null)
			{
				return null;
			}
			else if (CurrentCert.GetKeyType() == 1) // 1 - Rsa 
			{
				// A certificate that is not self-signed also offers the x509v3 form of the
				// algorithm.
				if (CurrentCert.IsSelfSigned())
					return new string[]{"rsa-sha2-256","rsa-sha2-512","ssh-rsa"};
				else
					return new string[]{"rsa-sha2-256","rsa-sha2-512","ssh-rsa","x509v3-sign-rsa"};
			}
			else if (CurrentCert.GetKeyType() == 3) // 3 - Ecdsa
			{
				SshKeyBlob pubKey = (SshKeyBlob) SshTransport.ExtractKeyParameters(CurrentCert, true);
				switch (pubKey.bmw)
				{
					case 0: // Curve256
					return		new string[]{"ecdsa-sha2-nistp256"};
					case 1: // Curve384
						return		new string[]{"ecdsa-sha2-nistp384"};
					case 2: // Curve521
						return		new string[]{"ecdsa-sha2-nistp521"};
				}
			}
			else if (CurrentCert.GetKeyType() == 4) // 4 - EdDsa
			{
				// While EmptyBytes.hmp is true, an EdDSA key raises error 271 instead of returning
				// names.
				if (EmptyBytes.hmp)
					throw new EdiException(271, "EdDSA is not supported in FIPS compliance mode.");
				SshKeyBlob pubKey2 = (SshKeyBlob) SshTransport.ExtractKeyParameters(CurrentCert, true);
				switch (pubKey2.bmw)
				{
					case 3: // Curve25519
						return		new string[]{"ssh-ed25519"};
					case 4: // Curve448
						return		new string[]{"ssh-ed448"};
				}
			}
			else if (CurrentCert.GetKeyType() == 2) // 2 - Dss
			{
				if (CurrentCert.IsSelfSigned())
					return new string[]{"ssh-dss"};
				else
					return new string[]{"ssh-dss","x509v3-sign-dss"};
			}
			return null;
		}

		/// <summary>
		/// The listener can change Accept[0] to decide whether the connection is taken. Without a
		/// listener the array is left as the caller built it.
		/// </summary>
		protected internal override void OnAccepting(string RemoteHost, int RemotePort, bool[] Accept)
		{
			if (listener!=null)
				listener.r(RemoteHost,RemotePort,Accept);
		}
		/// <summary>
		/// With shutdownChannelOnEof set, the channel is closed before the listener hears of it. An
		/// id missing from channels then throws 1021 and the listener is not called.
		/// </summary>
		public virtual void NotifyChannelClose(string ConnectionId, string ChannelId)
		{
			if (shutdownChannelOnEof)
			{
				CloseChannel(ChannelId);
			}
			
			if (listener!=null)
				listener.Q(ConnectionId,ChannelId);
		}
		
		/// <summary>
		/// IsValid, PartialSuccess and RemainingMethods are single-slot arrays that the listener
		/// may fill in, and the caller reads them back afterwards.
		/// </summary>
		public virtual void NotifyAuthRequest(string ConnectionId, string Username, string AuthMethod, string PublicKeyAlgorithm, string Fingerprint, bool[] IsValid, bool[] PartialSuccess, string[] RemainingMethods, string Token)
		{
			if (listener!=null)
				listener.n(ConnectionId,Username,AuthMethod,PublicKeyAlgorithm,Fingerprint,IsValid,PartialSuccess,RemainingMethods,Token);
		}
		
		public virtual void NotifySignatureData(string ConnectionId, string Username, string PublicKeyAlgorithm, byte[] PublicKey, bool[] Accept)
		{
			if (listener!=null)
				listener.B(ConnectionId,Username,PublicKeyAlgorithm,PublicKey,Accept);
		}
		
		public virtual void NotifyBinaryData(string ConnectionId, string Username, byte[] Data)
		{
			if (listener!=null)
				listener.p(ConnectionId,Username,Data);
		}
		
		public virtual void NotifySignedData(string ConnectionId, string Username, string PublicKeyAlgorithm, byte[] Signature, bool[] Accept)
		{
			if (listener!=null)
				listener.C(ConnectionId,Username,PublicKeyAlgorithm,Signature,Accept);
		}
		
		public virtual void NotifyHostKeyData(string ConnectionId, string Username, string PublicKeyAlgorithm, byte[] PublicKey)
		{
			if (listener!=null)
				listener.w(ConnectionId,Username,PublicKeyAlgorithm,PublicKey);
		}
		
		public virtual void NotifyChannelFlags(string ConnectionId, string ChannelId, bool[] Reject)
		{
			if (listener!=null)
				listener.i(ConnectionId,ChannelId,Reject);
		}
		
		public virtual void NotifyChannelRequest(string ConnectionId, string ChannelId)
		{
			if (listener!=null)
				listener.M(ConnectionId,ChannelId);
		}
		
		public virtual void NotifyChannelStatus(string ConnectionId, string ChannelId)
		{
			if (listener!=null)
				listener.i(ConnectionId,ChannelId);
		}
		
		public virtual void NotifyChannelExtended(string ConnectionId, int Code, string ChannelType, string ChannelTypeString)
		{
			if (listener!=null)
				listener.s(ConnectionId,Code,ChannelType,ChannelTypeString);
		}
		
		/// <summary>
		/// The channel leaves the table before the listener is told, so GetChannel already fails
		/// for it inside the callback.
		/// </summary>
		public virtual void NotifyChannelRemoved(string ConnectionId, SshChannel ch)
		{
			DictionaryUtil.p(channels,ch.GetChannelName());
			
			if (listener!=null)
				listener.h(ConnectionId,ch.GetChannelName());
		}
		
		/// <summary>
		/// The channel is stored before the listener runs, so channel-scoped settings such as
		/// AcceptData work from inside the callback.
		/// </summary>
		public virtual void NotifyChannelAdded(string ConnectionId, SshChannel ch)
		{
			DictionaryUtil.h(channels,ch.GetChannelName(), ch);
			
			if (listener!=null)
				listener.b(ConnectionId,ch.GetChannelName());
		}
		
		public virtual void NotifyRequestData(string ConnectionId, int Code, string Description, int[] CertStoreType, string[] CertStore, string[] CertPassword, string[] CertSubject)
		{
			if (listener!=null)
				listener.R(ConnectionId,Code,Description,CertStoreType,CertStore,CertPassword,CertSubject);
		}
		
		/// <summary>
		/// Offers the listener a chance to supply another host certificate for this connection. The
		/// single-slot arrays start as store type 2, an empty store and password, and subject "*",
		/// and the listener may overwrite any of them.
		/// </summary>
		protected internal override void OnClosing(string ConnectionId, int code, string Description)
		{
			int[] CertStoreType = new int[1]{2};
			string[] CertStore = new string[1]{""};
			string[] CertPassword = new string[1]{""};
			string[] CertSubject = new string[1]{"*"};
			NotifyRequestData(ConnectionId,code,Description,CertStoreType,CertStore,CertPassword,CertSubject);
			
			// Unless StringUtil2.TQ holds for the returned store value, a new CertificateHandle is
			// built from all four slots.
			if (!StringUtil2.TQ(CertStore[0]))
			{
				CertificateHandle CertAuth = new CertificateHandle(CertStoreType[0], CertStore[0], CertPassword[0], CertSubject[0]);
				SftpChannelBase conn = (SftpChannelBase) base.GetConnection(ConnectionId);
				
				conn.SetHostKey(CertAuth);
				conn.ClearAdditionalKeys();
				// The alternates are cleared and withAlternates is false, so the connection offers
				// only the algorithms of the replacement certificate.
				conn.SetPublicKeyList(GetPublicKeyAlgorithmsFor(CertAuth, false));
			}
		}
		
		/// <summary>
		/// Removes every channel of the closing connection from the server-wide table by name, then
		/// reports the disconnect. Null entries in the connection's channel list are skipped.
		/// </summary>
		protected internal override void OnDisconnected(string ConnectionId, int code, string Description)
		{
			// Ensure that any associated channels should be removed on close of the connection.
			IEnumerator ie = DictionaryUtil.C(((SftpChannelBase) base.GetConnection(ConnectionId)).GetChannels().Values);
			while (ie.MoveNext())
			{
				SshChannel current = (SshChannel) ie.Current;
				if (current != null)
				{
					DictionaryUtil.p(channels, current.GetChannelName());
				}
			}
			
			if (listener!=null)
				listener.Y(ConnectionId,code,Description);
		}
		
		public virtual void NotifyChannelData(string ConnectionId, int Code, string Description, int[] Values, bool[] Accept)
		{
			if (listener!=null)
				listener.k(ConnectionId,Code,Description,Values,Accept);
		}
		
		public virtual void NotifyChannelCode(string ConnectionId, string ChannelId, int Code)
		{
			if (listener!=null)
				listener.O(ConnectionId,ChannelId,Code);
		}
	}
	
	/// <summary>
	/// Runs an interactive shell on one session channel. Output is forwarded to the sink, and when
	/// a prompt is configured, RegisterChannels and WriteText block until WriteOutputBytes sees
	/// that prompt.
	/// </summary>
	internal sealed class TerminalShellChannel : TerminalChannel
	{
		/// <summary>
		/// Set only when the owner implements TerminalOutputSink, and cleared by cu. Every callback
		/// below checks it for null.
		/// </summary>
		private TerminalOutputSink outputSink;
		/// <summary>
		/// Prompt detection is active only while shellPrompt or shellPromptExpression is non-empty.
		/// The extra prompt and answer pairs are consulted only during that detection.
		/// </summary>
		private byte[] shellPrompt = EmptyBytes.hmj;
		private byte[] extraUserPrompt = EmptyBytes.hmj;
		private byte[] extraUser = EmptyBytes.hmj;
		private byte[] extraPasswordPrompt = EmptyBytes.hmj;
		private byte[] extraPassword = EmptyBytes.hmj;
		private string shellPromptExpression = "";
		
		/// <summary>
		/// Collects shell output for prompt matching. WriteText calls received.x() before each
		/// command is sent.
		/// </summary>
		private ByteBuilder received = new ByteBuilder();
		
		public TerminalShellChannel(object n, object m) : base(n, m)
		{
			if (n is TerminalOutputSink)
			{
				outputSink = (TerminalOutputSink) n;
			}
			Initialize();
		}
		
		private void  Initialize()
		{
			shellPrompt = EmptyBytes.hmj;
			UseTerminal = true;
			base.TerminalType = "vt100";
			extraUserPrompt = EmptyBytes.hmj;
			extraUser = EmptyBytes.hmj;
			extraPasswordPrompt = EmptyBytes.hmj;
			extraPassword = EmptyBytes.hmj;
			shellPromptExpression = "";
			
			received = new ByteBuilder();
		}
		/// <summary>
		/// Takes a new owner as the output sink only if it implements TerminalOutputSink, then
		/// passes it on to the base class.
		/// </summary>
		public override void  vO(object newmm)
		{
			if (newmm is TerminalOutputSink)
			{
				outputSink = (TerminalOutputSink) newmm;
			}
			base.vO(newmm);
		}

		public override void  cu()
		{
			outputSink = null;
			base.cu();
		}
		
		/// <summary>
		/// Reset the object to its default property values.
		/// </summary>
		public override void  Reset()
		{
			base.Reset();
			Initialize();
		}

		/// <summary>
		/// Handles the shell-specific text settings and passes unknown names to the base class.
		/// Byte-valued settings are stored with StringUtil2.xu and read back with StringUtil2.xh.
		/// </summary>
		protected internal override string HandleRequest(SettingRequest pn)
		{
			if (pn.a("ShellPrompt"))
			{
				if (pn.S())
				{
					return StringUtil2.xh(shellPrompt);
				}
				else
				{
					shellPrompt = StringUtil2.xu(pn.T());
				}
			}
			else if (pn.a("ShellPromptExpression"))
			{
				if (pn.S())
				{
					return shellPromptExpression;
				}
				else
				{
					shellPromptExpression = pn.T();
				}
			}
			else if (pn.a("ExtraUserPrompt"))
			{
				if (pn.S())
				{
					return StringUtil2.xh(extraUserPrompt);
				}
				else
				{
					extraUserPrompt = StringUtil2.xu(pn.T());
				}
			}
			else if (pn.a("ExtraUser"))
			{
				if (pn.S())
				{
					return StringUtil2.xh(extraUser);
				}
				else
				{
					extraUser = StringUtil2.xu(pn.T());
				}
			}
			else if (pn.a("ExtraPasswordPrompt"))
			{
				if (pn.S())
				{
					return StringUtil2.xh(extraPasswordPrompt);
				}
				else
				{
					extraPasswordPrompt = StringUtil2.xu(pn.T());
				}
			}
			else if (pn.a("ExtraPassword"))
			{
				if (pn.S())
				{
					return StringUtil2.xh(extraPassword);
				}
				else
				{
					extraPassword = StringUtil2.xu(pn.T());
				}
			}
			else if (pn.a("UpdateTerminalSize") && pn.S())
			{
				// Runs only for a read of UpdateTerminalSize and only when a terminal is in use. A
				// write falls through to the base class.
				if (UseTerminal)
				{
					this.Y(Channel, TerminalWidth, TerminalHeight, TerminalUsePixel);
				}
			}
			else if (pn.a("StripANSI"))
			{
				// Reading reports "True" or "False" from HasOutputFilter, while writing calls
				// EnableOutputFilter.
				if (pn.S())
				{
					if (!HasOutputFilter())
					{
						return "False";
					}
					else
					{
						return "True";
					}
				}
				else
				{
					EnableOutputFilter(pn.b());
				}
			}
			else
			{
				return base.HandleRequest(pn);
			}
			return "";
		}
		
		/// <summary>
		/// Under syncRoot, this opens a "session" channel, calls x with the terminal settings when
		/// UseTerminal is set, and requests "shell". With a prompt configured, it then keeps
		/// calling uA until WriteOutputBytes sets ChannelClosed. us runs in finally even if a step
		/// throws.
		/// </summary>
		protected internal override void  RegisterChannels()
		{
			lock (syncRoot)
			{
				try
				{
					base.RegisterChannels();
					Channel = this.OpenChannel("session");
					if (UseTerminal)
					{
						x(Channel, GetTerminalType(), TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil2.xh(TerminalModes));
					}
					this.Y(Channel, "shell", (string) null);

					if (shellPrompt.Length != 0 || shellPromptExpression != null && shellPromptExpression.Length > 0)
					{
						while (!ChannelClosed)
						{
							uA();
						}
					}
				}
				finally
				{
					us();
				}
			}
		}
		
		/// <summary>
		/// Sends one command line under syncRoot and, with a prompt configured, waits for the
		/// prompt as RegisterChannels does. Null or empty text sends nothing, but us still runs.
		/// </summary>
		public override void  WriteText(string n)
		{
			lock (syncRoot)
			{
				try
				{
					if (n != null && n.Length > 0)
					{
						if (!this.Wd())
						{
							this.f(((SshTransport) this).GetRemoteBanner(), ((SshTransport) this).GetReadTimeout());
						}
						received.x();
						ResetChannel();
						// Example: if GetCommandEol() returns E, "ls" is sent as "ls"+E, while
						// text already ending in E is sent unchanged.
						if (!n.EndsWith(GetCommandEol(),System.StringComparison.Ordinal))
						{
							n += GetCommandEol();
						}
						PendingText = n;
						Channel.SendData(StringUtil2.xu(PendingText));
						
						if (shellPrompt.Length != 0 || shellPromptExpression != null && shellPromptExpression.Length > 0)
						{
							while (!ChannelClosed)
							{
								uA();
							}
						}
					}
				}
				finally
				{
					us();
				}
			}
		}
		
		/// <summary>
		/// These callbacks forward to the sink only when one is attached, so without a sink the
		/// events are dropped.
		/// </summary>
		public override void OnStatusChanged(int code, string description)
		{
			if (outputSink != null)
			{
				outputSink.uy(code, description);
			}
		}
		
		public override void OnDisconnected(int code, string description)
		{
			if (outputSink != null)
			{
				outputSink.ut(code, description);
			}
		}
		
		public override void ReportError(int code, string description)
		{
			if (outputSink != null)
			{
				outputSink.uB(code, description);
			}
		}
		
		public override void WriteErrorBytes(byte[] data)
		{
			if (outputSink != null)
			{
				outputSink.Fc(data);
			}
		}
		
		/// <summary>
		/// Output is forwarded to the sink before any prompt handling.
		/// </summary>
		public override void WriteOutputBytes(byte[] data)
		{
			if (outputSink != null)
			{
				outputSink.FL(data);
			}
			if (shellPrompt.Length != 0 || shellPromptExpression != null && shellPromptExpression.Length > 0)
			{
				received.C(data);
				// The extra user prompt is tested first, then the extra password prompt, each
				// answered with its value plus the end-of-line. Only when neither matches is
				// ChannelClosed set from shellPrompt or shellPromptExpression.
				if (EndsWithPrompt(received.g(), extraUserPrompt))
				{
					Write(WithEol(extraUser));
				}
				else if (EndsWithPrompt(received.g(), extraPasswordPrompt))
				{
					Write(WithEol(extraPassword));
				}
				else
				{
					ChannelClosed = EndsWithPrompt(received.g(), shellPrompt) || MatchesExpression(received.g(), shellPromptExpression);
				}
				received.g(data);
			}
		}
		
		/// <summary>
		/// Converts bytes to text with xh, appends GetCommandEol() if the text does not already end
		/// with it, and converts back with xu.
		/// </summary>
		private byte[] WithEol(byte[] value)
		{
			string x = StringUtil2.xh(value);
			if (!x.EndsWith(GetCommandEol(), System.StringComparison.Ordinal))
			{
				x += GetCommandEol();
			}
			return StringUtil2.xu(x);
		}
		
		/// <summary>
		/// An empty prompt never matches. When ByteBuilder.n fails, the check is repeated once on
		/// data with trailing spaces (byte 32) removed.
		/// </summary>
		private bool EndsWithPrompt(byte[] data, byte[] prompt)
		{
			if (prompt.Length == 0)
			{
				return false;
			}
			bool result = ByteBuilder.n(data, prompt);
			if (!result)
			{
				int length = data.Length;
				while (length > 0 && data[length - 1] == 32)
				{
					length--;
				}
				// The retry happens only if spaces were trimmed and something remains. For
				// example, data of 7 bytes ending in 2 spaces is retried on its first 5 bytes,
				// while data made only of spaces is not retried.
				if (length > 0 && length < data.Length)
				{
					byte[] array = new byte[length];
					ArrayUtil.C(data, 0, array, 0, length);
					result = ByteBuilder.n(array, prompt);
				}
			}
			return result;
		}
		
		/// <summary>
		/// A null or empty expression never matches. Otherwise the data as xh text is tested with a
		/// PatternMatcher built from the expression and 2.
		/// </summary>
		private bool MatchesExpression(byte[] data, string expression)
		{
			if (expression != null && expression.Length > 0)
			{
				PatternMatcher matcher = new PatternMatcher(expression, 2);
				return matcher.HasMatch(StringUtil2.xh(data));
			}
			return false;
		}
	}
	
	/// <summary>
	/// Utility class for SSH channels
	/// </summary>
	internal sealed class SshRequestFormats : ByteConstants
	{		
		/// <summary>
		/// Maps "request:field" keys to format strings, built once in the static constructor.
		/// </summary>
		private static System.Collections.Hashtable formats;
		/// <summary>
		/// The formats accumulate: each field's string lists the codes of every field before it, in
		/// order. For example, "pty-req:terminalheightrows" is the third pty-req field, and its
		/// format "%s,i,i" covers fields one to three.
		/// </summary>
		static SshRequestFormats()
		{
			formats = new System.Collections.Hashtable();
			
			// PTY Request
			DictionaryUtil.h(formats, "pty-req:terminaltype", "%s");
			DictionaryUtil.h(formats, "pty-req:terminalwidthcharacters", "%s,i");
			DictionaryUtil.h(formats, "pty-req:terminalheightrows", "%s,i,i");
			DictionaryUtil.h(formats, "pty-req:terminalwidthpixels", "%s,i,i,i");
			DictionaryUtil.h(formats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
			DictionaryUtil.h(formats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
			
			// X11 Forwarding Request
			DictionaryUtil.h(formats, "x11-req:singleconnection", "%f");
			DictionaryUtil.h(formats, "x11-req:x11authprotocol", "%f,s");
			DictionaryUtil.h(formats, "x11-req:x11authcookie", "%f,s,s");
			DictionaryUtil.h(formats, "x11-req:x11screennumber", "%f,s,s,i");
			
			// Setting an environment variable
			DictionaryUtil.h(formats, "env:variablename", "%s");
			DictionaryUtil.h(formats, "env:variablevalue", "%s,s");
			
			// Command specification for Session channels
			DictionaryUtil.h(formats, "exec:command", "%s");
			
			// Command exit status received
			DictionaryUtil.h(formats, "exit-status:status", "%i");
			
			// Session exit signal received
			DictionaryUtil.h(formats, "exit-signal:signalName", "%s");
			DictionaryUtil.h(formats, "exit-signal:coreDumped", "%s,f");
			DictionaryUtil.h(formats, "exit-signal:errorMessage", "%s,f,s");
			DictionaryUtil.h(formats, "exit-signal:language", "%s,f,s,s");
			
			// Subsystem request, Generic subsystems like SFTP
			DictionaryUtil.h(formats, "subsystem:subsystem", "%s");
			
			// Client Can-Do request
			DictionaryUtil.h(formats, "xon-xoff:clientcando", "%f");

			// Send received signal to the remote party
			DictionaryUtil.h(formats, "signal:signalname", "%s");
		}
		public static string DecodeString(byte[] d)
		{
			return StringUtil2.xR(StringUtil2.M(8, d));
		}
		
		public static byte[] EncodeString(string d)
		{
			return StringUtil2.U(8, StringUtil2.xI(d));
		}
		
		/// <summary>
		/// Builds a message that starts with WriteInt32(0) and WriteInt8(0), followed by the byte
		/// d.
		/// </summary>
		public static PacketBuffer3 CreateMessage(byte d)
		{
			PacketBuffer3 m = new PacketBuffer3();
			m.WriteInt32(0);
			m.WriteInt8(0);
			m.WriteByte(d);
			return m;
		}
	}

	/// <summary>
	/// Base class for session channels.
	/// </summary>
	internal partial class SessionChannelBase : SshChannel
	{
		/// <summary>
		/// Read and written only through IsActive2 and SetActive2, and cleared by GetBufferedBytes.
		/// </summary>
		protected internal bool isActive;

		/// <summary>
		/// Set by Open, cleared by GetBufferedBytes, and returned by this class's GetChannelName.
		/// </summary>
		protected internal bool isOpen;
		
		protected internal int retryCount;
		
		protected internal int exitCode;
		
		/// <summary>
		/// Taken from the session's syncRoot in Open, and null again after GetBufferedBytes.
		/// </summary>
		protected internal object lockObject;
		
		/// <summary>
		/// Holds the EdiException built by SetError from a code and description, and is cleared by
		/// GetBufferedBytes.
		/// </summary>
		protected internal EdiException lastError;
		
		protected internal string subsystemName = "";
		
		/// <summary>
		/// Builds a "session" channel with no transport attached.
		/// </summary>
		public SessionChannelBase(string RemoteId) : base(null, "session", RemoteId)
		{
		}
		
		
		public SessionChannelBase(SshTransport cln, string chTyp, string RemoteId) : base(cln, chTyp, RemoteId)
		{
		}
		
		public void  SetActive2(bool value)
		{
			isActive = value;
		}

		public bool IsActive2()
		{
			return isActive;
		}
		
		/// <summary>
		/// Returns the isOpen flag and hides the base string GetChannelName, which is why Open
		/// calls base.GetChannelName() explicitly.
		/// </summary>
		public bool GetChannelName()
		{
			return isOpen;
		}
		
		public int GetExitCode()
		{
			return this.exitCode;
		}
		
		public void  SetError(int ErrorCode, string ErrorDescription)
		{
			this.lastError = new EdiException(ErrorCode, ErrorDescription);
		}
		
		/// <summary>
		/// Attaches the channel to session t: it marks the channel open, takes t's syncRoot as its
		/// lock, and clears the EOF and close sent flags. It then registers itself in t's channel
		/// table under its base name, or "" when that is null. SftpChannel instances are registered
		/// but do not send a channel open here.
		/// </summary>
		public virtual void  Open(MultiplexedChannel t)
		{
			isOpen = true;
			gyp = t;
			lockObject = gyp.syncRoot;
			SetSession(t);
			SetEofSent(false);
			SetCloseSent(false);
			DictionaryUtil.h(t.GetChannels(), (System.Object) (base.GetChannelName() ?? ""), this);
			if (!(this is SftpChannel))
				t.SendChannelOpen(this, null);
		}
		
		/// <summary>
		/// Resets the instance to its default state. Used internally.
		/// </summary>
		public void  GetBufferedBytes()
		{
			// After this reset, gyp and lockObject are null, so Open must run again before the
			// channel can be used with a session.
			isOpen = false;
			isActive = false;
			retryCount = 0;
			this.exitCode = 0;
			gyp = null;
			lockObject = null;
			this.lastError = null;
			SetSession(null);
		}
		
		/// <summary>
		/// Empty virtual hooks that subclasses can override.
		/// </summary>
		public virtual void  OnStart()
		{
		}
		
		public virtual void  OnAttached(SessionChannelBase other)
		{
		}
		
		public virtual void  OnClosed()
		{
		}

		public virtual void  OnIdle()
		{
		}

		public virtual void  OnPacketReceived(PacketBuffer3 packet)
		{
		}

		public virtual void  OnRequest(string requestName, PacketBuffer3 requestData, bool[] isReply)
		{
		}

		public virtual void  OnMessage(PacketBuffer3 packet)
		{
		}
		
	}

}
