/*
 * Runs one AMQP 1.0 client connection on top of the base data connection: it writes the protocol
 * headers and frames, parses incoming bytes into frames, and moves connection, session and link
 * state machines forward. PerformAction carries out the connect, begin, attach, send, detach, end,
 * close and fetch requests. Most of its cases send a frame and then spin until ProcessFrame,
 * ProcessSessionFrame or ProcessLinkFrame records the peer's answer. Every frame write goes
 * through SendFrame, which lets one writer in at a time and keeps any unwritten tail in
 * pendingSend. GetProperty exposes tuning and per-message settings. Listener callbacks are made
 * directly, or are queued on a deferred listener and waited for.
 */
using System;
using System.Collections;

namespace OAuthClient {
	internal sealed class AmqpConnection : DataConnectionBase {
		private string user = "";
		private string password = "";
		private string authorizationIdentity = "";
		private string containerId = "";
		/// <summary>
		/// Pushed forward by ProcessFrame on every incoming frame; CheckIdleTimeout closes the
		/// connection once BufferCopier.Y() passes it.
		/// </summary>
		private long idleDeadline;
		/// <summary>
		/// SendFrame moves this to half of remoteIdleTimeout past BufferCopier.Y() after each
		/// write, so any outgoing frame postpones the empty keep-alive frame that CheckIdleTimeout
		/// sends.
		/// </summary>
		private long keepAliveDeadline;
		/// <summary>
		/// Offered in the OPEN frame; ResetState sets it to 2147483647 rather than this initial
		/// value.
		/// </summary>
		private long maxFrameSize = 4294967295L;
		/// <summary>
		/// Stays -1 until the peer's OPEN arrives; it then holds the smaller of the peer's value
		/// and maxFrameSize, and NextTransferFrame uses it to cap chunk sizes.
		/// </summary>
		private long remoteMaxFrameSize = -1L;
		private long maxHandleCount = 4294967295L;
		/// <summary>
		/// NextChannel begins its search here and leaves the field on the channel it returns.
		/// </summary>
		private int nextChannel;
		/// <summary>
		/// Copied onto each receiving link through EA; a value of 1 also makes the link start with
		/// c(0L) before it is attached.
		/// </summary>
		private int receiveMode;
		private int maxChannelCount = 65535;
		private long nextHandle;
		/// <summary>
		/// True from the moment a header is written until the peer's header has been matched; only
		/// then does OnBytesReceived look at the first eight buffered bytes when no frame can be
		/// parsed.
		/// </summary>
		private bool expectingHeader;
		/// <summary>
		/// Highest session channel the peer allows, capped by maxChannelCount; -1 until the OPEN
		/// frame is processed.
		/// </summary>
		private int channelMax = -1;
		/// <summary>
		/// 0 sends the AMQP header straight away and skips SASL; 1, 2 and 3 pick ANONYMOUS, PLAIN
		/// or EXTERNAL in CreateSaslInitFrame.
		/// </summary>
		private int authScheme = 2;
		private long remoteIdleTimeout = -1L;
		private bool generateMessageId;
		/// <summary>
		/// Connection state: -1 after a reset, 0 while connecting, 14, 15 and 17 during SASL, 2 and
		/// 3 around the AMQP header, 7 once OPEN is sent, 9 when open, 11 after CLOSE is sent and
		/// 13 when closed. IsOpen needs 9.
		/// </summary>
		private int state = -1;
		/// <summary>
		/// Used by the fetch action and multiplied by 1000 to form its deadline; 0 removes the
		/// deadline.
		/// </summary>
		private int fetchTimeout = 60;
		private bool simplifiedJsonFormat = true;
		private bool decodeBinaryMessages;
		private string binaryMessageEncoding = "utf8";
		private string messageApplicationProperties = "";
		private string messageFilter = "";
		private string remoteProduct = "";
		private string sessionName = "";
		private string linkName = "";
		private int terminusDurability;
		private string linkAddress = "";
		/// <summary>
		/// Template copied into every new session; its window values are also used when
		/// ProcessLinkFrame refills a session.
		/// </summary>
		private ChannelState defaultSession = new ChannelState ();
		/// <summary>
		/// Template copied into every new link through ET; the DefaultCredit, settle mode and
		/// threshold properties read and write it.
		/// </summary>
		private Consumer defaultLink = new Consumer ();
		/// <summary>
		/// Shared scratch outcome. It is loaded with Qe or x before each NotifyDeliveryState and
		/// reset with pA afterwards, and it also holds the reject and modified values set through
		/// GetProperty.
		/// </summary>
		private DeliveryOutcome deliveryOutcome = new DeliveryOutcome ();
		/// <summary>
		/// True only while SendFrame is writing, so a second writer waits instead of interleaving
		/// bytes.
		/// </summary>
		private bool sending;
		/// <summary>
		/// Last delivery handed to the listener; ReceivedMessageApplicationProperties reads from
		/// it.
		/// </summary>
		private Delivery lastReceived;
		/// <summary>
		/// Message the caller fills in before a send; action 7 copies it into a fresh Delivery, so
		/// it can be refilled while earlier sends are still open.
		/// </summary>
		private Delivery outgoingMessage;
		private IConnectionListener2 listener;
		/// <summary>
		/// Takes listener calls that must not run on the current thread; see the brh test in the
		/// Notify methods.
		/// </summary>
		private DeferredListener deferred;
		/// <summary>
		/// Holds received bytes until AmqpFrame.V can take a whole frame or a header from them.
		/// </summary>
		private MemoryBuffer receiveBuffer = new MemoryBuffer ();
		/// <summary>
		/// Tail of a frame whose write hit code 135, the would-block error; FlushPendingBytes
		/// writes it before the next frame goes out.
		/// </summary>
		private MemoryBuffer pendingSend = new MemoryBuffer ();
		/// <summary>
		/// A blocking send waits until its delivery leaves this list, which happens on settlement
		/// or in AbortDelivery.
		/// </summary>
		private DirEntryList outgoingDeliveries = new DirEntryList ();
		/// <summary>
		/// Deliveries whose transfer frames are still arriving or whose outcome is still pending;
		/// searched newest first.
		/// </summary>
		private DirEntryList incomingDeliveries = new DirEntryList ();
		private DirEntryList links = new DirEntryList ();
		private DirEntryList sessions = new DirEntryList ();
		/// <summary>
		/// Cleared before a receiver's first FLOW is sent and set by any link FLOW, so action 2 can
		/// wait for one.
		/// </summary>
		private bool flowReceived;
		/// <summary>
		/// Eight-byte headers. One is written at connect time, and the first eight incoming bytes
		/// are compared against both of them.
		/// </summary>
		private static byte[] SaslHeader = new byte[] {65, 77, 81, 80, 3, 1, 0, 0};
		private static byte[] AmqpHeader = new byte[] {65, 77, 81, 80, 0, 1, 0, 0};

		/// <summary>
		/// The listener is set only when owner implements IConnectionListener2; otherwise every
		/// Notify method has nothing to call.
		/// </summary>
		public AmqpConnection (Object owner, Object context) : base (owner, context)
		{
			if (owner is IConnectionListener2) {
				this.listener = (IConnectionListener2) owner;
			}
			this.ResetState ();
			this.deferred = new DeferredListener (this);
			this.t (15);
		}
		/// <summary>
		/// Reports open only when the base connection is open and the AMQP handshake has reached
		/// state 9, so a bare TCP connection still counts as closed.
		/// </summary>
		public override bool IsOpen ()
		{
			return this.state == 9 ? base.IsOpen () : false;
		}
		/// <summary>
		/// Opening reconnects to se() and CD(); closing is a no-op unless IsOpen, so a
		/// half-finished handshake is not sent a CLOSE.
		/// </summary>
		public override void SetOpen (bool open)
		{
			if (open) {
				this.ConnectTo (this.se (), this.CD ());
			} else if (this.IsOpen ()) {
				this.Disconnect ();
			}
		}
		public long GetMaxFrameSize ()
		{
			return this.maxFrameSize;
		}
		public void SetMaxFrameSize (long value)
		{
			this.maxFrameSize = value;
		}

		public long GetMaxHandleCount ()
		{
			return this.maxHandleCount;
		}
		public void SetMaxHandleCount (long value)
		{
			this.maxHandleCount = value;
		}

		public int GetMaxChannelCount ()
		{
			return this.maxChannelCount;
		}
		public void SetMaxChannelCount (int value)
		{
			this.maxChannelCount = value;
		}

		public void SetSimplifiedJsonFormat (bool value)
		{
			this.simplifiedJsonFormat = value;
		}
		public bool GetSimplifiedJsonFormat ()
		{
			return this.simplifiedJsonFormat;
		}

		public bool GetDecodeBinaryMessages ()
		{
			return this.decodeBinaryMessages;
		}
		public void SetDecodeBinaryMessages (bool value)
		{
			this.decodeBinaryMessages = value;
		}

		public string GetBinaryMessageEncoding ()
		{
			return this.binaryMessageEncoding;
		}
		public void SetBinaryMessageEncoding (string value)
		{
			this.binaryMessageEncoding = value;
		}

