/*
 * Runs one side of an OFTP file exchange over a stream connection, acting as both sender and
 * receiver. RunSessionState is the entry point for connecting, sending a file, receiving files and
 * answering with an end-to-end response. It builds outgoing command packets in SendCommand and
 * waits in CloseStreams until OnDataReceived has put the next complete packet into the shared
 * incoming buffer. ProcessIncomingPacket then dispatches on that packet's first byte. Outgoing
 * files pass through Encode (sign, compress, encrypt) before being cut into DATA packets, and
 * received files pass through Decode in the reverse order.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

using DataAccess;

namespace DataAccess
{
	/// <summary>
	/// Aggregates the functionality of the OFTP protocol.
	/// </summary>
	internal sealed partial class OftpSession2 : StreamConnection
	{
		#region Fields
		/// <summary>
		/// Command codes. Each is compared with the first payload byte of a packet: incoming[0] for
		/// received packets, or byte 4 of an outgoing buffer after its 4-byte length header.
		/// </summary>
		private const int CMD_SFPA = 50;
		private const int CMD_SFNA = 51;
		private const int CMD_EFPA = 52;
		private const int CMD_EFNA = 53;
		private const int CMD_AUCH = 65;
		private const int CMD_CDT = 67;
		private const int CMD_DATA = 68;
		private const int CMD_EERP = 69;
		private const int CMD_ESID = 70;
		private const int CMD_SFID = 72;
		private const int CMD_SSRM = 73;
		private const int CMD_SECD = 74;
		private const int CMD_NERP = 78;
		private const int CMD_RTR = 80;
		private const int CMD_CD = 82;
		private const int CMD_AUCR = 83;
		private const int CMD_EFID = 84;
		private const int CMD_SSID = 88;

		/// <summary>
		/// Targets for RunSessionState. Only these five values have meaning in its switch.
		/// </summary>
		private const int STATE_IDLE = 0;
		private const int STATE_CONNECT = 2;
		private const int STATE_SEND = 19;
		private const int STATE_RECEIVE = 20;
		private const int STATE_CLOSE = 21;

		/// <summary>
		/// Direction flag passed to ReportPacket and the packet-log event. It also tells
		/// ReportPacket whether the command byte is at index 4 (outgoing, header included) or index
		/// 0 (incoming, header stripped).
		/// </summary>
		private const int PACKET_TO_REMOTE = 0;
		private const int PACKET_FROM_REMOTE = 1;
		private const int TRANSFER_SEND = 0;
		private const int TRANSFER_RECEIVE = 1;
		private const int EERP_FROM_REMOTE = 0;
		private const int EERP_FROM_LOCAL = 1;

		/// <summary>
		/// Body of the last complete received packet, without its 4-byte header. Every Process*
		/// method reads it, so it must be read before the next packet arrives.
		/// </summary>
		private byte[] incoming = EmptyBytes.hmj;
		private int incoming_buffer_count;
		/// <summary>
		/// Holds the 4-byte header of the packet being read. ReportPacket later puts it back in
		/// front of the body for logging.
		/// </summary>
		private byte[] packet_length_received = new byte[4];
		private int bytes_received_length;
		/// <summary>
		/// Receive phase for OnDataReceived: 0 while the header is being gathered, 1 while the body
		/// is being gathered.
		/// </summary>
		private int incoming_packet_type;
		/// <summary>
		/// Replaced for the length of one RunSessionState call and restored in its finally block.
		/// </summary>
		private int session_status;
		private int certificate_type;
		private int encryption_algorithm;
		private int receipt_hash_alg;
		private int recipient_certificate_type;
		/// <summary>
		/// 0 means no file security, 1 means encryption only, 2 means signing only and 3 means
		/// both. The Use* helpers test these values.
		/// </summary>
		private int security_level;
		private int follow_redirects;
		private bool data_compression;
		private bool overwrite;
		/// <summary>
		/// True while a file receive is running. ReceiveFiles pumps uA until ProcessEndFile, a
		/// refusal or an end-of-session packet clears it.
		/// </summary>
		private bool received_file;
		/// <summary>
		/// Set only by ProcessEndFile. ReceiveFiles uses it to tell a completed file from a refused
		/// or aborted one.
		/// </summary>
		private bool is_continuing_receive;
		private bool encrypt;
		/// <summary>
		/// Set by CloseStreams and cleared by OnDataReceived once a full packet has arrived.
		/// Together they let a caller block for the next packet.
		/// </summary>
		private bool waiting_for_rsp;
		/// <summary>
		/// When set, an ESID arriving in OnDataReceived makes the session disconnect and raise the
		/// end-session error at once.
		/// </summary>
		private bool is_aborting;
		private bool send_cd_right_after_efpa;
		private bool enforce_protocol_version;
		private bool force_incoming_sfid_code;
		/// <summary>
		/// Counts DATA packets received since the last credit packet was sent. ProcessData resets
		/// it after each credit packet.
		/// </summary>
		private int data_buffer_count;
		private int max_record_size;
		private int record_count;
		private int restart_position;
		/// <summary>
		/// Record format index 0..3. Qj maps it to the letters U, T, F and V. SetSfidFormat clamps
		/// any other value to 0.
		/// </summary>
		private int secured_file_pp;
		private long input_stream_size;
		private long incoming_file_size;
		private DataStream incoming_file;
		private CertificateHandle decryption_cert; // Own public cert
		private CertificateHandle decryption_key; // Private key
		private CertificateHandle remote_session_cert;
		private CertificateHandle signing_key; // For CMS signing a message
		private CertificateHandle session_cert; // Own cert
		private CertificateHandle encryption_cert; // For encrypting a CMS signed OFTP message
		private CertificateHandle tsl_cert;
		private CertificateHandle unsigning_key; // For unsigning a CMS signed message
		private CertificateHandle auth_cert;
		private CertificateHandle recipient_session_cert;
		private CertificateHandle verify_cert; // For verifying a CMS signed message
		private DateFormatter record_date_time_stamp;
		/// <summary>
		/// Phase marker set by ReportPacket for each logged command. SwapSpeaker and the EFPA
		/// builder also change it.
		/// </summary>
		private int throw_type;
		private bool retry;
		private bool retriable;
		private IOftpEventSink obj;
		private int oftp_version = 3;
		/// <summary>
		/// True when this side may send commands. ReportPacket flips it each time a CD packet goes
		/// either way.
		/// </summary>
		private bool is_speaker = true;
		private bool be_verbose = true;
		private bool delete_on_error = true;
		private bool enforce_cert_validation = true;
		private bool transfer_success = true;
		private bool fire_eerp_on_send = true;
		private bool disconnect_after_eos = true;
		private bool support_routing = true;
		private string date_format = "MM/dd/yyyy HH:mm:ss";
		private string ssid_code = "";
		private string exchange_buffer_temp_file = "";
		private string o_exchange_buffer_file = "";
		private string sfid_code = "";
		private string temp_path = "";
		private string trustedcerts_path = "http://www.odette.org/TSL/TSL_OFTP2.XML";
		private string data_exchanged_path = ".";
		/// <summary>
		/// One-element array so that the accept-file event handler can replace the target path by
		/// reference.
		/// </summary>
		private string[] incoming_names = new string[1];
		private string unprocessed_incoming_file = "";
		private string file_desc = "";
		private string unprocessed_outgoing_file = "";
		private string exchange_filename = "";
		private string file_date = "";
		/// <summary>
		/// Headers for the file being sent and the file being received. The incoming one also
		/// carries the hash digest when encryption is on.
		/// </summary>
		private VirtualFileHeader secured_outgoing = new VirtualFileHeader();
		private VirtualFileHeader secured_incoming = new VirtualFileHeader();
		/// <summary>
		/// Session parameters: local ones are sent in SSID, remote ones are parsed from the peer's
		/// SSID. Credit, buffer size and version are negotiated between them.
		/// </summary>
		private SessionRecord local_fs_prop = new SessionRecord();
		private SessionRecord remote_fs_prop = new SessionRecord();
		/// <summary>
		/// local_erp is the receipt this side sends after receiving a file. remote_erp is the
		/// receipt parsed from the peer.
		/// </summary>
		private EnvelopeRecord local_erp = new EnvelopeRecord();
		private EnvelopeRecord remote_erp = new EnvelopeRecord();
		/// <summary>
		/// Reason data for the next outgoing ESID. It is reset right after being written.
		/// </summary>
		private FailureRecord local_cd = new FailureRecord();
		private ObjectList3 stsl = new ObjectList3();
		private string remote_ssid_code = "";
		private string password = "";
		private int exchange_cert_store = 8;
		private string exchange_cert_subject = "*";
		private string exchange_filename_format = "%VirtualFileName%";
		private string answer_reason_code = "";
		private string answer_reason_text = "";
		private int file_hash_alg = 1;
		private static bool majorSlash = ('/' == TempFile.PE());
		#endregion

		#region Constructors
		/// <summary>
		/// Takes the event sink from the first argument when it implements IOftpEventSink, then
		/// restores all defaults with vr.
		/// </summary>
		public OftpSession2(object aa, object ab) : base(aa, ab)
		{
			if (aa is IOftpEventSink)
				obj = (IOftpEventSink) aa;
			vr();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Picks up a new event sink in the same way as the constructor before passing the object
		/// to the base.
		/// </summary>
		public override void vO(object aa)
		{
			if (aa is IOftpEventSink)
				obj = (IOftpEventSink) aa;
			base.vO(aa);
		}

		public int GetCertificateType() {
			return certificate_type;
		}

		public void SetCertificateType(int aa) {
			certificate_type = aa;
		}

		public void SendText(string aa) {
			local_fs_prop.SetRemotePassword(aa);
		}

		public string GetSsidCode() {
			return ssid_code;
		}
	
		public void SetSsidCode(string aa) {
			ssid_code = aa;
		}
	
		public string GetLocalStream()
		{
			return local_fs_prop.GetRemoteSsid();
		}

		public void SetOwnSsid(string aa) 
		{
			local_fs_prop.SetRemoteSsid(aa);
		}

		/// <summary>
		/// Null becomes an empty string. An empty path makes ProcessStartFile leave the target name
		/// empty, so received data goes to localStream if one is set.
		/// </summary>
		public void SetDataExchangedPath(string aa)
		{
			if (aa == null) aa = "";
			data_exchanged_path = aa;
		}

		public int GetReceiptHashAlgorithm() {
			return receipt_hash_alg;
		}
	
		/// <summary>
		/// Accepts 0, 1 or 2 only. These select SHA1, SHA256 or SHA512, and PrepareStartFile
		/// combines the choice with the encryption algorithm to pick a cipher suite.
		/// </summary>
		public void SetReceiptHashAlgorithm(int aa) {
			if ((aa < 0) ||
				(aa > 2)) 
				throw
					new EdiException(682,
									"Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			receipt_hash_alg = aa;
		}

		public int GetFileHashAlgorithm() {
	   		return file_hash_alg;
	  	}

	  	public void SetFileHashAlgorithm(int aa) {
			if ((aa < 0) ||
				(aa > 2)) 
				throw
					new EdiException(682,
									"Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			file_hash_alg = aa;
		}

		/// <summary>
		/// Maps a hash index to the algorithm name given to the CMS signer. Any other value gives
		/// an empty string.
		/// </summary>
		private string GetHashAlgorithmName(int aa)
		{
			if (aa == 0) 
				return "SHA1";
			else if (aa == 1) 
				return "SHA256";
			else if (aa == 2) 
				return "SHA512";
			else return "";
		}
	
		public void SetMaxRecordSize(int aa) 
		{
			max_record_size = aa;
		}

		public void SetOverwrite(bool aa) {
			overwrite = aa;
		}

	    public int GetRecipientCertificateType() {
	    	return recipient_certificate_type;
	    }

		public void SetRecipientCertificateType(int aa) {
			recipient_certificate_type = aa;
	    }

		/// <summary>
		/// Reads the flag held in local_fs_prop under IsCreditEnabled. UseSecureAuthentication also
		/// requires protocol version 3.
		/// </summary>
		public bool IsSecureAuthentication() {
			return local_fs_prop.IsCreditEnabled();
		}
	
		public void SetRemotePassword(string aa) 
		{
			password = aa;
		}

		public void SetSfidCode(string aa) {
			sfid_code = aa;
		}

		public void SetRemoteSsidCode(string aa) {
			remote_ssid_code = aa;
		}

		/// <summary>
		/// Returns the credit count, which is the number of DATA packets allowed before a credit
		/// packet is needed.
		/// </summary>
		public int ReceiveResponseLocked()
		{
			return local_fs_prop.GetCredit();
		}
		
		public void SetCreditCount(int aa)
		{
			local_fs_prop.SetCredit(aa);
		}

		/// <summary>
		/// True unless LP() returns 3. Disconnect uses it to decide whether to call LZ before cK.
		/// </summary>
		public bool GetSourceLength()
		{
			return !(LP() == 3);
		}

		/// <summary>
		/// Switches the base between two fixed pairs of WW/nP settings.
		/// </summary>
		public void SetSecure(bool aa) {
			if (aa) {
				WW(6619);
				nP(1);
			} else {
				WW(3305);
				nP(3);
			}
		}

		public int GetOftpVersion() {
			return oftp_version;
		}
	
		/// <summary>
		/// Also stores the version in local_fs_prop, so the next SSID advertises it.
		/// </summary>
		public void SetOftpVersion(int aa) {
			oftp_version = aa;
			local_fs_prop.SetFormatCode(aa);
		}

		/// <summary>
		/// Empty when no stamp is set. Below version 2 the stamp is first turned into text with the
		/// fixed default pattern and parsed again, and only then formatted with date_format.
		/// </summary>
		public string GetRecordDateTime() {
			if (record_date_time_stamp == null) return "";
			if (oftp_version < 2) {
				DateFormatter c2 = new DateFormatter(DateFormatter.Y(record_date_time_stamp.U("MM/dd/yyyy HH:mm:ss"), false));
				return c2.U(date_format);
			}
			return record_date_time_stamp.U(date_format);
		}

		/// <summary>
		/// An empty string clears the stamp, and any other value is parsed. A null argument is not
		/// accepted.
		/// </summary>
		public void SetRecordDateTime(string aa) {
			if (aa.Length == 0) record_date_time_stamp = null;
			else record_date_time_stamp = new DateFormatter(DateFormatter.Y(aa, false));
		}

		/// <summary>
		/// Out-of-range values fall back to 0 rather than throwing.
		/// </summary>
		public void SetSfidFormat(int aa) 
		{
			if ((aa < 0) || (aa > 3)) aa = 0;
			secured_file_pp = aa;
		}

		public bool IsNerpCreatorSigned()
		{
			return local_erp.IsCreatorIncluded();
		}

		/// <summary>
		/// Sets the flag on both receipts so that outgoing and parsed ERPs follow the same rule.
		/// </summary>
		public void SetNerpCreatorSigned(bool aa)
		{
			local_erp.SetCreatorIncluded(aa);
			remote_erp.SetCreatorIncluded(aa);
		}

		public void ChangeDirection()
		{
			this.SendCommand(CMD_CD, false);
		}

		/// <summary>
		/// Does nothing unless Wd() holds. The speaker sends ESID and then either drops the link
		/// or, when disconnect_after_eos is off, keeps pumping uA until the peer closes. A listener
		/// only disconnects when configured to.
		/// </summary>
		public void EndSession()
		{
			if (Wd())
			{
				if (is_speaker)
				{
					this.SendCommand(CMD_ESID, false);
					if (disconnect_after_eos)
					{
						this.Disconnect();
					}
					else
					{
						while (Wd())
						{
							this.uA();
						}
					}
				}
				else
				{
					if (disconnect_after_eos) this.Disconnect();
				}
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Restores the defaults used by a new session, including a 4-byte read request for the
		/// next packet header. Settings such as routing, EERP-on-send, disconnect-after-end-session
		/// and the cert store are not touched here and keep their values.
		/// </summary>
		public override void vr()
		{
			this.Wt(4);
			this.WW(3305);
			this.SetSecure(false);
			incoming = EmptyBytes.hmj;
			packet_length_received = new byte[4];
			incoming_buffer_count = 0;
			bytes_received_length = 0;
			incoming_packet_type = 0;
		    session_status = 0;
			certificate_type = 0;
			encryption_algorithm = 0;
			receipt_hash_alg = 0;
			recipient_certificate_type = 0;
			security_level = 0;
			oftp_version = 3;
			data_compression = false;
			overwrite = false;
			received_file = false;
			is_continuing_receive = false;
			encrypt = false;
			waiting_for_rsp = false;
			is_aborting = false;
			is_speaker = true;
			be_verbose = true;
			delete_on_error = true;
			enforce_cert_validation = true;
			transfer_success = true;
			date_format = "MM/dd/yyyy HH:mm:ss";
			ssid_code = "";
			exchange_buffer_temp_file = "";
			o_exchange_buffer_file = "";
			sfid_code = "";
			temp_path = "";
			trustedcerts_path = "http://www.odette.org/TSL/TSL_OFTP2.XML";
			data_exchanged_path = ".";
			incoming_names = new string[1];
			localStream = null;
			file_desc = "";
			unprocessed_outgoing_file = "";
			exchange_filename = "";
			data_buffer_count = 0;
			max_record_size = 0;
			record_count = 0;
			restart_position = 0;
			secured_file_pp = 0;
			input_stream_size = 0;
			incoming_file_size = 0;
			incoming_file = null;
			decryption_cert = null;
			decryption_key = null;
			remote_session_cert = null;
			signing_key = null;
			session_cert = null;
			encryption_cert = null;
			tsl_cert = null;
			unsigning_key = null;
			auth_cert = null;
			verify_cert = null;
			recipient_session_cert = null;
			record_date_time_stamp = null;
			file_date = "";
			secured_outgoing = new VirtualFileHeader();
			secured_incoming = new VirtualFileHeader();
			local_fs_prop = new SessionRecord();
			remote_fs_prop = new SessionRecord();
			local_erp = new EnvelopeRecord();
			remote_erp = new EnvelopeRecord();
			stsl = new ObjectList3();
			remote_ssid_code = "";
			password = "";
			throw_type = 0;
		}
		/// <summary>
		/// Idle state: RunSessionState calls uI and returns.
		/// </summary>
		public override void vs()
		{
			SetSessionState(STATE_IDLE);
		}

		/// <summary>
		/// Named-setting dispatcher. For each name, S() true means a read, which returns the value
		/// as text; otherwise the value is set from T(), p(), J() or b() and an empty string is
		/// returned. Names with a "&amp;&amp; S()" test are read-only or action-only, so a write to
		/// them falls through the chain to base.Qj.
		/// </summary>
		protected internal override string Qj(SettingRequest thisObject)
		{
			if(thisObject.a("SFIDFormat"))
			{
				if (thisObject.S())
				{
					switch (secured_file_pp)
					{
						case 0 :
							return "U";
						case 1 :
							return "T";
						case 2 :
							return "F";
						case 3 :
							return "V";
					}
				}
				// An unknown letter leaves the current format as it is.
				string fmt = thisObject.T();
				if (fmt.Equals("U"))
					SetSfidFormat(0);
				else if (fmt.Equals("T"))
					SetSfidFormat(1);
				else if (fmt.Equals("V"))
					SetSfidFormat(3);
				else if (fmt.Equals("F"))
					SetSfidFormat(2);
			}
			else if(thisObject.a("RestartSupported"))
			{
				if(thisObject.S())
				{
					return local_fs_prop.GetSendFlag();
				}
				else
				{
					local_fs_prop.SetSendFlag(thisObject.T());
				}
			}
			else if(thisObject.a("RestartPosition"))
			{
				if(thisObject.S())
				{
					return "" + restart_position;
				}
				else
				{
					restart_position = thisObject.J();
				}
			}
			else if(thisObject.a("MaxRecordSize"))
			{
				if(thisObject.S())
				{
					return "" + max_record_size;
				}
				else
				{
					max_record_size = thisObject.J();
				}
			}
			else if(thisObject.a("RecordCount"))
			{
				if(thisObject.S())
				{
					return "" + record_count;
				}
				else
				{
					record_count = thisObject.J();
				}
			}
			else if(thisObject.a("CreditCount"))
			{
				if(thisObject.S())
				{
					return "" + this.ReceiveResponseLocked();
				}
				else
				{
					this.SetCreditCount(thisObject.J());
				}
			}
			else if(thisObject.a("FileDescription"))
			{
				if(thisObject.S())
				{
					return file_desc;
				}
				else
				{
					file_desc = thisObject.p();
				}
			}
			else if(thisObject.a("TempPath"))
			{
				if(thisObject.S())
				{
					return temp_path;
				}
				else
				{
					temp_path = thisObject.p();
				}
			}
			else if(thisObject.a("TrustedCertsData"))
			{
				if(thisObject.S())
				{
					return trustedcerts_path;
				}
				else
				{
					trustedcerts_path = thisObject.p();
				}
			}
			else if(thisObject.a("EncodeFile"))
			{
				// Runs the same sign/compress/encrypt pipeline used for sending, and returns the
				// path of the finished ".processed" file.
				if(!thisObject.S())
				{
					string ofile = thisObject.p();
					DataStream fi = null;
					try
					{
						fi = new FileReadStream2(ofile);
						Encode(fi, ofile, true);
					}
					catch (System.Exception ex)
					{
						throw new EdiException(679, "Error encoding file: " + EdiException.J(ex));
					}
					finally
					{
						if (fi != null)
						{
							try {fi.uZ();}
							catch (System.Exception){}
							fi = null;
						}
					}
					return exchange_buffer_temp_file;
				}
			}
			else if(thisObject.a("DecodeFile"))
			{
				// Decodes in place: the file is both source and destination, so on success the
				// intermediate result replaces it.
				if(!thisObject.S())
				{
					string ifile = thisObject.p();
					return Decode(ifile, ifile);
				}
			}
			else if(thisObject.a("ConnectionType"))
			{
				if(thisObject.S())
				{
					return "" + local_fs_prop.GetCapabilityCode();
				}
				else
				{
					local_fs_prop.SetCapabilityCode(thisObject.J());
				}
			}
			else if(thisObject.a("ReceivedConnectionType"))
			{
				if(thisObject.S())
				{
					return "" + remote_fs_prop.GetCapabilityCode();
				}
				else
				{
					remote_fs_prop.SetCapabilityCode(thisObject.J());
				}
			}
			else if(thisObject.a("FriendlyLogFormat"))
			{
				if(thisObject.S())
				{
					return (be_verbose) ? "True" : "False";
				}
				else
				{
					be_verbose = thisObject.b();
				}
			}
			else if(thisObject.a("DeleteOnError"))
			{
				if(thisObject.S())
				{
					return (delete_on_error) ? "True" : "False";
				}
				else
				{
					delete_on_error = thisObject.b();
				}
			}
			else if(thisObject.a("FollowRedirects"))
			{
				if(thisObject.S())
				{
					return "" + follow_redirects;
				}
				else
				{
					follow_redirects = thisObject.J();
				}
			}
			else if(thisObject.a("CertificateType"))
			{
				if(thisObject.S())
				{
					return "" + this.GetCertificateType();
				}
				else
				{
					this.SetCertificateType(thisObject.J());
				}
			}
			else if(thisObject.a("RecipientCertificateType"))
			{
				if(thisObject.S())
				{
					return "" + this.GetRecipientCertificateType();
				}
				else
				{
					this.SetRecipientCertificateType(thisObject.J());
				}
			}
			else if(thisObject.a("FailOnUntrustedCert"))
			{
				if(thisObject.S())
				{
					return (enforce_cert_validation) ? "True" : "False";
				}
				else
				{
					enforce_cert_validation = thisObject.b();
				}
			}
			else if(thisObject.a("AllowRouting"))
			{
				if(thisObject.S())
				{
					return (support_routing) ? "True" : "False";
				}
				else
				{
					support_routing = thisObject.b();
				}
			}
			else if(thisObject.a("AcceptAnySFIDCode"))
			{
				if(thisObject.S())
				{
					return (force_incoming_sfid_code) ? "True" : "False";
				}
				else
				{
					force_incoming_sfid_code = thisObject.b();
				}
			}
			else if(thisObject.a("VirtualFileDateFormat"))
			{
				if(thisObject.S())
				{
					return date_format;
				}
				else
				{
					date_format = thisObject.T();
				}
			}
			else if(thisObject.a("ChangeDirection") && thisObject.S())
			{
				// Reading this setting sends a CD packet. It does not return a value.
				this.ChangeDirection();
			}
			else if(thisObject.a("SignNERPCreator"))
			{
				if(thisObject.S())
				{
					return (this.IsNerpCreatorSigned()) ? "True" : "False";
				}
				else
				{
					this.SetNerpCreatorSigned(thisObject.b());
				}
			}
			else if(thisObject.a("FireEndResponseOnSend"))
			{
				if(thisObject.S())
				{
					return (fire_eerp_on_send) ? "True" : "False";
				}
				else
				{
					fire_eerp_on_send = thisObject.b();
				}
			}
			else if(thisObject.a("DisconnectAfterEndSession"))
			{
				if(thisObject.S())
				{
					return (disconnect_after_eos) ? "True" : "False";
				}
				else
				{
					disconnect_after_eos = thisObject.b();
				}
			}
			else if(thisObject.a("EnforceProtocolVersion"))
			{
				if(thisObject.S())
				{
					return (enforce_protocol_version) ? "True" : "False";
				}
				else
				{
					enforce_protocol_version = thisObject.b();
				}
			}
			else if(thisObject.a("ExchangeBufferSize"))
			{
				if(thisObject.S())
				{
					return "" + local_fs_prop.GetBufferSize();
				}
				else
				{
					local_fs_prop.SetBufferSize(thisObject.J());
				}
			}
			else if (thisObject.a("ExchangeCertStoreType"))
			{
				if (thisObject.S())
				{
					return "" + exchange_cert_store;
				}
				else
				{
					exchange_cert_store = thisObject.J();
				}
			}
			else if (thisObject.a("ExchangeCertSubject"))
			{
				if (thisObject.S())
				{
					return exchange_cert_subject;
				}
				else
				{
					exchange_cert_subject = thisObject.T();
				}
			}
			else if(thisObject.a("ReceivedFileDescription") && thisObject.S())
			{
				return secured_incoming.GetDescription();
			}
			else if(thisObject.a("ReceivedFileEncryptionAlg") && thisObject.S())
			{
				return "" + secured_incoming.GetCipherSuite();
			}
			else if(thisObject.a("ReceivedFileNameFormat"))
			{
				if(thisObject.S())
				{
					return exchange_filename_format;
				}
				else
				{
					exchange_filename_format = thisObject.T();
				}
			}
			else if(thisObject.a("ReceivedFileName") && thisObject.S())
			{
				// Gives the target path chosen for the current incoming file. It may be empty when
				// data goes to localStream or the file was refused.
				if (incoming_names.Length == 0) return "";
				return incoming_names[0];
			}
			else if(thisObject.a("SendingFileDateTime"))
			{
				if(thisObject.S())
				{
					return file_date;
				}
				else
				{
					file_date = thisObject.T();
				}
			}
			else if(thisObject.a("ReceivedFileDateTime") && thisObject.S())
			{
				return secured_incoming.GetFileDate() + secured_incoming.GetFileTime();
			}
			else if(thisObject.a("SendCDAfterEFPA"))
			{
				if(thisObject.S())
				{
					return "" + send_cd_right_after_efpa;
				}
				else
				{
					send_cd_right_after_efpa = thisObject.b();
				}
			}
			else if(thisObject.a("Retry"))
			{
				if(thisObject.S())
				{
					return "" + retry;
				}
				else
				{
					retry = thisObject.b();
				}
			}
			else if(thisObject.a("AllowRetry"))
			{
				if(thisObject.S())
				{
					return "" + retriable;
				}
				else
				{
					retriable = thisObject.b();
				}
			}
			else if(thisObject.a("OutgoingERPReasonCode"))
			{
				if(thisObject.S())
				{
					return "" + local_erp.GetReasonCode();
				}
				else
				{
					// The reader above calls local_erp without a null check, but the setter guards
					// against null.
					if (local_erp != null) local_erp.SetReasonCode(thisObject.J());
				}
			}
			else if(thisObject.a("OutgoingERPReasonText"))
			{
				if(thisObject.S())
				{
					return local_erp.GetReasonText();
				}
				else
				{
					if (local_erp != null) local_erp.SetReasonText(thisObject.T());
				}
			}
			else if (thisObject.a("ReceiptHashAlgorithm"))
			{
				if (thisObject.S())
				{
					return "" + GetReceiptHashAlgorithm();
				}
				else
				{
					SetReceiptHashAlgorithm(thisObject.J());
				}
			}
			else if (thisObject.a("FileHashAlgorithm"))
			{
				if (thisObject.S())
				{
					return "" + GetFileHashAlgorithm();
				}
				else
				{
					SetFileHashAlgorithm(thisObject.J());
				}
			}
			else
			{
				// Names not handled here go to the base class.
				return base.Qj(thisObject);
			}
			return "";
		}

		public void SetSessionState(int aa) 
		{
			RunSessionState(aa);
		}

		/// <summary>
		/// Runs one state step while holding syncRoot and restores the previous session_status
		/// afterwards. Except for IDLE, it first calls EnsureIdle, and if the link is down it
		/// connects by recursion before carrying out the requested step. EdiExceptions from the
		/// step go to vQ instead of propagating, and us() always runs at the end.
		/// </summary>
		private void RunSessionState(int aa)
		{
			int prev_session_status = session_status;
			lock (syncRoot)
			{
				// Idle returns early, so the finally block that restores status is not reached in
				// this case.
				if (aa == STATE_IDLE)
				{
					this.uI();
					return;
				}

				this.EnsureIdle();

	            // Example: asking for SEND while disconnected first runs SetSessionState(CONNECT),
	            // and then carries on with the SEND case below.
	            if (aa != STATE_CONNECT && !Wd())
	            {
					SetSessionState(STATE_CONNECT);
				}
	            else
	            {
	            	session_status = aa;
	            }
				
				try
				{
	           		switch (aa) 
				    {
						// Opens the session: it waits for the peer's first packet, sends SSID and
						// processes the reply, then runs SECD authentication when both version 3
						// and the secure flag apply.
						case STATE_CONNECT :
							if (!Wd())
							{
								this.FinishTransfer();
								is_speaker = true;
							}
							CloseStreams();
							SendCommandAndWait(CMD_SSID);
							if (UseSecureAuthentication())
								SendCommandAndWait(CMD_SECD);
							break;
						// Sends SFID and waits. SFPA starts data transfer. SFNA is processed, and
						// since that processing always throws, the recursive retry line is not
						// reached. Any other reply goes to the general dispatcher.
						case STATE_SEND :
							is_aborting = true;
							this.PrepareStartFile();
							this.SendCommand(CMD_SFID, false);
							CloseStreams();
							switch (incoming[0])
							{
								case CMD_SFPA :
									ProcessStartFilePositive();
									SendFileData();
									break;
								case CMD_SFNA :
									ProcessStartFileNegative();
									SetSessionState(STATE_SEND);
									break;
								default :
									ProcessIncomingPacket();
									break;
							}
							break;
						// The speaker first gives up the turn with CD. When the reply is not CD on
						// a live link, it leaves received_file as it was.
						case STATE_RECEIVE :
							is_aborting = true;
							if (is_speaker)
								this.SendCommandAndWait(CMD_CD);
							if (Wd() && incoming[0] != CMD_CD)
								break;
							received_file = false;
						    break;
					    // Waits until this side holds the turn, then sends NERP when a reason code
					    // is set or EERP otherwise. It raises the local end-response event if
					    // configured.
					    case STATE_CLOSE :
							while (!is_speaker)
							{
								this.uA();
							}
							if (local_erp.GetReasonCode() != 0)
								this.SendCommand(CMD_NERP, false);
							else
								this.SendCommand(CMD_EERP, false);
							if (fire_eerp_on_send)
							{
								this.FireEndResponse(local_erp.GetFileName(), local_erp.GetFormattedDate(date_format), local_erp.GetDestination(), local_erp.GetOriginator(), local_erp.GetCreator(), local_erp.GetReasonCode(), local_erp.GetReasonText(), new string[] {local_erp.GetEnvelopeDataHex()}, local_erp.GetSignedDataHex(), EERP_FROM_LOCAL);
							}
							break;
					    default :
					    	break;
		            }
				}
				catch (EdiException ox) {
					is_aborting = false;
					vQ(ox);
				}
				try
				{
					// O.n() returning 201 triggers U(false, true), whose own errors are ignored;
					// J() then runs whenever O is set.
					if (O != null) 
					{
						if (O.n() == 201) 
						{
							try 
							{
								((ChannelBase)this).U(false, true);
							} 
							catch (EdiException) 
							{}
						}
						J();
					}
				}
				finally
				{
					session_status = prev_session_status;
					us();
				}
			}
		}
	
		/// <summary>
		/// Blocks until OnDataReceived has stored a complete packet in incoming. It throws 1120 if
		/// the connection drops while waiting. Every send-then-read step relies on this, and its
		/// finally block clears the flag so that a later wait starts clean.
		/// </summary>
		protected internal void CloseStreams() {
			this.waiting_for_rsp = true;
			eF(true);
	        rj(0);
			lock (syncRoot) {
				try {
					while (waiting_for_rsp) {
						if (!Wd()) throw new EdiException(1120, "Connection dropped by remote host.");
						this.uA();
					}
				}
				finally {
					this.waiting_for_rsp = false;
					DictionaryUtil.Y(syncRoot);
				}
			}
		}

		/// <summary>
		/// Sends raw bytes that are already framed and logs them as outgoing.
		/// </summary>
		private void SendPacket(byte[] aa)
		{
			this.SendBytesDirect(aa); 
			ReportPacket(PACKET_TO_REMOTE, aa);
		}
		  
		/// <summary>
		/// Dispatches on the command byte of the current incoming packet. Several handlers send a
		/// reply and then re-enter this method after CloseStreams, so a whole exchange can unwind
		/// through nested calls.
		/// </summary>
		private void ProcessIncomingPacket()
		{
			int msgtype = incoming[0];
			switch (msgtype) 
			{
				case CMD_SFID :
					// An SFID arriving while this side listens and no receive is running starts
					// the receive loop. Otherwise it is handled as a single start-file.
					if (!is_speaker && !received_file)
					{
						ReceiveFiles();
						break;
					}
					ProcessStartFile();
					break;
				case CMD_SFPA :
					ProcessStartFilePositive();
					break;
				case CMD_SFNA :
					ProcessStartFileNegative();
					break;
				case CMD_EFPA :
					ProcessEndFilePositive();
					break;
				case CMD_EFNA :
					// The session is closed before the negative end-file is turned into an
					// exception.
					if (Wd())
					{
						if (is_speaker)
							SendCommand(CMD_ESID, false);
						Disconnect();
					}
					ProcessEndFileNegative();
					break;
				case CMD_AUCH :
					ProcessChallenge();
					break;
				// After a receipt, the session signals ready-to-receive and goes on to process the
				// peer's next command.
				case CMD_EERP :
					ProcessEndToEndResponse();
					SendReadyToReceive();
					break;
				case CMD_NERP :
					ProcessNegativeEndResponse();
					SendReadyToReceive();
					break;
				// Secure authentication as the challenger. A 20-byte challenge filled by
				// CryptoFactory.Le is CMS-encrypted to auth_cert, sent as an "A" packet, and the
				// peer's AUCR must hold the same 20 bytes starting at index 1.
				case CMD_SECD :
				{
					byte[] ai = new byte[20];
					CryptoFactory.Le(ai);
					CmsMessage au = new CmsMessage(new SmimeLogAdapter(this), new object());
					au.bV(false);
					au.Qj("IncludeHeaders=" + "false");
					au.Qj("IncludeInternalHeaders=" + "false");
					au.by(ai);
					au.q().Add(auth_cert);
					switch (encryption_algorithm)
					{
						case 0 :
							au.i("3DES");
							break;
						case 1 :
							au.i("AESCBC256");
							break;
					}
					au.a();
					byte[] av = au.YN();
					PacketBuffer ap = new PacketBuffer(true);
					// The challenge length goes as two bytes, high byte first. Example: 300 bytes
					// gives 0x01 then 0x2C.
					ap.WriteString("A");
					ap.WriteByteAsInt((av.Length >> 8) & 0xFF);
					ap.WriteByteAsInt(av.Length & 0xFF);
					ap.WriteBytes(av);
					ap.WriteHeaderLength();
					this.SendPacket(ap.GetBuffer());
					this.CloseStreams();
					switch (incoming[0])
					{
						case CMD_ESID :
							ProcessEndSession();
							break;
						case CMD_AUCR :
						{
							// Any mismatch in the returned 20 bytes fails authentication.
							if (!ByteBuilder.bP(StringUtil2.a(incoming, 1, 20), ai))
							{
								throw new EdiException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
							}
						}
						break;
						default :
							throw new EdiException(671, "Authentication failed: Incorrect response packet type (" + OftpMessages.GetCommandName(incoming[0]) + ").");
					}
					break;
				}
				case CMD_ESID :
					Disconnect();
					ProcessEndSession();
					break;
				case CMD_SSID :
					ProcessSsid();
					break;
				default :
					break;
			}
		}

		/// <summary>
		/// Sends RTR and waits. A following SFID starts the receive loop, and any other command is
		/// dispatched as usual.
		/// </summary>
		private void SendReadyToReceive()
		{
			SendCommand(CMD_RTR, false);
			this.CloseStreams();
			switch (incoming[0])
			{
				case CMD_SFID :
					ReceiveFiles();
					break;
				default :
					ProcessIncomingPacket();
					break;
			}
		}

		/// <summary>
		/// Receives files one after another. The first pass handles the SFID already in incoming,
		/// and later passes ask for more with STATE_RECEIVE. Each pass pumps uA until the file
		/// ends, then acknowledges with EFPA and, on success, sends the receipt.
		/// </summary>
		private void ReceiveFiles()
		{
		    for (bool m = true; ; m = false)
		    {
				received_file = true;
				is_continuing_receive = false;
				if (m == false) this.SetSessionState(STATE_RECEIVE);
				else ProcessIncomingPacket();
				while (received_file)
				{
					this.uA();
				}
				// A refusal or abort leaves is_continuing_receive false, which ends the loop
				// without an EFPA.
				if (!is_continuing_receive) break;
				SendCommandAndWait(CMD_EFPA);
				if (transfer_success) {
					// The receipt is built from the header of the file just received, then sent by
					// the CLOSE state.
					local_erp.CopyFromHeader(secured_incoming);
					SetSessionState(STATE_CLOSE);
					this.CloseStreams();
					// A CD after the receipt hands the turn to this side, so receiving stops.
					if (incoming[0] == CMD_CD) return;
				}
				else {
					if ((incoming[0] == CMD_CD) || (incoming[0] == CMD_ESID))
						break;
				}
			}
		}

		/// <summary>
		/// Called from ReportPacket on every CD. A phase marker of 7 (a receipt was just logged)
		/// moves back to 2.
		/// </summary>
		private void SwapSpeaker()
		{
			is_speaker = !is_speaker;
			if (throw_type == 7) throw_type = 2;
		}

		/// <summary>
		/// Compression, secure authentication, encryption and file security all require protocol
		/// version 3.
		/// </summary>
		private bool UseCompression()
		{
			return data_compression && !(oftp_version < 3);
		}

		private bool UseSecureAuthentication()
		{
			return (this.IsSecureAuthentication()) && !(oftp_version < 3);
		}

		private bool UseEncryption()
		{
			return encrypt && !(oftp_version < 3);
		}

		/// <summary>
		/// Example: security_level 3 makes both UseSigning and UseFileEncryption true, while 1
		/// enables file encryption only.
		/// </summary>
		private bool UseSigning()
		{
			return (security_level == 2 || security_level == 3) && !(oftp_version < 3);
		}

		private bool UseFileEncryption()
		{
			return (security_level == 1 || security_level == 3) && !(oftp_version < 3);
		}

		/// <summary>
		/// Routed means routing is allowed and ssid_code differs from the SSID held in
		/// local_fs_prop. Routed files skip encoding, digests and signature checks.
		/// </summary>
		private bool IsRouted()
		{
			return support_routing && !this.GetLocalStream().Equals(this.GetSsidCode());
		}

		private bool UseFileSecurity()
		{
			return security_level != 0 && !(oftp_version < 3);
		}

		/// <summary>
		/// Size in whole kilobytes by integer division. Example: 2500 bytes gives 2. On any error
		/// it reports status 688 and returns 0.
		/// </summary>
		private int GetOutgoingFileSizeKb()
		{
			int ret;
			if (sourceStream != null) 
				try {
					ret = sourceStream.uP() / 1024;
				}
				catch (System.Exception ex)
				{
					OnStatusMessage(688, "Failed to get the size of upload stream.(" + EdiException.J(ex) + ")");
					ret = 0;
				}
			else
				try
				{
					ret = (int) (new TempFile(unprocessed_outgoing_file).a() / 1024);
				}
				catch (System.Exception ex)
				{
					OnStatusMessage(688, "Failed to get the size of sending file.(" + EdiException.J(ex) + ")");
					ret = 0;
				}
			return ret;
		}

		/// <summary>
		/// Fills the outgoing SFID header from the current settings. The version 3 layout adds the
		/// security, cipher, compression, enveloping and description fields.
		/// </summary>
		private void PrepareStartFile() 
		{
			secured_outgoing.Reset();
			secured_outgoing.SetFileName(exchange_filename);
			secured_outgoing.ParseDatesFromStamp(record_date_time_stamp, oftp_version);
			secured_outgoing.SetOriginator(ssid_code);
			secured_outgoing.SetDestination(sfid_code);
			// Secured or compressed content is always sent with format index 0 and the matching
			// record size. Plain files keep the chosen format.
			secured_outgoing.SetFormatCode(UseFileSecurity() || UseCompression() ? 0 : this.secured_file_pp);
			secured_outgoing.SetMaxRecordSize(OftpMessages.ResolveBufferSize(secured_file_pp, UseCompression() || UseFileSecurity(), max_record_size));
			if (file_date.Length > 0) secured_outgoing.SetDateFields(file_date, oftp_version);
			if (oftp_version != 3)
			{
				// One is added to the kilobyte size. Example: 2500 bytes gives 2 + 1 = 3.
				secured_outgoing.SetFileSizeKb(GetOutgoingFileSizeKb() + 1);
				secured_outgoing.SetRestartPosition(restart_position);
			}
			else
			{
			    secured_outgoing.SetFileSizeKb(GetOutgoingFileSizeKb() + 1);
				secured_outgoing.SetOriginalFileSizeKb(GetOutgoingFileSizeKb() + 1);
				secured_outgoing.SetRestartPosition(restart_position);
				secured_outgoing.SetSecurityLevel(security_level);
				if (UseFileSecurity() || UseEncryption()) 
				{
					// The cipher suite combines the algorithm and receipt hash: 3DES gives suites
					// 1, 3 or 5, and AES-256 gives 2, 4 or 6. Example: AES-256 with SHA256 gives
					// 4. A hash index outside 0..2 throws 682.
					switch (encryption_algorithm)
					{
						case 0 :
							if (receipt_hash_alg == 0) secured_outgoing.SetCipherSuite(1);
							else if (receipt_hash_alg == 1) secured_outgoing.SetCipherSuite(3);
                            else if (receipt_hash_alg == 2) secured_outgoing.SetCipherSuite(5);
							else throw new EdiException (682, "Invalid receipt hash algorithm.");
							break;
						case 1 :
                            if (receipt_hash_alg == 0) secured_outgoing.SetCipherSuite(2);
                            else if (receipt_hash_alg == 1) secured_outgoing.SetCipherSuite(4);
                            else if (receipt_hash_alg == 2) secured_outgoing.SetCipherSuite(6);
							else throw new EdiException (682, "Invalid receipt hash algorithm.");
							break;
						default :
							break;
					}
				} 
				else secured_outgoing.SetCipherSuite(0);
				secured_outgoing.SetCompressionAlgorithm((UseCompression()) ? 1 : 0);	
				// Enveloping format 1 is used whenever any security or compression is applied.
				if ((!UseFileSecurity()) && (!UseCompression())) secured_outgoing.SetEnvelopingFormat(0);
	            else secured_outgoing.SetEnvelopingFormat(1);
				secured_outgoing.SetSignedRequest((UseEncryption()) ? "Y" : "N");
				secured_outgoing.SetDescription(file_desc);
			}
	  	}

		/// <summary>
		/// Routed files are forwarded unchanged. All others go through Encode in streaming mode.
		/// </summary>
		private DataStream EncodeOutgoing(DataStream aa)
		{
			if (IsRouted())
			{
			 	return aa;
			}
			return Encode(aa, "", false);
		}
		
		/// <summary>
		/// Applies signing, then compression, then encryption. Each stage writes to a temp file
		/// named from the reserved base plus a suffix, reopens that file as the next input and
		/// deletes the previous stage's file. In file mode (ac) the final file is renamed to the
		/// given name plus ".processed" and null is returned. Otherwise its path is kept in
		/// o_exchange_buffer_file and the open stream is returned.
		/// </summary>
		private DataStream Encode(DataStream aa, string ab, bool ac)
		{
			String fb = "";
			String fc = "";
			// A base temp name is reserved only when some stage will run. With none enabled, fc
			// stays empty and the input stream is returned as it is.
			if (UseFileSecurity() || UseCompression()) fb = OftpMessages.ReserveTempFile(temp_path, ab, syncRoot);
			// Signing needs signing_key and throws 686 without it. The input stream is closed
			// after signing.
			if (UseSigning())
			{
				if (signing_key == null)
				{
					throw new EdiException(686, "No certificate was specified.");
				}
				FileByteStream fn = new FileByteStream(fb + ".signed");
				CmsMessage fm = new CmsMessage(new SmimeLogAdapter(this), new object());
				fm.bP(GetHashAlgorithmName(file_hash_alg));
				fm.bV(false);
				fm.Qj("IncludeHeaders=" + "false");
				fm.Qj("IncludeInternalHeaders=" + "false");
				fm.M(false);
				fm.C(signing_key);
				fm.f(aa);
				fm.V(fn);
				fm.Y();
				aa.uZ();
				fn.uZ();
				// fc holds the previous stage's file, which is deleted once the new stage has
				// written its output.
				if (fc.Length > 0) new TempFile(fc).M();
				fc = fb + ".signed";
				aa = new FileReadStream2(fc);
			}
			if (UseCompression())
			{
				DataStream fr = new FileByteStream(fb + ".compressed");
				aa = new EncodedContentStream(aa, "", null);
				int ft = 0;
				byte[] fs = new byte[0x10000];
				while ((ft = aa.NQ(fs, 0, fs.Length)) > 0) fr.Nu(fs, 0, ft);
				aa.uZ();
				fr.uZ();
				if (fc.Length > 0) new TempFile(fc).M();
				fc = fb + ".compressed";
				aa = new FileReadStream2(fc);
			}
			// At least one of the two recipient certificates must be set. When both are, the file
			// is encrypted to both.
			if (UseFileEncryption())
			{
				if (encryption_cert == null && recipient_session_cert == null)
				{
					throw new EdiException(685, "No certificate was specified.");
				}
				FileByteStream fr = new FileByteStream(fb + ".encrypted");
				CmsMessage fq = new CmsMessage(new SmimeLogAdapter(this), new object());
				fq.bV(false);
				fq.Qj("IncludeHeaders=" + "false");
				fq.Qj("IncludeInternalHeaders=" + "false");
				fq.f(aa);
				fq.V(fr);
				if (encryption_cert != null)
					fq.q().Add(encryption_cert);

				if (recipient_session_cert != null)
					fq.q().Add(recipient_session_cert);

				switch (this.encryption_algorithm)
				{
					case 0 :
						fq.i("3DES");
						break;
					case 1 :
						fq.i("AESCBC256");
						break;
				}
				fq.a();
				aa.uZ();
				fr.uZ();
				if (fc.Length > 0) new TempFile(fc).M();
				fc = fb + ".encrypted";
				aa = new FileReadStream2(fc);
			}
			// File mode closes the last stream and moves the result next to the intermediate file.
			if (ac)
			{
				aa.uZ();
				TempFile fs = new TempFile(fc);
				string processed = System.IO.Path.Combine(fs.h(), ab + ".processed");
				DictionaryUtil.R(fc, processed);
				exchange_buffer_temp_file = new TempFile(processed).Pw();
				aa = null;
			}
			else o_exchange_buffer_file = fc;
			return aa;
		}

		/// <summary>
		/// Streams the prepared file as DATA packets. Each packet starts with "D" and carries
		/// subrecords, each with one header byte and at most 63 bytes of data. A packet is sent
		/// when its payload reaches the negotiated buffer size. After as many packets as the credit
		/// allows, it waits for the peer's credit packet. It finishes with EFID and waits for the
		/// answer.
		/// </summary>
		private void SendFileData()
		{
			input_stream_size = 0;
			string popid = this.GetRecordDateTime();
			this.FireStartTransfer(TRANSFER_SEND, new string[]{unprocessed_outgoing_file}, exchange_filename, popid, secured_outgoing.GetDestination(), secured_outgoing.GetOriginator());
			DataStream fs = this.sourceStream;
			try
			{
				// When no source stream is given, the file named in unprocessed_outgoing_file is
				// read.
				if (fs == null) fs = new FileReadStream2(unprocessed_outgoing_file);
				// The digest is computed over the bytes actually sent, which is after encoding.
				if (UseEncryption() && !IsRouted())
				{
					secured_outgoing.InitDigest();
				}
				// Cleared so that a routed or unencoded send is not mistaken for one with a temp
				// file to delete.
				o_exchange_buffer_file = "";
				fs = this.EncodeOutgoing(fs);
				String filetosend = (o_exchange_buffer_file.Length > 0) ? o_exchange_buffer_file : unprocessed_outgoing_file;
				int pkt_buf_size = 1;
				int buf = 0;
				input_stream_size = record_count = 0;
				// h is the record size. Zero means unstructured data, read in 4096-byte chunks.
				int h = OftpMessages.ResolveBufferSize(secured_file_pp, UseCompression() || UseFileSecurity(), max_record_size);
				byte[] ft = (h > 0) ? new byte[h] : new byte[4096];
				fs = new BufferedInputStream(fs);
				PacketBuffer fu = new PacketBuffer(true);
				fu.WriteString("D");
				// Each read is one record when h > 0. The loop ends when rG returns a negative
				// count.
				while ((buf = fs.rG(ft)) >= 0)
				{
					int fx = 0;
					int fz = local_fs_prop.GetBufferSize();
					input_stream_size += buf;
					while (fx < buf) 
					{
						// Subrecord length is capped at 63 by the 6-bit length field and by the
						// room left in the packet for one more header byte plus data.
						int fy = System.Math.Min(63, buf - fx);
					    fy = System.Math.Min(fy, fz - (fu.GetPayloadLength() + 1));
						// With records, the last subrecord of each read closes the record and
						// increments record_count. Example: a 100-byte record becomes subrecords
						// of 63 and 37 bytes, and only the second is flagged.
						bool isLastSegment = h != 0 && !(fx + fy < buf);
						if (isLastSegment) record_count++;
						// Without records, only the end of the final chunk is flagged, when a() on
						// the buffered stream reports false.
						if (h == 0) isLastSegment = (fx + fy >= buf) && !((BufferedInputStream) fs).a();
						// Header byte layout: bit 7 is the end flag, bit 6 is the second flag
						// (always false here), and the low 6 bits are the length.
						fu.WriteByte(MakeSubrecordHeader(isLastSegment, false, fy));
						if (UseEncryption() && !IsRouted())
						{
							secured_outgoing.UpdateDigest(StringUtil2.a(ft, fx, fy));
						}
						fu.WriteBytesRange(ft, fx, fy);
						fx += fy;
						// A full packet is framed and sent. Progress counts all bytes read so far,
						// minus those of the current read not yet packed.
						if (fu.GetPayloadLength() >= fz)
						{
							fu.WriteHeaderLength();
							lock (syncRoot)
							{
								this.SendPacket(fu.GetBuffer());
							}
							// Example with credit 3: after packets 1 and 2 the counter only rises,
							// and after packet 3 the sender blocks in CloseStreams until the
							// peer's credit packet arrives, then counts from 1 again.
							int remain_size = buf - fx;
							this.FireTransferProgress(TRANSFER_SEND, filetosend, exchange_filename, popid, secured_outgoing.GetDestination(), secured_outgoing.GetOriginator(), input_stream_size - remain_size, EmptyBytes.hmj);
							if (pkt_buf_size == this.ReceiveResponseLocked())
							{
								this.CloseStreams();
								pkt_buf_size = 1;
							}
							else 
								pkt_buf_size++;
							fu = new PacketBuffer(true);
							fu.WriteString("D");
						}	
					}
				}
				// A payload of one byte is just the "D", so an empty tail packet is not sent.
				if (fu.GetPayloadLength() > 1) 
				{	
	               	fu.WriteHeaderLength();
	               	this.SendPacket(fu.GetBuffer());
		            this.FireTransferProgress(TRANSFER_SEND, filetosend, exchange_filename, popid, secured_outgoing.GetDestination(), secured_outgoing.GetOriginator(), input_stream_size, EmptyBytes.hmj);
					if (pkt_buf_size == this.ReceiveResponseLocked())
					{
						this.CloseStreams();
						pkt_buf_size = 1;
					}
					else 
						pkt_buf_size++;
				}
				// Handles one more pending read before the finally block closes streams.
				this.uA();
			}
			catch (System.Exception ex)
			{
				throw new EdiException(679, "Error sending files specified: " + EdiException.J(ex));				
			}
			finally
			{
				// The stream is closed when it was opened here, when an encoded temp file was
				// used, or when base.N is set. The temp file is deleted afterwards.
				if (fs != null && (this.sourceStream == null || o_exchange_buffer_file.Length > 0 || base.N)) 
				{
					try 
					{
						fs.uZ();
						if (base.k(o_exchange_buffer_file) > 0) new TempFile(o_exchange_buffer_file).M();
					} 
					catch (System.IO.IOException)
					{}
					fs = null;
				}
				if (UseEncryption() && !IsRouted()) 
				{
					secured_outgoing.FinishDigest();
				}
			}
			// The end-transfer event is raised before EFID is sent, and the reply is then
			// processed.
			this.FireEndTransfer(TRANSFER_SEND, unprocessed_outgoing_file, exchange_filename, popid, secured_outgoing.GetDestination(), secured_outgoing.GetOriginator(), 0, "", input_stream_size, secured_outgoing.GetDescriptionHex(), new bool[] {true});
			this.SendCommandAndWait(CMD_EFID);
		}

		/// <summary>
		/// Example: end flag set and length 37 gives 128 + 37 = 165. Lengths above 63 are cut to
		/// their low 6 bits.
		/// </summary>
		private byte MakeSubrecordHeader(bool aa, bool ab, int ac)
		{
			return (byte) ((128 * ((aa) ? 1 : 0)) + (64 * ((ab) ? 1 : 0)) + ((ac) & 0x3F));
		}

		private void SendCommandAndWait(int aa)
		{
			SendCommand(aa, true);
		}

		/// <summary>
		/// Builds a command packet, frames it, sends it through WH and logs it. When ab is true it
		/// then waits for the next packet and dispatches it. Only errors from building and sending
		/// are wrapped as 678, and errors raised while waiting or dispatching propagate as they
		/// are.
		/// </summary>
		private void SendCommand(int aa, bool ab)
		{
			// NERP does not exist before version 2, so the call fails before anything is built.
			if (aa == CMD_NERP && oftp_version < 2) throw new EdiException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			PacketBuffer ac = new PacketBuffer(true);
			try
			{
				// Commands without a case here (such as AUCH or DATA) are sent with no body.
				switch (aa)
				{
					case CMD_SSID :
						local_fs_prop.WriteSession(ac);
						break;
					case CMD_SFID :
						secured_outgoing.WriteHeader(ac, oftp_version);
						break;
					case CMD_CD :
						ac.WriteString("R");
						break;
					case CMD_CDT :
						ac.WriteString("C");
						ac.WriteFixedString("", 2, "Reserved");
						break;
					// Version 3 uses a 17-digit answer field, and older versions use 9 digits.
					case CMD_SFPA :
						if (oftp_version == 3)
						{
							ac.WriteString("2");
							ac.WriteFixedNumber(0, 17, "");
						}
						else
						{
							ac.WriteString("2");
							ac.WriteFixedNumber(0, 9, "");
						}
						break;
					case CMD_SFNA :
						ac.WriteString("3");
						ac.WriteString(this.answer_reason_code);
						ac.WriteString(this.retriable ? "Y" : "N");
						if (oftp_version == 3)
						{
							ac.WriteFixedNumber(this.answer_reason_text.Length, 3, "Answer Reason Length");
							ac.WriteString(this.answer_reason_text);
						}
						break;
					case CMD_EFNA :
						ac.WriteString("5");
						ac.WriteFixedNumber(99, 2, "");
						break;
					// A "N" acknowledgement also marks the session phase as 2.
					case CMD_EFPA :
						ac.WriteString("4");
						ac.WriteString((this.transfer_success ? "Y" : "N"));
						if (!this.transfer_success) throw_type = 2;
						break;
					// Record count and byte total use 17-digit fields in version 3, and 9 and 12
					// digits before it.
					case CMD_EFID :
						if (oftp_version == 3) 
						{
							ac.WriteString("T");
							ac.WriteFixedNumber(record_count, 17, "");
							ac.WriteFixedNumber(input_stream_size, 17, "Total Sent");
						}
						else 
						{
							ac.WriteString("T");
							ac.WriteFixedNumber(record_count, 9, "");
							ac.WriteFixedNumber(input_stream_size, 12, "Total Sent");
				        }
						break;
					case CMD_RTR :
						ac.WriteString("P");
						break;
					// The ESID reason is used once and then cleared.
					case CMD_ESID :
						local_cd.WriteFailure(ac, oftp_version);
						local_cd.Reset();
						break;
					case CMD_EERP :
						local_erp.WriteEnvelope(ac, oftp_version, UseEncryption() ? remote_session_cert : null, syncRoot, this.IsRouted());
						break;
					case CMD_NERP :
						local_erp.WriteReceipt(ac, oftp_version, UseEncryption() ? remote_session_cert : null, syncRoot, this.IsRouted());
						break;
					case CMD_SECD :
						ac.WriteString("J");
						break;
				}
				// Length is filled in last, once the whole body is known.
				ac.WriteHeaderLength();
				this.WH(ac.GetBuffer());
				ReportPacket(PACKET_TO_REMOTE, ac.GetBuffer());
			}
			catch (System.Exception ex)
			{
				throw new EdiException(678, "Error building packet to send: " + EdiException.J(ex));
			}
			if (ab)
			{
				this.CloseStreams();
				this.ProcessIncomingPacket();
			}
		}

		/// <summary>
		/// LZ runs before cK only when GetSourceLength is true.
		/// </summary>
		private void Disconnect()
		{
			if (GetSourceLength()) LZ();
			this.cK();
		}

		/// <summary>
		/// Checks the peer's SSID in order: version (only when enforce_protocol_version is set, and
		/// it answers with ESID reason 10), SSID code, password, credit, buffer size and
		/// secure-authentication agreement. The session adopts the peer's version even when
		/// enforcement is off.
		/// </summary>
		private void ProcessSsid()
		{
			remote_fs_prop.ReadSession(incoming, 0);
			if (remote_fs_prop.GetFormatCode() != GetOftpVersion() && enforce_protocol_version)
			{
				local_cd.SetReasonCode(10);
				this.SendCommand(CMD_ESID, false);
				throw new EdiException(671, "Server does not support current OFTP version.");
			}		
			SetOftpVersion(remote_fs_prop.GetFormatCode());
			if (!remote_fs_prop.GetRemoteSsid().Equals(remote_ssid_code))
			{
				throw new EdiException(672, "Server supplied an invalid SSID code.");
			}
			if (!remote_fs_prop.GetRemotePassword().Equals(password))
			{
				throw new EdiException(674, "Server supplied an invalid password.");
			}
			// The peer may not offer more credit than this side. Example: local 99 and remote 999
			// throw, while local 99 and remote 10 set the credit to 10.
			if (this.ReceiveResponseLocked() < remote_fs_prop.GetCredit())
			{
				throw new EdiException(671, "OFTP protocol error.");
			}
			this.SetCreditCount(remote_fs_prop.GetCredit());
			// The buffer size becomes the smaller of the two. Example: 4096 local and 2048 remote
			// gives 2048.
			if (remote_fs_prop.GetBufferSize() < local_fs_prop.GetBufferSize()) local_fs_prop.SetBufferSize(remote_fs_prop.GetBufferSize());
			// Under version 3 both sides must agree on secure authentication. The error text
			// depends on which side asked for it.
			if (oftp_version == 3 && this.IsSecureAuthentication() != remote_fs_prop.IsCreditEnabled())
			{
				if (UseSecureAuthentication())
				{
					throw new EdiException(671, "Server does not support secure authorization.");
				}
				throw new EdiException(671, "Server requires secure authorization.");
			}
		}
 
		/// <summary>
		/// Answers an authentication challenge. The payload length is in bytes 1 and 2, and the
		/// data starts at byte 3. It decrypts the data with the session certificate and private key
		/// and returns the plaintext in an "S" packet.
		/// </summary>
		private void ProcessChallenge()
		{
			int ac = PacketBuffer.JoinBytes(incoming[1], incoming[2]);
			byte[] ab = StringUtil2.a(incoming, 3, ac);
			CmsMessage c1 = new CmsMessage(new SmimeLogAdapter(this), new object());
			try
			{
				c1.by(ab);
				c1.C(session_cert);
				c1.o(decryption_key);
				c1.S();
			}
			catch (System.Exception ex)
			{
				// When decryption fails, ESID with reason 12 is sent before the error is thrown.
				string msg = "Authentication failed: " + EdiException.J(ex);
				local_cd.SetReasonCode(12);
				local_cd.SetReasonText(msg);
				this.SendCommand(CMD_ESID, false);
				throw new EdiException(671, msg);
			}
			PacketBuffer c2 = new PacketBuffer(true);
			c2.WriteString("S");
			c2.WriteBytes(c1.YN());
			c2.WriteHeaderLength();
			this.SendPacket(c2.GetBuffer());
			this.CloseStreams();
			ProcessIncomingPacket();
		}

		/// <summary>
		/// Handles an incoming SFID by parsing the header, checking that this side may receive,
		/// checking destination and originator, building a target path confined to
		/// data_exchanged_path, and letting the accept-file event approve, refuse or redirect. It
		/// ends by sending SFPA or SFNA.
		/// </summary>
		private void ProcessStartFile()
		{
			secured_incoming.ReadHeader(incoming, 0, oftp_version);
			answer_reason_code = "";
			answer_reason_text = "";
			if (!local_fs_prop.HasSendOrReceive())
			{
				answer_reason_code = "" + 14;
				answer_reason_text = "The client cannot receive files (SSIDSR=S).";
				this.SendCommand(CMD_SFNA, true);
				received_file = false;
				return;
			}

			// When this is set, the header's destination and originator replace the local codes
			// instead of being checked against them.
			if (force_incoming_sfid_code)
			{
				ssid_code = secured_incoming.GetDestination();
				sfid_code = secured_incoming.GetOriginator();
			}
			else
			{
				// The destination may match either ssid_code or the SSID held in local_fs_prop. A
				// mismatch sends SFNA, ends the session and throws.
				if (!((this.ssid_code.Equals(secured_incoming.GetDestination()) || (local_fs_prop.GetRemoteSsid().Equals(secured_incoming.GetDestination())))))
				{
					answer_reason_code = "0" + 2;
					answer_reason_text = "Unexpected destination.";
					this.SendCommand(CMD_SFNA, true);
					this.EndSession();
					throw new EdiException(676, "Server returned an invalid client SFID code.");
				}

				if (!this.sfid_code.Equals(secured_incoming.GetOriginator()))
				{
					throw new EdiException(673, "Server supplied an invalid SFID code.");
				}
			}
			// The record format and size of the incoming file replace the local settings for this
			// transfer.
			secured_file_pp = secured_incoming.GetFormatCode();
			if (secured_file_pp == 2 || secured_file_pp == 3)
			{
				record_count = 0;
			}
			max_record_size = secured_incoming.GetMaxRecordSize();
			if (oftp_version == 3)
			{
				restart_position = secured_incoming.GetFileSizeKb();
				security_level = secured_incoming.GetOriginalFileSizeKb();
				data_compression = (secured_incoming.GetCompressionAlgorithm() == 1);
				encrypt = StringUtil2.Gd(secured_incoming.GetSignedRequest(), "Y");
				file_desc = secured_incoming.GetDescription();
			}
			else
			{
				restart_position = secured_incoming.GetFileSizeKb();
			}

			// The name comes from expanding exchange_filename_format with header fields and is
			// joined to data_exchanged_path.
			incoming_names[0] = (data_exchanged_path.Length > 0) ? System.IO.Path.Combine(data_exchanged_path, secured_incoming.ExpandTemplate(exchange_filename_format)) : "";
			// A name that resolves outside the exchange folder (for example through ".." segments)
			// is refused with reason 01.
			if (incoming_names[0].Length > 0 && !IsWithinFolder(data_exchanged_path, incoming_names[0]))
			{
				incoming_names[0] = "";
				answer_reason_code = "0" + 1;
				answer_reason_text = OftpMessages.ResolveReasonText(answer_reason_code);
				this.SendCommand(CMD_SFNA, true);
				received_file = false;
				return;
			}

			// One-element arrays let the event handler change writability, target name, overwrite
			// and refusal reason by reference.
			bool[] writable = new bool[]{true};
			bool[] over = new bool[]{this.overwrite};
			int[] reason = new int[1];
			string[] text = new string[]{""}; 

			this.FireAcceptFile(secured_incoming.GetFileName(), secured_incoming.GetFormattedDate(date_format), secured_incoming.GetDestination(), secured_incoming.GetOriginator(), writable, incoming_names, over, reason, text);

			if (UseEncryption() && !IsRouted()) 
			{
				secured_incoming.InitDigest();
			}
			answer_reason_code = "";

			// The outcome is chosen in order: a handler refusal first, then writing to localStream
			// (which drops the file name), then an existing file without overwrite (reason 13),
			// then an existing file with overwrite, which is deleted.
			if (!writable[0])
			{
				answer_reason_code = OftpMessages.FormatCodeChecked(reason[0]);
				answer_reason_text = text[0];
				if (answer_reason_text == null || answer_reason_text.Length == 0)
					answer_reason_text = OftpMessages.ResolveReasonText(answer_reason_code);
			}
			else if (localStream != null)
			{
				// Clearing the name makes WriteIncomingData route data to localStream.
				incoming_names[0] = "";
			}
			else if (!over[0] && new TempFile(incoming_names[0]).w())
			{
				answer_reason_code = "" + 13;
				answer_reason_text = "File exists and overwrite is set to false.";
			}
			else if (over[0] && new TempFile(incoming_names[0]).w())
			{
				new TempFile(incoming_names[0]).M();
			}
			// Any reason code means refusal. SFNA is sent and waited on, and the receive loop
			// ends.
			if (answer_reason_code.Length > 0)
			{
				this.SendCommandAndWait(CMD_SFNA);
				received_file = false;
				return;
			}
			// Counters are reset before SFPA so that credit counting starts with the first DATA
			// packet.
			this.FireStartTransfer(TRANSFER_RECEIVE, incoming_names, secured_incoming.GetFileName(), secured_incoming.GetFormattedDate(date_format), secured_incoming.GetDestination(), secured_incoming.GetOriginator());
			data_buffer_count = 0;
			this.SendCommand(CMD_SFPA, false);
		}

		/// <summary>
		/// Both paths are made absolute. The root gets a trailing separator so that, for example,
		/// "/data" does not accept "/data2/x". The ordinal comparison is case-sensitive, and any
		/// path error counts as outside.
		/// </summary>
		private static bool IsWithinFolder(string aa, string ab)
		{
			try
			{
				string root = Path.GetFullPath(aa);
				if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
					root += Path.DirectorySeparatorChar;
				return Path.GetFullPath(ab).StartsWith(root, StringComparison.Ordinal);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the text after the command byte. The result is not kept.
		/// </summary>
		private void ProcessStartFilePositive()
		{
			StringUtil2.p(incoming, 1, incoming.Length - 2);
		}

		/// <summary>
		/// Always throws. The two-digit reason is at index 1 and the retry flag at index 3 (setting
		/// retry). Under version 3 a three-digit text length at index 4 and text from index 7 give
		/// the message when present.
		/// </summary>
		private void ProcessStartFileNegative()
		{
			int aa = int.Parse(StringUtil2.p(incoming, 1, 2));
			if (StringUtil2.Gd(StringUtil2.p(incoming, 3, 1), "y"))
				retry = true;
			if (oftp_version == 3)
			{
				int i1 = int.Parse(StringUtil2.p(incoming, 4, 3));
				if (i1 > 0) 
				{
					string errmsg = i1 > 0 ? StringUtil2.p(incoming, 7, i1) : "";
					throw new EdiException(671, aa + ": " + errmsg);
				}
			}
			// Reason 13 gets a fixed message. Other codes use the shared reason table.
			string msg = OftpMessages.GetFileReasonText(aa);
			if (aa == 13)
				msg = "File exists and overwrite is set to false.";
			throw new EdiException(671, msg);
		}

		/// <summary>
		/// An answer of "Y" at index 1, or the configured option, makes this side send CD right
		/// away and process the reply.
		/// </summary>
		private void ProcessEndFilePositive()
		{
			if (StringUtil2.p(incoming, 1, 1).Equals("Y") || this.send_cd_right_after_efpa)
				this.SendCommandAndWait(CMD_CD);
		}

		/// <summary>
		/// Parses a received EERP, adopts its destination and originator as the local SSID and SFID
		/// codes, and raises the end-response event. When a hash is present and the file was not
		/// routed, the hash must equal the envelope data and the signature is checked with
		/// unsigning_key.
		/// </summary>
		private void ProcessEndToEndResponse()
		{
			remote_erp.ReadEnvelope(incoming, 0, oftp_version);
			this.SetSsidCode(remote_erp.GetDestination());
			SetSfidCode(remote_erp.GetOriginator());
			string[] aa = new string[]{remote_erp.GetEnvelopeDataHex()};
			this.FireEndResponse(remote_erp.GetFileName(), remote_erp.GetFormattedDate(date_format), remote_erp.GetDestination(), remote_erp.GetOriginator(), remote_erp.GetCreator(), remote_erp.GetReasonCode(), remote_erp.GetReasonText(), aa, remote_erp.GetSignedDataHex(), EERP_FROM_REMOTE);
			byte[] hash_text = StringUtil2.C(aa[0]);
			byte[] sig = remote_erp.GetSignedData();

			if (hash_text.Length != 0 && !IsRouted()) 
			{
				if (!ByteBuilder.bP(hash_text, remote_erp.GetEnvelopeData())) {
					throw new EdiException(682, "Received hash did not match original hash.");
				}
				CmsMessage c1 = new CmsMessage(new SmimeLogAdapter(this), new object());
				c1.bV(false);
				c1.by(sig);
				c1.x(unsigning_key);
				c1.D();
			}
		}

		/// <summary>
		/// Same as the EERP handler but reads the NERP layout, then reports the delivery reason
		/// text for non-routed files.
		/// </summary>
		private void ProcessNegativeEndResponse()
		{
			remote_erp.ReadEnvelopeV2(incoming, 0, oftp_version);
			this.SetSsidCode(remote_erp.GetDestination());
			SetSfidCode(remote_erp.GetOriginator());
			string[] aa = new string[]{remote_erp.GetEnvelopeDataHex()};
			this.FireEndResponse(remote_erp.GetFileName(), remote_erp.GetFormattedDate(date_format), remote_erp.GetDestination(), remote_erp.GetOriginator(), remote_erp.GetCreator(), remote_erp.GetReasonCode(), remote_erp.GetReasonText(), aa, remote_erp.GetSignedDataHex(), EERP_FROM_REMOTE);
			byte[] hash_text = StringUtil2.C(aa[0]);
			byte[] sig = remote_erp.GetSignedData();
			if (hash_text.Length != 0 && !IsRouted())
			{
				if (!ByteBuilder.bP(hash_text, remote_erp.GetEnvelopeData()))
				{
					throw new EdiException(682, "Received hash did not match original hash.");
				}
				CmsMessage c1 = new CmsMessage(new SmimeLogAdapter(this), new object());
				c1.bV(false);
				c1.by(sig);
				c1.x(unsigning_key);
				c1.D();
			}
			if(!IsRouted())
			{
				string tempString = OftpMessages.GetDeliveryReasonText(remote_erp.GetReasonCode());
				OnStatusMessage(671, tempString);
			}
		}


		/// <summary>
		/// Turns a received ESID into an exception. The two-digit reason at index 1 picks the text.
		/// Under version 3 a three-digit length at index 3 and text from index 6 are appended in
		/// brackets.
		/// </summary>
		private void ProcessEndSession()
		{
			int aa = int.Parse(StringUtil2.p(incoming, 1, 2));
			string temp = "";

			switch (aa)
			{
				case 1:
					temp += "Command not recognized.";
					break;
				case 2:
					temp += "Protocol violation.";
					break;
				case 3:
					temp += "Invalid client SSID code.";
					break;
				case 4:
					temp += "Invalid client password.";
					break;
				case 5:
					temp += "Local site emergency close down.";
					break;
				case 6:
					temp += "Command contained invalid data.";
					break;
				case 7:
					temp += "Exchange Buffer size error.";
					break;
				case 8:
					temp += "Resources not available.";
					break;
				case 9:
					temp += "Timeout.";
					break;
				case 10:
					temp += "Mode or capabilities incompatible.";
					break;
				case 11:
					temp += "Invalid challenge response.";
					break;
				case 12:
					temp += "Secure authentication requirements incompatible";
					break;
				case 99:
					temp += "Unspecified OFTP protocol error.";
					break;
			}

			if (oftp_version == 3 && incoming.Length > 6)
			{
				int i1 = int.Parse(StringUtil2.p(incoming, 3, 3));
				string desc = StringUtil2.p(incoming, 6, i1);
				if (desc.Length > 0)
				{
					temp = temp + " (" + desc + ")";
				}
			}

			// Most reasons throw 671. Reason 3 throws 675, reason 4 throws 677 and reason 9 throws
			// 201. Any other code only ends the current receive.
			switch (aa)
			{
				case 1:
					throw new EdiException(671, temp);
				case 2:
					throw new EdiException(671, temp);
				case 3:
					throw new EdiException(675, temp);
				case 4:
					throw new EdiException(677, temp);
				case 5:
					throw new EdiException(671, temp);
				case 6:
					throw new EdiException(671, temp);
				case 7:
					throw new EdiException(671, temp);
				case 8:
					throw new EdiException(671, temp);
				case 9:
					throw new EdiException(201, temp);
				case 10:
					throw new EdiException(671, temp);
				case 11:
					throw new EdiException(671, temp);
				case 12:
					throw new EdiException(671, temp);
				case 99:
					throw new EdiException(671, temp);
				default :
					received_file = false;
					break;
			}
		}

		/// <summary>
		/// Always throws after ending the current receive. The message combines the code, the
		/// extended reason text and, under version 3, the peer's own text.
		/// </summary>
		private void ProcessEndFileNegative()
		{
			int aa = int.Parse(StringUtil2.p(incoming, 1, 2));
			string temp = "[EFNA:" + aa + "] ";
			temp += OftpMessages.GetExtendedFileReasonText(aa);
			if (oftp_version == 3 && incoming.Length > 6)
			{
				int i1 = int.Parse(StringUtil2.p(incoming, 3, 3));
				string text = StringUtil2.p(incoming, 6, i1);
				if (text.Length > 0)
				{
					temp = temp + " (" + text + ")";
				}
			}
			received_file = false;
			throw new EdiException(671, temp);
		}

	    /// <summary>
	    /// Returns the low 6 bits of the subrecord header byte. Example: 165 gives 37.
	    /// </summary>
	    private static int GetSubrecordLength(byte[] aa) {
	        return (((aa[0] & 0xff) & 0x3F));
	    }

		/// <summary>
		/// Unpacks a DATA packet. It walks header byte and data pairs from index 1, updates the
		/// digest, writes each piece, and sends a "C" credit packet when the count of DATA packets
		/// reaches the credit.
		/// </summary>
		private void ProcessData()
		{
			// Refuses to start writing over an existing file when overwrite is off and no sink is
			// open yet.
			if ((incoming_file == null) &&
				(localStream == null) &&
				(incoming_file == null) &&
			   	(!overwrite) &&
				(incoming_names[0].Length > 0) &&
				(new TempFile(incoming_names[0]).w()))
			{
				throw new EdiException(681, "Local file exists and overwrite is set to false.");
			}

            data_buffer_count++;
            int ai = 1;
            // Example: payload [D, 165, 37 bytes] gives one piece of 37 bytes, and ai ends at 39,
            // which equals the packet length.
            while (ai < incoming.Length)
            {
                int ae = GetSubrecordLength(StringUtil2.a(incoming, ai, 1));
                ai++;
                if (UseEncryption() && !IsRouted()) {
                	secured_incoming.UpdateDigest(StringUtil2.a(incoming, ai, ae));
                }
                WriteIncomingData(incoming, ai, ae);
                ai += ae;
                // For plain record formats 2 and 3 each subrecord counts as a record. Secured or
                // compressed data is not counted.
                if (!UseFileSecurity() && !UseCompression())
				{
					if (secured_file_pp == 2 || secured_file_pp == 3)
						record_count++;
				}
            }

		    // Example with credit 5: the fifth DATA packet sends a credit packet and resets the
		    // counter, so the sender may send five more.
		    if (data_buffer_count >= this.ReceiveResponseLocked())
            {
                try
                {
                    PacketBuffer c2 = new PacketBuffer(true);
                    c2.WriteString("C");
                    c2.WriteFixedString("", 2, "Reserved");
                    c2.WriteHeaderLength();
                    this.SendPacket(c2.GetBuffer());
                    data_buffer_count = 0;
                }
                catch (System.Exception ex)
                {
                    throw new EdiException(678, "Error sending packet: " + EdiException.J(ex));
                }
            }
        }

        /// <summary>
        /// Closes the received data, decodes it when a raw temp file was used, and raises the
        /// end-transfer event, whose handler can flip transfer_success and so change the following
        /// EFPA. It then flags the file as complete so that ReceiveFiles can acknowledge it.
        /// </summary>
        private void ProcessEndFile()
        {
            if (UseEncryption() && !IsRouted()) 
			{
				secured_incoming.FinishDigest();
			}
			try
			{
				// localStream is closed only when base.N is set. A file stream opened here is
				// always closed.
				if (incoming_file != null)
				{
					incoming_file.uZ();
				}
				else if (localStream != null && base.N)
				{
					localStream.uZ();
				}
		 		incoming_file = null;
                // Decodes the raw temp file into the final target name.
                if (this.unprocessed_incoming_file.Length > 0) Decode(incoming_names[0], unprocessed_incoming_file);
			}
			catch (System.Exception ex)
			{
				OnStatusMessage(679, "Error closing file: " + EdiException.J(ex));
				throw new EdiException(679, "Error closing file: " + EdiException.J(ex));
			}
			transfer_success = true;
			bool[] writable = new bool[]{transfer_success};
			this.FireEndTransfer(TRANSFER_RECEIVE, incoming_names[0], secured_incoming.GetFileName(), secured_incoming.GetFormattedDate(date_format), secured_incoming.GetDestination(), secured_incoming.GetOriginator(), local_erp.GetReasonCode(), local_erp.GetReasonText(), incoming_file_size, secured_incoming.GetDescriptionHex(), writable);
			transfer_success = writable[0];
			// The file-code event fires only when the header has a numeric code and is addressed
			// to the SSID held in local_fs_prop.
			if (secured_incoming.HasNumericCode() && secured_incoming.GetDestination().Equals(local_fs_prop.GetRemoteSsid()))
			{
				this.FireFileCode(incoming_names[0], secured_incoming.GetNumericCode());
			}
			is_continuing_receive = true;
			received_file = false;
			DictionaryUtil.Y(syncRoot);
		}

        /// <summary>
        /// Undoes the send pipeline in reverse order: decrypt, then decompress, then verify. Each
        /// stage reads ofile, writes a reserved temp file, deletes its input and makes that temp
        /// file the new ofile. A failing stage sets a delivery reason on local_erp (33, 32 or 31)
        /// only if none is set, and skips the remaining stages. Returns ifile.
        /// </summary>
        private string Decode(string ifile, string ofile)
        {
            FileReadStream2 origstream = null;
            FileByteStream tempstream = null;
            bool failed = false;
            string decrypted_downstreamtempfile = "";
            string decompressed_downstreamtempfile = "";
            string verified_downstreamtempfile = "";
            try
            {
				if (UseFileEncryption())
				{
					try
					{
						decrypted_downstreamtempfile = OftpMessages.ReserveTempFile(temp_path, ifile + ".decrypted", syncRoot);
						CmsMessage c2 = new CmsMessage(new SmimeLogAdapter(this), new object());
						c2.C(decryption_cert);
						c2.o(decryption_key);
						c2.bq(ofile);
						c2.bN(decrypted_downstreamtempfile);
						c2.S();
						// The input of each stage is deleted once its output exists, so the raw
						// received file does not survive a successful decrypt.
						new TempFile(ofile).M();
						ofile = decrypted_downstreamtempfile;
					}
					catch (System.Exception ex)
					{
						local_erp.SetReasonCodeIfEmpty(33);
						local_erp.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(33));
						this.OnStatusMessage(671, (33) + ":" + OftpMessages.GetDeliveryReasonText(33) + " (" + EdiException.J(ex) + ")");
						failed = true;
					}
					finally
					{
						// After a failure ofile still points at the input, so the unused temp
						// output is removed.
						if (!ofile.Equals(decrypted_downstreamtempfile))
							OftpMessages.DeleteFileQuietly(decrypted_downstreamtempfile);
					}
				}

				if (!failed)
				{
					if (UseCompression())
					{
						try
						{
							decompressed_downstreamtempfile = OftpMessages.ReserveTempFile(temp_path, ifile + ".decompressed", syncRoot);
							origstream = new FileReadStream2(ofile);
							tempstream = new FileByteStream(decompressed_downstreamtempfile);
							CmsStreamFilter c3 = new CmsStreamFilter((IProtocolContext)null, syncRoot, tempstream, true);
							c3.rL(this.um());
							c3.a(false);
							c3.ic(false);
							c3.i("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", origstream);
							origstream.uZ();
							origstream = null;
							tempstream.uZ();
							tempstream = null;
							new TempFile(ofile).M();
							ofile = decompressed_downstreamtempfile;
						}
						catch (System.Exception ex)
						{
							local_erp.SetReasonCodeIfEmpty(32);
							local_erp.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(32));
							this.OnStatusMessage(671, (32) + ":" + OftpMessages.GetDeliveryReasonText(32) + " (" + EdiException.J(ex) + ")");
							failed = true;
						}
						finally
						{
							if (origstream != null)
							{
								try
								{
									origstream.uZ();
									origstream = null;
								}
								catch (System.IO.IOException)
								{}
							}
							if (tempstream != null)
							{
								try
								{
									tempstream.uZ();
									tempstream = null;
								}
								catch (System.IO.IOException)
								{}
							}
							if (!ofile.Equals(decompressed_downstreamtempfile))
								OftpMessages.DeleteFileQuietly(decompressed_downstreamtempfile);
						}
					}
				}

				if (!failed)
				{
			   		if (UseSigning())
					{
						try
						{
							verified_downstreamtempfile = OftpMessages.ReserveTempFile(temp_path, ifile + ".verified", syncRoot);
							origstream = new FileReadStream2(ofile);
							tempstream = new FileByteStream(verified_downstreamtempfile);
							CmsMessage c2 = new CmsMessage(new SmimeLogAdapter(this), new object());
							if (verify_cert != null)
								c2.b().Add(verify_cert);

							if (tsl_cert != null)
								c2.b().Add(tsl_cert);

							c2.f(origstream);
							c2.V(tempstream);
							c2.D();
							origstream.uZ();
							origstream = null;
							tempstream.uZ();
							tempstream = null;
							new TempFile(ofile).M();
							ofile = verified_downstreamtempfile;
						}
						catch (System.Exception ex)
						{
							local_erp.SetReasonCodeIfEmpty(31);
							local_erp.SetReasonTextIfEmpty(OftpMessages.GetDeliveryReasonText(31));
							this.OnStatusMessage(671, (31) + ":" + OftpMessages.GetDeliveryReasonText(31) + " (" + EdiException.J(ex) + ")");
							failed = true;
						}
						finally
						{
							if (origstream != null)
							{
								try
								{
									origstream.uZ();
									origstream = null;
								}
								catch (System.IO.IOException)
								{}
							}
							if (tempstream != null)
							{
								try
								{
									tempstream.uZ();
									tempstream = null;
								}
								catch (System.IO.IOException)
								{}
							}
							if (!ofile.Equals(verified_downstreamtempfile))
								OftpMessages.DeleteFileQuietly(verified_downstreamtempfile);
						}
					}
				}
				// The final move only applies when some stage was expected. A failure deletes the
				// partial result if delete_on_error is set, and success moves the result onto
				// ifile, deleting an existing file first when overwrite is on.
				if (UseFileSecurity() || UseCompression())
				{
					if (failed)
					{
						if (delete_on_error)
							new TempFile(ofile).M();
					}
					else
					{
						// A move failure is reported and thrown as 679. The outer catch wraps
						// every error as 679 again.
						if (overwrite) new TempFile(ifile).M();
						if (!DictionaryUtil.R(ofile, ifile))
						{
							OnStatusMessage(679, "Error processing file: Failed to move the result file from '" + ofile + "' to '" + ifile + "'.");
							throw new EdiException(679, "Error processing file: Failed to move the result file from '" + ofile + "' to '" + ifile + "'.");
						}
					}
				}
            }
            catch (System.Exception ex)
            {
                OnStatusMessage(679, "Error processing file: " + EdiException.J(ex));
                throw new EdiException(679, "Error processing file: " + EdiException.J(ex));
            }

            return ifile;
        }

		/// <summary>
		/// Writes one received piece. The sink is created on the first call: localStream wrapped in
		/// a CMS filter (its decrypt, decompress and verify steps are on only for non-routed files
		/// with those options), or else a file at the target name. Secured or compressed non-routed
		/// data goes to a reserved raw temp file that ProcessEndFile decodes later.
		/// </summary>
		private void WriteIncomingData(byte[] aa, int ab, int ac)
		{
			try
			{
				if ((incoming_file == null) && (localStream != null))
				{
					CmsStreamFilter filter = new CmsStreamFilter((IProtocolContext) new SmimeLogAdapter(this), syncRoot, localStream);
					filter.rL(this.um());
					filter.a((!this.IsRouted()) && (this.UseFileEncryption()));
					filter.o((!this.IsRouted()) && (this.UseCompression()));
					filter.ic((!this.IsRouted()) && (this.UseSigning()));
					filter.q(decryption_cert);
					filter.V(decryption_key);
					if (verify_cert != null)
						filter.iH(verify_cert);

					if (tsl_cert != null)
						filter.iH(tsl_cert);

					filter.iY(false);
					incoming_file = new EngineOutputStream(filter, base.N);
				}
				// With neither localStream nor a target name, no sink is made. The bytes are still
				// counted and reported in progress, but not written.
				if ((incoming_file == null) && (incoming_names[0].Length > 0))
				{
					incoming_file_size = 0;
					string oosfile = incoming_names[0];
					if ((UseFileSecurity() || UseCompression()) && !IsRouted())
					{
						oosfile = OftpMessages.ReserveTempFile(temp_path, oosfile + ".tmp", syncRoot);
						unprocessed_incoming_file = oosfile;
					}
					else
						unprocessed_incoming_file = "";
					incoming_file = new FileByteStream(oosfile);
				}
				// The progress event gets the running total and a copy of this piece.
				incoming_file_size += ac;
				string u = (unprocessed_incoming_file.Length > 0) ? unprocessed_incoming_file : incoming_names[0];
				this.FireTransferProgress(TRANSFER_RECEIVE, u, secured_incoming.GetFileName(), secured_incoming.GetFormattedDate(date_format), secured_incoming.GetDestination(), secured_incoming.GetOriginator(), incoming_file_size, StringUtil2.a(aa, ab, ac));
				if (incoming_file != null) incoming_file.Nu(aa, ab, ac);
			}
			catch (System.Exception ex)
			{
				OnStatusMessage(679, "Error writing data to file: " + EdiException.J(ex));
				throw new EdiException(679, "Error writing data to file: " + EdiException.J(ex));
            }
        }

		/// <summary>
		/// Reassembles packets from the byte stream in two phases. Phase 0 gathers the 4-byte
		/// header and reads the total length from bytes 1..3. Phase 1 gathers the body into
		/// incoming. Once a body is complete, it processes DATA, logs the packet, finishes the file
		/// on EFID and releases any waiter in CloseStreams. Errors go to vQ.
		/// </summary>
		public override void OnDataReceived(byte[] aa, bool ab)
		{
			try
			{
				switch (incoming_packet_type)
				{
					// Partial headers are added to the header buffer, and Wt asks for the bytes
					// still missing.
					case 0:
						ArrayUtil.C(aa, 0, this.packet_length_received, this.bytes_received_length, aa.Length);
						this.bytes_received_length += aa.Length;
						if (this.bytes_received_length < this.packet_length_received.Length)
						{
							this.Wt(this.packet_length_received.Length - this.bytes_received_length);
						}
						else
						{
							int l = StringUtil2.k(packet_length_received, 1, 3);
							// The length includes the header. Example: length 100 makes a 96-byte
							// body and asks Wt for 96 bytes. Length 4 means an empty body, so the
							// method stays in phase 0.
							if ((l - this.bytes_received_length) == 0)
							{
								this.Wt(4);
								bytes_received_length = 0;
							}
							else
							{
								incoming = new byte[l - bytes_received_length];
								this.Wt((l - bytes_received_length));
								incoming_buffer_count = 0;
								incoming_packet_type = 1;
							}
	        			}
						break;
					case 1:
						ArrayUtil.C(aa, 0, this.incoming, incoming_buffer_count, aa.Length);
						incoming_buffer_count += aa.Length;
						if (incoming_buffer_count < incoming.Length)
						{
							this.Wt((incoming.Length - incoming_buffer_count));
						}
						else
						{
							// DATA is handled before logging, and EFID after logging, so the
							// end-of-file work sees the packet already logged.
							if (incoming[0] == CMD_DATA)
							{
								ProcessData();
							}
							this.Wt(4);
							incoming_packet_type = 0;
							this.ReportPacket(PACKET_FROM_REMOTE, incoming);
							if (incoming[0] == CMD_EFID)
							{
								ProcessEndFile();
							}
							bytes_received_length = 0;
							// Clearing this lets CloseStreams return with the new packet in
							// incoming.
							this.waiting_for_rsp = false;
							// During an active step, an ESID from the peer closes the link and is
							// turned into an exception right away.
							if (this.is_aborting && incoming[0] == CMD_ESID)
							{
								this.Disconnect();
								this.ProcessEndSession();
							}
						}
						break;
				}
			}
			catch (System.Exception ex)
			{
				vQ(ex is EdiException ? (EdiException)ex : new EdiException(ex));
			}
			DictionaryUtil.Y(syncRoot);
		}

		/// <summary>
		/// On teardown, closes the open incoming sink (or localStream when base.N is set) and
		/// ignores close errors, then hands over to the base.
		/// </summary>
		public override void yA(int aa, string ab)
		{
			if (incoming_file != null)
			{
				try
				{
					incoming_file.uZ();
				}
				catch (System.Exception)
				{}
				incoming_file = null;
			}
			else if (localStream != null && base.N)
			{
				try
				{
					this.localStream.uZ();
				}
				catch (System.Exception)
				{}
			}
			base.yA(aa, ab);
		}

		/// <summary>
		/// Updates the phase marker, then logs a packet through the packet-log event and, depending
		/// on the uL() level, as a summary and a hex detail line. Commands it does not know return
		/// early without logging. A CD in either direction toggles the speaker after logging.
		/// </summary>
		private void ReportPacket(int aa, byte[] ab)
		{
	        // Outgoing buffers still carry their 4-byte header, so the command is at index 4.
	        // Incoming bodies start with it.
	        int code = (aa) == PACKET_TO_REMOTE ? ab[4] : ab[0];
			bool cy = aa == PACKET_FROM_REMOTE;
	        switch (code)
	        {
				case CMD_SSRM :
					throw_type = 1;
					break;
				case CMD_SSID :
					if (cy) throw_type = 2;
					break;
				case CMD_SFID :
					throw_type = 3;
					break;
				case CMD_SFPA :
					throw_type = 4;
					break;
				case CMD_SFNA :
					throw_type = 9;
					OnStatusMessage(687, "File was not accepted by the destination.");
					break;
				case CMD_EFID :
					throw_type = 5;
					break;
				case CMD_EFPA :
					throw_type = 6;
					break;
				case CMD_EFNA :
					throw_type = 6;
					OnStatusMessage(687, "File was not successfully received by the destination.");
					break;
				case CMD_ESID :
					throw_type = 8;
					break;
				case CMD_EERP :
					throw_type = 7;
					break;
				case CMD_NERP :
					throw_type = 7;
					if (cy) OnStatusMessage(687, "The file was not processed successfully by the destination.");
					break;
				case CMD_AUCH :
				case CMD_CDT :
				case CMD_DATA :
				case CMD_SECD :
				case CMD_RTR :
				case CMD_CD :
				case CMD_AUCR :
					break;
				default :
					return;
	        }

			// Incoming bodies get their saved header put back in front, so both directions are
			// logged as full frames.
			byte[] es = ab;
			if (aa == PACKET_FROM_REMOTE)
			{
				es = new byte[ab.Length + packet_length_received.Length];
				ArrayUtil.C(packet_length_received, 0, es, 0, packet_length_received.Length);
				ArrayUtil.C(ab, 0, es, packet_length_received.Length, ab.Length);
			}
			// When cc() holds, SSID packets are logged with eight bytes masked.
			if (this.cc() && code == CMD_SSID)
				es = MaskPassword(es);

			// In verbose mode the logged bytes are made printable. The hex detail below uses
			// printable bytes in both modes.
			if (this.be_verbose)
			{
				es = ToPrintable(es);
			}
			string tempStr = OftpMessages.GetCommandName(code);
			this.FirePacketLog(aa, es, code, tempStr);
			if (uL() >= 1)
			{
				this.XA(1, (aa == PACKET_FROM_REMOTE ? "Incoming ["  : "Outgoing [") + code  + "] " + tempStr, "OFTP");
			}
			if (uL() >= 3)
			{
				string detail = this.be_verbose ? StringUtil2.xR(es) : StringUtil2.xR(ToPrintable(es));
				this.XA(1, detail, "OFTP");
			}
			if (code == CMD_CD)
			{
				SwapSpeaker();
			}
		}

		/// <summary>
		/// The transfer events and the status message are raised on the sink only when O is null.
		/// The file-code, accept-file, packet-log and log-line events only need a sink.
		/// </summary>
		public void FireEndResponse(string aa, string ab, string ac, string ad, string ae, int af, string ag, string[] ah, string ai, int aj)
		{
			if (O == null && obj != null) {
				obj.v(aa, ab, ac, ad, ae, af, ag, ah, ai, aj);
			}
		}

		public override void OnStatusMessage(int aa, string ab)
		{
			if (O == null && obj != null) {
				obj.rI(aa, ab);
			}
		}

		public void FireEndTransfer(int aa, string ab, string ac, string ad, string ae, string af, int ag, string ah, long ai, string aj, bool[] ak)
		{
			if (O == null && obj != null) {
				obj.t(aa, ab, ac, ad, ae, af, ag, ah, ai, aj, ak);
			}
		}

		public void FireStartTransfer(int aa, string[] ab, string ac, string ad, string ae, string af)
		{
			if (O == null && obj != null) {
				obj.Xy(aa, ab, ac, ad, ae, af);
			}
		}

		public void FireTransferProgress(int aa, string ab, string ac, string ad, string ae, string af, long ag, byte[] ah)
		{
			if (O == null && obj != null) {
				obj.t(aa, ab, ac, ad, ae, af, ag, ah);
			}
		}

		/// <summary>
		/// Raised without the O check, so it reaches the sink even when O is set.
		/// </summary>
		public void FireFileCode(string aa, int ab)
		{
			if (obj != null) {
				obj.rm(aa, ab);
			}
		}

		/// <summary>
		/// Arrays are passed by reference so that the handler's changes reach ProcessStartFile.
		/// </summary>
		public void FireAcceptFile(string aa, string ab, string ac, string ad, bool[] ae, string[] af, bool[] ag, int[] ah, string[] ai) {
			if (obj != null) {
				obj.t(aa, ab, ac, ad, ae, af, ag, ah, ai);
			}
		}

		public void FirePacketLog(int aa, byte[] ab, int ac, string ad) {
			if (obj != null) {
				obj.tt(aa, ab, ac, ad);
			}
		}

		/// <summary>
		/// Log lines go to the sink instead of the base logger.
		/// </summary>
		public override void XA(int aa, string ab, string ac)
		{
			if (obj != null) {
				obj.KO(aa, ab, ac);
			}
		}

		/// <summary>
		/// Copies the frame and overwrites bytes 31 to 38 of the copy with '*'. The source array is
		/// left unchanged.
		/// </summary>
		public static byte[] MaskPassword(byte[] aa) {
			byte[] au = new byte[aa.Length];
			ArrayUtil.C(aa, 0, au, 0, au.Length);
			for (int av = 0; av < 8; av++) {
				au[31 + av] = (byte) '*';
			}
			return au;
		}

		/// <summary>
		/// Runs the bytes through ByteBuffer2 to get the printable form used in logs.
		/// </summary>
		public static byte[] ToPrintable(byte[] aa) {
			ByteBuffer2 t = new ByteBuffer2();
			t.qC( aa );
			return t.M();
		}
		#endregion
	}
}
