/*
 * Runs an SSH server that accepts the ssh-userauth service, session channels and the sftp
 * subsystem, and refuses other kinds. It creates one SftpSession per connection and copies the
 * server's settings into it. Events go to an optional SftpEventSink, taken from the constructor's
 * owner or set later through SetEventSink. With no sink, the methods that only forward to it do
 * nothing, leaving their result arrays as the caller set them. ConfigureParameter exposes named
 * settings, some server-wide and some per connection; the per-connection ones act only while that
 * connection exists. ResetState restores the same defaults the constructor applies.
 */
using System;
using System.Data.Common;
using System.Net.Sockets;

namespace DataAccess
{
    internal sealed class
    SftpSubsystemServer : SshServer {
	/// <summary>
	/// Server-wide flag exposed as UnixStyleDateFormat through ConfigureParameter and returned by
	/// GetCompressionAlgorithmsText.
	/// </summary>
	private bool
	unixStyleDateFormat		= false;

	private SftpEventSink
	eventSink;

	/// <summary>
	/// Highest protocol version handed to new sessions; SetProtocolVersion keeps it between 1 and
	/// 6.
	/// </summary>
	private int
	protocolVersion = 3;

	/// <summary>
	/// Directory each new session starts in. When it is empty, SetActive skips its existence check.
	/// It is written through SetEncryptionAlgorithms and read through GetBindExclusively.
	/// </summary>
	private string
	rootDirectory = "";

	private string
	serverLineEnding = "\r\n";

	/// <summary>
	/// Takes the owner as the event sink only when it is an SftpEventSink. Any other owner leaves
	/// the sink null until SetEventSink supplies one.
	/// </summary>
	public
	SftpSubsystemServer(object owner, object context) : base(owner, context)
	{
		if (owner is SftpEventSink)
		{
			this.eventSink = (SftpEventSink)owner;
		}
		ApplyDefaults();
	}

	private void
	ApplyDefaults()
	{
		this.protocolVersion = 3;
		this.rootDirectory = "";
		this.serverLineEnding = "\r\n";
		vy(262144);
		vt(262144);
	}

	/// <summary>
	/// Returns at once when the requested state equals the current listening state, so a repeated
	/// call never reruns the check. On activation, a non-empty rootDirectory that is not an
	/// existing directory throws error 2001 before the base server starts.
	/// </summary>
	public override void
	SetActive(
	bool		active)
	{
		if (active == ((TcpListenerBase)this).IsListening())
		{
			return;
		}
		if (active == true && this.rootDirectory != null && this.rootDirectory.Length > 0 && FileHelpers.IsExistingDirectory(this.rootDirectory)
		== false)
		{
			throw new EdiException(2001, "The path specified by RootDirectory is not valid: (" + this.rootDirectory + ").");
		}
		base.SetActive(active);
	}

	public override void
	SetEventSink(
	object		sink)
	{
		// A sink of any other type is ignored, and the previous sink is kept.
		if (sink is SftpEventSink)
		{
			this.eventSink = (SftpEventSink)sink;
		}
	}

	public SftpSession
	FindConnection(
	string		connectionId)
	{
		return (SftpSession)GetConnection(connectionId);
	}

	public int
	GetProtocolVersion()
	{
		return (this.protocolVersion);
	}

	/// <summary>
	/// Clamps the value into 1..6: 0 or -3 becomes 1, 9 becomes 6, and 4 stays 4. Sessions already
	/// created keep the version they were given.
	/// </summary>
	public void
	SetProtocolVersion(
	int		version)
	{
		if (version <= 0)
		{
			version = 1;
		}
		else if (version > 6)
		{
			version = 6;
		}
		this.protocolVersion = version;
	}

	public string
	GetServerLineEnding()
	{
		return (this.serverLineEnding);
	}

	public void
	SetServerLineEnding(
	string		value)
	{
		this.serverLineEnding = value;
	}

	public string
	GetBindExclusively()
	{
		return (this.rootDirectory);
	}

	/// <summary>
	/// Stores the value into rootDirectory, turning null into empty so that the Length check in
	/// SetActive always has a string.
	/// </summary>
	public void
	SetEncryptionAlgorithms(
	string		value)
	{
		if (value == null)
		{
			value = "";
		}
		this.rootDirectory = value;
	}

	public bool
	GetCompressionAlgorithmsText()
	{
		return unixStyleDateFormat;
	}

	/// <summary>
	/// Restores the base state first and then this class's defaults, so protocol version, root
	/// directory and line ending go back to 3, empty and CRLF.
	/// </summary>
	public override void
	ResetState()
	{
		base.ResetState();
		ApplyDefaults();
	}

	/// <summary>
	/// Matches the request name with request.a. In each branch, when request.S() is true the
	/// current value is returned; otherwise the request's value is applied and an empty string is
	/// returned. Per-connection names look up the session by the id from request.Y() and do
	/// nothing, returning empty, when no such session exists. Unmatched names go to the base class.
	/// </summary>
	protected internal override String
	ConfigureParameter(
	SettingRequest		request)
	{
		if (request.a("ProtocolVersion"))
		{
			if (request.S() == true)
			{
				return (string.Concat(protocolVersion));
			}
			else
			{
				SetProtocolVersion(request.J());
			}
		}
		else if (request.a("ServerEOL"))
		{
			if (request.S() == true)
			{
				return (serverLineEnding == null ? "" : serverLineEnding);
			}
			else
			{
				this.SetServerLineEnding(request.T());
			}
		}
		else if (request.a("LongName"))
		{
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (session.GetPendingDisplayName());
				}
				session.SetPendingDisplayName(request.T());
			}
		}
		else if (request.a("DirListBufferSize"))
		{
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (string.Concat(session.GetBatchSize()));
				}
				session.SetBatchSize(request.J());
			}
		}
		else if (request.a("SFTPErrorMessage") || request.a("StatusDescription"))
		{
			// Both names read and write the same per-session error message.
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (session.GetErrorMessage());
				}
				session.SetErrorMessage(request.T());
			}
		}
		else if (request.a("RestrictUserToHomeDir"))
		{
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (String.Concat(session.IsRooted()));
				}
				session.SetRooted(request.b());
			}
		}
		else if (request.a("RootDirectory") || request.a("UserRootDirectory"))
		{
			// These names get and set the session's current directory, not the server-wide
			// rootDirectory that new sessions start from.
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (session.GetCurrentDirectory());
				}
				session.SetCurrentDirectory(request.T());
			}
		}
		else if (request.a("ResolveOwnerAndGroup"))
		{
			// This name reads and writes the session's follow-links setting.
			string		connectionId = request.Y();
			SftpSession		session = FindConnection(connectionId);
			if (session != null)
			{
				if (request.S() == true)
				{
					return (String.Concat(session.GetFollowLinks()));
				}
				session.SetFollowLinks(request.b());
			}
		}
		else if (request.a("UnixStyleDateFormat"))
		{
			if (request.S() == true)
			{
				return (string.Concat(unixStyleDateFormat));
			}
			else
			{
				this.unixStyleDateFormat = request.b();
			}
		}
		else
		{
			return (base.ConfigureParameter(request));
		}
		return "";
	}

	/// <summary>
	/// Builds the session and copies the server settings into it in sequence. When
	/// GetPublicKeyAlgorithms returns an empty array, error 1005 is thrown midway and no session is
	/// returned. Each session starts in rootDirectory with protocolVersion as its highest version,
	/// so later changes to either affect only later connections.
	/// </summary>
	protected internal override
		ChannelBase
	CreateConnection(
	Socket		socket,
	string		connectionId)
	{
		SftpSession		session = new SftpSession(this, socket, connectionId);
		session.iE(GetServerCertificate());
		session.iN(GetAltCertificates());
		session.iU(base.GetCompressionAlgorithms());
		session.iq(GetPortRange());
		session.ic(GetKeyExchangeAlgorithms());
		session.iV(IsListening());
		String[]		algorithms = GetPublicKeyAlgorithms();
		if (algorithms.Length == 0)
		{
			throw new EdiException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
		}
		session.iH(algorithms);
		session.ii(GetPubKeyAuthSigAlgorithmsText());
		session.im(IsSendExtInfoCReply());
		session.iW(GetRemoteSshVersion());
		session.SetMaxVersion(this.protocolVersion);
		session.SetCurrentDirectory(this.rootDirectory);
		session.Qj("LogDebug=" + iV());
		session.rW(uL());
		session.E(GetAuthenticationMethods());
		session.iG(iG());
		session.q(GetMaxAuthAttempts());
		session.i(GetKeepAliveInterval());
		session.U(GetKeepAliveCountMax());
		session.Y(GetMaxPacketSize());
		session.x(IsFireAuthRequestAfterSig());
		return ((ChannelBase)session);
	}

	protected internal override void
	OnAccepting(
	string		address,
	int		port,
	bool[]		accept)
	{
		if (this.eventSink != null)
		{
			eventSink.QK(address, port, accept);
		}
	}

	protected internal override void
	OnLog(
	string		connectionId,
	int		level,
	string		message)
	{
		if (eventSink != null)
		{
			eventSink.QH(connectionId, level, message);
		}
	}

	/// <summary>
	/// Lets the base class handle the close first, then closes the channel with the same id on this
	/// server.
	/// </summary>
	public override void
	NotifyChannelClose(
	string		connectionId,
	string		channelId)
	{
		base.NotifyChannelClose(connectionId, channelId);
		this.CloseChannel(channelId);
	}

	/// <summary>
	/// The sink fills accept[0] and homeDirectory[0] through ForwardKeyboardInteractive. Only when
	/// accept[0] is true afterwards does the session get that home directory, plus a remote root
	/// set from the user name. With no sink, accept[0] keeps the caller's value and the home
	/// directory stays empty.
	/// </summary>
	public override void
		NotifyAuthRequest(
	string		connectionId,
	string		user,
	string		service,
	string		authMethod,
	string		authParam,
	bool[]		accept,
	bool[]		partialSuccess,
	string[]		availableMethods,
	string		keyAlgorithm)
	{
		SftpSession		session = (SftpSession)GetConnections()[connectionId];
		string[]		homeDirectory = new string[]{""};
		ForwardKeyboardInteractive(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
		if (accept[0] == true)
		{
			session.SetHomeDirectory(homeDirectory[0]);
			session.SetRemoteRoot(user);
		}
	}

	public void
		ForwardKeyboardInteractive(
	string		connectionId,
	string		user,
	string		service,
	string		authMethod,
	string		authParam,
	bool[]		accept,
	bool[]		partialSuccess,
	string[]		availableMethods,
	string[]		homeDirectory,
	string		keyAlgorithm)
	{
		if (eventSink != null)
		{
			eventSink.c(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
		}
	}

	/// <summary>
	/// Accepts an open-channel request only when StringUtil2.Gd matches its type with "session";
	/// every other type is refused, whether or not a sink exists.
	/// </summary>
	public override void
		NotifySignatureData(
	string		connectionId,
	string		channelId,
	string		channelType,
	byte[]		data,
	bool[]		accept)
	{
		LogInfo(connectionId, "Received open channel request for " + channelType + " service.");
		if (StringUtil2.Gd(channelType, "session") == true)
		{
			accept[0] = true;
			return;
		}
		accept[0] = false;
	}

	public override void
	NotifyBinaryData(
	string		connectionId,
	string		channelId,
	byte[]		data)
	{
		base.NotifyBinaryData(connectionId, channelId, data);
	}

	/// <summary>
	/// For a subsystem request, skips the payload's leading byte, 32-bit value, string and boolean
	/// to reach the subsystem name, so these reads must stay in this order. For sftp, the first
	/// channel to ask is recorded as the session's subsystem channel, later ones leave it
	/// unchanged, and all are marked successful.
	/// </summary>
	public override void
		NotifySignedData(
	string		connectionId,
	string		channelId,
	string		requestType,
	byte[]		data,
	bool[]		success)
	{
		if (StringUtil2.Gd(requestType, "subsystem") == true)
		{
			PacketBuffer3		packet = new PacketBuffer3(data);
			packet.ReadByte();
			packet.ReadInt32();
			packet.ReadString();
			packet.ReadBool();
			String		subsystem = packet.ReadString();
			SftpSession		session = FindConnection(connectionId);
			LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");
			if (StringUtil2.Gd(subsystem, "sftp") == true)
			{
				if (session.GetSubsystemName().Length == 0)
				{
					session.SetSubsystemName(channelId);
				}
				success[0] = true;
				return;
			}
		}
		// Any request not accepted above, including a subsystem other than sftp, is logged and
		// refused.
		LogInfo(connectionId, "Received channel request for " + requestType + " .");
		success[0] = false;
	}

	public override void
	NotifyHostKeyData(
	string		connectionId,
	string		channelId,
	string		requestType,
	byte[]		data)
	{
		base.NotifyHostKeyData(connectionId, channelId, requestType, data);
	}

	public override void
		NotifyChannelFlags(
	string		connectionId,
	string		service,
	bool[]		accept)
	{
		// Only the ssh-userauth service is accepted; any other service name is refused after being
		// logged.
		LogInfo(connectionId, "Received request for service " + service + ".");
		if (StringUtil2.Gd(service, "ssh-userauth") == true)
		{
			accept[0] = true;
			return;
		}
		accept[0] = false;
	}

	/// <summary>
	/// Reports the message twice: as a status event and as an extended log entry at level 1 with
	/// type "Info".
	/// </summary>
	public void
		LogInfo(
	string		connectionId,
	string		message)
	{
		NotifyChannelStatus(connectionId, message);
		NotifyChannelExtended(connectionId, 1, message, "Info");
	}

	public override void
	NotifyChannelStatus(
	string		connectionId,
	string		message)
	{
		if (eventSink != null)
		{
			eventSink.ed(connectionId, message);
		}
	}

	public override void
	NotifyChannelExtended(
	string		connectionId,
	int		level,
	string		message,
	string		logType)
	{
		if (eventSink != null)
		{
			eventSink.BB(connectionId, level, message, logType);
		}
	}

	public override void
	NotifyChannelRemoved(
	string		connectionId,
	SshChannel		channel)
	{
		base.NotifyChannelRemoved(connectionId, channel);
		((ChannelBase)this).U(false, false);
	}

	public override void
	NotifyRequestData(
	string		connectionId,
	int		code,
	string		description,
	int[]		results,
	string[]		names,
	string[]		values,
	string[]		extra)
	{
		// Base handling runs first, and the sink then gets the same arrays, so it sees any values
		// the base wrote into them.
		base.NotifyRequestData(connectionId, code, description, results, names, values, extra);
		if (eventSink != null)
		{
			eventSink.F(connectionId, code, description, results, names, values, extra);
		}
	}

	protected internal override void
	OnDisconnected(
	string		connectionId,
	int		code,
	string		description)
	{
		// The base class handles the disconnect before the sink is told about it.
		base.OnDisconnected(connectionId, code, description);
		if (eventSink != null)
		{
			eventSink.QQ(connectionId, code, description);
		}
	}

	/// <summary>
	/// Like the other forwarders below, it passes its arguments to one sink method and relies on
	/// the sink to write its result into status. With no sink, the array keeps its initial content.
	/// </summary>
	public void
		NotifyFileOpen(
	string		connectionId,
	string		user,
	string		path,
	int		code,
	string[]		values,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.Xj(connectionId, user, path, code, values, status);
		}
	}

	public void
		NotifyDirectoryOpen(
	string		connectionId,
	string		user,
	string		path,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.Ne(connectionId, user, path, beforeExec, status);
		}
	}

	public void
		NotifyPathOperation(
	string		connectionId,
	string		user,
	string		path,
	string		newPath,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.Nc(connectionId, user, path, newPath, status);
		}
	}

	/// <summary>
	/// Wraps each attribute in a one-element array so that the sink can replace it, and serializes
	/// the rest into one string with FileHelpers.SerializeAttributes. Only when status[0] is 0
	/// afterwards are all the values copied back and the string parsed into fileAttributes. Any
	/// other status leaves the attributes as they were.
	/// </summary>
	public void
		NotifyAttributeChange(
	string		connectionId,
	string		user,
	string		path,
	int		flags,
	SftpFileAttributes		fileAttributes,
	int[]		status)
	{
		if (eventSink != null)
		{
			int[]		fileType = new int[]{fileAttributes.GetFileType()};
			long[]		size = new long[]{fileAttributes.GetSize()};
			String[]		owner = new String[]{fileAttributes.GetOwner()};
			String[]		group = new String[]{fileAttributes.GetGroup()};
			int[]		permissions = new int[]{fileAttributes.GetPermissions()};
			long[]		accessTime = new long[]{fileAttributes.GetAccessTime()};
			long[]		changeTime = new long[]{fileAttributes.GetChangeTime()};
			long[]		modifiedTime = new long[]{fileAttributes.GetModifiedTime()};
			int[]		userId = new int[]{fileAttributes.GetUserId()};
			int[]		groupId = new int[]{fileAttributes.GetGroupId()};
			String[]		extra = new String[]{FileHelpers.SerializeAttributes(fileAttributes)};
			eventSink.O(connectionId, user, path, flags, fileType, size, owner, group, permissions, accessTime, changeTime, modifiedTime, userId, groupId, extra, status);
			if (status[0] == 0)
			{
				fileAttributes.SetFileType(fileType[0]);
				fileAttributes.SetSize(size[0]);
				fileAttributes.SetOwner(owner[0]);
				fileAttributes.SetGroup(group[0]);
				fileAttributes.SetPermissions(permissions[0]);
				fileAttributes.SetAccessTime(accessTime[0]);
				fileAttributes.SetChangeTime(changeTime[0]);
				fileAttributes.SetModifiedTime(modifiedTime[0]);
				fileAttributes.SetUserId(userId[0]);
				fileAttributes.SetGroupId(groupId[0]);
				FileHelpers.ParseAttributes(fileAttributes, extra[0]);
			}
		}
	}

	/// <summary>
	/// Passes a snapshot of the attribute values, so unlike NotifyAttributeChange nothing the sink
	/// does flows back into fileAttributes; only status can change.
	/// </summary>
	public void
		NotifyAttributeQuery(
	string		connectionId,
	string		user,
	string		path,
	SftpFileAttributes		fileAttributes,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.N(connectionId, user, path, fileAttributes.GetFileType(), fileAttributes.GetSize(), fileAttributes.GetOwner(), fileAttributes.GetGroup(), fileAttributes.GetPermissions(), fileAttributes.GetAccessTime(), fileAttributes.GetChangeTime(), fileAttributes.GetModifiedTime(), fileAttributes.GetUserId(), fileAttributes.GetGroupId(), FileHelpers.SerializeAttributes(fileAttributes), beforeExec, status);
		}
	}

	public void
		NotifyEntryListing(
	string		connectionId,
	string		user,
	string		path,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.Nu(connectionId, user, path, beforeExec, status);
		}
	}

	/// <summary>
	/// Forwards the same snapshot as NotifyAttributeQuery through a different sink call; again only
	/// status comes back.
	/// </summary>
	public void
		NotifyAttributeSet(
	string		connectionId,
	string		user,
	string		path,
	SftpFileAttributes		fileAttributes,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.X(connectionId, user, path, fileAttributes.GetFileType(), fileAttributes.GetSize(), fileAttributes.GetOwner(), fileAttributes.GetGroup(), fileAttributes.GetPermissions(), fileAttributes.GetAccessTime(), fileAttributes.GetChangeTime(), fileAttributes.GetModifiedTime(), fileAttributes.GetUserId(), fileAttributes.GetGroupId(), FileHelpers.SerializeAttributes(fileAttributes), beforeExec, status);
		}
	}

	/// <summary>
	/// Passes the attribute values as a snapshot; the sink can write a handle into handle[0] and a
	/// result into status[0].
	/// </summary>
	public void
		NotifyFileCreate(
	string		connectionId,
	string		user,
	string		path,
	int		desiredAccess,
	int		flags,
	SftpFileAttributes		fileAttributes,
	string[]		handle,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.O(connectionId, user, path, desiredAccess, flags, fileAttributes.GetFileType(), fileAttributes.GetSize(), fileAttributes.GetOwner(), fileAttributes.GetGroup(), fileAttributes.GetPermissions(), fileAttributes.GetAccessTime(), fileAttributes.GetChangeTime(), fileAttributes.GetModifiedTime(), fileAttributes.GetUserId(), fileAttributes.GetGroupId(), FileHelpers.SerializeAttributes(fileAttributes), handle, beforeExec, status);
		}
	}

	public void
		NotifyFileRead(
	string		connectionId,
	string		user,
	string		handle,
	long		offset,
	int		length,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.XG(connectionId, user, handle, offset, length, status);
		}
	}

	public void
		NotifyFileWrite(
	string		connectionId,
	string		user,
	string		handle,
	long		offset,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.XI(connectionId, user, handle, offset, beforeExec, status);
		}
	}

	public void
		NotifyLinkOperation(
	string		connectionId,
	string		user,
	string		path,
	string		target,
	int		linkType,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.A(connectionId, user, path, target, linkType, beforeExec, status);
		}
	}

	public void
		NotifyPathCheck(
	string		connectionId,
	string		user,
	string		path,
	bool		beforeExec,
	int[]		status)
	{
		if (eventSink != null)
		{
			eventSink.NW(connectionId, user, path, beforeExec, status);
		}
	}
    }
}