		/// <summary>
		/// Each branch tests the name with a(); when P() is true the current value is returned,
		/// otherwise the value carried by the setting is stored and the method returns "". Names
		/// matched by no branch go to base.GetProperty.
		/// </summary>
		internal protected override string GetProperty (SettingReader setting)
		{
			if (setting.a ("ProtocolVersion")) {
				if (setting.P ()) {
					return "1.0";
				}
			} else if (setting.a ("LogLevel")) {
				if (setting.P ()) {
					return ((this.vh ())).ToString ();
				} else {
					TK (setting.E ());
				}
			} else if (setting.a ("MaxMessageSize")) {
				if (setting.P ()) {
					return ((this.defaultLink.Z ())).ToString ();
				} else {
					this.defaultLink.q (setting.g ());
				}
			} else if (setting.a ("MaxFrameSize")) {
				if (setting.P ()) {
					return ((this.GetMaxFrameSize ())).ToString ();
				} else {
					// The mask keeps the stored value non-negative; a setting of -1 gives -1 &
					// 2147483647 = 2147483647.
					this.SetMaxFrameSize ((int) (setting.g () & 2147483647L));
				}
			} else if (setting.a ("MaxSessionCount")) {
				if (setting.P ()) {
					return ((this.GetMaxChannelCount ())).ToString ();
				} else {
					this.SetMaxChannelCount (setting.E ());
				}
			} else if (setting.a ("MaxLinkCountPerSession")) {
				if (setting.P ()) {
					return ((this.GetMaxHandleCount ())).ToString ();
				} else {
					this.SetMaxHandleCount ((int) (setting.g () & 2147483647L));
				}
			} else if (setting.a ("DefaultSenderSettleMode")) {
				if (setting.P ()) {
					return ((this.defaultLink.Y ())).ToString ();
				} else {
					this.defaultLink.W (setting.E ());
				}
			} else if (setting.a ("DefaultReceiverSettleMode")) {
				if (setting.P ()) {
					return ((this.defaultLink.q ())).ToString ();
				} else {
					this.defaultLink.i (setting.E ());
				}
			} else if (setting.a ("SenderSettleMode") && setting.P ()) {
				// A link's name comes from setting.j(); an unknown name throws 202 instead of
				// returning "".
				Consumer link = this.FindLinkByName (setting.j ());
				if (link == null) {
					throw new CryptoException (202, "No link named '" + setting.j () + "' exists.");
				}
				return ((link.Y ())).ToString ();
			} else if (setting.a ("DefaultCredit")) {
				if (setting.P ()) {
					return ((this.defaultLink.c ())).ToString ();
				} else {
					this.defaultLink.c (setting.E ());
				}
			} else if (setting.a ("DefaultIncomingWindow")) {
				if (setting.P ()) {
					return ((this.defaultSession.GetCursor ())).ToString ();
				} else {
					this.defaultSession.SetCursor (setting.E ());
				}
			} else if (setting.a ("DefaultOutgoingWindow")) {
				if (setting.P ()) {
					return ((this.defaultSession.GetCredit ())).ToString ();
				} else {
					this.defaultSession.SetCredit (setting.E ());
				}
			} else if (setting.a ("RejectErrorCondition")) {
				if (setting.P ()) {
					return this.deliveryOutcome.l ();
				} else {
					this.deliveryOutcome.H (setting.H ());
				}
			} else if (setting.a ("RejectErrorDescription")) {
				if (setting.P ()) {
					return this.deliveryOutcome.x ();
				} else {
					this.deliveryOutcome.i (setting.H ());
				}
			} else if (setting.a ("ModifiedDeliveryFailed")) {
				if (setting.P ()) {
					return ((this.deliveryOutcome.i ())).ToString ();
				} else {
					this.deliveryOutcome.u (setting.l ());
				}
			} else if (setting.a ("ModifiedUndeliverableHere")) {
				if (setting.P ()) {
					return ((this.deliveryOutcome.q ())).ToString ();
				} else {
					this.deliveryOutcome.B (setting.l ());
				}
			} else if (setting.a ("ModifiedMessageAnnotations")) {
				if (setting.P ()) {
					return this.deliveryOutcome.P (this.simplifiedJsonFormat);
				} else {
					this.deliveryOutcome.q (setting.H ());
				}
			} else if (setting.a ("DefaultCreditThreshold")) {
				if (setting.P ()) {
					return ((this.defaultLink.cI ())).ToString ();
				} else {
					this.defaultLink.EE (setting.E ());
				}
			} else if (setting.a ("SimplifiedJSONFormat")) {
				if (setting.P ()) {
					return ((this.GetSimplifiedJsonFormat ())).ToString ();
				} else {
					this.SetSimplifiedJsonFormat (setting.l ());
				}
			} else if (setting.a ("GenerateMessageId")) {
				if (setting.P ()) {
					return ((this.generateMessageId)).ToString ();
				} else {
					this.generateMessageId = setting.l ();
				}
			} else if (setting.a ("AuthorizationIdentity")) {
				if (setting.P ()) {
					return this.authorizationIdentity;
				} else {
					this.authorizationIdentity = setting.H ();
				}
			} else if (setting.a ("DecodeBinaryMessage")) {
				if (setting.P ()) {
					return ((this.GetDecodeBinaryMessages ())).ToString ();
				} else {
					this.SetDecodeBinaryMessages (setting.l ());
				}
			} else if (setting.a ("BinaryMessageEncoding")) {
				if (setting.P ()) {
					return this.GetBinaryMessageEncoding ();
				} else {
					this.SetBinaryMessageEncoding (setting.H ());
				}
			} else if (setting.a ("TerminusDurability")) {
				if (setting.P ()) {
					return ((this.terminusDurability)).ToString ();
				} else {
					this.terminusDurability = setting.E ();
				}
			} else if (setting.a ("MessageApplicationProperties")) {
				if (setting.P ()) {
					return this.messageApplicationProperties;
				} else {
					this.messageApplicationProperties = setting.H ();
				}
			} else if (setting.a ("ReceivedMessageApplicationProperties") && setting.P ()) {
				// LY() yields names and values in turn; with no message received yet the array is
				// empty and "" is returned.
				String[] properties = (this.lastReceived == null) ? new String[0] : this.lastReceived.LY ();
				if (properties.Length == 0) {
					return "";
				}
				String text = "";
				// Each pair becomes name=value followed by \r\n, so ["a","1","b","2"] gives
				// "a=1\r\nb=2\r\n".
				for (int index = 0; index < properties.Length; index += 2) {
					text = text + properties [index] + "=" + properties [index + 1] + "\r\n";
				}
				// The length passed is text.Length - 2, the text without its last \r\n.
				return StringUtil.c (text, 0, text.Length - 2);
			} else if (setting.a ("MessageFilter")) {
				if (setting.P ()) {
					return this.messageFilter;
				} else {
					this.messageFilter = setting.H ();
				}
			} else {
				return base.GetProperty (setting);
			}
			return "";
		}
		public override void ResetConnection ()
		{
			this.ResetState ();
		}

