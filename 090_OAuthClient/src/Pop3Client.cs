/*
 * Runs a POP3 session. Each public operation calls RunAction with a numbered action, which refuses
 * to start while another action is busy and clears the busy flag in its finally block. Commands go
 * through SendCommand, which logs them with secrets masked and throws error 171 unless w starts
 * with '+'. Multi-line replies are read by setting readState and blocking in WaitForResponse.
 * Meanwhile OnDataReceived parses incoming lines as headers (1), body (2), LIST (3) or UIDL (4),
 * and sets readState back to 0 when the reply ends. Parsed headers, data and status go to an
 * IPop3Events listener taken from the owner or from AttachListener.
 */
using System;

namespace OAuthClient {
internal class Pop3Client : FtpConnectionBase
{
	/// <summary>
	/// Nonzero while RunAction is running an action; a second call during that time throws error
	/// 174.
	/// </summary>
	private int busyAction;
	/// <summary>
	/// 0 idle, 1 headers, 2 body, 3 LIST lines, 4 UIDL lines; WaitForResponse loops until it is 0
	/// again.
	/// </summary>
	private int readState;
	private int messageCount;
	private long mailboxSize;
	/// <summary>
	/// -1 sends TOP with 0 lines, 0 sends RETR, and n greater than 0 sends TOP with n lines.
	/// </summary>
	private int topLineCount;
	private bool includeHeaders;
	/// <summary>
	/// Counts body bytes after dot removal, plus 2 for each complete line.
	/// </summary>
	private long bodyBytes;
	private MemoryBuffer messageBuffer;
	private int currentPart;
	private string currentPartName;
	/// <summary>
	/// True when the next body chunk begins a new line; only then is a leading '.' treated as
	/// stuffing.
	/// </summary>
	private bool lineStart;
	private bool getMessageSize;
	private bool allowTerminationOctet;
	private IPop3Events events;
	private string apopTimestamp="";
	private int messageNumber=1;
	private string command="";
	private string user="";
	private string password="";
	private string authorizationIdentity="";
	private bool autoDecodeHeaders=true;
	private string lastHeaderName="";
	private DirEntryList headers=new DirEntryList();
	/// <summary>
	/// -1 keeps every header; otherwise headers past this count are dropped, along with their
	/// continuation lines.
	/// </summary>
	private int maxHeaders=-1;
	private DirEntryList recipients=new DirEntryList();
	/// <summary>
	/// Index in headers of the last kept header, or -1 when the last named header was dropped or
	/// none has been seen yet.
	/// </summary>
	private int lastHeaderIndex=-1;
	/// <summary>
	/// Undecoded value of the previous header line, used to join encoded words that are split
	/// across lines.
	/// </summary>
	private string lastEncodedValue="";
	private string subject="";
	private string fromAddress="";
	private string date="";
	private string cc="";
	private string replyTo="";
	private string to="";
	private string charset="";
	private bool populateMessageText=true;

	/// <summary>
	/// Takes the owner as listener when it implements IPop3Events. A CryptoException from nq(110)
	/// is ignored, and cgo is still set to 110.
	/// </summary>
	public Pop3Client(object owner,object context) : base(owner,context)
	{
		if(owner is IPop3Events)
			this.events=(IPop3Events)owner;
		na(ConfigBase.b);
		try
		{
			nq(110);
		}
		catch(CryptoException)
		{
		}
		cgo=110;
	}

	public override void AttachListener(object listener)
	{
		if(listener is IPop3Events)
			this.events=(IPop3Events)listener;
		base.AttachListener(listener);
	}

	public override void HandleOption(int option)
	{
		if(option==6)
			base.T=true;
		base.HandleOption(option);
	}

