/*
 * Wraps several internal engines (an XML parser, a signature processor, an emitter, an XMPP
 * client, and channel, transfer and stream components) in wrapper classes. Each wrapper builds its
 * engine in the constructor, passing itself as the event sink, and applies a fixed setup. It
 * forwards engine events to an optional listener and rethrows EdiException from its pass-through
 * methods as ConnectionRefusedException. The rest of the code holds supporting pieces: a coded
 * exception type, tolerant string parsers, and HTTP-backed stream access. It also has OAuth
 * helpers that merge connection properties into a ConnectionProperties2 set in a fixed order of
 * precedence, plus a Google People profile fetch.
 */
using System;
using System.IO;
using System.Net;

#pragma warning disable 1591

namespace DataAccess {

internal partial class ConnectionWrapper : IEdiWriter, System.IDisposable {
	/// <summary>
	/// Created in the constructor and set to null by Dispose; every public accessor dereferences it
	/// without a check, so no member may be called after Dispose.
	/// </summary>
	private XmlTextParser parser;
	/// <summary>
	/// Optional receiver of forwarded parser events; when null, events are dropped rather than
	/// failing.
	/// </summary>
	private IXmlHandler handler;

	/// <summary>
	/// Create a new ConnectionWrapper object.
	/// </summary>
	public ConnectionWrapper() : this((IXmlHandler)null) {}

	/// <summary>
	/// Create a new ConnectionWrapper object.
	/// </summary>
	public ConnectionWrapper(IXmlHandler b) : this(b, null) {}

	/// <summary>
	/// When gv is null, the wrapper itself is passed as both arguments to XmlTextParser. DOM
	/// building, newline reporting and element tracking start enabled, and ValidatePath gets an
	/// empty string before any data is fed.
	/// </summary>
	public ConnectionWrapper(IXmlHandler b, object gv) {
		handler = b;
		try {
			parser = new XmlTextParser(this, (gv == null ? this : gv));
			parser.SetBuildDom(true);
			parser.SetReportNewlines(true);
			parser.SetTrackElements(true);
			parser.ValidatePath("");
		}
		catch (EdiException) {
		}
	}

		/// <summary>
		/// Setting the field to null after disposing makes a second Dispose call a no-op.
		/// </summary>
		public void Dispose() {
			if (parser != null) {
				parser.Dispose();
				parser = null;
			}
		}