		/// <summary>
		/// Returns every setting and protocol counter to its default and then drops the connection
		/// state through ClearConnectionState; credentials and containerId are emptied as well.
		/// </summary>
		internal protected override void ResetState ()
		{
			base.ResetState ();
			this.outgoingDeliveries.Clear ();
			this.incomingDeliveries.Clear ();
			this.user = "";
			this.password = "";
			this.authorizationIdentity = "";
			this.lastReceived = null;
			// A fresh outgoing message replaces the old one and is bound to this connection
			// through B.
			this.outgoingMessage = new Delivery ();
			this.containerId = "";
			this.maxFrameSize = 2147483647L;
			this.remoteMaxFrameSize = -1L;
			this.maxHandleCount = 2147483647L;
			this.maxChannelCount = 65535;
			this.channelMax = -1;
			this.authScheme = 2;
			this.remoteIdleTimeout = -1L;
			this.nextChannel = 0;
			this.nextHandle = 0L;
			this.expectingHeader = false;
			this.fetchTimeout = 60;
			this.receiveMode = 0;
			this.deliveryOutcome.pA ();
			this.simplifiedJsonFormat = true;
			this.generateMessageId = false;
			this.remoteProduct = "";
			this.flowReceived = false;
			this.outgoingMessage.B (this);
			// The port returns to 5672 and t(15) is applied again, as in the constructor.
			this.nq (5672);
			this.t (15);
			this.ClearConnectionState ();
		}
		/// <summary>
		/// Empties both byte buffers, resets the link and session templates, forgets all sessions
		/// and links and returns state to -1. NotifyEnded also calls it, so a peer close leaves
		/// nothing to reuse.
		/// </summary>
		private void ClearConnectionState ()
		{
			this.receiveBuffer.F ();
			this.pendingSend.F ();
			this.defaultLink.ch ();
			this.defaultSession.Reset ();
			this.links.Clear ();
			this.sessions.Clear ();
			this.idleDeadline = BufferCopier.Y ();
			this.keepAliveDeadline = BufferCopier.Y ();
			this.state = -1;
		}
		/// <summary>
		/// The lock on gwt keeps frame processing out while closing; a CryptoException from the
		/// close is swallowed so that vI() still runs.
		/// </summary>
		public override void Shutdown ()
		{
			lock (gwt) {
				try {
					SetOpen (false);
				} catch (CryptoException) {
				}
				vI ();
			}
		}
		public override void OpenConnection ()
		{
			this.ConnectTo (this.se (), this.CD ());
		}
		/// <summary>
		/// Host and port are stored first, because action 0 reads them through base.SetOpen.
		/// </summary>
		public override void ConnectTo (string host, int port)
		{
			TO (host);
			nq (port);
			PerformAction (0);
		}
		public override void Disconnect ()
		{
			PerformAction (6);
		}
		/// <summary>
		/// Moves the port between 5672 and 5671 according to xV(), and only when the port is still
		/// the other default; any custom port is left alone.
		/// </summary>
		public override void ToggleTls ()
		{
			if (this.xV () && this.CD () == 5672) {
				this.nq (5671);
			}
			if (!this.xV () && this.CD () == 5671) {
				this.nq (5672);
			}
		}
		/// <summary>
		/// Appends data and then parses as many frames as the buffer holds, handing each to
		/// ProcessFrame in arrival order. Bytes left after the last whole frame stay buffered for
		/// the next call.
		/// </summary>
		public override void OnBytesReceived (byte[] data, bool last)
		{
			this.receiveBuffer.Y (data);
			while (true) {
				AmqpFrame frame;
				// Any exception from AmqpFrame.V is turned into a CryptoException whose text
				// carries the original message, or ex.ToString() as a fallback.
				try {
					frame = AmqpFrame.V (this.receiveBuffer);
				} catch (Exception ex) {
					String message = CryptoException.H (ex);
					if (StringUtil.al (message)) {
						message = ex.ToString ();
					}
					throw new CryptoException ("Malformed AMQP message is received(" + message + ")");
				}
				if (frame != null) {
					ProcessFrame (frame);
				} else {
					// No frame was parsed, so the bytes are only tested as a header while a header
					// is awaited and at least eight of them are buffered; otherwise the loop waits
					// for more data.
					if (!this.expectingHeader || this.receiveBuffer.r () < 8)
						break;
					byte[] header = this.receiveBuffer.hy (0, 8);
					if (MemoryBuffer.hh (header, AmqpHeader)) {
						// The AMQP header is valid only after this side has sent its own (state
						// 2), and it moves the connection to state 3, which action 0 waits for.
						if (this.state != 2) {
							Ky (new CryptoException (600, "Unexpected AMQP header."));
							return;
						}
						this.state = 3;
						LogDebug ("Receive AMQP Header([\'A\', \'M\', \'Q\', \'P\', 0, 1, 0, 0])", "Frame");
						LogInfo ("AMQP Header is exchanged.");
					} else if (MemoryBuffer.hh (header, SaslHeader)) {
						// Getting a SASL header after sending the plain AMQP header means the peer
						// insists on SASL, so this is reported as an authentication failure.
						if (this.state == 2) {
							Ky (new CryptoException (602, "Authentication failed (possible AuthScheme mismatch)."));
							return;
						}
						if (this.state != 14) {
							Ky (new CryptoException (600, "Unexpected SASL header."));
							return;
						}
						// State 15 makes ProcessFrame expect the SASL_MECHANISM frame next.
						this.state = 15;
						LogDebug ("Receive SASL Header([\'A\', \'M\', \'Q\', \'P\', 3, 1, 0, 0])", "Frame");
						LogInfo ("SASL Header is exchanged.");
					} else {
						Ky (new CryptoException (600, "Invalid AMQP header."));
						return;
					}
					// The header is dealt with, so the flag is cleared before W(0, 8); the loop
					// goes on only if bytes remain.
					this.expectingHeader = false;
					this.receiveBuffer.W (0, 8);
					if (this.receiveBuffer.r () == 0) {
						break;
					}
				}
			}
			return;
		}
		/// <summary>
		/// When brh is set and differs from ArrayHelper.g(), the callback is queued on deferred and
		/// this thread waits for it; otherwise the listener is called inline with the link's index.
		/// </summary>
		public void NotifyLinkReady (String name)
		{
			if (base.brh != null && (object) ArrayHelper.g () != (object) base.brh) {
				this.deferred.k (name);
				this.WaitForPendingCallbacks ();
			} else if (this.listener != null) {
				this.listener.Rn (name, this.LinkIndex (name));
			}
		}
		public override void NotifyStatus (int code, String description)
		{
			if (this.listener != null) {
				// A success status is dropped while the connection is not open, so the listener
				// never hears OK in the middle of a handshake.
				if (code == 0 && description.Equals ("OK") && !this.IsOpen ()) {
					return;
				}
				this.listener.KO (code, description);
			}
		}
		public override void NotifyClosedWithError (String message, int code, String description, String detail)
		{
			if (this.listener != null) {
				this.listener.JA (message, code, description);
			}
		}
		/// <summary>
		/// State is cleared before the listener runs, so the callback sees no sessions or links.
		/// </summary>
		public override void NotifyEnded (int code, String description)
		{
			this.ClearConnectionState ();
			if (this.listener != null) {
				this.listener.Kz (code, description);
			}
		}
		/// <summary>
		/// Uses the same brh test as NotifyLinkReady to choose between the deferred and the direct
		/// call.
		/// </summary>
		public override void NotifyError (int code, String description)
		{
			if (base.brh != null && (object) ArrayHelper.g () != (object) base.brh) {
				this.deferred.t (code, description);
				this.WaitForPendingCallbacks ();
			} else if (this.listener != null) {
				this.listener.RQ (code, description);
			}
		}
		/// <summary>
		/// If the pending bytes cannot be flushed the method returns at once; otherwise every link
		/// whose En(3) is true is reported ready.
		/// </summary>
		public override void ProcessLinkFlow ()
		{
			try {
				FlushPendingBytes ();
			} catch (CryptoException) {
				return;
			}
			for (int index = 0; index < this.links.Count; index++) {
				Consumer link = (Consumer) (this.links [index]);
				if (link.En (3)) {
					NotifyLinkReady (link.x ());
				}
			}
		}
		public override void NotifyTrace (int level, String message, String category)
		{
			if (this.listener != null) {
				this.listener.Js (level, message, category);
			}
		}
		/// <summary>
		/// The listener also gets the session's and link's positions in the sessions and links
		/// lists, or -1 when the name is gone.
		/// </summary>
		public void NotifyTransfer (String session, String link, String messageId, int[] result)
		{
			if (base.brh != null && (object) ArrayHelper.g () != (object) base.brh) {
				this.deferred.q (session, link, messageId, result);
				this.WaitForPendingCallbacks ();
			} else if (this.listener != null) {
				this.listener.nU (session, this.SessionIndex (session), link, this.LinkIndex (link), messageId, result);
			}
		}
		public void NotifySettled (String session, String link, String messageId)
		{
			if (base.brh != null && (object) ArrayHelper.g () != (object) base.brh) {
				this.deferred.E (session, link, messageId);
				this.WaitForPendingCallbacks ();
			} else if (this.listener != null) {
				this.listener.nd (session, this.SessionIndex (session), link, this.LinkIndex (link), messageId);
			}
		}
		public void NotifyDeliveryState (String session, String link, String messageId, int direction, int outcome)
		{
			if (base.brh != null && (object) ArrayHelper.g () != (object) base.brh) {
				this.deferred.c (session, link, messageId, direction, outcome);
				this.WaitForPendingCallbacks ();
			} else if (this.listener != null) {
				this.listener.G (session, this.SessionIndex (session), link, this.LinkIndex (link), messageId, direction, outcome);
			}
		}
		/// <summary>
		/// Calls ArrayHelper.S on gwt and then checks every 20 units through ArrayHelper.H until
		/// gwp is set or deferred.k() is true.
		/// </summary>
		internal protected override void WaitForPendingCallbacks ()
		{
			ArrayHelper.S (this.gwt);
			while (base.gwp == null && !this.deferred.k ()) {
				ArrayHelper.H (this.gwt, 20);
			}
		}
		/// <summary>
		/// Calls vO() first, then under the lock continues any partial non-blocking sends, enforces
		/// the local idle timeout and sends a keep-alive when due. It does nothing further when the
		/// connection is not open.
		/// </summary>
		public override void CheckIdleTimeout ()
		{
			vO ();
			lock (gwt) {
				if (this.IsOpen ()) {
					for (int index = 0; index < this.links.Count; index++) {
						// cV() returns a delivery a link still has in progress; each call sends at
						// most one more frame of it through SendNonBlocking.
						Delivery pending = ((Consumer) (this.links [index])).cV ();
						if (pending != null) {
							SendNonBlocking (pending);
						}
					}
					// The local timeout is Z(), which the message text treats as seconds. The peer
					// is told why in a CLOSE frame before the 201 error is thrown.
					if (Z () > 0 && BufferCopier.Y () > this.idleDeadline) {
						AmqpFrame close = CreateCloseFrame ();
						((CloseFrame2) (close.W ())).E (new AmqpError ("amqp:resource-limited-exceeded", "Idle timeout; the AMQP peer has not been heard from in over " + Z () + " seconds."));
						SendFrame (close);
						throw new CryptoException (201, "Idle timeout; the AMQP peer has not been heard from in over " + Z () + " seconds.");
					}
					// A positive remoteIdleTimeout with the keep-alive deadline reached sends an
					// empty frame; with remoteIdleTimeout 30000, one goes out 15000 units after
					// the last write.
					if (this.remoteIdleTimeout > 0 && BufferCopier.Y () >= this.keepAliveDeadline) {
						SendFrame (CreateEmptyFrame ());
					}
				}
			}
		}
		/// <summary>
		/// Carries out one request chosen by action: 0 connect, 1 begin session, 2 attach receiver,
		/// 3 attach sender, 4 detach, 5 end session, 6 close, 7 send, 8 fetch. The names used come
		/// from sessionName and linkName. Every action except 0 needs an open connection, and all
		/// of them run under the gwt lock.
		/// </summary>
		private void PerformAction (int action)
		{
			if (action != 0 && !this.IsOpen ()) {
				throw new CryptoException (1117, "Action impossible while not connected.");
			}
			lock (this.gwt) {
				vp ();
				switch (action) {
				case 0:
					if (this.IsOpen ()) {
						throw new CryptoException (104, "Already connected. To reconnect, close the current connection first.");
					}
					// vC() is saved and put back by the finally; in between, TR gets sf() when
					// that is positive, or 60 when vC() is zero.
					int savedTimeout = this.vC ();
					if (this.sf () > 0) {
						TR (this.sf ());
					} else if (this.vC () == 0) {
						TR (60);
					}
					try {
						base.SetOpen (true);
						this.state = 0;
						this.expectingHeader = true;
						// With authScheme 0 the AMQP header goes first and the state jumps to 2.
						// Otherwise the SASL header is sent (state 14), and frames move the state
						// through 15 and 17 to 2.
						if (this.authScheme == 0) {
							LogDebug ("Sending AMQP header: [\'A\', \'M\', \'Q\', \'P\', 0, 1, 0, 0].", "Frame");
							ng (AmqpHeader);
							LogInfo ("AMQP header sent.");
							this.state = 2;
						} else {
							LogDebug ("Sending SASL header: [\'A\', \'M\', \'Q\', \'P\', 3, 1, 0, 0].", "Frame");
							ng (SaslHeader);
							LogInfo ("SASL header sent.");
							this.state = 14;
						}
						// Spins until OnBytesReceived accepts the AMQP header; if the base
						// connection drops meanwhile, error 1120 is thrown.
						while (this.state != 3) {
							vO ();
							if (!base.IsOpen ()) {
								throw new CryptoException (1120, "Connection dropped by remote host.");
							}
						}
						// After OPEN is sent the state is 7, and IsOpen turns true only when
						// ProcessFrame has handled the peer's OPEN and set state 9.
						SendFrame (CreateOpenFrame ());
						this.state = 7;
						while (!this.IsOpen ()) {
							vO ();
							if (!base.IsOpen ()) {
								throw new CryptoException (1120, "Connection dropped by remote host.");
							}
						}
						NotifyClosedWithError ("Connected to AMQP peer.", 0, "OK", "");
						NotifyStatus (0, "OK");
						return;
					} catch (CryptoException ex) {
						try {
							base.SetOpen (false);
						} catch (Exception) {
						}
						this.state = -1;
						NotifyClosedWithError ("Disconnected from AMQP server.", ex.H (), ex.g (), "");
						throw ex;
					} finally {
						TR (savedTimeout);
					}
				case 1:
					if (this.FindSessionByName (this.sessionName) != null) {
						throw new CryptoException (202, "A session named '" + this.sessionName + "' already exists.");
					}
					// channelMax is the highest channel the peer allows, so with channelMax 2 a
					// new session is refused once three exist.
					if (this.sessions.Count > this.channelMax) {
						throw new CryptoException (603, "The maximum number of sessions has been reached.");
					}
					ChannelState newSession = new ChannelState ();
					newSession.CopyFrom (this.defaultSession);
					newSession.SetLabel (this.sessionName);
					// NextChannel picks the lowest free local channel from where its last search
					// stopped, so a channel freed by an ended session can be reused.
					newSession.SetMode (NextChannel ());
					SendFrame (CreateBeginFrame (newSession));
					// Session state 1 means BEGIN was sent; ProcessSessionFrame sets 3 when the
					// peer's BEGIN arrives, and the loop below waits for it.
					newSession.SetIndex (1);
					this.sessions.Add (newSession);
					while (newSession.GetIndex () != 3) {
						vO ();
					}
					return;
				// The session must already exist; a name found by no session gives null here and
				// fails on the next call.
				case 3:
					ChannelState senderSession = this.FindSessionByName (this.sessionName);
					Consumer sender = new Consumer ();
					sender.ET (this.defaultLink);
					sender.o (senderSession.GetMode ());
					sender.D (this.linkName);
					sender.u (NextHandle ());
					sender.Y (0);
					sender.x (this.linkAddress);
					sender.EJ (this.terminusDurability);
					sender.Ef (senderSession);
					this.links.Add (sender);
					senderSession.AddConsumer (sender);
					// AttachLink sends ATTACH and waits for the peer's; if that fails, the link is
					// taken out of the session and of the links list.
					AttachLink (sender, true);
					return;
				case 2:
					ChannelState receiverSession = this.FindSessionByName (this.sessionName);
					Consumer receiver = new Consumer ();
					receiver.ET (this.defaultLink);
					receiver.o (receiverSession.GetMode ());
					receiver.D (this.linkName);
					receiver.u (NextHandle ());
					receiver.Y (1);
					receiver.B (this.linkAddress);
					receiver.EJ (this.terminusDurability);
					// Receive mode 1 starts the link at c(0L) before its value is offered in the
					// first FLOW.
					if (this.receiveMode == 1) {
						receiver.c (0L);
					}
					receiver.EA (this.receiveMode);
					receiver.Ef (receiverSession);
					this.links.Add (receiver);
					receiverSession.AddConsumer (receiver);
					AttachLink (receiver, true);
					// flowReceived is cleared before the FLOW goes out, so only a FLOW that
					// arrives afterwards ends the wait below.
					this.flowReceived = false;
					SendFrame (CreateFlowFrame (receiverSession, receiver));
					// For the one peer product matched here by StringUtil.hm, the call waits for
					// the peer's FLOW; it runs CheckIdleTimeout meanwhile, so an idle timeout can
					// end the wait.
					if (StringUtil.hm (this.remoteProduct, "RabbitMQ")) {
						while (!this.flowReceived) {
							CheckIdleTimeout ();
						}
					}
					return;
				case 7:
					Consumer sendLink = FindLinkByName (this.linkName);
					// With GenerateMessageId set, each send gives outgoingMessage a new id from
					// StringUtil.g() before it is copied.
					if (this.generateMessageId) {
						this.outgoingMessage.W (this.GenerateMessageId ());
					}
					// The delivery copies outgoingMessage, is bound to the link's session and
					// registered there through AddFrame, and is put in outgoingDeliveries before
					// any byte goes out.
					Delivery delivery = new Delivery ();
					delivery.H (this.outgoingMessage);
					delivery.i (sendLink.cR ());
					delivery.a (sendLink);
					delivery.S ().AddFrame (delivery);
					delivery.t (1);
					this.outgoingDeliveries.Add (delivery);
					// A positive vC() selects the blocking send, which waits for credit and for
					// settlement; with zero, one frame goes out now and CheckIdleTimeout sends the
					// rest.
					if (vC () > 0) {
						SendBlocking (delivery);
					} else {
						SendNonBlocking (delivery);
					}
					return;
				case 4:
					Consumer detachLink = FindLinkByName (this.linkName);
					SendFrame (CreateDetachFrame (detachLink));
					// Link state 4 means DETACH was sent; ProcessLinkFrame sets 6 when the peer's
					// DETACH arrives, and only then is the link removed.
					detachLink.P (4);
					while (detachLink.cn () != 6) {
						vO ();
					}
					RemoveLink (detachLink);
					return;
				case 5:
					ChannelState endSession = FindSessionByName (this.sessionName);
					SendFrame (CreateEndFrame (endSession.GetMode ()));
					endSession.SetIndex (4);
					// For the product matched by StringUtil.hm the wait for the peer's END is
					// bounded by vC() * 1000 past BufferCopier.Y(); for any other peer it has no
					// bound.
					if (StringUtil.hm (this.remoteProduct, "RabbitMQ")) {
						long deadline = BufferCopier.Y () + vC () * 1000;
						while (endSession.GetIndex () != 5 && BufferCopier.Y () < deadline) {
							vO ();
						}
					} else {
						while (endSession.GetIndex () != 5) {
							vO ();
						}
					}
					RemoveSession (endSession);
					return;
				// State 11 makes ProcessFrame ignore everything but CLOSE, which moves it to 13.
				case 6:
					SendFrame (CreateCloseFrame ());
					this.state = 11;
					while (this.state != 13) {
						vO ();
					}
					return;
				case 8:
					Consumer fetchLink = FindLinkByName (this.linkName);
					// Asks for exactly one message: c(1) with ER(false) is offered in a FLOW, and
					// the transfer handling lowers c() when the message arrives.
					fetchLink.c (1);
					fetchLink.ER (false);
					SendFrame (CreateFlowFrame (fetchLink.cR (), fetchLink));
					// With fetchTimeout 60 the deadline is 60000 past BufferCopier.Y(); with 0 it
					// is long.MaxValue.
					long fetchDeadline = (this.fetchTimeout == 0) ? long.MaxValue : BufferCopier.Y () + this.fetchTimeout * 1000;
					while (BufferCopier.Y () < fetchDeadline && fetchLink.c () > 0) {
						CheckIdleTimeout ();
					}
					// Credit is still left after the deadline, so a second FLOW with ER(true) is
					// sent, the loop waits until c() reaches zero, and then the timeout error is
					// thrown.
					if (fetchLink.c () > 0L) {
						fetchLink.ER (true);
						SendFrame (CreateFlowFrame (fetchLink.cR (), fetchLink));
						while (fetchLink.c () > 0L) {
							CheckIdleTimeout ();
						}
						throw new CryptoException (201, "Fetch message timeout; did not receive a message from the AMQP peer.");
					}
					break;
				}
			}
		}
		/// <summary>
		/// Writes one serialized frame with ng. A write that fails with 135 after sd() bytes keeps
		/// the rest in pendingSend and returns normally. A 1000-byte frame with sd() 300 leaves 700
		/// bytes queued. Any other failure, or 135 with nothing written, is rethrown.
		/// </summary>
		private void SendFrame (AmqpFrame frame)
		{
			lock (this.gwt) {
				// A frame must not start while another writer holds the sending flag, or the bytes
				// of two frames would interleave on the wire.
				while (this.sending) {
					ArrayHelper.H (this.gwt, 20);
				}
				// Earlier leftover bytes have to go out before this frame so that frames keep
				// their order; if they still cannot be written, the exception leaves this frame
				// unsent.
				FlushPendingBytes ();
				this.sending = true;
				try {
					ng (frame.N ());
				} catch (CryptoException ex) {
					// A would-block error makes every link take En(2) before the frame's tail is
					// queued.
					if (ex.H () == 135) {
						for (int index = 0; index < this.links.Count; index++) {
							((Consumer) (this.links [index])).En (2);
						}
					}
					if (ex.H () == 135 && base.sd () > 0) {
						byte[] bytes = frame.N ();
						this.pendingSend.P (bytes, base.sd (), bytes.Length - base.sd ());
						LogInfo ("TCP would block. " + base.sd () + " out of " + bytes.Length + " bytes sent successfully.");
					} else {
						LogDebug ("Failed to send frame.", "Frame");
						throw ex;
					}
				} finally {
					this.sending = false;
				}
				// The keep-alive deadline is moved only after a write that did not throw,
				// including a partial one.
				if (this.remoteIdleTimeout > 0L) {
					this.keepAliveDeadline = BufferCopier.Y () + this.remoteIdleTimeout / 2L;
				}
				LogFrame (frame, true);
			}
		}
		/// <summary>
		/// Writes the whole of pendingSend at once. With vC() zero and base.sO() false, 135 is
		/// thrown without trying. A partial write puts the unwritten tail back and still rethrows,
		/// so callers learn the flush did not finish.
		/// </summary>
		private void FlushPendingBytes ()
		{
			if (this.pendingSend.r () == 0) {
				return;
			}
			if (vC () == 0 && !base.sO ()) {
				throw new CryptoException (135, "Operation would block.");
			}
			byte[] bytes = this.pendingSend.t ();
			// The buffer is emptied before the write, so after a failure it holds only what was
			// not written.
			this.pendingSend.F ();
			try {
				ng (bytes);
				LogInfo ("Successfully sent all " + bytes.Length + " leftover bytes.");
			} catch (CryptoException ex) {
				if (ex.H () == 135 && base.sd () > 0) {
					this.pendingSend.P (bytes, base.sd (), bytes.Length - base.sd ());
					LogInfo ("Successfully sent " + base.sd () + " leftover bytes; " + this.pendingSend.r () + " bytes still remain.");
				}
				throw ex;
			}
		}
		/// <summary>
		/// Checks each incoming frame against the connection state and either advances the
		/// handshake or passes the frame to a session. Any CryptoException raised here, including
		/// one from a peer error, goes to Ky rather than to the code that fed the bytes in.
		/// </summary>
		private void ProcessFrame (AmqpFrame frame)
		{
			// Any frame proves the peer is alive, so the idle deadline becomes (Z() + 1) * 1000
			// past BufferCopier.Y(); with Z() at 30 that is 31000.
			if (this.Z () > 0) {
				this.idleDeadline = BufferCopier.Y () + (this.Z () + 1) * 1000;
			}
			LogFrame (frame, false);
			lock (this.gwt) {
				try {
					switch (this.state) {
					// After the SASL header comes SASL_MECHANISM; if the required mechanism is
					// listed, SASL_INIT is sent and the code waits in state 17 for the outcome.
					case 15:
						ExpectFrame (frame, 64);
						String[] mechanisms = ((SaslMechanisms) (frame.W ())).r ();
						CheckSaslMechanisms (mechanisms);
						SendFrame (CreateSaslInitFrame ());
						this.state = 17;
						break;
					// An outcome of 0 passes authentication, and the AMQP header is written at
					// once, so state 2 now waits for the peer's header in OnBytesReceived.
					case 17:
						ExpectFrame (frame, 68);
						int outcome = ((SaslOutcome) (frame.W ())).H ();
						if (outcome != 0) {
							throw new CryptoException (602, this.SaslOutcomeMessage (outcome));
						}
						this.expectingHeader = true;
						this.ng (AmqpHeader);
						this.state = 2;
						break;
					// The peer's OPEN fixes channelMax and remoteMaxFrameSize as the smaller of
					// its value and the local limit, records its idle timeout and product name,
					// and opens the connection.
					case 7:
						ExpectFrame (frame, 16);
						OpenFrame open = (OpenFrame) (frame.W ());
						this.channelMax = (open.k () > this.maxChannelCount) ? this.maxChannelCount : open.k ();
						this.remoteMaxFrameSize = (open.j () > this.maxFrameSize) ? this.maxFrameSize : open.j ();
						this.remoteIdleTimeout = open.a ();
						Hashtable properties = open.H ();
						if (properties != null && ArrayHelper.i (properties, "product") != null) {
							this.remoteProduct = ((String) (ArrayHelper.i (properties, "product")));
						}
						this.state = 9;
						break;
					case 9:
						long type = frame.j ();
						// Per FrameTypeName these are BEGIN, END, ATTACH, DETACH, FLOW,
						// DISPOSITION and TRANSFER. A BEGIN names this side's channel in r(), so
						// it is matched by local channel; every other frame is matched by the
						// channel it arrived on.
						if (type == 17L || type == 23L || type == 18L || type == 22L || type == 19L || type == 21L || type == 20L) {
							ChannelState session = null;
							if (type == 17L) {
								int channel = ((BeginFrame) (frame.W ())).r ();
								session = this.FindSessionByLocalChannel (channel);
								if (session == null) {
									throw new CryptoException (600, "No session with local channel Id \'" + channel + "\' exists.");
								}
							} else {
								session = this.FindSessionByRemoteChannel (frame.D ());
								if (session == null) {
									throw new CryptoException (600, "No session with remote channel Id \'" + frame.D () + "\' exists.");
								}
							}
							ProcessSessionFrame (session, frame);
							break;
						}
						// A CLOSE from the peer is answered with CLOSE, then the base connection
						// and all sessions and links are dropped. Without an error the listener
						// hears a normal end; with one, the formatted error is thrown.
						if (frame.j () == 24L) {
							SendFrame (CreateCloseFrame ());
							base.SetOpen (false);
							this.sessions.Clear ();
							this.links.Clear ();
							AmqpError error = ((CloseFrame2) (frame.W ())).q ();
							if (error == null) {
								NotifyClosedWithError ("Disconnected from AMQP peer.", 0, "OK", "");
								NotifyEnded (0, "OK");
							} else {
								throw new CryptoException (600, FormatError (error, 0));
							}
							this.state = 13;
							break;
						}
						// Frame type 0 is EMPTY, the peer's keep-alive, and it is answered with an
						// empty frame; other types are ignored.
						if (frame.j () != 0L) {
							break;
						}
						SendFrame (CreateEmptyFrame ());
						break;
					// After this side has sent CLOSE, only the peer's CLOSE matters, and it
					// finishes the close as in state 9 without sending a reply.
					case 11:
						if (frame.j () != 24L) {
							return;
						}
						base.SetOpen (false);
						this.sessions.Clear ();
						this.links.Clear ();
						AmqpError closeError = ((CloseFrame2) frame.W ()).q ();
						if (closeError == null) {
							this.NotifyClosedWithError ("Disconnected from AMQP peer.", 0, "OK", "");
							this.NotifyEnded (0, "OK");
						} else {
							throw new CryptoException (600, this.FormatError (closeError, 0));
						}
						this.state = 13;
						break;
					case 12:
					case 13:
						break;
					default:
						throw new CryptoException (600, "AMQP protocol error.");
					}
				} catch (CryptoException ex) {
					Ky (ex);
				}
				return;
			}
		}
		