	/// <summary>
	/// Each known setting returns its value as a string when P() is true; otherwise it stores the
	/// new value and returns an empty string. charset and encoding are kept here for ResetSession
	/// and are also passed to the base, whose result is returned.
	/// </summary>
	protected internal override string GetSetProperty(SettingReader setting)
	{
		if(setting.a("MaxHeaders"))
		{
			if(setting.P())
				return this.maxHeaders.ToString();
			this.maxHeaders=setting.E();
		}
		else if(setting.a("IncludeHeaders"))
		{
			if(setting.P())
				return this.includeHeaders.ToString();
			this.includeHeaders=setting.l();
		}
		else if(setting.a("GetMessageSize"))
		{
			if(setting.P())
				return this.getMessageSize.ToString();
			this.getMessageSize=setting.l();
		}
		else if(setting.a("AuthorizationIdentity"))
		{
			if(setting.P())
				return this.authorizationIdentity ?? "";
			this.authorizationIdentity=setting.x();
		}
		else if(setting.a("AutoDecodeHeaders"))
		{
			if(setting.P())
				return GetAutoDecodeHeaders().ToString();
			SetAutoDecodeHeaders(setting.l());
		}
		else if(setting.a("PopulateMessageText"))
		{
			if(setting.P())
				return this.populateMessageText.ToString();
			this.populateMessageText=setting.l();
		}
		else if(setting.a("charset") || setting.a("encoding"))
		{
			if(!setting.P())
				this.charset=setting.H();
			return base.GetSetProperty(setting);
		}
		else if(setting.a("AllowTerminationOctetInBody"))
		{
			if(setting.P())
				return this.allowTerminationOctet.ToString();
			this.allowTerminationOctet=setting.l();
		}
		else
		{
			return base.GetSetProperty(setting);
		}
		return "";
	}

	public override void Login()
	{
		PerformAction(1);
	}

	public override void Logout()
	{
		PerformAction(2);
	}

	public override void Reset()
	{
		// RSET goes out first, so charset is only cleared when that action does not throw.
		PerformAction(5);
		this.charset="";
	}

	public override void Cancel()
	{
		lock(this.gwt)
		{
			base.Cancel();
			// Setting readState to 0 is the condition the loop in WaitForResponse waits for.
			this.readState=0;
		}
	}

	private void SendCommand(string line, bool masked=false)
	{
		// A null line, which ReadGreeting uses, is not logged as outgoing; w is still logged and
		// checked for '+'.
		if(line!=null)
		{
			lock(this.gwt)
				OnLog(0,masked?"********":MaskForLog(line));
		}
		this.k(line,"\r\n");
		lock(this.gwt)
			OnLog(1,this.w);
		if(this.w.StartsWith("+",System.StringComparison.Ordinal)==false){
		throw new CryptoException(171,"POP protocol error. "+this.w+".");}
	}