		/// <summary>
		/// Toggles the same SetBuildDom option that the constructor turns on, so passing false is
		/// the only way to move away from the default.
		/// </summary>
		public void SetEnabledA(bool b) {
			try {
				parser.SetBuildDom(b);
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		/// <summary>
		/// GetItemCount, GetItemName and GetItemValue share one indexed view: valid indexes run
		/// from 0 to count minus 1. Each lookup casts the element to NamespaceBinding, and these
		/// getters do not translate parser exceptions.
		/// </summary>
		public int GetItemCount() {
			return (parser.GetNamespaces().Count);
		}

		public string GetItemName(int b) {
			return((NamespaceBinding)parser.GetNamespaces()[b]).q();
		}

		public string GetItemValue(int b) {
			return((NamespaceBinding)parser.GetNamespaces()[b]).x();
		}

		/// <summary>
		/// Toggles the element-tracking option that the constructor enables; an EdiException is
		/// rethrown wrapped so callers see one exception type.
		/// </summary>
		public void SetEnabledB(bool b) {
			try {
				parser.SetTrackElements(b);
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		/// <summary>
		/// Attribute accessors index the GetAttributes collection with the same 0-based range,
		/// casting each entry to HtmlAttribute before reading the requested part.
		/// </summary>
		public int GetAttributeCount() {
			return (parser.GetAttributes().Count);
		}

		public string GetAttributeName(int b) {
			return((HtmlAttribute)parser.GetAttributes()[b]).C();
		}

		public string GetAttributeNamespace(int b) {
			return((HtmlAttribute)parser.GetAttributes()[b]).a();
		}

		public string GetAttributePrefix(int b) {
			return((HtmlAttribute)parser.GetAttributes()[b]).V();
		}

		public string GetAttributeText(int b) {
			return((HtmlAttribute)parser.GetAttributes()[b]).f();
		}

		/// <summary>
		/// Node accessors index GetSelectedNodes and cast each entry to EdiDocumentNode; a count of
		/// zero means no index is valid.
		/// </summary>
		public int GetSelectedNodeCount() {
			return (parser.GetSelectedNodes().Count);
		}

		public string GetNodeName(int b) {
			return((EdiDocumentNode)parser.GetSelectedNodes()[b]).C();
		}

		public string GetNodeNamespace(int b) {
			return((EdiDocumentNode)parser.GetSelectedNodes()[b]).x();
		}

		public string GetNodePrefix(int b) {
			return((EdiDocumentNode)parser.GetSelectedNodes()[b]).w();
		}

		public string GetNodeValue(int b) {
			return((EdiDocumentNode)parser.GetSelectedNodes()[b]).z();
		}

		public string GetDomName() {
			return(parser.GetDomName());
		}

		public string GetDomNamespace() {
			return(parser.GetDomNamespace());
		}

		public string GetDomParentName() {
			return(parser.GetDomParentName());
		}

		public string GetLastXPath() {
			return(parser.GetLastXPath());
		}

		/// <summary>
		/// Passes the string straight to ValidatePath; the constructor makes the same call with an
		/// empty string as its initial setting.
		/// </summary>
		public void SetLabel(string b) {
			try {
				parser.ValidatePath(b);
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		public string GetDomLocalName() {
			return(parser.GetDomLocalName());
		}

		public string GetDomValue() {
			return(parser.GetDomValue());
		}

		public string GetDomText() {
			return(parser.GetDomText());
		}

		/// <summary>
		/// Forwards the caller's buffer slice unchanged, so offset and count must describe a range
		/// inside b.
		/// </summary>
		public void FeedChars(char[] b, int offset, int count) {
			try {
				parser.FeedChars(b, offset, count);
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		public string GetAttribute(string b) {
			try {
				return(parser.GetAttributeValue(b));
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		public string QueryValue(string b) {
			try {
				return(parser.ReadProperty(b));
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		public bool HasPath(string b) {
			try {
				return(parser.ContainsPath(b));
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		public void Input(string b) {
			try {
				parser.FeedString(b);
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

		/// <summary>
		/// Like the other feeding calls, a parser EdiException surfaces as
		/// ConnectionRefusedException with the original as its inner exception.
		/// </summary>
		public void Finish() {
			try {
				parser.Finish();
			} catch(EdiException e) {
				throw new ConnectionRefusedException(e);
			}
		}

	/// <summary>
	/// The event forwarders below are virtual, so a subclass can intercept an event without a
	/// handler; the base versions pass arguments through unchanged and do nothing when handler is
	/// null.
	/// </summary>
	public virtual void OnMessageA(string b) {
		if ( handler != null )
			handler.Pm(b);
	}

	public virtual void OnMessageB(string b) {
		if ( handler != null )
			handler.PF(b);
	}

	/// <summary>
	/// All four arguments reach handler.BG in the order received, including the flag g.
	/// </summary>
	public virtual void OnFileReceived(string b, string d, string e, bool g) {
		if ( handler != null )
			handler.BG(b, d, e, g);
	}

	public virtual void OnMessageC(string b) {
		if ( handler != null )
			handler.PA(b);
	}

	public virtual void OnCodeReceived(int b, string d) {
		if ( handler != null )
			handler.Wj(b, d);
	}

	/// <summary>
	/// The string array is handed on as the same reference, so changes made by the handler are
	/// visible to the caller.
	/// </summary>
	public virtual void OnListReceived(string b, string[] d) {
		if ( handler != null )
			handler.WG(b, d);
	}

	public virtual void OnMessageD(string b) {
		if ( handler != null )
			handler.PP(b);
	}

	public virtual void OnMessageE(string b) {
		if ( handler != null )
			handler.Pd(b);
	}

	public virtual void OnMessageF(string b) {
		if ( handler != null )
			handler.PZ(b);
	}

	public virtual void OnPairReceived(string b, string d) {
		if ( handler != null )
			handler.WI(b, d);
	}

	public virtual void OnFileSent(string b, string d, string e, bool g) {
		if ( handler != null )
			handler.BI(b, d, e, g);
	}

	public virtual void OnPairSent(string b, string d) {
		if ( handler != null )
			handler.Wm(b, d);
	}
};

internal partial class ReceiverWrapper : SignatureListener, System.IDisposable {
	/// <summary>
	/// Created by the constructor and released in Dispose; QueryValue dereferences it unchecked, so
	/// it must not be called after disposal.
	/// </summary>
	private SignatureProcessor processor;
	private ReceiverWrapperListener listener;

	/// <summary>
	/// Create a new ReceiverWrapper object.
	/// </summary>
	public ReceiverWrapper() : this((ReceiverWrapperListener)null) {}

	/// <summary>
	/// Create a new ReceiverWrapper object.
	/// </summary>
	public ReceiverWrapper(ReceiverWrapperListener b) : this(b, null) {}

	/// <summary>
	/// Falls back to this as the processor's second argument when gv is null, then passes false to
	/// processor.S before the wrapper is returned.
	/// </summary>
	public ReceiverWrapper(ReceiverWrapperListener b, object gv) {
		listener = b;
		try {
			processor = new SignatureProcessor(this, (gv == null ? this : gv));
			processor.S(false);
		}
		catch (EdiException) {
		}
	}

		public void Dispose() {
			if (processor != null) {
				processor.Dispose();
				processor = null;
			}
		}

		/// <summary>
		/// Any EdiException from GetProperty is rethrown as ConnectionRefusedException, keeping the
		/// original as the inner exception.
		/// </summary>
		public string QueryValue(string b) {
			try {
				return(processor.GetProperty(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	/// <summary>
	/// OnItemA, OnBlockReceived and OnTextReceived all call listener overloads named Y; C# picks
	/// the target by the argument types, so changing a parameter type here can silently reroute the
	/// event to another overload.
	/// </summary>
	public virtual void OnItemA(int GL, string Ed) {
		if ( listener != null )
			listener.Y(GL, Ed);
	}

	public virtual void OnBlockReceived(long GL, int Ed, int Ep, bool[] Pt) {
		if ( listener != null )
			listener.Y(GL, Ed, Ep, Pt);
	}

	/// <summary>
	/// Unlike the other events, this one goes to the listener's i overload.
	/// </summary>
	public virtual void OnFlagReceived(string GL, bool Ed) {
		if ( listener != null )
			listener.i(GL, Ed);
	}

	public virtual void OnTextReceived(string GL) {
		if ( listener != null )
			listener.Y(GL);
	}
};

internal class LineFormatterWrapper : LineFormatterEvents, System.IDisposable {
	private XmlEmitter emitter;
	private LineFormatterWrapperListener listener;

	/// <summary>
	/// Create a new LineFormatterWrapper object.
	/// </summary>
	public LineFormatterWrapper() : this((LineFormatterWrapperListener)null) {}

	/// <summary>
	/// Create a new LineFormatterWrapper object.
	/// </summary>
	public LineFormatterWrapper(LineFormatterWrapperListener b) : this(b, null) {}

	/// <summary>
	/// Passes a CRLF string, a tab string and an empty string to the emitter in that order during
	/// setup; a null gv makes the wrapper its own second argument.
	/// </summary>
	public LineFormatterWrapper(LineFormatterWrapperListener b, object gv) {
		listener = b;
		try {
			emitter = new XmlEmitter(this, (gv == null ? this : gv));
			emitter.n("\r\n");
			emitter.f("\t");
			emitter.E("");
		}
		catch (EdiException) {
		}
	}

		public void Dispose() {
			if (emitter != null) {
				emitter.Dispose();
				emitter = null;
			}
		}

		/// <summary>
		/// Returns the emitter's result for b; the emitter's EdiException is rethrown as
		/// ConnectionRefusedException.
		/// </summary>
		public string FormatValue(string b) {
			try {
				return(emitter.Qj(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	/// <summary>
	/// Forwarded only when a listener was supplied at construction.
	/// </summary>
	public virtual void OnItemB(int GL, string Ed) {
		if ( listener != null )
			listener.Y(GL, Ed);
	}
};

internal partial class XmppAgentWrapper : IXmppEvents, ICallbackSink, System.IDisposable {
	private XmppClient client;
	private XmppAgentWrapperListener jg;

	/// <summary>
	/// Create a new XmppAgentWrapper object.
	/// </summary>
	public XmppAgentWrapper() : this((XmppAgentWrapperListener)null) {}

	/// <summary>
	/// Create a new XmppAgentWrapper object.
	/// </summary>
	public XmppAgentWrapper(XmppAgentWrapperListener gv) : this(gv, null) {}

	/// <summary>
	/// Applies a full default configuration to the new client, including the "*" auth-method value,
	/// port 5222 (the standard XMPP client port), and the integers 0, 3 and 60 passed to nu, nP and
	/// rc.
	/// </summary>
	public XmppAgentWrapper(XmppAgentWrapperListener gv, object b) {
		jg = gv;
		try {
			client = new XmppClient(this, (b == null ? this : b));
			client.SetServer("");
			client.SetAuthMethods("*");
			client.SetPort(5222);
			client.SetHost("");
			client.SetSavePath("");
			client.SetTargetPath("");
			client.SetRawXml("");
			client.SetSourcePath("");
			client.SendText("IPWorks XMPP Agent");
			client.SetStreamTarget("");
			client.nu(0);
			client.nP(3);
			client.rc(60);
			client.SetUser("");
			client.SetDomain("");
		}
		catch (EdiException) {
		}
	}

		/// <summary>
		/// Releases the client once; later calls find the field null and do nothing.
		/// </summary>
		public void Dispose() {
			if (client != null) {
				client.Dispose();
				client = null;
			}
		}

		/// <summary>
		/// Wraps the text in a single-argument CertificateHandle before handing it to client.es;
		/// SendMessage uses the four-argument form with the same error translation.
		/// </summary>
		public void SendText(string b) {
			try {
				client.es(new CertificateHandle(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

		public void SendMessage(int b, string Vg, string w, string rv) {
			try {
				client.es(new CertificateHandle(b, Vg, w, rv));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

		/// <summary>
		/// Returns the client's answer for the key; failures come back as
		/// ConnectionRefusedException.
		/// </summary>
		public string QueryValue(string b) {
			try {
				return(client.Qj(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	/// <summary>
	/// Each XMPP event below is forwarded to a listener overload chosen by its parameter list (Y,
	/// i, U or q), so two events with the same signature, such as OnStatusB and OnStatusD, go to
	/// different method names to stay distinct.
	/// </summary>
	public virtual void OnStatusA(int Fq) {
		if ( jg != null )
			jg.Y(Fq);
	}

	public virtual void OnStatusB(int Fq, string Ed) {
		if ( jg != null )
			jg.Y(Fq, Ed);
	}

	public virtual void OnStatusC(string Ed, int Fq, string PGd) {
		if ( jg != null )
			jg.Y(Ed, Fq, PGd);
	}

	public virtual void OnStatusD(int Fq, string Ed) {
		if ( jg != null )
			jg.i(Fq, Ed);
	}

	public virtual void OnStatusE(int Fq, string Ed, string Ep, bool DV) {
		if ( jg != null )
			jg.Y(Fq, Ed, Ep, DV);
	}

	public virtual void OnStatusF(int Fq, string Ed) {
		if ( jg != null )
			jg.U(Fq, Ed);
	}

	public virtual void OnStatusG(string Ed, string Ep, string Id, string Yx, bool[] DV) {
		if ( jg != null )
			jg.Y(Ed, Ep, Id, Yx, DV);
	}

	/// <summary>
	/// All ten values are forwarded positionally; keeping the argument order aligned with the
	/// listener's Y overload is the only link between the two signatures.
	/// </summary>
	public virtual void OnStatusH(string Ed, string Ep, string Id, string Yx, int wt, string Gu, string Td, string DT, string WE, string Vs) {
		if ( jg != null )
			jg.Y(Ed, Ep, Id, Yx, wt, Gu, Td, DT, WE, Vs);
	}

	public virtual void OnStatusI(int Fq, string Ed) {
		if ( jg != null )
			jg.q(Fq, Ed);
	}

	public virtual void OnStatusJ(string Ed, string Ep, string Id, int Yx, string PDm) {
		if ( jg != null )
			jg.i(Ed, Ep, Id, Yx, PDm);
	}

	/// <summary>
	/// The parameterless events OnStatusK and OnStatusP are kept apart by calling Y and i
	/// respectively.
	/// </summary>
	public virtual void OnStatusK() {
		if ( jg != null )
			jg.Y();
	}

	public virtual void OnStatusL(byte[] Ed, string Ep, string Id, string Yx, bool[] DV) {
		if ( jg != null )
			jg.U(Ed, Ep, Id, Yx, DV);
	}

	public virtual void OnStatusM(string Ed) {
		if ( jg != null )
			jg.i(Ed);
	}

	public virtual void OnStatusN(int Fq, string Ed, string Ep, string Id, string Yx, string[] GYk, string rR, long Ew, bool[] Pt) {
		if ( jg != null )
			jg.Y(Fq, Ed, Ep, Id, Yx, GYk, rR, Ew, Pt);
	}

	public virtual void OnStatusO(string Ed, string Ep, bool[] DV) {
		if ( jg != null )
			jg.i(Ed, Ep, DV);
	}

	public virtual void OnStatusP() {
		if ( jg != null )
			jg.i();
	}

	public virtual void OnStatusQ(int Fq, string Ed, string Ep, long Id, int Yx, byte[] rR, bool[] Pt) {
		if ( jg != null )
			jg.Y(Fq, Ed, Ep, Id, Yx, rR, Pt);
	}
};

internal class ChannelWrapper : ChannelComponentEvents, WrapperComponentOwner, System.IDisposable {
	private ChannelComponent channel;
	private ChannelWrapperListener listener;

	/// <summary>
	/// Create a new ChannelWrapper object.
	/// </summary>
	public ChannelWrapper() : this((ChannelWrapperListener)null) {}

	/// <summary>
	/// Create a new ChannelWrapper object.
	/// </summary>
	public ChannelWrapper(ChannelWrapperListener gv) : this(gv, null) {}

	/// <summary>
	/// Uses the wrapper itself as the second constructor argument when b is null, then passes empty
	/// strings to FA and J as initial settings.
	/// </summary>
	public ChannelWrapper(ChannelWrapperListener gv, object b) {
		listener = gv;
		try {
			channel = new ChannelComponent(this, (b == null ? this : b));
			channel.FA("");
			channel.J("");
		}
		catch (EdiException) {
		}
	}

		public void Dispose() {
			if (channel != null) {
				channel.Dispose();
				channel = null;
			}
		}

		/// <summary>
		/// Looks up b on the channel component and translates its EdiException into
		/// ConnectionRefusedException.
		/// </summary>
		public string QueryValue(string b) {
			try {
				return(channel.Qj(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	/// <summary>
	/// Channel events are forwarded only when a listener exists; the listener overload is chosen by
	/// argument types.
	/// </summary>
	public virtual void OnFlagsA(int Fq, bool[] DV) {
		if ( listener != null )
			listener.Y(Fq, DV);
	}

	public virtual void OnCountA(int Fq) {
		if ( listener != null )
			listener.Y(Fq);
	}

	public virtual void OnDataA(string Ed, int Fq, int Ep, string Id, bool[] DV) {
		if ( listener != null )
			listener.Y(Ed, Fq, Ep, Id, DV);
	}

	public virtual void OnListA(string[] Ed, bool[] DV) {
		if ( listener != null )
			listener.i(Ed, DV);
	}

	public virtual void OnBlockA(byte[] Ed, string Ep, long Ew, int Fq) {
		if ( listener != null )
			listener.Y(Ed, Ep, Ew, Fq);
	}
};

internal class TransferWrapper : TransferComponentEvents, WrapperComponentOwner, System.IDisposable {
	private TransferComponent transfer;
	private TransferWrapperListener listener;

	/// <summary>
	/// Create a new TransferWrapper object.
	/// </summary>
	public TransferWrapper() : this((TransferWrapperListener)null) {}

	/// <summary>
	/// Create a new TransferWrapper object.
	/// </summary>
	public TransferWrapper(TransferWrapperListener gv) : this(gv, null) {}

	/// <summary>
	/// Sets up the transfer component with fixed initial values: empty strings, zeros, the integer
	/// 4 for AN and true for J and T, in the order written.
	/// </summary>
	public TransferWrapper(TransferWrapperListener gv, object b) {
		listener = gv;
		try {
			transfer = new TransferComponent(this, (b == null ? this : b));
			transfer.FA("");
			transfer.AN(4);
			transfer.w(0);
			transfer.g(0);
			transfer.w("");
			transfer.a("");
			transfer.J(true);
			transfer.p("");
			transfer.T(true);
			transfer.l("");
		}
		catch (EdiException) {
		}
	}

		public void Dispose() {
			if (transfer != null) {
				transfer.Dispose();
				transfer = null;
			}
		}

		public string QueryValue(string b) {
			try {
				return(transfer.Qj(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	public virtual void OnFlagsB(int Fq, bool[] DV) {
		if ( listener != null )
			listener.Y(Fq, DV);
	}

	public virtual void OnCountB(int Fq) {
		if ( listener != null )
			listener.Y(Fq);
	}

	/// <summary>
	/// Unlike OnDataA in ChannelWrapper, which goes to Y, this event is routed to the listener's P
	/// method.
	/// </summary>
	public virtual void OnDataB(string Ed, int Fq, int Ep, string Id, bool[] DV) {
		if ( listener != null )
			listener.P(Ed, Fq, Ep, Id, DV);
	}

	public virtual void OnListB(string[] Ed, bool[] DV) {
		if ( listener != null )
			listener.i(Ed, DV);
	}

	/// <summary>
	/// OnListC goes to U, keeping it apart from OnListB, which goes to i.
	/// </summary>
	public virtual void OnListC(int Fq, string[] Ed) {
		if ( listener != null )
			listener.U(Fq, Ed);
	}

	/// <summary>
	/// Block events are delivered to the listener's t method with the byte array reference passed
	/// through.
	/// </summary>
	public virtual void OnBlockB(byte[] Ed, string Ep, long Ew, int Fq) {
		if ( listener != null )
			listener.t(Ed, Ep, Ew, Fq);
	}
};

internal class StreamWrapper2 : StreamComponentEvents, System.IDisposable {
	private StreamComponent stream;
	private StreamWrapperListener listener;

	/// <summary>
	/// Create a new StreamWrapper2 object.
	/// </summary>
	public StreamWrapper2() : this((StreamWrapperListener)null) {}

	/// <summary>
	/// Create a new StreamWrapper2 object.
	/// </summary>
	public StreamWrapper2(StreamWrapperListener gv) : this(gv, null) {}

	/// <summary>
	/// Passes an empty byte array, not null, to D, together with true for S and 4 and 0 for q and
	/// w.
	/// </summary>
	public StreamWrapper2(StreamWrapperListener gv, object b) {
		listener = gv;
		try {
			stream = new StreamComponent(this, (b == null ? this : b));
			stream.S(true);
			stream.q(4);
			stream.D(new byte[0]);
			stream.w(0);
		}
		catch (EdiException) {
		}
	}

		public void Dispose() {
			if (stream != null) {
				stream.Dispose();
				stream = null;
			}
		}

		public string QueryValue(string b) {
			try {
				return(stream.Qj(b));
			}
			catch (EdiException EN) {
				throw new ConnectionRefusedException(EN);
			}
		}

	/// <summary>
	/// OnBytesA and OnBytesB share a signature, so they are told apart by calling t and m
	/// respectively.
	/// </summary>
	public virtual void OnBytesA(byte[] Ed) {
		if ( listener != null )
			listener.t(Ed);
	}

	public virtual void OnBytesB(byte[] Ed) {
		if ( listener != null )
			listener.m(Ed);
	}

	public virtual void OnItemC(int Fq, string Ed) {
		if ( listener != null )
			listener.t(Fq, Ed);
	}
};

internal class ShutdownFlag {

	/// <summary>
	/// Volatile ensures a value written by RequestShutdown on one thread is seen by reads on other
	/// threads without a lock.
	/// </summary>
	private volatile bool _interrupted = false;

	public void RequestShutdown() {
		_interrupted = true;
	}
}

[System.Serializable]
internal class ProviderException : System.Exception {

	/// <summary>
	/// Holds the code given at construction, which may be null; GetErrorCode returns it as stored.
	/// </summary>
	private string _code;
	/// <summary>
	/// Detail text: built as code plus " -- " plus message by the first two constructors, or taken
	/// verbatim by the third.
	/// </summary>
	private string _dr;

	/// <summary>
	/// A null code becomes an empty prefix, so code "E1" with message "bad" gives details "E1 --
	/// bad", while a null code gives " -- bad".
	/// </summary>
	public ProviderException(String cs, String m) : base(m) {
			_code = cs;
			_dr = (cs == null ? "" : cs) + " -- " + m;
	}
    
	public ProviderException(String cs, String m, System.Exception e) : base (m, e) {
			_code = cs;
			_dr = (cs == null ? "" : cs) + " -- " + m;
	}
	
	/// <summary>
	/// The details string is stored exactly as passed and may differ from the message text.
	/// </summary>
	public ProviderException(String cs, String m, String details) : base(m) {
			_code = cs;
			_dr = details;
	}

	public string GetMessageText() {
		return this.Message;
	}

	public string GetDetails() {
		return this._dr;
	}

	/// <summary>
	/// Replaces only the detail text; the Message and the code stay unchanged.
	/// </summary>
	public void SetDetails(string dr) {
		this._dr = dr;
	}

	public string GetErrorCode() {
		return _code;
	}

	/// <summary>
	/// Adds the details and code under the names GetDetails and GetCode before the base class
	/// writes the standard exception fields; a null info is rejected first.
	/// </summary>
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
		if (info == null)
			throw new System.ArgumentNullException("info");

		info.AddValue("GetDetails", GetDetails());
		info.AddValue("GetCode", GetErrorCode());

		base.GetObjectData(info, context);
	}
}

internal partial class ValueParser {
	/// <summary>
	/// A null input yields 0 instead of an error. Surrounding whitespace is trimmed, so " 42 "
	/// parses to 42, while "4x" or an out-of-range number ends in ProviderException with the input
	/// echoed in brackets.
	/// </summary>
	public static int ParseInt(string s) {
		if (s == null)
			return 0;
		try {
			return  int.Parse (s.Trim());
		} catch (Exception) {
			throw new ProviderException("mirorel:StrFormat", "Error parsing integer value [" + s + "]");
		}
	}

	/// <summary>
	/// A null input yields false. After trimming, "1", "yes" and "true" give true and "0", "no" and
	/// "false" give false, with word forms compared in lower case, so "YES" is true; "maybe" throws
	/// ProviderException.
	/// </summary>
	public static bool ParseBool(string s) {
		if (s == null)
			return false;
		s = s.Trim();
		if (s.Equals("1") || s.ToLower().Equals("yes") || s.ToLower().Equals("true"))
			return true;
		if (s.Equals("0") || s.ToLower().Equals("no") || s.ToLower().Equals("false"))
			return false;
		throw new ProviderException("mirorel:StrFormat", "Error parsing boolean value [" + s + "]");
	}
}

/// <summary>
/// maxRetries and maxConnections start at -1 and timeoutSeconds at 60; the three static Mode values
/// are 0, 1 and 2.
/// </summary>
internal class ConnectionDefaults {

	public int maxRetries = -1;
	public int timeoutSeconds = 60;
	public int maxConnections = -1;
	public static int ModeRead = 0;
	public static int ModeWrite = 1;
	public static int ModeAppend = 2;

	public ConnectionDefaults() {
	}
}

/// <summary>
/// Lightweight HTTP file access class.
/// </summary>
internal sealed class HttpFileSystem : IServiceLocator {
    /// <summary>
    /// Return the Stream of a URL for reading. Must be closed by caller.
    /// </summary>
    public System.IO.Stream OpenStream(string dX, string Vo, bool Xv) {
		// The mode string is searched for single characters, so a mode holding both 'w' and 'r' is
		// rejected before any request is created.
		if(Vo.IndexOf('w') >= 0 && Vo.IndexOf('r') >= 0) 
			throw new System.NotSupportedException("Can't read and write to HTTP files at the same time");

		// Any '+' in the mode is rejected as well, so only pure read or pure write modes reach the
		// network.
		if(Vo.IndexOf('+') >= 0) 
			throw new System.NotSupportedException("Appending to HTTP files not supported at this time");

		HttpWebRequest wr = (HttpWebRequest)HttpWebRequest.Create(dX);
		// The request goes out with the default credentials of the current process identity.
		wr.UseDefaultCredentials = true;
		// A write mode returns a stream that sends its body as a POST; no response is read until
		// that stream is disposed.
		if(Vo.IndexOf('w') >= 0) { // otherwise GET
			return new PostRequestStream(wr);
		}  else  {
			// A read mode sends the request at once and returns the response body stream; the
			// caller must close it.
			return ((HttpWebResponse)wr.GetResponse()).GetResponseStream();
		}
    }

    public void MoveFile(string src, string dst) {
		throw new System.NotSupportedException("Move() not supported for HTTP access");
    }

    public void DeleteFile(string pF) {
		throw new System.NotSupportedException("Delete() not supported for HTTP access");
    }

    public void CreateDirectory(string pF) {
		throw new System.NotSupportedException("CreateDir() not supported for HTTP access");
    }

    /// <summary>
    /// Only the path part of the URI is used, so an address whose path ends in /files/report.csv
    /// yields report.csv and any query string is ignored; a string that is not an absolute URI
    /// makes the Uri constructor throw.
    /// </summary>
    public string GetFileName(string pF) {
		var uri = new Uri(pF);
		return Path.GetFileName(uri.AbsolutePath);
    }

    public long GetLastModified2(string pF) {
		throw new System.NotSupportedException("GetLastModified() not supported for HTTP access");
    }

    /// <summary>
    /// Return the Stream of a URL for writing. Must be closed by caller.
    /// </summary>
    public System.IO.Stream OpenWriteStream(string dX, string Vo, bool Xv) {
        // Appends 'w' to the mode before delegating, so a caller's mode must not contain 'r' or
        // '+', or OpenStream will throw.
        return OpenStream(dX, Vo + "w", Xv);
    }

	private sealed class PostRequestStream : Stream {
		/// <summary>
		/// Method must be set to POST before GetRequestStream is called, because HttpWebRequest
		/// does not allow the method to change once the request stream has been obtained.
		/// </summary>
		public PostRequestStream(HttpWebRequest wreq) {
			this.dDU = wreq;
			this.dDU.Method = "POST";
			this.XAx = wreq.GetRequestStream();
		}
		
		/// <summary>
		/// Closing the request stream finishes the body; fetching the response then completes the
		/// exchange, and its immediate disposal releases the connection. Setting the field to null
		/// makes repeat disposal a no-op.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && this.XAx != null) {
				this.XAx.Dispose();
				this.dDU.GetResponse().Dispose();
				this.XAx = null;
			}
		}

		/// <summary>
		/// Every Stream member delegates to the request stream, so reads and seeks behave as that
		/// stream allows.
		/// </summary>
		public override bool CanRead { get { return this.XAx.CanRead; } }
		public override bool CanSeek { get { return this.XAx.CanSeek; } }
		public override bool CanWrite { get { return this.XAx.CanWrite; } }
		public override long Length { get { return this.XAx.Length; } }
		public override long Position { get { return this.XAx.Position; } set { this.XAx.Position = value; } }
		public override void Flush() { this.XAx.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return this.XAx.Read(buffer, offset, count); }
		public override int ReadByte() { return this.XAx.ReadByte(); }
		public override long Seek(long offset, SeekOrigin origin) { return this.XAx.Seek(offset, origin); }
		public override void SetLength(long value) { this.XAx.SetLength(value); }
		public override void Write(byte[] buffer, int offset, int count) { this.XAx.Write(buffer, offset, count); }
		public override void WriteByte(byte value) { this.XAx.WriteByte(value); }

		public override void EndWrite(IAsyncResult asyncResult) { this.XAx.EndWrite(asyncResult); }
		public override int EndRead(IAsyncResult asyncResult) { return this.XAx.EndRead(asyncResult); }

		private HttpWebRequest dDU;
		private Stream XAx;
	}
};

internal class OAuthSettings2 {

	/// <summary>
	/// For both tokens, the value held in oauth wins over the connection property of the same name;
	/// if both are empty, nothing is written for that key. After the tokens and the version, the
	/// client settings are applied.
	/// </summary>
	public static void ApplyOAuthTokens(EvdeFen.Sql.IDataConnection conn, ConnectionProperties2 oauth, string encodedClientId, string encodedClientSecret, string callbackurl) {
		if (!StringUtil.IsNullOrEmpty(oauth.dL("OAuthAccessToken")))
			oauth.cH("token", oauth.dL("OAuthAccessToken"));
		else if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthAccessToken")))
			oauth.cH("token", conn.GetConnectionProperty("OAuthAccessToken"));
		if (!StringUtil.IsNullOrEmpty(oauth.dL("OAuthRefreshToken")))
			oauth.cH("refresh_token", oauth.dL("OAuthRefreshToken"));
		else if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthRefreshToken")))
			oauth.cH("refresh_token", conn.GetConnectionProperty("OAuthRefreshToken"));
		oauth.cH("version", "2.0");
		ApplyOAuthClient(conn, oauth, encodedClientId, encodedClientSecret, callbackurl);
	}

	public static void ApplyOAuthClient(EvdeFen.Sql.IDataConnection conn, ConnectionProperties2 oauth, string encodedClientId, string encodedClientSecret, string callbackurl) {
		// The connection's scope is copied only when oauth has none, so a scope already in oauth
		// is never overwritten here.
		if (StringUtil.IsNullOrEmpty(oauth.dL("scope")) && !StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("scope")))
			oauth.cH("scope", conn.GetConnectionProperty("scope"));
		
		// The browser launch command is copied only when the connection property is nonempty.
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthLaunchBrowserCmd")))
			oauth.cH("launch_browser_cmd", conn.GetConnectionProperty("OAuthLaunchBrowserCmd"));

		// callback_url precedence: oauth's CallbackUrl, then the connection's CallbackUrl, then
		// the callbackurl argument, which is used even if empty.
		if (!StringUtil.IsNullOrEmpty(oauth.dL("CallbackUrl")))
			oauth.cH("callback_url", oauth.dL("CallbackUrl"));
		else if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("CallbackUrl")))
			oauth.cH("callback_url", conn.GetConnectionProperty("CallbackUrl"));
		else
			oauth.cH("callback_url", callbackurl);

		// Custom client id and secret from the connection are copied one at a time, so either one
		// alone may be set.
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("oauthclientid"))) {
			oauth.cH("client_id", conn.GetConnectionProperty("oauthclientid"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("oauthclientsecret"))) {
			oauth.cH("client_secret", conn.GetConnectionProperty("oauthclientsecret"));
		}
		//Embedded Creds
		var isNewUi = StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("oauthclientid")) && StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("oauthclientsecret"));
		// This branch runs only when the connection supplies neither a custom client id nor a
		// secret; supplying either one skips embedded credentials entirely.
		if (isNewUi) {
			// When the app property matches "CloudHub" and UseEvdeFenCallback is not true, custom
			// credentials are required and the call fails here.
			if (StringUtil.Iq(conn.GetConnectionProperty("EvdeFenApp"), "CloudHub") && !StringUtil.Id(oauth.dL("UseEvdeFenCallback"),false)){
				throw new ProviderException("OAuthException", "Custom OAuth credentials must be specified.");
			}
			var id = conn.GetConnectionProperty("_embedded_clientid");
			var secret = conn.GetConnectionProperty("_embedded_clientsecret");
			var decodeKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
			var decodeKeyStr = "";
			var secretStr = "";
			// On first use the embedded credentials are derived from the encoded arguments and
			// stored back on the connection under the _embedded_ keys. Later calls find a stored
			// id and reuse both stored values instead of deriving them again.
			if (!StringUtil.IsNullOrEmpty(encodedClientId)) {
				if (StringUtil.IsNullOrEmpty(id)) {
					try {
						decodeKeyStr = StringUtil.sx(CryptoHashing.V(StringUtil.sx(decodeKey), encodedClientId));
						if (!StringUtil.IsNullOrEmpty(encodedClientSecret)) {
							secretStr = StringUtil.sx(CryptoHashing.V(StringUtil.sx(decodeKey), encodedClientSecret));
						}
						conn.SetConnectionProperty("_embedded_clientid", decodeKeyStr);
						conn.SetConnectionProperty("_embedded_clientsecret", secretStr);
					} catch (Exception ex) {
						// Any failure during derivation is rethrown as ProviderException with an
						// empty code and the text that StringUtil.sw produces from the original
						// exception.
						throw new ProviderException("", StringUtil.sw(ex));
					}
				} else {
					decodeKeyStr = id;
					secretStr = secret;
				}
			}
			// If encodedClientId is empty, both strings are still empty here, so client_id and
			// client_secret are written as empty values.
			oauth.cH("client_id", decodeKeyStr);
			oauth.cH("client_secret", secretStr);
			oauth.cH("IsEvdeFenOAuth", "true");
			// The read of callback_url comes before it is reassigned to the fixed provider
			// address, so state takes the value callback_url held up to this point.
			if (StringUtil.Id(oauth.dL("UseEvdeFenCallback"),false)) {
				oauth.cH("state", oauth.dL("callback_url"));
				oauth.cH("callback_url", "https://oauth.provider.example/oauth/");
			}
		} else if (StringUtil.Iq(conn.GetConnectionProperty("EvdeFenApp"), "CloudHub")) {
			// With custom credentials under the CloudHub app, the same state and callback swap
			// happens without the credential check.
			oauth.cH("IsEvdeFenOAuth", "true");
			oauth.cH("state", oauth.dL("callback_url"));
			oauth.cH("callback_url", "https://oauth.provider.example/oauth/");
		}
		// authscheme is copied to oauth only when set, then the JWT settings are applied last.
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("authscheme"))) {
			oauth.cH("authscheme", conn.GetConnectionProperty("authscheme"));
		}
		ApplyJwtSettings(conn, oauth);
	}

	public static void ApplyJwtSettings(EvdeFen.Sql.IDataConnection conn, ConnectionProperties2 oauth) {
		// Each JWT-related connection property is copied under its oauth key only when nonempty,
		// leaving existing oauth values alone otherwise.
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("oauthusejwt"))) {
			oauth.cH("oauth_use_jwt", conn.GetConnectionProperty("oauthusejwt"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTIssuer"))) {
			oauth.cH("jwt_issuer", conn.GetConnectionProperty("OAuthJWTIssuer"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTSubject"))) {
			oauth.cH("jwt_subject", conn.GetConnectionProperty("OAuthJWTSubject"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTValidityTime"))) {
			oauth.cH("jwt_validity_time", conn.GetConnectionProperty("OAuthJWTValidityTime"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTCertType"))) {
			oauth.cH("jwt_cert_store_type", conn.GetConnectionProperty("OAuthJWTCertType"));
		}
		// The certificate value is kept in a local because it also decides below whether the
		// certificate-store flags are set.
		var jwtCert = conn.GetConnectionProperty("OAuthJWTCert");
		if (!StringUtil.IsNullOrEmpty(jwtCert)) {
			oauth.cH("jwt_cert_store", jwtCert);
		}
		var authscheme = conn.GetConnectionProperty("authscheme");
		// Scheme OAuthJWT, or auto with a certificate present, sets both JWT flags.
		// AzureServicePrincipalCert, or AzureServicePrincipal with a certificate, sets only the
		// certificate-store flag. For example, auto without OAuthJWTCert sets neither flag here.
		if (StringUtil.Iq(authscheme, "OAuthJWT") ||
		    (StringUtil.Iq(authscheme, "auto") && !StringUtil.IsNullOrEmpty(jwtCert))) {
			oauth.cH("oauth_use_jwt", "true");
			oauth.cH("oauth_use_jwt_cert_store", "true");
		} else if (StringUtil.Iq(authscheme, "AzureServicePrincipalCert") || 
		    (StringUtil.Iq(authscheme, "AzureServicePrincipal") && !StringUtil.IsNullOrEmpty(jwtCert))) {
			oauth.cH("oauth_use_jwt_cert_store", "true");
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTCertPassword"))) {
			oauth.cH("jwt_cert_store_password", conn.GetConnectionProperty("OAuthJWTCertPassword"));
		}
		if (!StringUtil.IsNullOrEmpty(conn.GetConnectionProperty("OAuthJWTCertSubject"))) {
			oauth.cH("jwt_cert_subject", conn.GetConnectionProperty("OAuthJWTCertSubject"));
		}
	}

	/// <summary>
	/// Each of the four values, when present, is copied to a second key name, and the matching
	/// ggl-prefixed name is then passed to dG; empty values cause no change.
	/// </summary>
	public static void ImportAuthTokens(ConnectionProperties2 oauth) {
        if (!StringUtil.IsNullOrEmpty(oauth.dL("authtoken"))) {
	        oauth.cH("OAuthAccessToken", oauth.dL("authtoken"));
            oauth.dG("ggl:authtoken");
        }
        if (!StringUtil.IsNullOrEmpty(oauth.dL("refresh_token"))) {
	        oauth.cH("OAuthRefreshToken", oauth.dL("refresh_token"));
            oauth.dG("ggl:refresh_token");
        }
        if (!StringUtil.IsNullOrEmpty(oauth.dL("expires_in"))) {
	        oauth.cH("ExpiresIn", oauth.dL("expires_in"));
            oauth.dG("ggl:expires_in");
        }
        if (!StringUtil.IsNullOrEmpty(oauth.dL("url"))) {
	        oauth.cH("URL", oauth.dL("url"));
            oauth.dG("ggl:url");
        }
	}

	/// <summary>
	/// AuthMode, Prompt, ResponseType and AccessType are written in upper case under lower-case
	/// names, so "offline" becomes access_type "OFFLINE".
	/// </summary>
	public static void NormalizeAuthParameters(ConnectionProperties2 oauth) {
		if (!StringUtil.IsNullOrEmpty(oauth.dL("AuthMode"))) {
			oauth.cH("authmode", oauth.dL("AuthMode").ToUpper());
		}
		if (!StringUtil.IsNullOrEmpty(oauth.dL("Scope"))) {
			oauth.cH("scope", oauth.dL("Scope"));
		}
		// redirect_uri prefers callback_url over CallbackURL; when both are empty, redirect_uri is
		// left untouched.
		if (!StringUtil.IsNullOrEmpty(oauth.dL("callback_url"))) {
			oauth.cH("redirect_uri", oauth.dL("callback_url"));
		} else if (!StringUtil.IsNullOrEmpty(oauth.dL("CallbackURL"))) {
			oauth.cH("redirect_uri", oauth.dL("CallbackURL"));
		}

		if (!StringUtil.IsNullOrEmpty(oauth.dL("Prompt"))) {
			oauth.cH("prompt", oauth.dL("Prompt").ToUpper());
		}

		if (!StringUtil.IsNullOrEmpty(oauth.dL("ResponseType"))) {
			oauth.cH("response_type", oauth.dL("ResponseType").ToUpper());
		}

		if (!StringUtil.IsNullOrEmpty(oauth.dL("AccessType"))) {
			oauth.cH("access_type", oauth.dL("AccessType").ToUpper());
		}

		// This check comes after the AccessType copy, so an authmode matching APP through
		// StringSlicer.o replaces any access_type with OFFLINE.
		if (!StringUtil.IsNullOrEmpty(oauth.dL("authmode")) && StringSlicer.o(oauth.dL("authmode"), "APP"))
			oauth.cH("access_type", "OFFLINE");

		// refreshToken prefers refresh_token over OAuthRefreshToken.
		if (!StringUtil.IsNullOrEmpty(oauth.dL("refresh_token"))) {
			oauth.cH("refreshToken", oauth.dL("refresh_token"));
		} else if (!StringUtil.IsNullOrEmpty(oauth.dL("OAuthRefreshToken"))) {
			oauth.cH("refreshToken", oauth.dL("OAuthRefreshToken"));
		}

		// A nonempty Verifier is copied under the name code.
		if (!StringUtil.IsNullOrEmpty(oauth.dL("Verifier"))) {
			oauth.cH("code", oauth.dL("Verifier"));
		}
	}


	public static String DefaultCallbackUrl = "http://localhost:33333";
}

internal class GoogleJwtOperation : CertificateValidator {

	/// <summary>
	/// GOOGLEJSON becomes PEMKEY_FILE and GOOGLEJSONBLOB becomes PEMKEY_BLOB, each also setting
	/// use_google_json_key to true. Any other store type passes through unchanged before the
	/// properties are handed with client to conn.Wd.
	/// </summary>
	public static void ApplyGoogleCertType(CacheContext conn, CacheHandlerBase client) {
		ConnectionProperties2 r = conn.Pe();
		StringUtil.QM(conn.PH(), r, false);
		string gcjson = r.dL("jwt_cert_store_type");
		if (StringUtil.Iq(gcjson, "GOOGLEJSON")) {
			r.cH("jwt_cert_store_type", "PEMKEY_FILE");
			r.cH("use_google_json_key", "true");
		} else if (StringUtil.Iq(gcjson,"GOOGLEJSONBLOB")) {
			r.cH("jwt_cert_store_type", "PEMKEY_BLOB");
			r.cH("use_google_json_key", "true");
		}
		conn.Wd(client, r);
	}

	public static string googleNamespaceDefinition = "<ns prefix='ggl' name='http://www.melmetro.com/ns?GoogleauthOps/v1/' />";

	/// <summary>
	/// Input definitions written as markup strings; each names one input and gives its description
	/// as an attribute.
	/// </summary>
	public static string emailInputDefinition =
		"<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' />";

	public static string passwordInputDefinition =
		"<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' />";
	
}

internal partial class GooglePeopleProfile : CacheHandlerBase, IRowRemover {
	public string GetDescription() {
		return null;
	}

	/// <summary>
	/// Sends a GET with a Bearer header built from the token entry and a JSON content type. The
	/// /json/error/message path is registered for error text, and the JSON body is streamed from
	/// /json with this object registered through IRowRemover as the item handler.
	/// </summary>
	public void FetchProfile(CacheContext oauth) {
		HttpRequestConfig get = new HttpRequestConfig(oauth.PH(), ProviderHelpers.GetConnectionLogger(oauth));
		get.SetAuthHeader("Bearer " + oauth.dN("token"));
		get.SetContentType("application/json");
		get.GetErrorMessagePaths().Add("/json/error/message");
		
		// Appends the result of StringUtil.aQ for the three requested field groups to the base
		// People API URL.
		get.SetUrl(peopleApiUrl + StringUtil.aQ("emailAddresses,names,photos"));
		HttpRequest req = new HttpRequest(get);
		ResponseSink mr = new ResponseSink();
		string res = mr.x(req, "GET");
		JsonStream sJ = new JsonStream(oauth);
		sJ.SetPath("/json");
		sJ.SetItemHandler((IRowRemover)this);
		sJ.BeginStream(res, "/json");
	}

	/// <summary>
	/// Builds the Emails field by joining every emailAddresses value with commas and no trailing
	/// comma, so values a, b and c give "a,b,c" and zero values give an empty string. Name and
	/// PhotoUrl are then set, followed by a call to Pu.
	/// </summary>
	public void RemoveRow(CacheContext oauth) {
		ConnectionProperties2 xml = oauth.Pe();
		xml.dm(true);
		StringUtil.QM(oauth.Pr(), xml, false);
		oauth.Pr().dA(new ObjectList());
		oauth.Pr().dF(new ColumnIndex());
		string e = "";
		// The count is read again on every pass; the last index is the only one without a comma
		// appended.
		for (int i = 0; i < xml.ds("emailAddresses.value"); i++) {
			if (i != xml.ds("emailAddresses.value") - 1) {
				e += xml.cQ("emailAddresses.value", i) + ",";
			}
			else {
				e += xml.cQ("emailAddresses.value", i);
			}
		}
		oauth.WA("Emails", e);
		oauth.WA("Name", xml.dL("names.displayName"));
		oauth.WA("PhotoUrl", xml.dL("photos.url"));
		oauth.Pu();
	}

	private string peopleApiUrl = "https://people.googleapis.com/v1/people/me?personFields=";
}

internal partial class GoogleCertProcedure : CacheHandlerBase {

	public string GetDescription() {
		return null;
	}

	/// <summary>
	/// Applies the Google certificate-type mapping using a new GoogleOAuthProcedure as the client.
	/// </summary>
	public void RunCertProcedure(CacheContext oauth) {
		GoogleJwtOperation.ApplyGoogleCertType(oauth, new GoogleOAuthProcedure());
	}
}

}

#pragma warning restore 1591