		/// <summary>
		/// Handles a frame for one session according to the session state set with SetIndex: 1
		/// waits for BEGIN, 3 is active, and 4 waits for END after this side has sent its own.
		/// Link-level frames are passed on to ProcessLinkFrame.
		/// </summary>
		private void ProcessSessionFrame (ChannelState session, AmqpFrame frame)
		{
			int sessionState = session.GetIndex ();
			switch (sessionState) {
			case 1: {
					// The peer's BEGIN gives the remote channel and the peer's counters; the limit
					// from x() is kept only when it is lower than the local one.
					this.ExpectFrame (frame, 17);
					session.SetLevel (frame.D ());
					BeginFrame begin = (BeginFrame) (frame.W ());
					session.SetMark (begin.j ());
					session.SetAvailable (begin.P ());
					session.SetFence (begin.c ());
					session.SetLimit ((begin.x () > session.GetLimit ()) ? session.GetLimit () : begin.x ());
					session.SetIndex (3);
					return;
				}
			case 3: {
					long type = frame.j ();
					// ATTACH carries the link name, while DETACH carries only a handle, so they
					// are resolved in different ways.
					if (type == 18L || type == 22L) {
						long handle = 0L;
						Consumer link = null;
						if (type == 18L) {
							AttachFrame attach = (AttachFrame) (frame.W ());
							link = this.FindLinkByName (attach.t ());
							if (link == null) {
								throw new CryptoException (600, "No link with name \'" + attach.t () + "\' exists.");
							}
						}
						if (type == 22L) {
							handle = ((DetachFrame) (frame.W ())).H ();
							link = session.FindConsumer (handle);
							if (link == null) {
								throw new CryptoException (600, "No link with handle \'" + handle + "\' exists.");
							}
						}
						ProcessLinkFrame (session, link, frame);
					} else if (type == 19L) {
						LogInfo ("Flow frame received; updating state for session \'" + session.GetLabel () + "\'.");
						FlowFrame flow = (FlowFrame) (frame.W ());
						// Fields arrive only when present, so each is applied only when its
						// presence check is true.
						if (flow.j ()) {
							session.SetMark (flow.P ());
						}
						if (flow.Z ()) {
							session.SetFence (flow.V ());
						}
						// The available count becomes c() + D() - GetConsumed(); 10 and 100 with
						// 30 consumed give 80.
						if (flow.M ()) {
							session.SetAvailable ((flow.c () + flow.D ()) - session.GetConsumed ());
						} else {
							throw new CryptoException (600, "Malformed flow frame received; the \'next-incoming-id\' field is missing.");
						}
						// A session FLOW can release links held back by the window, so every link
						// whose En(1) is true is reported ready.
						for (int index = 0; index < session.ConsumerCount (); index++) {
							Consumer consumer = session.GetConsumer (index);
							if (consumer.En (1)) {
								NotifyLinkReady (consumer.x ());
							}
						}
						// A negative g() means the FLOW names no link; otherwise the same frame is
						// also handled at link level.
						if (flow.g () >= 0L) {
							Consumer flowLink = session.FindConsumer (flow.g ());
							if (flowLink == null) {
								throw new CryptoException (600, "No link with handle \'" + flow.g () + "\' exists.");
							}
							ProcessLinkFrame (session, flowLink, frame);
						}
					} else if (type == 21L) {
						DispositionFrame disposition = (DispositionFrame) (frame.W ());
						long first = disposition.H ();
						long last = disposition.q () ? disposition.g () : first;
						// The first id that resolves is enough, because ProcessLinkFrame handles
						// the whole first..last range itself; the loop ends after that call.
						for (long id = first; id <= last; id++) {
							Delivery delivery = session.FindFrame (id);
							if (delivery == null) {
								delivery = FindIncomingDeliveryById (id);
							}
							if (delivery == null) {
								NotifyError (600, "Malformed disposition frame received.");
								return;
							} else {
								ProcessLinkFrame (session, delivery.W (), frame);
								break;
							}
						}
					} else if (type == 20L) {
						long transferHandle = ((TransferFrame) (frame.W ())).u ();
						Consumer transferLink = session.FindConsumer (transferHandle);
						if (transferLink == null) {
							throw new CryptoException (600, "No link with handle \'" + transferHandle + "\' exists.");
						}
						ProcessLinkFrame (session, transferLink, frame);
					} else if (type == 23L) {
						SendFrame (CreateEndFrame (session.GetMode ()));
						AmqpError endError = ((EndFrame) (frame.W ())).c ();
						session.SetIndex (5);
						RemoveSession (session);
						if (endError != null) {
							throw new CryptoException (600, FormatError (endError, 1));
						}
					}
					return;
				}
			case 4:
				break;
			case 2:
				return;
			default:
				return;
			}
			// In state 4 only END counts; it completes the end unless it carries an error.
			if (frame.j () == 23L) {
				AmqpError error = ((EndFrame) (frame.W ())).c ();
				if (error != null) {
					throw new CryptoException (600, FormatError (error, 1));
				}
				session.SetIndex (5);
			}
		}
		/// <summary>
		/// Handles a frame for one link according to its cn() state: 1 waits for ATTACH, 3 is
		/// attached, and 4 waits for DETACH. In state 3 it updates credit from FLOW, settles
		/// deliveries on DISPOSITION, assembles and settles incoming TRANSFER frames and refills
		/// windows and credit.
		/// </summary>
		private void ProcessLinkFrame (ChannelState session, Consumer link, AmqpFrame frame)
		{
			int linkState = link.cn ();
			switch (linkState) {
			case 1: {
					this.ExpectFrame (frame, 18);
					AttachFrame attach = (AttachFrame) (frame.W ());
					// Names must match and roles must differ; the role test compares attach.r()
					// with k().
					if (!link.x ().Equals (attach.t ())) {
						throw new CryptoException (600, "Malformed attach frame; the local and remote link names do not match.");
					}
					link.S (attach.M ());
					if ((attach.r () ? 1 : 0) == link.k ()) {
						throw new CryptoException (600, "Malformed attach frame; the local and remote link roles are the same.");
					}
					// A maximum message size from the peer is kept only when it is lower than the
					// link's own.
					if (attach.tp ()) {
						link.q ((attach.q () > link.Z ()) ? link.Z () : attach.q ());
					}
					// For links with k() equal to 1, the peer's settle modes and delivery count
					// replace the local ones. For the other role, an ATTACH without tt() is taken
					// to mean the remote queue does not exist.
					if (link.k () == 1) {
						if (attach.Z ()) {
							link.W (attach.S ());
						}
						if (attach.tI ()) {
							link.i (attach.a ());
						}
						if (attach.tv ()) {
							link.M ((int) (attach.W ()));
						}
					} else if (!attach.tt ()) {
						throw new CryptoException (600, "Remote queue does not exist");
					}
					link.P (3);
					return;
				}
			case 3: {
					long type = frame.j ();
					if (type == 19L) {
						LogInfo ("Flow frame received; updating state for link \'" + link.x () + "\'.");
						FlowFrame flow = (FlowFrame) (frame.W ());
						this.flowReceived = true;
						// For links with k() equal to 0 the new c() is flow.E() + flow.i() -
						// link.E(); 5 and 10 against a local 8 give 7.
						if (link.k () == 0) {
							if (!flow.cc ()) {
								throw new CryptoException (600, "Malformed flow frame; the credit field must be present.");
							}
							link.c ((flow.E () + flow.i ()) - link.E ());
							link.ER (flow.u ());
						} else {
							if (flow.cK ()) {
								link.M (flow.E ());
							}
							if (flow.cc ()) {
								link.c (flow.i ());
							}
							if (flow.cD ()) {
								link.E (flow.N ());
							}
							// When flow.u() is set, the link's c() drops to zero.
							if (flow.u ()) {
								link.c (0L);
							}
						}
						if (link.En (0)) {
							NotifyLinkReady (link.x ());
						}
					} else if (type == 21L) {
						DispositionFrame disposition = (DispositionFrame) (frame.W ());
						long first = disposition.H ();
						long last = disposition.q () ? disposition.g () : first;
						DeliveryOutcome outcome = disposition.i ();
						// For links with k() equal to 0 each id must be an outstanding sent
						// delivery. The outcome is reported, then the delivery is removed and
						// reported settled, in that order.
						if (link.k () == 0) {
							for (long id = first; id <= last; id++) {
								Delivery sent = session.FindFrame (id);
								if (sent == null) {
									throw new CryptoException (600, "Malformed disposition frame received.");
								}
								if (disposition.S ()) {
									sent.V (2);
								}
								session.RemoveFrame (id);
								this.deliveryOutcome.Qe (outcome);
								this.NotifyDeliveryState (session.GetLabel (), link.x (), sent.t (), 1, outcome.V ());
								this.deliveryOutcome.pA ();
								this.outgoingDeliveries.Remove (sent);
								this.NotifySettled (session.GetLabel (), link.x (), sent.t ());
							}
						} else {
							for (long id = first; id <= last; id++) {
								Delivery received = FindIncomingDeliveryById (id);
								if (received == null) {
									throw new CryptoException (600, "Malformed disposition frame received.");
								}
								received.P (true);
								this.lastReceived = received;
								this.incomingDeliveries.Remove (received);
								this.deliveryOutcome.Qe (outcome);
								this.NotifyDeliveryState (session.GetLabel (), link.x (), received.t (), 1, outcome.V ());
								this.deliveryOutcome.pA ();
								this.NotifyTransfer (session.GetLabel (), link.x (), received.t (), new int[1]);
							}
						}
					} else if (type == 20L) {
						TransferFrame transfer = (TransferFrame) (frame.W ());
						session.Rewind ();
						// A frame without the j() flag is the last of its message, which is when
						// cm() runs and the settle checks below apply.
						if (!transfer.j ()) {
							link.cm ();
						}
						// Frames after the first may omit the delivery id, so -1 matches the
						// newest delivery on this handle.
						Delivery incoming = FindIncomingDelivery (transfer.u (), transfer.N () ? transfer.r () : -1L);
						if (incoming == null) {
							incoming = new Delivery ();
							incoming.t (2);
							incoming.B (this);
							incoming.i (session);
							incoming.a (link);
							incoming.u (transfer.r ());
							this.incomingDeliveries.Add (incoming);
						}
						incoming.S (frame);
						if (transfer.P ()) {
							incoming.E (true);
						}
						if (!transfer.j ()) {
							// The settled flag in V() must fit the sender settle mode Y(): mode 0
							// forbids settled messages, mode 1 forbids unsettled ones, and mode 2
							// takes either.
							if (incoming.V () && link.Y () == 0) {
								throw new CryptoException (600, "Sender\'s settle mode is \'unsettled\', but a settled message was received.");
							}
							if (!incoming.V () && link.Y () == 1) {
								throw new CryptoException (600, "Sender\'s settle mode is \'settled\', but an unsettled message was received.");
							}
							// With sender mode 2 the transfer's own value is used; otherwise the
							// link's receiver mode q() decides.
							int settleMode = (link.Y () == 2) ? transfer.g () : link.q ();
							incoming.LW ();
							// Mode 0 hands the message to the listener at once. Unless it arrived
							// settled, the listener's result[0] becomes the outcome of a settled
							// DISPOSITION.
							if (settleMode == 0) {
								incoming.P (incoming.V ());
								this.lastReceived = incoming;
								this.incomingDeliveries.Remove (incoming);
								int[] result = new int[1];
								this.deliveryOutcome.pA ();
								this.deliveryOutcome.E (true);
								this.NotifyTransfer (session.GetLabel (), link.x (), incoming.t (), result);
								if (!incoming.V () && link.Y () != 1) {
									// result[0] must lie in 0 through 3; a listener that writes 4
									// causes error 202.
									if (result [0] < 0 || result [0] > 3) {
										throw new CryptoException (202, "Invalid message state '" + result [0] + "'.");
									}
									this.deliveryOutcome.x (result [0]);
									SendFrame (CreateDispositionFrame (1, incoming.x (), true, session.GetMode (), this.deliveryOutcome));
									this.NotifyDeliveryState (session.GetLabel (), link.x (), incoming.t (), 0, this.deliveryOutcome.V ());
									this.deliveryOutcome.pA ();
								}
							} else {
								this.deliveryOutcome.pA ();
								SendFrame (CreateDispositionFrame (1, incoming.x (), false, session.GetMode (), this.deliveryOutcome));
								this.NotifyDeliveryState (session.GetLabel (), link.x (), incoming.t (), 0, this.deliveryOutcome.V ());
							}
						}
						// When cb() is zero the windows are refilled: the session window from
						// defaultSession once GetCursor() reaches zero, and the link from cw()
						// once c() falls to cI(), each with its own FLOW.
						if (link.cb () == 0) {
							if (session.GetCursor () <= 0L) {
								LogInfo ("Incoming window has dropped below threshold; sending a flow frame to update it to " + this.defaultSession.GetCursor () + ".");
								session.SetCursor (this.defaultSession.GetCursor ());
								session.SetCredit (this.defaultSession.GetCredit ());
								SendFrame (CreateFlowFrame (session, null));
							}
							if (link.c () <= link.cI ()) {
								LogInfo ("Link credit has dropped below threshold; sending a flow frame to update it to " + this.defaultLink.c () + ".");
								link.c (link.cw ());
								SendFrame (CreateFlowFrame (session, link));
							}
						}
					} else if (type == 22L) {
						SendFrame (CreateDetachFrame (link));
						link.P (6);
						RemoveLink (link);
						AmqpError detachError = ((DetachFrame) (frame.W ())).g ();
						if (detachError != null) {
							throw new CryptoException (600, this.FormatError (detachError, 2));
						}
					}
					return;
				}
			case 4:
				break;
			case 2:
				return;
			default:
				return;
			}
			// In state 4 only DETACH counts; without an error it sets cn() to 6, which ends the
			// wait in action 4.
			if (frame.j () == 22L) {
				AmqpError error = ((DetachFrame) (frame.W ())).g ();
				if (error != null) {
					throw new CryptoException (600, this.FormatError (error, 2));
				}
				link.P (6);
			}
		}
		/// <summary>
		/// Returns the next transfer frame for an outgoing delivery. An earlier frame not yet
		/// marked sent, with o() still 0, is returned again. When LS() is zero or less it returns
		/// null, and otherwise it cuts the next chunk and builds a new frame.
		/// </summary>
		private AmqpFrame NextTransferFrame (Delivery delivery)
		{
			for (int index = delivery.Y () - 1; index >= 0; index--) {
				AmqpFrame existing = delivery.Y (index);
				if (existing.o () == 0) {
					return existing;
				}
			}
			if (delivery.LS () <= 0L) {
				return null;
			}
			ChannelState session = delivery.S ();
			Consumer link = delivery.W ();
			// Chunks use link.Z(), or remoteMaxFrameSize minus 64 when Z() is larger; with Z()
			// 1000000 and a peer limit of 65536 the chunk is 65472.
			int size = (int) (link.Z ());
			if (this.remoteMaxFrameSize > 0L && size > this.remoteMaxFrameSize) {
				size = ((int) (this.remoteMaxFrameSize)) - 64;
			}
			byte[] chunk = (delivery.LS () > size) ? new byte [size] : new byte [(int) (delivery.LS ())];
			// Only a warning is raised; the send goes on.
			if (delivery.Lt () == 0 && delivery.M () != 16 && (!StringUtil.al (delivery.F ()) || !StringUtil.al (delivery.D ()))) {
				NotifyError (202, "Warning: ContentType and ContentEncoding are ignored when message\'s ValueType is mvtBinary (16).");
			}
			delivery.D (chunk, size);
			AmqpFrame frame = CreateTransferFrame (link, chunk);
			TransferFrame transfer = (TransferFrame) (frame.W ());
			transfer.u (delivery.x ());
			// The flag is set from whether LS() is still positive after D fills the chunk.
			transfer.M (delivery.LS () > 0L);
			if (link.Y () == 2) {
				transfer.V (delivery.r ());
			}
			delivery.S (frame);
			frame.B (delivery);
			frame.D (link);
			frame.u (session);
			return frame;
		}
		/// <summary>
		/// Sends every chunk of a delivery and then waits for it to be settled. Any CryptoException
		/// aborts the delivery before it is rethrown.
		/// </summary>
		private void SendBlocking (Delivery delivery)
		{
			LogInfo ("Starting blocking send for message with delivery Id \'" + delivery.x () + "\'.");
			ChannelState session = delivery.S ();
			Consumer link = delivery.W ();
			try {
				link.Ec (delivery);
				AmqpFrame frame;
				while ((frame = NextTransferFrame (delivery)) != null) {
					// When cU() is false the state is logged, and the loop waits only if ck() is
					// false too.
					if (!link.cU ()) {
						if (session.GetAvailable () <= 0L) {
							LogInfo ("Outgoing window for session \'" + session.GetLabel () + "\' has been consumed, waiting...");
						}
						if (link.c () <= 0L) {
							LogInfo ("All credit for link \'" + link.x () + "\' has been consumed, waiting...");
						}
						if (!link.ck ()) {
							while (!link.cU ()) {
								vO ();
							}
						}
					}
					SendFrame (frame);
					// Marking the frame with o(1) keeps NextTransferFrame from returning it again.
					frame.o (1);
					session.Tick ();
				}
				link.cO ();
				delivery.V (1);
				// Sender mode 1, or mode 2 with r() set, settles on send; any other mode waits for
				// the peer's DISPOSITION to remove the delivery.
				if (delivery.W ().Y () == 1 || (delivery.W ().Y () == 2 && delivery.r ())) {
					delivery.S ().RemoveFrame (delivery.x ());
					this.outgoingDeliveries.Remove (delivery);
					NotifySettled (session.GetLabel (), link.x (), delivery.t ());
				} else {
					while (this.outgoingDeliveries.IndexOf (delivery) >= 0) {
						vO ();
					}
				}
				link.Ec (null);
				LogInfo ("Successfully sent message with delivery Id \'" + delivery.x () + "\'.");
			} catch (CryptoException ex) {
				AbortDelivery (delivery);
				throw ex;
			}
		}
		/// <summary>
		/// Sends at most one chunk per call. CheckIdleTimeout calls it again through cV() until the
		/// delivery is done. If cU() and ck() are both false, nothing is sent and cY() is logged.
		/// </summary>
		private void SendNonBlocking (Delivery delivery)
		{
			LogInfo ("Starting non-blocking send for message with delivery Id \'" + delivery.x () + "\'.");
			ChannelState session = delivery.S ();
			Consumer link = delivery.W ();
			if (!link.cU () && !link.ck ()) {
				LogInfo (link.cY ());
				return;
			}
			AmqpFrame frame = NextTransferFrame (delivery);
			link.Ec (delivery);
			link.En (4);
			try {
				SendFrame (frame);
				frame.o (1);
			} catch (CryptoException ex) {
				if (ex.H () != 135) {
					AbortDelivery (delivery);
					throw ex;
				}
				return;
			}
			// The last chunk has gone out; the link is released and settles at once under the same
			// rule as SendBlocking.
			if (delivery.LS () <= 0L) {
				link.cO ();
				delivery.V (1);
				link.Ec (null);
				if (link.En (5)) {
					NotifyLinkReady (link.x ());
				}
				if (link.Y () == 1 || (link.Y () == 2 && delivery.r ())) {
					session.RemoveFrame (delivery.x ());
					this.outgoingDeliveries.Remove (delivery);
					NotifySettled (session.GetLabel (), link.x (), delivery.t ());
				}
			}
			session.Tick ();
			LogInfo ("Successfully sent message with delivery Id \'" + delivery.x () + "\'.");
		}
		/// <summary>
		/// If the payload from Lr() is larger than one chunk, the next frame goes out with B(true)
		/// set. The delivery is then taken off the outgoing list, the link and the session.
		/// </summary>
		private void AbortDelivery (Delivery delivery)
		{
			if (delivery.Lr ().Length > delivery.W ().Z ()) {
				AmqpFrame frame = NextTransferFrame (delivery);
				if (frame != null) {
					((TransferFrame) (frame.W ())).B (true);
					SendFrame (frame);
				}
			}
			this.outgoingDeliveries.Remove (delivery);
			delivery.W ().Ec (null);
			delivery.S ().RemoveFrame (delivery.x ());
		}
		