	private static string MaskForLog(string line)
	{
		// For 'AUTH PLAIN abc' the space search from index 5 finds index 10, so 'AUTH PLAIN ' is
		// kept and the rest becomes '********'; 'AUTH XOAUTH2 ' is kept the same way.
		if(line.StartsWith("PASS ",StringComparison.Ordinal))
			return "PASS ********";
		if(line.StartsWith("AUTH PLAIN ",StringComparison.Ordinal) || line.StartsWith("AUTH XOAUTH2 ",StringComparison.Ordinal))
			return line.Substring(0,line.IndexOf(' ',5)+1)+"********";
		return line;
	}

private void ApplyHeaderFields()
{
	// For repeated header names the last one wins, since each match overwrites the field.
	for(int i=0;i<this.headers.Count;i++)
	{
		MailHeader header=((MailHeader)this.headers[i]);
		if(header.l("subject")){this.subject=header.M();}
		else if(header.l("from")){this.fromAddress=header.M();}
		else if(header.l("date")){this.date=header.M();	}
		else if(header.l("cc")){this.cc=header.M();}
		else if(header.l("reply-to")){this.replyTo=header.M();}
		else if(header.l("to")){this.to=header.M();}
	}
}

private void ClearHeaders()
{
	this.lastHeaderName=this.subject=this.fromAddress=this.date=this.cc=this.replyTo=this.to="";
	this.headers.Clear();
	// Unlike the null set by ResetMessage, this fresh buffer is what makes OnDataReceived collect
	// message text during a retrieve.
	this.messageBuffer=new MemoryBuffer();
}

/// <summary>
/// Holds gwt while calling vO until readState is 0, between RX(true) and RX(false). The readState
/// set before the call decides which OnDataReceived branch consumes the reply.
/// </summary>
private void WaitForResponse()
{
	lock(this.gwt)
	{
		RX(true);
		while(this.readState!=0)
			this.vO();
	}
	RX(false);
}

private void QueryStatus()
{
	//STAT
	SendCommand("STAT");
	// The space search starts at index 5, past the space after '+OK', so for '+OK 2 320' it finds
	// the space at index 5 between count and size. A reply without two numbers ends in an
	// exception.
	int space=this.w.IndexOf(' ',5);
	string value=StringUtil.c(this.w,4,space);
	this.messageCount=int.Parse(value);
	value=StringUtil.hi(this.w,space+1);
	this.mailboxSize=long.Parse(value);
}

internal override void ResetSession()
{
	// Runs at the start of every action, so a charset set through GetSetProperty reaches j before
	// the next command.
	base.ResetSession();
	this.j.l();
	this.j.P(this.charset);
}


public void PerformAction(int action)
{
	RunAction(action);
}

private void RunAction(int action)
{
	// Action 0 only calls vI, skipping both the busy check and the cleanup below.
	if(action==0)
	{
		vI();
		return;
	}
	lock(this.gwt)
	{	
		if(this.busyAction!=0)
			throw new CryptoException(174,"Busy performing current action.");
		this.ResetSession();		
		this.busyAction=action;
	}
	try
	{
		switch(action)
		{
			case 1: //Connect and login - PASS, APOP, AUTH LOGIN, AUTH PLAIN, AUTH CRAM-MD5, AUTH NTLM, AUTH GSSAPI, AUTH DIGEST-MD5
			if(!this.sQ())
				Connect();
			
			// cgm selects the login: 0 USER/PASS, 1 CRAM-MD5, 2 NTLM, 3 APOP, 4 PLAIN, 5
			// DIGEST-MD5, 6 GSSAPI, 7 XOAUTH2. Any other value sends no login commands but still
			// runs STAT.
			switch(this.cgm)
			{
				case 0:
					SendCommand("USER "+this.user);
					SendCommand("PASS "+this.password);
					break;

				case 1:
				{
					SendCommand("AUTH CRAM-MD5");
					// The challenge is the text after the first space of the '+' reply.
					string challenge=StringUtil.hi(this.w,this.w.IndexOf(" ",StringComparison.Ordinal)+1);
					byte[] response=W(StringUtil.aC(challenge),this.user,this.password);
					SendCommand(StringUtil.bY(response));
					break;
				}

				case 2:
				{
					SendCommand("AUTH NTLM");
					SendCommand(k("NTLM",this.user,this.password,this.se(),""));
					// The second message is built from the server's reply text after its first
					// space.
					SendCommand(k("NTLM",this.user,this.password,this.se(),StringUtil.hi(this.w,this.w.IndexOf(" ",StringComparison.Ordinal)+1)));
					break;
				}

				case 3:
					// Needs the timestamp kept by ReadGreeting; GetApopDigest throws error 10000
					// when the greeting had none.
					SendCommand("APOP "+user+" "+GetApopDigest());
					break;

				case 4: 
				{
					PlainSasl auth=new PlainSasl();
					auth.H(1);
					SendCommand("AUTH PLAIN "+auth.bm(user,password,authorizationIdentity));
					break;
				}

				case 5:
				{
					DigestMd5Session auth=new DigestMd5Session();
					auth.H(1);
					auth.SetDigestUri("pop/"+this.GetLocalName());
					SendCommand("AUTH DIGEST-MD5");
					auth.ProcessChallenge(StringUtil.hi(this.w,this.w.IndexOf(" ",StringComparison.Ordinal)+1));
					string msg = auth.BuildResponse(user, password, authorizationIdentity);
					// Any CRLF in the response is removed so it goes out as a single command line.
					SendCommand(msg.Replace("\r\n", ""));
					break;
				}
				
				case 6: 
				{
					string spn=this.sX();
					// With no name from sX, the service name defaults to 'POP3/' followed by se().
					if(spn==null || spn.Length==0)
						spn="POP3/"+this.se();
					SendCommand("AUTH GSSAPI");
					SendCommand(k("Kerberos",user,password,spn,""));
					SendCommand(o(StringUtil.hi(w,w.IndexOf(" ",StringComparison.Ordinal)+1),user));
					break;				
				}
				case 7: 
				{
					XOAuth2Sasl auth = new XOAuth2Sasl();
					auth.H(1);
					string authCommand = "AUTH XOAUTH2";
					string ir = auth.bm(user, password, authorizationIdentity);

					// 'AUTH XOAUTH2' is 12 characters long. An initial response over 241
					// characters (12 + 242 + 2 = 256) is therefore sent alone after the server's
					// '+ ' prompt, and masked in the log.
					if (((authCommand.Length + ir.Length) + 2) > 255) //Line cannot be more than 255 characters
					{
						SendCommand(authCommand);
						if (w.StartsWith("+ ", StringComparison.Ordinal))
						{
							SendCommand(ir, true);
						}
					}
					else
					{
						SendCommand(authCommand + " " + ir);
					}

					// A '+ ' reply at this point carries an error. SendCommand is called with CRLF
					// to end the exchange before error 171 is thrown; if that reply lacks '+',
					// SendCommand's own 171 is thrown first.
					if (w.StartsWith("+ ", StringComparison.Ordinal))
					{
						string s = StringUtil.bW(StringUtil.V(StringUtil.hi(this.w, 2).Trim()));
						SendCommand("\r\n");
						throw new CryptoException(171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + s + ".");
					}
					break;
				}
			}
			// After any login, STAT fills messageCount and mailboxSize; a failure here fails the
			// whole login action.
			QueryStatus();
			break;
			
			case 2: //Disconnect - QUIT
			// QUIT is only tried when sQ() is true, and Km(false) runs even if QUIT throws.
			if(sQ())
			{
				try
				{
					lock(this.gwt)
						OnLog(2,"Forcing disconnection from POP server.");
					SendCommand("QUIT");
				}
				finally
				{
					Km(false);
				}
			}
			break;
			
			case 3: //Retrieve
				string cmd;
				this.recipients.Clear();
				
				lock(this.gwt)
				{
					ClearHeaders();
					switch(topLineCount)
					{
						case -1:
							cmd="TOP "+messageNumber+" 0";
						break;
						case 0:
							cmd="RETR "+messageNumber;
						break;
						default:
							cmd="TOP "+messageNumber+" "+topLineCount;					
						break;
					}
				}
				SendCommand(cmd);
				// Set only after SendCommand accepted the reply, so a rejected command never
				// leaves the parser in header mode.
				this.readState=1;
				this.bodyBytes=0;				
				// With includeHeaders, E(0L) and state change 1 happen before any header arrives;
				// otherwise EndOfHeaders does them once the headers end. Failures from E go to Ky
				// and GX instead of being thrown.
				if(this.includeHeaders)
				{
					if(base.C.Length!=0)
					{
						try
						{			
							E(0L);
						}
						catch(CryptoException ex)
						{
							Ky(ex);
							GX(ex);
						}
					}
				OnStateChanged(1);
				}
				// Returns once the body's terminating '.' sets readState to 0; header values are
				// then copied into the summary fields.
				WaitForResponse();
				ApplyHeaderFields();
			break;
			
			case 5: //Reset
				SendCommand("RSET");
			break;
			
			case 7: //List		
				SendCommand("LIST");
				// Each LIST line goes to OnStatusCode; the wait ends when a line fails to parse,
				// as the closing '.' does.
				this.readState=3;
				WaitForResponse();		
			break;
			
			case 8: //Unique ID
				SendCommand("UIDL");
				// Each UIDL line goes to OnStatusText, and it ends the same way as LIST.
				this.readState=4;
				WaitForResponse();
			break;
			
			case 9: //No Operation	
				// Uses STAT, which also refreshes messageCount and mailboxSize.
				QueryStatus();				
			break;
				
			case 4: //Delete
				SendCommand("DELE "+messageNumber);
				// STAT follows DELE so the counts reflect the deletion.
				QueryStatus();
			break;
			
			case 6: //User defined
				// An empty command sends nothing.
				if(this.command.Length>0)
					SendCommand(this.command);
			break;
			
			case 10: //List 			
				// Single-message LIST and UIDL read no multi-line reply; the answer is left in w.
				SendCommand("LIST "+messageNumber);	
			break;
			
			case 11: //Unique ID			
				SendCommand("UIDL "+messageNumber);
			break;
		}
	}
	finally
	{
		// Runs under gwt even when the action threw. The inner finally makes sure busyAction
		// returns to 0, so later actions are not refused as busy.
		lock(this.gwt)
		{
			try
			{
				if(this.gwp!=null)
				{
					if(this.gwp.H()==201)
					{
						try
						{
							this.W(false,true);
						}
						catch(CryptoException)
						{}
					}
					this.P();
				}
			}
			finally
			{
				busyAction=0;//no longer busy			
				vX();
			}
		}
	}
}

internal override void MarkClosed()
{
	ciy=3;
}

#region Connect/Login

private void Connect()
{
	//connect
	messageCount=0;
	mailboxSize=0;
	// Cleared so APOP cannot reuse a timestamp from an earlier greeting.
	apopTimestamp=null;
	OnLog(2,"Connecting to mail server.");
	sv();
	ResetMessage(1);
	bool tls=false;
	int tlsMode=xo();
	// When xo() is 0 and CD() returns 110, mode 2 is used: the greeting is read, STLS is sent,
	// then xL runs. Modes 0 and 1 call xL first and read the greeting afterwards.
	if(tlsMode==0 && CD()==110)
		tlsMode=2;
	switch(tlsMode)
	{
		case 0:
			xL();
		break;
		
		case 2:
			ReadGreeting();
			tls=true;
			//STLS		
			SendCommand("STLS");
			xL();
		break;
		
		case 1:
			xL();
		break;
	}
	if(tls==false)
		ReadGreeting();
}

private void ReadGreeting()
{
	SendCommand(null);
	// Without a '<' in the greeting, apopTimestamp stays null, and APOP login then throws.
	int start=w.IndexOf("<",System.StringComparison.Ordinal);
	if(start>-1) //find the stamp
		apopTimestamp=StringUtil.hi(w,start);							
}


//APOP
private string GetApopDigest()
{
	if(this.apopTimestamp==null)
		throw new CryptoException(10000, "APOP timestamp not found.");	
	// The digest input is the timestamp followed by the password.
	return StringUtil.l(8,StringUtil.l(6,this.apopTimestamp+this.password));
}
#endregion


#region Connection properties


public void SetAutoDecodeHeaders(bool value)
{
	autoDecodeHeaders=value;	
}

public bool GetAutoDecodeHeaders()
{
	return autoDecodeHeaders;	
}

public string GetLocalName()
{	
	return se();
}



public void SetServerHost(string value){TO(value);}

public void SetUserName(string value)
{
	user=value==null?"":value;
}

public void SetPassword(string value)
{
	password=value==null?"":value;	
}


public void ResetMessage(int number)
{
	lock(this.gwt)
	{	
		// Numbers below 1 become 1, so ResetMessage(0) selects message 1. Nulling messageBuffer
		// stops text collection until a retrieve creates a new buffer.
		this.messageNumber=number<1?1:number;	
		this.headers.Clear();
		this.messageBuffer=null;
		this.currentPart=0;
		this.currentPartName=null;
	}
}

public void SetTopLineCount(int count)
{
	// Negative counts become 0, which means RETR of the whole message, so this setter never
	// selects the -1 case.
	topLineCount=count>0?count:0;
}

public void SetIncludeHeaders(bool value)
{
	includeHeaders=value;
}

#endregion

#region Event Generation code	

public override void OnLineReceived(string host,int port,string text,string ssl)
{
	if(this.events!=null)this.events.yU(host,port,text);
}

public override void OnConnected(int code,string description)
{//connection established
	// A nonzero code is reported through GX as error 172 rather than thrown.
	if(code==0)
	{
		this.OnLog(2,"Connected.");
		return;
	}
	GX(new CryptoException(172,"Error communicating with server."));
}

public override void OnDisconnected(int code,string description)
{//connection closed
	if(code==0)
	{
		this.OnLog(2,"Disconnected.");
		return;
	}
	GX(new CryptoException(172,"Error communicating with server."));
}

private void EndOfHeaders()	
{//end of headers
	// When headers are not part of the output, E(0L) is deferred until here, matching the step
	// RunAction does up front when they are. Setting lineStart means a leading '.' on the first
	// body line is unstuffed.
	if(this.includeHeaders==false)	
	{
		if(base.C.Length!=0)
		{
			try
			{	
				E(0L);
			}
			catch(CryptoException ex)
			{
				Ky(ex);
				GX(ex);
			}
		}
	}
	lineStart=true;readState=2;OnStateChanged(1);	
	lastHeaderIndex=-1;
	lastEncodedValue="";	
}

public override void OnDataReceived(byte[] line,bool complete)
{
	// A lone '.' in header state means the reply ended without a blank line. EndOfHeaders switches
	// to state 2, and the body branch below then sees '.' at line start and ends the message in
	// this same call.
	if((readState==1) & (complete) && (line.Length==1) && (line[0]=='.'))//end of message
		EndOfHeaders();
	switch(readState)
	{
		case 0:
			base.OnDataReceived(line,complete);
		break;
	
		case 1://headers line			
			if(this.includeHeaders)
			{
				try
				{
					r(line,complete?ConfigBase.b:ConfigBase.Q);
				}
				catch(CryptoException ex)
				{
					Ky(ex);
					GX(ex);
				}
				
				if(this.messageBuffer!=null && this.populateMessageText)
					this.messageBuffer.a(line).Y(complete?ConfigBase.b:ConfigBase.Q);
				
			}
			if(complete)
			{
				if(line.Length==0)
				{
					// The value h[1].h is reduced by the line and CQ() lengths only when it is
					// large enough, so it never goes negative.
					if(this.h[1].h>=this.CQ().Length)
						this.h[1].h-=this.CQ().Length;
					EndOfHeaders();
					break;
				}
				else
				{
					if(this.h[1].h>=line.Length+this.CQ().Length)
						this.h[1].h-=(line.Length+this.CQ().Length);
					string s=StringUtil.bW(line);
					string HeaderName=HeaderFormatter.q(s);
					string DecodedHeaderValue=HeaderFormatter.P(s);
					// headerValue keeps the undecoded form so ParseHeader can see encoded-word
					// boundaries.
					string headerValue=DecodedHeaderValue;
					if(this.autoDecodeHeaders)
						DecodedHeaderValue=this.j.E(DecodedHeaderValue);
						
					ParseHeader(HeaderName,DecodedHeaderValue,headerValue);
					//see if recipient
					if(HeaderName.Length>0)
					{						
						if(StringUtil.hm(HeaderName,"TO")){
						HeaderStore.F(this.recipients,DecodedHeaderValue,0);}
						else if(StringUtil.hm(HeaderName,"CC")){
						HeaderStore.F(this.recipients,DecodedHeaderValue,1);
						}
					}
					//probable continuation
					else if((DecodedHeaderValue.Length>0 && this.lastHeaderIndex>-1))
					{
						//I have to see if the parent is a correct type
						try
						{
							// This runs after ParseHeader has joined the continuation, so the
							// parent's whole value, not just this line, is passed to HeaderStore.F
							// again.
							MailHeader parent=(MailHeader)this.headers[this.lastHeaderIndex];
							if(StringUtil.hm("TO",parent.t()))
							{HeaderStore.F(this.recipients,parent.M(),0);}
							else if(StringUtil.hm("CC",parent.t()))
							{
								HeaderStore.F(this.recipients,parent.M(),1);
							}
						}
						catch(CryptoException HeaderExp)
						{
							Ky(HeaderExp);
							GX(HeaderExp);						
						}
					}
					if(HeaderName.Length>0)
						this.lastHeaderName=HeaderName;
					// lastHeaderName only changes on named lines, so continuation lines of a
					// Content-Type header also reach j.F.
					if(StringUtil.hm(this.lastHeaderName,"Content-Type"))
					{
						this.j.F(DecodedHeaderValue);		
						if(this.messageBuffer!=null)
							this.messageBuffer.P(this.j.W());
					}
				}
			}
							
		break;
	
		case 2://body
		int length=line.Length;
		//intercept the 2 extra chars
		if(this.lineStart && length>0 && line[0]=='.')
		{
			// At line start the leading '.' is dropped, so '..abc' becomes '.abc'. A lone '.' ends
			// the message unless allowTerminationOctet is set and cgw.Gd() is true.
			length--;	
			if(length==0)
			{
				if(!this.allowTerminationOctet || !this.cgw.Gd())
				{
					i();
					//transaction completed			
					NotifyComplete(1);
					readState=0;
					ArrayHelper.S(this.gwt);
					return;
				}
			}
			// With allowTerminationOctet set, a lone '.' kept as data is passed on unchanged,
			// while length stays 0 for bodyBytes.
			if(this.allowTerminationOctet==false || length>0)
			{
				byte[] original=line;
				line=new byte[length];
				BufferCopier.H(original,1,line,0,length);			
			}
		}
		// A partial chunk clears lineStart, so a '.' at the start of its continuation is kept as
		// data.
		this.lineStart=complete;		
		// For a complete '..abc' line, bodyBytes grows by 4, plus 2 for the line ending.
		this.bodyBytes+=length;
		if(complete)
			this.bodyBytes+=2;
			
		try
		{						
			r(line,complete?ConfigBase.b:ConfigBase.Q);
		}
		catch(CryptoException ex)
		{
			Ky(ex);
			GX(ex);
		}
		if(this.messageBuffer!=null && this.populateMessageText)
			this.messageBuffer.a(line).Y(complete?ConfigBase.b:ConfigBase.Q);
				
		// When j.W() is non-empty, the line passes through j.o and StringUtil.aC before it is
		// reported.
		if(j.W().Length>0)
			line=StringUtil.aC(j.o(line));
			
		NotifyData(1,this.bodyBytes,line,complete);
		break;
		
		case 3://list		
			// '3 1200' reports message 3 with size 1200. Any exception, such as from the closing
			// '.', resets readState and so ends the wait.
			string stat=j.o(line);
			int e2=stat.IndexOf(' ');
			try
			{
				int number=int.Parse(StringUtil.c(stat,0,e2));
				int size=int.Parse(StringUtil.hi(stat,e2+1));
				OnStatusCode(number,size);
			}
			catch(System.Exception)
			{
				readState=0;
			}			
		break;
		
		case 4://uniqueid
			// '3 abc' reports message 3 with unique id 'abc'; a parse failure ends the wait the
			// same way.
			string Id=j.o(line);
			int e3=Id.IndexOf(' ');
			try
			{
				int number=int.Parse(StringUtil.c(Id,0,e3));
				string idstr=StringUtil.hi(Id,e3+1);
				OnStatusText(number,idstr);
			}
			catch(System.Exception)
			{
				readState=0;
			}
		break;			
	}
}

public override void OnStateChanged(int state)
{
	if(events!=null)
	{
		events.ss(state);
	}
}

public void NotifyData(int part,long position,byte[] data,bool complete)
{
	if(events!=null)
	{
		events.nv(part,position,this.h[part].a(position),data,complete);
	}	
}

public override void OnPartData(int part,long position,byte[] data)
{
	if(events!=null)
	{
		events.nv(part,position,this.h[part].a(position),data,false);
	}
}

public override void NotifyComplete(int part)
{
	if(events!=null)
	{
		events.sf(part);
	}
}

public override void OnProgress(int part,string HeaderName)
{
	if(events!=null)	
		events.JA(part,HeaderName);	
}

/// <summary>
/// LIST and UIDL share events.yT: sizes come with empty text, and ids come with size 0.
/// </summary>
public virtual void OnStatusCode(int i,int j)
{
	if(events!=null)	
		this.events.yT(i,"",j);	
}

public virtual void OnStatusText(int i,string j)
{
	if(events!=null)	
		this.events.yT(i,j,0);	
}

public override void OnLog(int i,string j)
{
	if(this.events!=null)
		events.Jv(i,j);
}

public virtual void ParseHeader(string HeaderName,string DecodedHeaderValue,string EncodedHeaderValue)
{	
	if(HeaderName.Length==0)
	{
		// Continuations are accepted only when the header they follow was kept.
		if(this.lastHeaderIndex>-1 && (maxHeaders==-1 || this.headers.Count<=maxHeaders))
		{
			// The continuation test uses <=, so the last kept header still takes continuations
			// when the count equals maxHeaders. With maxHeaders 2, a third header is dropped and
			// lastHeaderIndex becomes -1, so its continuations are skipped.
			MailHeader last=(MailHeader)ListHelper.D(headers);//last added
			EncodedHeaderValue=EncodedHeaderValue.Trim();
			// If the previous line ended an encoded word with '?=' and this one starts with '=?',
			// the decoded text is joined to last.M() directly and stored with V; other
			// continuations go to last.Y.
			if(autoDecodeHeaders && this.lastEncodedValue.EndsWith("?=",StringComparison.Ordinal) && EncodedHeaderValue.StartsWith("=?",StringComparison.Ordinal))				
				last.V(last.M()+DecodedHeaderValue);//continuation without space
			else
				last.Y(DecodedHeaderValue);	//good as is
		}
	}
	else if(maxHeaders==-1 || headers.Count<maxHeaders)
	{
		this.headers.Add(new MailHeader(HeaderName,DecodedHeaderValue));
		this.lastHeaderIndex=this.headers.Count-1;		
	}
	else
		this.lastHeaderIndex=-1;
	// Updated and reported to JR for every line, whether it was kept or dropped.
	this.lastEncodedValue=EncodedHeaderValue;	
	if(this.events!=null)
		this.events.JR(HeaderName,DecodedHeaderValue);	
}

#endregion

protected internal static byte[] ContinuationPrefix=StringUtil.ab("+");
protected internal static byte[] StartTlsCommand=StringUtil.ab("STLS\r\n");

}
}