		/// <summary>
		/// Works only at vh() level 3 and above, and writes a header line plus, for most types, the
		/// frame bytes.
		/// </summary>
		private void LogFrame (AmqpFrame frame, bool outgoing)
		{
			if (vh () < 3) {
				return;
			}
			ByteBuffer buffer = new ByteBuffer ();
			long type = frame.j ();
			buffer.V ("[AMQP] %s packet type (%d) %s.\r\n", new object [] {outgoing ? "Outgoing" : "Incoming", (int) (type), FrameTypeName (type)});
			// SASL_INIT frames carry the PLAIN response built from the user and password, so their
			// bytes are left out of the log.
			if (type != 65L) {
				buffer.Su (frame.N ());
			}
			NotifyTrace (3, buffer.P (), "Frame");
		}
		private void LogInfo (String message)
		{
			Log (1, message, "Info");
		}
		private void LogDebug (String message, String category)
		{
			Log (3, message, category);
		}
		/// <summary>
		/// Messages above the level vh() returns are dropped before NotifyTrace.
		/// </summary>
		private void Log (int level, String message, String category)
		{
			if (level > vh ()) {
				return;
			}
			NotifyTrace (level, message, category);
		}
		public static String FrameTypeName (long type)
		{
			if (type == 0L) {
				return "EMPTY";
			}
			if (type == 16L) {
				return "OPEN";
			}
			if (type == 17L) {
				return "BEGIN";
			}
			if (type == 18L) {
				return "ATTACH";
			}
			if (type == 20L) {
				return "TRANSFER";
			}
			if (type == 19L) {
				return "FLOW";
			}
			if (type == 21L) {
				return "DISPOSITION";
			}
			if (type == 22L) {
				return "DETACH";
			}
			if (type == 24L) {
				return "CLOSE";
			}
			if (type == 23L) {
				return "END";
			}
			if (type == 64L) {
				return "SASL_MECHANISM";
			}
			if (type == 66L) {
				return "SASL_CHALLENGE";
			}
			if (type == 65L) {
				return "SASL_INIT";
			}
			if (type == 67L) {
				return "SASL_RESPONSE";
			}
			if (type == 68L) {
				return "SASL_OUTCOME";
			}
			return "UNKNOWN FRAME (" + type + ")";
		}
		/// <summary>
		/// Every handshake step calls this first, so an out-of-order frame becomes error 600 naming
		/// both types.
		/// </summary>
		public static void ExpectFrame (AmqpFrame frame, int expected)
		{
			if (frame.j () != expected) {
				String message = "Expected a " + FrameTypeName (expected) + " frame, but received a " + FrameTypeName (frame.j ()) + " frame instead.";
				throw new CryptoException (600, message);
			}
		}
		/// <summary>
		/// The mechanism needed depends on authScheme, and names are compared after upper-casing
		/// with the invariant culture; a null list or a missing name throws 600.
		/// </summary>
		private void CheckSaslMechanisms (String[] mechanisms)
		{
			if (mechanisms == null) {
				throw new CryptoException (600, "AMQP peer doesn\'t support any SASL mechanisms.");
			}
			String wanted = (this.authScheme == 1) ? "ANONYMOUS" : "PLAIN";
			bool found = false;
			for (int index = 0; index < mechanisms.Length; index++) {
				if (mechanisms [index].ToUpper (System.Globalization.CultureInfo.InvariantCulture).Equals (wanted)) {
					found = true;
					break;
				}
			}
			if (!found) {
				throw new CryptoException (600, "AMQP peer doesn\'t support the \'" + wanted + "\' SASL mechanism.");
			}
		}
		/// <summary>
		/// Runs only while containerId is empty; CreateOpenFrame keeps the result until ResetState
		/// clears it.
		/// </summary>
		private String GenerateContainerId ()
		{
			return BufferCopier.Y () + (GetHashCode ()).ToString ();
		}
		private String GenerateMessageId ()
		{
			return StringUtil.g ();
		}
		private AmqpFrame CreateSaslInitFrame ()
		{
			SaslInit init = new SaslInit ();
			init.M (se ());
			if (authScheme == 1) {
				init.E ("ANONYMOUS");
				init.r (StringUtil.aa ("ANONYMOUS"));
			} else if (authScheme == 2) {
				init.E ("PLAIN");
				String response = new PlainSasl ().bm (user, password, authorizationIdentity);
				init.r (StringUtil.aa (response));
			} else if (authScheme == 3) {
				init.E ("EXTERNAL");
				init.r (ConfigBase.Q);
			}
			AmqpFrame frame = new AmqpFrame ();
			frame.x (1);
			frame.P (init);
			return frame;
		}
		/// <summary>
		/// Sends the local limits maxFrameSize and maxChannelCount and Z() multiplied by 1000 in
		/// OPEN.
		/// </summary>
		private AmqpFrame CreateOpenFrame ()
		{
			OpenFrame open = new OpenFrame ();
			if (containerId.Equals ("")) {
				containerId = this.GenerateContainerId ();
			}
			open.Y (containerId);
			open.x (se ());
			open.P (maxFrameSize);
			open.t (maxChannelCount);
			open.E (Z () * 1000);
			AmqpFrame frame = new AmqpFrame ();
			frame.P (open);
			return frame;
		}
		private AmqpFrame CreateCloseFrame ()
		{
			CloseFrame2 close = new CloseFrame2 ();
			AmqpFrame frame = new AmqpFrame ();
			frame.P (close);
			return frame;
		}
		/// <summary>
		/// BEGIN carries the session's counters and maxHandleCount and is sent on the session's
		/// local channel.
		/// </summary>
		private AmqpFrame CreateBeginFrame (ChannelState session)
		{
			BeginFrame begin = new BeginFrame ();
			begin.N (session.GetConsumed ());
			begin.r (session.GetCursor ());
			begin.H (session.GetCredit ());
			begin.o (maxHandleCount);
			AmqpFrame frame = new AmqpFrame ();
			frame.P (begin);
			frame.j (session.GetMode ());
			return frame;
		}
		private AmqpFrame CreateEndFrame (int channel)
		{
			EndFrame end = new EndFrame ();
			AmqpFrame frame = new AmqpFrame ();
			frame.P (end);
			frame.j (channel);
			return frame;
		}
		private AmqpFrame CreateAttachFrame (Consumer link)
		{
			AttachFrame attach = new AttachFrame ();
			attach.V (link.x ());
			attach.Y (link.j ());
			attach.l (link.k () == 1);
			attach.u (link.Y ());
			attach.D (link.q ());
			Terminus source = new Terminus ();
			source.N (link.cd ());
			TerminusDetails target = new TerminusDetails ();
			target.j (link.cc ());
			// A non-zero cj() goes on the source when StringUtil.al(link.cd()) is false, and on
			// the target otherwise.
			if (link.cj () != 0) {
				if (!StringUtil.al (link.cd ())) {
					source.r (link.cj ());
				} else {
					target.k (link.cj ());
				}
			}
			// messageFilter goes on the source only for links with k() equal to 1.
			if (!StringUtil.al (this.messageFilter) && link.k () == 1) {
				source.H (this.messageFilter);
			}
			attach.g (source);
			attach.F (target);
			attach.c (link.Z ());
			attach.r (link.cT ());
			AmqpFrame frame = new AmqpFrame ();
			frame.P (attach);
			frame.j (link.cR ().GetMode ());
			return frame;
		}
		private AmqpFrame CreateDetachFrame (Consumer link)
		{
			DetachFrame detach = new DetachFrame ();
			detach.g (true);
			detach.S (link.j ());
			AmqpFrame frame = new AmqpFrame ();
			frame.P (detach);
			frame.j (link.cR ().GetMode ());
			return frame;
		}
		/// <summary>
		/// Each transfer frame is sent on the channel of the link's session.
		/// </summary>
		private AmqpFrame CreateTransferFrame (Consumer link, byte[] payload)
		{
			AmqpFrame frame = new AmqpFrame ();
			TransferFrame transfer = new TransferFrame ();
			transfer.P (link.j ());
			transfer.o (StringUtil.hA (link.E (), 4));
			transfer.V (link.Y () == 1);
			transfer.l (link.q ());
			frame.P (transfer);
			frame.N (payload);
			frame.j (link.cR ().GetMode ());
			return frame;
		}
		/// <summary>
		/// Session fields are always filled in; a null link gives a session-only FLOW, as used when
		/// the incoming window is refilled.
		/// </summary>
		private AmqpFrame CreateFlowFrame (ChannelState session, Consumer link)
		{
			AmqpFrame frame = new AmqpFrame ();
			FlowFrame flow = new FlowFrame ();
			flow.j (session.GetMark ());
			flow.t (session.GetCursor ());
			flow.S (session.GetConsumed ());
			flow.x (session.GetCredit ());
			if (link != null) {
				flow.q (link.j ());
				flow.a (link.E ());
				flow.D (link.c ());
				flow.o (link.cE ());
			}
			frame.P (flow);
			frame.j (session.GetMode ());
			return frame;
		}
		/// <summary>
		/// Role 1 sets the H flag; the shared outcome object is attached as given, so callers reset
		/// it after sending.
		/// </summary>
		private AmqpFrame CreateDispositionFrame (int role, long deliveryId, bool settled, int channel, DeliveryOutcome outcome)
		{
			AmqpFrame frame = new AmqpFrame ();
			DispositionFrame disposition = new DispositionFrame ();
			disposition.H (role == 1);
			disposition.g (deliveryId);
			disposition.S (settled);
			disposition.i (outcome);
			frame.P (disposition);
			frame.j (channel);
			return frame;
		}
		private AmqpFrame CreateEmptyFrame ()
		{
			return new AmqpFrame ();
		}
		/// <summary>
		/// Linear scans; the first match wins and null means not found.
		/// </summary>
		private ChannelState FindSessionByName (String name)
		{
			for (int index = 0; index < this.sessions.Count; index++) {
				ChannelState session = (ChannelState) (this.sessions [index]);
				if (session.GetLabel ().Equals (name)) {
					return session;
				}
			}
			return null;
		}
		private ChannelState FindSessionByRemoteChannel (int channel)
		{
			for (int index = 0; index < this.sessions.Count; index++) {
				ChannelState session = (ChannelState) (this.sessions [index]);
				if (session.GetLevel () == channel) {
					return session;
				}
			}
			return null;
		}
		private ChannelState FindSessionByLocalChannel (int channel)
		{
			for (int index = 0; index < this.sessions.Count; index++) {
				ChannelState session = (ChannelState) (this.sessions [index]);
				if (session.GetMode () == channel) {
					return session;
				}
			}
			return null;
		}
		private Consumer FindLinkByName (String name)
		{
			for (int index = 0; index < this.links.Count; index++) {
				Consumer link = (Consumer) (this.links [index]);
				if (link.x ().Equals (name)) {
					return link;
				}
			}
			return null;
		}
		private Consumer FindLinkByHandle (long handle)
		{
			for (int index = 0; index < this.links.Count; index++) {
				Consumer link = (Consumer) (this.links [index]);
				if (link.j () == handle) {
					return link;
				}
			}
			return null;
		}
		/// <summary>
		/// Scans newest first; a negative deliveryId matches the newest delivery on the handle, and
		/// otherwise the id of its first transfer frame must match.
		/// </summary>
		private Delivery FindIncomingDelivery (long handle, long deliveryId)
		{
			for (int index = this.incomingDeliveries.Count - 1; index >= 0; index--) {
				Delivery delivery = (Delivery) (this.incomingDeliveries [index]);
				if (delivery.W ().j () == handle) {
					if (deliveryId < 0L) {
						return delivery;
					}
					if (((TransferFrame) (delivery.Y (0).W ())).r () == deliveryId) {
						return delivery;
					}
				}
			}
			return null;
		}
		private Delivery FindIncomingDeliveryById (long deliveryId)
		{
			for (int index = this.incomingDeliveries.Count - 1; index >= 0; index--) {
				Delivery delivery = (Delivery) (this.incomingDeliveries [index]);
				if (((TransferFrame) (delivery.Y (0).W ())).r () == deliveryId) {
					return delivery;
				}
			}
			return null;
		}
		private String SaslOutcomeMessage (int code)
		{
			switch (code) {
			case 1:
				return "Connection authentication failed due to an unspecified problem with the supplied credentials.";
			case 2:
				return "Connection authentication failed due to a system error.";
			case 3:
				return "Connection authentication failed due to a system error that is unlikely to be corrected without intervention.";
			case 4:
				return "Connection authentication failed due to a transient system error.";
			}
			return "Unknown SASL code.";
		}
		/// <summary>
		/// Builds the text for a CLOSE, END or DETACH error: the condition, marked unknown when
		/// IsKnownCondition rejects it, plus the description and info entries when present.
		/// </summary>
		private String FormatError (AmqpError error, int scope)
		{
			String condition = error.D ();
			if (!IsKnownCondition (scope, condition)) {
				condition = "UNKNOWN ERROR CONDITION \'" + condition + "\'";
			}
			String text = "Condition: " + condition;
			if (error.j ()) {
				text = text + "\r\nDescription: " + error.u ();
			}
			if (error.o ()) {
				text += "\r\nInfo:";
				Hashtable info = error.W ();
				IEnumerator keys = ArrayHelper.P (info);
				while (keys.MoveNext ()) {
					text = text + "\r\n\t" + keys.Current + " : " + ArrayHelper.i (info, keys.Current);
				}
			}
			return text;
		}
		/// <summary>
		/// The first list is accepted in every scope; scope 0 adds the connection conditions, 1 the
		/// session ones and 2 the link ones, matching the calls for CLOSE, END and DETACH.
		/// </summary>
		bool IsKnownCondition (int scope, String condition)
		{
			if ("amqp:internal-error".Equals (condition) || "amqp:not-found".Equals (condition) || "amqp:unauthorized-access".Equals (condition) || "amqp:decode-error".Equals (condition) || "amqp:resource-limited-exceeded".Equals (condition) || "amqp:not-allowed".Equals (condition) || "amqp:invalid-field".Equals (condition) || "amqp:not-implemented".Equals (condition) || "amqp:resource-locked".Equals (condition) || "amqp:precondition-failed".Equals (condition) || "amqp:resource-deleted".Equals (condition) || "amqp:illegal-state".Equals (condition) || "amqp:frame-size-too-small".Equals (condition)) {
				return true;
			}
			if (scope == 0) {
				if ("amqp:connection:forced".Equals (condition) || "amqp:connection:framing-error".Equals (condition) || "amqp:connection:redirect".Equals (condition)) {
					return true;
				}
			} else if (scope == 1) {
				if ("amqp:session:window-violation".Equals (condition) || "amqp:session:errant-link".Equals (condition) || "amqp:session:handle-in-use".Equals (condition) || "amqp:session:unattached-handle".Equals (condition)) {
					return true;
				}
			} else if (scope == 2 && ("amqp:link:detach-forced".Equals (condition) || "amqp:link:transfer-limit-exceeded".Equals (condition) || "amqp:link:message-size-exceeded".Equals (condition) || "amqp:link:redirect".Equals (condition) || "amqp:link:stolen".Equals (condition))) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Walks channels from nextChannel, wrapping modulo 65535. With 0 and 1 in use and
		/// nextChannel 0 it returns 2, and it throws once the walk returns to its start.
		/// </summary>
		private int NextChannel ()
		{
			int start = this.nextChannel;
			do {
				if (FindSessionByLocalChannel (this.nextChannel) == null) {
					return this.nextChannel;
				}
				this.nextChannel = (this.nextChannel + 1) % 65535;
			} while (this.nextChannel != start);
			throw new CryptoException (603, "The maximum number of channels has been reached.");
		}
		/// <summary>
		/// Same search over link handles, wrapping modulo 4294967295.
		/// </summary>
		private long NextHandle ()
		{
			long start = this.nextHandle;
			do {
				if (FindLinkByHandle (this.nextHandle) == null) {
					return this.nextHandle;
				}
				this.nextHandle = (this.nextHandle + 1L) % 4294967295L;
			} while (this.nextHandle != start);
			throw new CryptoException (603, "The maximum number of link handles has been reached.");
		}
		/// <summary>
		/// Position in the links list, or -1 when no link has the name; the listener gets it next
		/// to the name.
		/// </summary>
		private int LinkIndex (String name)
		{
			for (int index = 0; index < this.links.Count; index++) {
				if (((Consumer) (this.links [index])).x ().Equals (name)) {
					return index;
				}
			}
			return -1;
		}
		private int SessionIndex (String name)
		{
			for (int index = 0; index < this.sessions.Count; index++) {
				if (((ChannelState) (this.sessions [index])).GetLabel ().Equals (name)) {
					return index;
				}
			}
			return -1;
		}
		/// <summary>
		/// Sends ATTACH, sets link state 1 and waits until ProcessLinkFrame reaches 3. Any
		/// exception, wrapped as a CryptoException, is rethrown after the cleanup.
		/// </summary>
		private bool AttachLink (Consumer link, bool removeOnFailure)
		{
			try {
				SendFrame (CreateAttachFrame (link));
				link.P (1);
				while (link.cn () != 3) {
					vO ();
				}
				return true;
			} catch (Exception ex) {
				if (removeOnFailure) {
					if (link.cR () != null) {
						link.cR ().RemoveConsumer (link);
						link.Ef (null);
					}
					links.Remove (link);
				}
				throw new CryptoException (ex);
			}
		}
		/// <summary>
		/// A session's links go with it, and each loses its session reference so that later lookups
		/// cannot reach it.
		/// </summary>
		private void RemoveSession (ChannelState session)
		{
			sessions.Remove (session);
			for (int index = 0; index < session.ConsumerCount (); index++) {
				session.GetConsumer (index).Ef (null);
				links.Remove (session.GetConsumer (index));
			}
		}
		private void RemoveLink (Consumer link)
		{
			links.Remove (link);
			link.cR ().RemoveConsumer (link);
			link.Ef (null);
		}
	}
}
