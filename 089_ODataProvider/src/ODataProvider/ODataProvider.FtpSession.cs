/*
 * Runs one FTP control connection on the server side, turning each received command line into a
 * reply and, for transfers and listings, driving a separate DataConnection. ProcessCommand strips
 * the line ending and splits verb from argument. It then gates the command by pending-transfer and
 * login state and dispatches to a branch that answers through SendReply or SendFormattedReply.
 * PASV, EPSV, PORT and EPRT build the data connection in SetupUDAHelper, and later RETR, STOR,
 * APPE, STOU and listing commands wait on it. A running transfer reports back through the Notify
 * and OnData methods and ends in FinishTransfer. File operations call a ServerHost hook before and
 * after the local file-system step, passing a one-element error-code array that either hook may
 * set or clear.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace ODataProvider
{
	/// <summary>
	/// The parameterless constructor exists for Clone; the four-argument one is what ties a session
	/// to a server and socket.
	/// </summary>
	internal sealed class FtpSession: SessionBase
	{
		#region private
		#region Property Fields
		/// <summary>
		/// The data connection built by the latest PASV, EPSV, PORT or EPRT; it is null until the
		/// first of these, and each new one replaces the previous object.
		/// </summary>
		private DataConnection udaHelper;
		/// <summary>
		/// The logged-in account set through SetAccount; while it is null, GetAccountHome returns
		/// "" and every local file-system step is skipped.
		/// </summary>
		private FtpAccount user;
		private ServerHost svrConfig;
		private int connectTimeout;
		/// <summary>
		/// Set by MODE Z and copied into the data connection only inside SetupUDAHelper, so MODE Z
		/// has to come before PASV or PORT to affect that transfer.
		/// </summary>
		private bool compressMode;
		/// <summary>
		/// Becomes true once AUTH is accepted; USER and PASS check it, and SetupUDAHelper uses it
		/// to pick the data connection's TLS mode.
		/// </summary>
		private bool isEncryptMode;
		/// <summary>
		/// Set only by a successful PASS; until then ProcessCommand answers 530 to every verb
		/// outside its pre-login list.
		/// </summary>
		private bool authenticated;
		private int transferLimit;
		private int controlTimeout;
		/// <summary>
		/// Holds the virtual name of the file whose transfer has been handed to the data
		/// connection; while it is non-null every command except ABOR gets 503, and FinishTransfer
		/// resets it to null.
		/// </summary>
		private String downFileName;
		/// <summary>
		/// Local file path of the running transfer, passed to the end-of-transfer hooks so they
		/// know which file was written or read.
		/// </summary>
		private String transferLocalPath;
		private bool requireSslReuse;
		/// <summary>
		/// Time of the last command or reply, read by GetLastActivity.
		/// </summary>
		private long commandTime;
		/// <summary>
		/// If this is non-null after the OnDownloadFile hook returns, PrepareDownload uses it in
		/// place of the local file, gives it to the data connection and sets the field back to
		/// null.
		/// </summary>
		private ByteSink downloadStream;
		/// <summary>
		/// Same role as downloadStream for uploads; PrepareUpload hands it to the data connection
		/// and clears it.
		/// </summary>
		private ByteSink uploadStream;
		/// <summary>
		/// A fresh list is created before each OnListDirectory hook call; entries present
		/// afterwards are formatted into the listing text, replacing what was there.
		/// </summary>
		private ObjectList2 dirEntries;
		#endregion
		#endregion

		/// <summary>
		/// Line terminator added to every reply and placed between the lines of the FEAT and HELP
		/// replies and of listings.
		/// </summary>
		public String newLine = "\r\n";

		private String loginName = "";
		/// <summary>
		/// Compression level set by "OPTS MODE Z LEVEL n" and copied into each data connection
		/// built after that.
		/// </summary>
		private int modeZLevel = 7;
		private String connectionId = "";
		private String currentDir = "/";
		/// <summary>
		/// Virtual path of the last file named by RETR, STOR, APPE, STOU, MFMT, DELE or RNFR; RNTO
		/// renames from this value, so any of those commands sent between RNFR and RNTO changes the
		/// source.
		/// </summary>
		private String lastFilePath = "";
		private String homeDirectory = "";
		private bool reuseSettings = true;
		private String currentCommand = "";
		/// <summary>
		/// 1 after TYPE A and 2 after TYPE I; the default 2 matches TYPE I.
		/// </summary>
		private int transferType = 2;
		private bool resumeEnabled = true;
		private bool dataEncrypted = true;
		private int readBufferSize = 1048576;
		private int writeBufferSize = 262144;
		/// <summary>
		/// When non-empty, PrepareDownload serves these bytes from memory instead of reading a
		/// file; nothing in this class clears it after use.
		/// </summary>
		private byte[] fileData = Buffers.Empty2;

		public FtpSession()
			: base ( null, null, null, null )
		{
		}

		/// <summary>
		/// The server is kept both in the base class and in svrConfig, which all hooks and logging
		/// in this class go through.
		/// </summary>
		public FtpSession( ServerHost server, Socket socket, Object parentThread
			, string clientId )
			: base ( server, socket, parentThread, clientId )
		{
			this.svrConfig = server;
		}
		public String GetConnectionId ()
		{
			return this.connectionId;
		}
		/// <summary>
		/// Callers test the Length of this result to decide whether to map a virtual path onto the
		/// local disk.
		/// </summary>
		public String GetAccountHome ()
		{
			return(this.user != null)
				? this.user.GetLocalDirectory ()
				: "";
		}
		/// <summary>
		/// Falls back to "/" when there is no account or its virtual root is empty; CDUP never
		/// moves above this prefix.
		/// </summary>
		public String GetRootDirectory ()
		{
			if ( ( this.user != null )
				&& !StringHelper.IsNullOrEmpty ( this.user.GetVirtualRoot () ) )
			{
				return this.user.GetVirtualRoot ();
			}
			return "/";
		}
		public String GetCurrentDirectory ()
		{
			return this.currentDir;
		}
		public String GetTransferPath ()
		{
			return this.lastFilePath;
		}
		public String GetHomeDirectory ()
		{
			return this.homeDirectory;
		}
		public int GetTransferLimit ()
		{
			return this.transferLimit;
		}
		public override int GetControlTimeout ()
		{
			return this.controlTimeout;
		}
		public bool IsTlsEnabled ()
		{
			return this.isEncryptMode;
		}
		public bool IsResumeEnabled ()
		{
			return this.resumeEnabled;
		}
		public bool IsDataEncrypted ()
		{
			return this.dataEncrypted;
		}
		public bool IsReuseSslSession ()
		{
			return this.requireSslReuse;
		}
		public byte[] GetFileData ()
		{
			return this.fileData;
		}
		/// <summary>
		/// Returns 0 without a server config, which turns off every AddTrace and LogInfo call that
		/// compares against the level.
		/// </summary>
		public override int GetLogLevel ()
		{
			if ( this.svrConfig != null )
			{
				return this.svrConfig.GetLogLevel ();
			}
			return 0;
		}
		public void SetConnectionId ( String v )
		{
			this.connectionId = v;
		}

		public void SetCurrentDirectory ( String v )
		{
			this.currentDir = v;
		}

		public void SetHomeDirectory ( String v )
		{
			this.homeDirectory = v;
		}

		public void SetTransferLimit ( int v )
		{
			this.transferLimit = v;
		}

		public override void SetControlTimeout ( int v )
		{
			this.controlTimeout = v;
		}

		public void SetRequireSslReuse ( bool v )
		{
			this.requireSslReuse = v;
		}

		public void SetReadBufferSize ( int v )
		{
			this.readBufferSize = v;
		}

		public void SetWriteBufferSize ( int v )
		{
			this.writeBufferSize = v;
		}

		public void SetFileData ( byte[] v )
		{
			this.fileData = v;
		}

		/// <summary>
		/// Copies only the listed fields into a session made by the parameterless constructor, so
		/// the copy has no account, data connection, server config, login or TLS state.
		/// </summary>
		public override Object Clone ()
		{
			return new FtpSession
			{
				connectionId = this.connectionId,
				currentDir = this.currentDir,
				lastFilePath = this.lastFilePath,
				homeDirectory = this.homeDirectory,
				transferLimit = this.transferLimit,
				controlTimeout = this.controlTimeout,
				reuseSettings = this.reuseSettings,
				currentCommand = this.currentCommand,
				transferType = this.transferType,
				resumeEnabled = this.resumeEnabled,
				dataEncrypted = this.dataEncrypted
			};
		}

		/// <summary>
		/// Resets the current directory to the account root and clears lastFilePath, then moves to
		/// the start directory only if it is longer than the root and begins with it. For example,
		/// root "/home" with start "/home/docs" gives "/home/docs", while start "/other" leaves
		/// "/home".
		/// </summary>
		public void SetAccount ( FtpAccount v )
		{
			this.user = v;
			this.currentDir = this.GetRootDirectory ();
			this.lastFilePath = "";
			if ( v != null )
			{
				string v2 = v.GetStartDirectory ();
				string text = this.currentDir;
				if ( !StringHelper.IsNullOrEmpty ( v2 ) && v2.Length > text.Length
					&& v2.StartsWith ( text, StringComparison.Ordinal ))
				{
					this.currentDir = v2;
				}
			}
		}

		public FtpAccount GetAccount ()
		{
			return this.user;
		}

		/// <summary>
		/// While the data connection has not reported isDone, each call refreshes commandTime, so a
		/// long transfer counts as activity even when no control command arrives.
		/// </summary>
		public long GetLastActivity ()
		{
			if ( this.udaHelper != null && !this.udaHelper.isDone () )
			{
				this.commandTime = Clock2.Now2 ();
			}
			return this.commandTime;
		}

		/// <summary>
		/// If a transfer is pending, AbortTransfer reports it with code 210, which FinishTransfer
		/// answers with 421 when a hook reports a failure code. Otherwise 421 is sent directly. The
		/// control timeout is then cut to 5 before quitting, so the goodbye is not held up by the
		/// normal timeout.
		/// </summary>
		public void Disconnect ()
		{
			if ( this.downFileName != null && this.udaHelper != null )
			{
				this.AbortTransfer ( 210, "Disconnected by the server." );
			}
			else
			{
				this.SendReply ( 421, "Disconnected by the server." );
			}
			this.SetControlTimeout ( 5 );
			this.SendQuit ( false );
		}

		/// <summary>
		/// Decodes the raw bytes as UTF-8 and ignores the second argument.
		/// </summary>
		public override void HandleRawInput ( byte[] value, bool FtpsEnabling)
		{
			ProcessCommand ( StringHelper.DecodeUtf8 ( value ) );
		}

		public void SendReply ( int v, String z )
		{
			this.SendFormattedReply ( v, z, true );
		}

		/// <summary>
		/// A positive code is put in front of the text, followed by a space when aa is true. With
		/// aa false, text beginning with "-" becomes a multi-line reply, for example 211 and
		/// "-Extensions supported:" give "211-Extensions supported:". A code of zero or less sends
		/// the text unchanged, so the caller must include the code itself.
		/// </summary>
		public void SendFormattedReply ( int v, String z, bool aa )
		{
			this.commandTime = Clock2.Now2 ();
			if ( v > 0 )
			{
				z = v + ( aa ? " " : "" ) + z;
			}
			this.QueueDataToSend ( StringHelper.EncodeUtf8 ( z + newLine ));
			this.svrConfig.LogTrace ( GetConnectionId (), 1, z );
			if ( this.GetLogLevel () >= 2 )
			{
				this.svrConfig.AddTrace ( GetConnectionId (), 2, "Send " + z
					, "PITrail");
			}
		}

		/// <summary>
		/// Dispatches one command line. The order of the checks that follow matters: the
		/// pending-transfer check runs before the login check, and both run before any branch.
		/// </summary>
		public void ProcessCommand ( String v )
		{
			this.commandTime = Clock2.Now2 ();
			// Only an exact CRLF is removed; a line ending in a bare LF keeps the LF in its last
			// token.
			if ( v.EndsWith ( "\r\n", StringComparison.Ordinal ) )
			{
				v = StringHelper.SubstringRange ( v, 0, v.Length - 2 );
			}
			// Splits at the first space only, so "RETR my file.txt" gives verb "RETR" and argument
			// "my file.txt". "CWD " gives an empty argument with num2 equal to 1, and a leading
			// space (num 0) keeps the whole line as the verb. Verbs are matched with
			// case-sensitive Equals, so "retr" reaches the unrecognized path.
			int num = v.IndexOf ( " ", StringComparison.Ordinal );
			string[] array = num > 0
				? new String[]
				{
					StringHelper.SubstringRange ( v, 0, num ),
					StringHelper.SubstringFrom ( v, num + 1 )
				}
				: new String[]
				{
					v
				};
			int num2 = array.Length - 1;
			string text = array[ 0 ];
			string text2 = num2 > 0 ? array[ 1 ] : "";
			string text3 = v;
			this.currentCommand = text;
			// The password is masked only in the logged copy; text3 is used for tracing, not for
			// dispatch.
			if ( text.Equals ( "PASS" ) )
			{
				text3 = text + " *****";
			}
			this.svrConfig.LogTrace ( this.GetConnectionId (), 0, text3);
			if ( this.GetLogLevel () >= 2 )
			{
				this.svrConfig.AddTrace ( GetConnectionId (), 2, "Recv " + text3,
					"PITrail" );
			}
			// While a transfer handed to the data connection is still pending, only ABOR may
			// interrupt it.
			if ( this.downFileName != null && !text.Equals ( "ABOR" ) )
			{
				SendReply ( 503, "Bad sequence of commands." );
				return;
			}
			// Before login only these verbs are accepted, which lets a client negotiate TLS, query
			// features and log in.
			if ( !this.authenticated && !text.Equals ( "AUTH" ) && !text.Equals ( "CLNT" )
				&& !text.Equals ( "FEAT" ) && !text.Equals ( "HELP" ) 
				&& !text.Equals ( "NOOP" ) && !text.Equals ( "OPTS" ) 
				&& !text.Equals ( "PASS" ) && !text.Equals ( "PBSZ" ) 
				&& !text.Equals ( "PROT" ) && !text.Equals ( "QUIT" ) 
				&& !text.Equals ( "SYST" ) && !text.Equals ( "USER" ) )
			{
				SendReply ( 530, "Please log in with USER and PASS first." );
				return;
			}
			if ( text.Equals ( "ABOR" ) )
			{
				// Passing -1 lets AbortTransfer choose the result code from whether data was being
				// sent; 226 is sent only when the abort raised nothing.
				if ( AbortTransfer ( -1, "Connection closed; transfer aborted." ) )
				{
					SendReply ( 226, "ABOR command successful" );
				}
				return;
			}
			if ( text.Equals ( "AUTH" ) )
			{
				// The reply texts show that protection value 1 is reported to the client as
				// implicit TLS and 3 as TLS disabled; both refuse AUTH.
				if ( this.DataChannelProtection () == 1 )
				{
					this.SendReply ( 421, "The TLS mode is implicit. Please change it to automatic or explicit." );
					return;
				}
				if ( this.DataChannelProtection () == 3 )
				{
					this.SendReply ( 421, "TLS is disabled." );
					return;
				}
				// The 234 reply is queued before StartTls is called, and isEncryptMode is set at
				// the same point, so USER and PASS are allowed from then on.
				SendReply ( 234, "Starting TLS..." );
				this.isEncryptMode = true;
				// The handshake timeout is base.timeout when an idle timeout is set, otherwise 20;
				// a positive GetTimeout() replaces either value.
				int num3 = base.idleTimeout > 0L ? base.timeout : 20;
				if ( this.GetTimeout () > 0 )
				{
					num3 = this.GetTimeout ();
				}
				this.StartTls ( num3 );
				return;
			}
			if ( text.Equals ( "CLNT" ) )
			{
				if ( num2 == 0 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// Any non-empty client identification is accepted and ignored.
				SendReply ( 200, "Don't care" );
				return;
			}
			if ( text.Equals ( "OPTS" ) )
			{
				if ( num2 == 0 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// "OPTS UTF8 ON" is answered 202 without changing anything. "OPTS MODE Z LEVEL 9"
				// sets modeZLevel to 9, and any other form, including "UTF8 OFF", gets 502. The
				// level is not range-checked here.
				string[] array2 = StringHelper.Tokenize ( array[ 1 ], " ", true, false );
				num2 = array2.Length;
				if ( num2 == 2 && ( array2[ 0 ].Equals ( "UTF8" )
					|| array2[ 0 ].Equals ( "UTF-8" ) ) )
				{
					if ( array2[ 1 ].Equals ( "ON" ) )
					{
						this.SendReply ( 202, "UTF8 mode is always enabled. No need to send this command." );
						return;
					}
				}
				if ( num2 != 4 || !array2[ 0 ].Equals ( "MODE" ) 
					|| !array2 [ 1 ].Equals ( "Z" ) || !array2[ 2 ]
						.Equals ( "LEVEL" ) )
				{
					this.SendReply(502, "Command not implemented");
					return;
				}
				try
				{
					this.modeZLevel = (int)StringHelper.ParseLong(array2[3]);
					this.SendReply(200, "Set MODE 'Z' LEVEL '" + this.modeZLevel + "' successfully.");
				}
				catch (System.Exception)
				{
					this.SendReply(501, "Syntax error in parameters or arguments \"" + array2[3] + "\"");
				}
				return;
			}
			if ( text.Equals ( "USER" ) )
			{
				// When the control channel is still plain and protection value 4 is configured,
				// login is refused until AUTH succeeds.
				if ( !this.isEncryptMode
					&& this.DataChannelProtection() == 4 )
				{
					this.SendReply ( 503, "Use AUTH first" );
					return;
				}
				// A USER without an argument logs in as "anonymous"; USER does not reset the
				// authenticated flag.
				this.loginName = ((num2 > 0) ? array[ 1 ] : "anonymous");
				this.SendReply ( 331, "Password required for " + this.loginName );
				return;
			}
			if ( text.Equals ( "PASS" ) )
			{
				if ( !this.isEncryptMode && this.DataChannelProtection() == 4 )
				{
					this.SendReply ( 503, "Login with USER first" );
					return;
				}
				// The name stored by the latest USER is checked together with this password;
				// without a prior USER it is "".
				string text4 = ( num2 > 0 ) ? array[ 1 ] : "";
				if ( this.ValidateLogin ( this.loginName, text4 ) )
				{
					this.SendReply ( 230, "Logged on" );
					this.authenticated = true;
					return;
				}
				this.SendReply ( 530, "Login or password incorrect!" );
				return;
			}
			if ( text.Equals ( "PASV" ) )
			{
				// Builds a new passive data connection before replying, so the reply can report
				// the port it is listening on.
				this.SetupUDAHelper ( true, null );
				this.SendReply ( 227, "Entering Passive Mode " + this.PassiveModeString ( false ) );
				return;
			}
			if ( text.Equals ( "EPSV" ) )
			{
				this.SetupUDAHelper ( true, null );
				this.SendReply ( 229, "Entering extended Passive Mode " + this.PassiveModeString ( true ) );
				return;
			}
			if ( text.Equals ( "PORT" ) )
			{
				// Active mode is refused only when a server config exists and disallows it.
				if ( this.svrConfig != null && !this.svrConfig.IsActiveModeAllowed () )
				{
					this.SendReply ( 421, "ActiveMode is disabled. Please enable it." );
					return;
				}
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// ParseAddress turns the h1,h2,h3,h4,p1,p2 form into "host port", which
				// SetupUDAHelper then splits.
				string text5 = this.ParseAddress ( array[ 1 ], false );
				if ( text5 == null )
				{
					this.SendReply ( 451, "Failed to parse address \"" + array[ 1 ] + "\"." );
					return;
				}
				this.SetupUDAHelper ( false, text5 );
				this.SendReply ( 200, "Entering Active Mode, PORT command successful." );
				return;
			}
			if ( text.Equals ( "EPRT" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text6 = this.ParseAddress ( array[ 1 ], true );
				if ( text6 == null )
				{
					this.SendReply ( 451, "Failed to parse address \"" + array[ 1 ] + "\"." );
					return;
				}
				this.SetupUDAHelper ( false, text6 );
				this.SendReply ( 200, "Entering Active Mode, EPRT command successful." );
				return;
			}
			if ( text.Equals ( "SYST" ) )
			{
				string text7 = this.svrConfig.OSName ();
				// An empty OS name from the server config is reported as "Windows".
				if ( text7.Length == 0 )
				{
					text7 = "Windows";
				}
				this.SendReply ( 215, text7 );
				return;
			}
			if ( text.Equals ( "FEAT" ) )
			{
				// The MODE Z line appears only when the server allows compression; the text ends
				// with "211 END", which closes the multi-line reply opened by "211-".
				bool flag = this.svrConfig != null && this.svrConfig.IsModeZAllowed ();
				string v2 = "-Extensions supported:" + newLine + " MDTM" + newLine
					+ " REST STREAM" + newLine + " SIZE" + newLine
					+ (flag ? " MODE Z" + newLine : "")
					+ " MLST type*;size*;modify*;" + newLine
					+ " MLSD" + newLine + " AUTH TLS" + newLine
					+ " PROT" + newLine + " PBSZ" + newLine + " UTF8" + newLine
					+ " CLNT" + newLine + " MFMT" + newLine + " EPSV" + newLine
					+ " EPRT" + newLine + "211 END";
				this.SendFormattedReply ( 211, v2, false );
				return;
			}
			if ( text.Equals("PWD") )
			{
				this.SendReply ( 257, "\"" + this.currentDir + "\" is the current directory." );
				return;
			}
			if ( text.Equals ( "CWD" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// ChangeDirectory updates currentDir on success, so the 250 reply shows the new
				// directory.
				string text8 = PathUtil.Combine ( this.GetCurrentDirectory (), array[ 1 ] );
				string[] array3 = new String[]{ "" };
				if ( this.ChangeDirectory ( this.GetCurrentDirectory (), text8, array3 ) )
				{
					this.SendReply ( 250, "\"" + this.GetCurrentDirectory () + "\" is the current directory." );
					return;
				}
				this.SendReply ( 450, "Failed to change directory - " + array3[ 0 ] );
				return;
			}
			if ( text.Equals ( "CDUP" ) )
			{
				if ( num2 != 0 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				bool value = false;
				// The parent is the current path cut at its last "/": "/home/docs" gives "/home",
				// and "/docs" (index 0) gives "/". Nothing happens unless the current path is
				// longer than the root and the parent still starts with the root, so with root
				// "/home" and current "/home" the reply is 450 "No parent directory."
				if ( this.GetCurrentDirectory ().Length > this.GetRootDirectory ().Length )
				{
					int num4 = this.GetCurrentDirectory ().LastIndexOf ( "/", StringComparison.Ordinal );
					if ( num4 >= 0 )
					{
						string text9 = StringHelper.SubstringRange ( this.GetCurrentDirectory (), 0, num4 );
						if ( num4 == 0 )
						{
							text9 = "/";
						}
						if ( text9.StartsWith ( this.GetRootDirectory (), StringComparison.Ordinal ) )
						{
							string[] array4 = new String[]{ "" };
							if ( this.ChangeDirectory ( this.GetCurrentDirectory (), text9, array4 ) )
							{
								this.SendReply ( 200, "CDUP successful.\"" + this.GetCurrentDirectory () + "\" is the current directory." );
							}
							else
							{
								this.SendReply ( 450, "Field to CDUP - " + array4 [ 0 ] );
							}
							value = true;
						}
					}
				}
				if ( !value )
				{
					this.SendReply ( 450, "Failed to CDUP. No parent directory." );
				}
				return;
			}
			if ( text.Equals ( "REST" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// REST needs a data connection that has not reported isDone, so PASV or PORT must
				// come first; the offset is stored on that connection for the following STOR or
				// RETR.
				if ( this.udaHelper == null
					|| this.udaHelper.isDone () )
				{
					this.SendReply ( 503, "Bad sequence of commands." );
					return;
				}
				try
				{
					long st = StringHelper.ParseLong ( array[ 1 ] );
					this.udaHelper.setRestartMarker(st);
					this.SendReply(350, "Restarting at " + st + ". Send STOR or RETR");
				}
				catch (System.Exception)
				{
					this.SendReply(503, "Bad sequence of commands.");
				}
				return;
			}
			if ( text.Equals ( "RETR" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text10 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array5 = new String[]{ "" };
				this.lastFilePath = text10;
				// The 150 reply goes out first, then WaitForDataTransfer pumps the streams until
				// the data connection reports isFinished.
				this.SendReply ( 150, "Opening data channel for download from server of file \"" + text10 + "\"" );
				this.WaitForDataTransfer ();
				// Result 0 means finished now (226), 1 means failed (450 with the message), and 2
				// means the data connection is streaming in the background, in which case
				// FinishTransfer sends the final reply.
				int num5 = this.PrepareDownload ( text10, array5 );
				if ( num5 == 0 )
				{
					this.SendReply ( 226, "Successfully transferred \"" + text10 + "\"" );
					return;
				}
				if ( num5 == 1 )
				{
					this.SendReply ( 450, "Failed to download file \"" + text10 + "\" - " + array5[ 0 ] );
				}
				return;
			}
			if ( text.Equals ( "STOR" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text11 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array6 = new String[]{ "" };
				this.lastFilePath = text11;
				this.SendReply ( 150, "Opening data channel for upload to server of file \"" + text11 + "\"" );
				this.WaitForDataTransfer ();
				// Arguments false, false: replace the target file rather than append to it, and
				// keep the name given.
				int num6 = this.PrepareUpload ( text11, false, false, array6, null );
				if ( num6 == 0 )
				{
					this.SendReply ( 226, "Successfully transferred \"" + text11 + "\"" );
					return;
				}
				if ( num6 == 1 )
				{
					this.SendReply ( 450, "Failed to upload file \"" + text11 + "\" - " + array6[ 0 ] );
				}
				return;
			}
			if ( text.Equals ( "APPE" ) )
			{
				if ( num2 != 1 )
				{
					SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text12 = ConvertPathToVirtual ( array[ 1 ] );
				string [] array7 = new String[]{ "" };
				this.lastFilePath = text12;
				this.SendReply ( 150, "Opening data channel for upload to server of file \"" + text12 + "\"" );
				this.WaitForDataTransfer ();
				// Append is true and unique naming is false, so an existing target is still
				// subject to the server's overwrite setting in PrepareUpload.
				int num7 = this.PrepareUpload ( text12, true, false, array7, null );
				if ( num7 == 0 )
				{
					this.SendReply ( 226, "Successfully transferred \"" + text12 + "\"" );
					return;
				}
				if ( num7 == 1 )
				{
					this.SendReply ( 450, "Failed to upload file \"" + text12 + "\" - " + array7 [ 0 ] );
				}
				return;
			}
			if ( text.Equals ( "STOU" ) )
			{
				if ( num2 != 1 )
				{
					SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text13 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array8 = new String[]{ "" };
				// Passed as the name output to PrepareUpload, which writes the unique name it
				// chose, so the 226 reply can report where the data went.
				string[] array9 = new String[]{ text13 };
				this.lastFilePath = text13;
				this.SendReply ( 150, "Opening data channel for upload to server of file \"" + text13 + "\"" );
				this.WaitForDataTransfer ();
				int num8 = this.PrepareUpload ( text13, true, true, array8, array9 );
				if ( num8 == 0 )
				{
					this.SendReply ( 226, "Successfully transferred \"" + text13 + "\" to \"" + array9 [ 0 ] + "\"" );
					return;
				}
				if ( num8 == 1 )
				{
					this.SendReply ( 450, "Failed to upload file \"" + text13 + "\" - " + array8 [ 0 ] );
				}
				return;
			}
			if ( text.Equals ( "MFMT" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}

				// Expects exactly "<time> <name>"; a file name containing spaces splits into more
				// tokens and gets 501.
				string[] array10 = StringHelper.Tokenize ( array[ 1 ], " ", true, false );
				if ( array10.Length != 2 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text14 = this.ConvertPathToVirtual ( array10 [ 1 ] );
				string [] array11 = new String[]{ "" };
				this.lastFilePath = text14;
				if ( this.SetModifiedTime ( text14, array10 [ 0 ], array11 ) )
				{
					// On success the time string the client sent is echoed back, not a value read
					// from the file.
					this.SendReply ( 213, "modify=" + array10 [ 0 ] + ";" + text14 );
					return;
				}
				this.SendReply ( 450, "Failed to set modified time for \"" + text14 + "\" - " + array11 [ 0 ] );
				return;
			}
			if ( text.Equals ( "MDTM" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text15 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array12 = new String[]{ "" };
				string[] array13 = new String[]{ "" };
				// The verb itself is passed so GetFileAttribute knows to fetch the modified time;
				// the text it produces becomes the 213 reply.
				if ( this.GetFileAttribute ( text15, text, array13, array12 ) )
				{
					this.SendReply ( 213, array13 [ 0 ] );
					return;
				}
				this.SendReply ( 550, "Failed to get file modified time for \"" + text15 + "\" - " + array12 [ 0 ] );
				return;
			}
			if ( text.Equals ( "DELE" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text16 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array14 = new String[]{ "" };
				this.lastFilePath = text16;
				if ( this.DeleteFile ( text16, array14 ) )
				{
					this.SendReply ( 250, "File \"" + text16 + "\" was deleted successfully." );
					return;
				}
				this.SendReply ( 450, "Failed to delete file \"" + text16 + "\" - " + array14 [ 0 ] );
				return;
			}
			if ( text.Equals ( "RMD" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				// RMD builds the path the same way as ConvertPathToVirtual but does not record it
				// in lastFilePath.
				string text17 = PathUtil.Combine ( this.GetCurrentDirectory (), array[ 1 ] );
				string[] array15 = new String[]{ "" };
				if ( this.RemoveDirectory ( text17, array15 ) )
				{
					this.SendReply ( 250, "Directory \"" + text17 + "\" was deleted successfully." );
					return;
				}
				this.SendReply ( 450, "Failed to remove directory \"" + text17 + "\" - " + array15 [ 0 ] );
				return;
			}
			if ( text.Equals ( "MKD" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text18 = PathUtil.Combine ( this.GetCurrentDirectory (), array [ 1 ] );
				string[] array16 = new String[]{ "" };
				if ( this.CreateDirectory ( text18, array16 ) )
				{
					this.SendReply ( 257, "Directory \"" + text18 + "\" was created successfully." );
					return;
				}
				this.SendReply ( 450, "Failed to create directory \"" + text18 + "\" - " + array16[ 0 ] );
				return;
			}
			if ( text.Equals ( "RNFR" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text19 = this.ConvertPathToVirtual ( array[ 1 ] );
				this.lastFilePath = text19;
				// Existence is checked only when the account has a home directory; without one the
				// 350 reply is sent unchecked and the hooks decide later at RNTO.
				if ( this.GetAccountHome ().Length > 0 )
				{
					if ( !this.ConvertPathToActual ( text19 ).Exists () )
					{
						this.SendReply ( 550, "\"" + text19 + "\" not found." );
						return;
					}
					this.SendReply ( 350, "\"" + text19 + "\" exists, ready for destination name." );
					return;
				}
				this.SendReply ( 350, "\"" + text19 + "\" exists, ready for destination name." );
				return;
			}
			if ( text.Equals ( "STRU" ) )
			{
				// Only file structure is accepted; the argument is compared case-insensitively.
				if ( num2 == 1 && array [ 1 ].ToUpper(CultureInfo.InvariantCulture).Equals ( "F" ) )
				{
					this.SendReply ( 200, "Set STRU 'F' successfully." );
					return;
				}
				this.SendReply ( 504, "STRU don't support parameters other than 'F'." );
				return;
			}
			if ( text.Equals ( "MODE" ) )
			{
				if ( num2 == 1 && array[1].ToUpper(CultureInfo.InvariantCulture)
					.Equals("S"))
				{
					SendReply(200, "Set MODE 'S' successfully.");
					return;
				}
				if ( num2 == 1 && array[1].ToUpper(CultureInfo.InvariantCulture)
					.Equals("Z"))
				{
					// MODE Z sets or clears compressMode depending on whether the server allows
					// it; the flag only reaches data connections built afterwards.
					if ( this.svrConfig != null
						&& this.svrConfig.IsModeZAllowed() )
					{
						this.compressMode = true;
						SendReply ( 200, "Set MODE 'Z' successfully.");
						return;
					}
					this.compressMode = false;
					SendReply ( 504, "MODE Z not enabled" );
					return;
				}
				SendReply(504, "MODE don't support parameters other than 'S' and 'Z'.");
				return;
			}
			if ( text.Equals ( "RNTO" ) )
			{
				if ( num2 != 1 )
				{
					SendReply ( 501, "Syntax error in parameters or arguments");
					return;
				}
				string text20 = ConvertPathToVirtual ( array [ 1 ] );
				string[] array17 = new String[]{ "" };
				// The source is whatever lastFilePath holds now; nothing checks that RNFR was the
				// previous command.
				if ( RenameFile ( this.lastFilePath, text20, array17 ) )
				{
					this.SendReply ( 250, "Renamed \"" + this.lastFilePath + "\" to \"" + text20 + "\" successfully." );
					return;
				}
				this.SendReply ( 450, "Failed to rename \"" + this.lastFilePath + "\" to \"" + text20 + "\" - " + array17 [ 0 ] );
				return;
			}
			if ( text.Equals ( "SIZE" ) )
			{
				if ( num2 != 1 )
				{
					this.SendReply ( 501, "Syntax error in parameters or arguments" );
					return;
				}
				string text21 = this.ConvertPathToVirtual ( array[ 1 ] );
				string[] array18 = new String[]{ "" };
				string[] array19 = new String[]{ "" };
				if ( this.GetFileAttribute ( text21, text, array18, array19 ) )
				{
					this.SendReply ( 213, array18 [ 0 ] );
					return;
				}
				this.SendReply ( 450, "Failed to get size of \"" + text21 + "\" - " + array19 [ 0 ] );
				return;
			}
			if ( text.Equals ( "TYPE" ) )
			{
				// Unlike STRU and MODE, the type letter is case-sensitive, so "a" is rejected.
				if ( num2 == 1 && ( array [ 1 ].Equals ( "A" ) || array [ 1 ].Equals ( "I" ) ) )
				{
					this.transferType = array[1].Equals("A") ? 1 : 2;
					SendReply ( 200, "Type set to " + array[1] );
					return;
				}
				SendReply ( 501, "Unsupported type. Supported types are 'I' and 'A'" );
				return;
			}
			if ( text.Equals ( "NLST" ) || text.Equals ( "LIST" ) || text.Equals ( "MLSD" ) )
			{
				string[] array20 = new String[]{ "" };
				string text22 = num2 == 1 ? array [ 1 ] : "";
				string text23 = this.ConvertPathToVirtual ( text22 );
				string[] array21 = new String[]{ "" };
				SendReply ( 150, "Opening data channel for directory listing of \"" + text23 + "\"" );
				this.WaitForDataTransfer ();
				// Listings are sent synchronously: the text is queued on the data connection and
				// the streams are pumped until sending stops, and only then is 226 sent.
				if ( this.ListDirectory ( text, text23, array20, array21 ) )
				{
					this.udaHelper.Send ( StringHelper.EncodeUtf8 ( array20[ 0 ] ));
					while ( this.udaHelper.IsSending () )
					{
						this.ProcessDataStreams ();
					}
					this.SendReply ( 226, "Successfully transferred \"" + text23 + "\"" );
					return;
				}
				this.SendReply ( 503, "Failed to list directory - " + array21[ 0 ] );
				return;
			}
			if ( text.Equals ( "MLST" ) )
			{
				string[] array22 = new String[]{ "" };
				string text24 = ((num2 == 1) ? array[1] : "");
				string text25 = this.ConvertPathToVirtual ( text24 );
				string[] array23 = new String[]{ "" };
				if ( this.ListDirectory ( text, text25, array22, array23 ) )
				{
					// MLST output travels on the control connection with code -1, so
					// ListDirectory's text must already be a complete reply.
					this.SendReply ( -1, array22 [ 0 ] );
					return;
				}
				this.SendReply ( 503, "Failed to list directory - " + array23 [ 0 ] );
				return;
			}
			if ( text.Equals ( "HELP" ) )
			{
				// Starts with "-" and ends with "214 Have a nice day." so that, sent with code 214
				// and no space, it forms one multi-line reply.
				String text26 = "-The following commands are recognized:" + newLine + " ABOR   ADAT   ALLO   APPE   AUTH   CDUP   CLNT   CWD"
					+ newLine + " DELE   EPRT   EPSV   FEAT   HASH   HELP   LIST   MDTM" + newLine + " MFMT   MKD    MLSD   MLST   MODE   NLST   NOOP   OPTS"
					+ newLine + " PASS   PASV   PBSZ   PORT   PROT   PWD    QUIT   REST" + newLine + " RETR   RMD    RNFR   RNTO   SITE   SIZE   STOR   STOU"
					+ newLine + " SYST   TYPE   USER" + newLine + "214 Have a nice day.";
				this.SendFormattedReply ( 214, text26, false );
				return;
			}
			if ( text.Equals ( "ALLO" ) )
			{
				this.SendFormattedReply ( 202, "OK", false );
				return;
			}
			if ( text.Equals ( "ACCT" ) )
			{
				this.SendFormattedReply ( 202, "OK", false );
				return;
			}
			if ( text.Equals ( "NOOP" ) )
			{
				this.SendFormattedReply ( 200, "OK", false );
				return;
			}
			if ( text.Equals ( "PBSZ" ) )
			{
				this.SendReply ( 200, "OK" );
				return;
			}
			if ( text.Equals ( "PROT" ) )
			{
				// C is refused with 534 and S or E with 536; any other value, including P or a
				// missing argument, is answered 200 without being stored.
				if ( num2 == 1 && array [ 1 ].ToUpper ( CultureInfo.InvariantCulture ).Equals ( "C" ) )
				{
					this.SendReply ( 534, "Protection level C not allowed");
					return;
				}
				if ( num2 == 1 
					&& ( array[1].ToUpper(CultureInfo.InvariantCulture).Equals("S") 
						|| array[1].ToUpper(CultureInfo.InvariantCulture).Equals("E")))
				{
					this.SendReply ( 536, "Protection level " + array [ 1 ] + " not supported" );
					return;
				}
				this.SendReply ( 200, "OK" );
				return;
			}
			if ( text.Equals ( "QUIT" ) )
			{
				// A pending transfer is reported with code 210 before the 221 goodbye.
				this.AbortTransfer ( 210, "Disconnected by the client" );
				this.SendReply ( 221, "Goodbye" );
				return;
			}
			// The default 500 reply is passed to the OnCommand hook in a one-element array, so a
			// handler can answer custom verbs by replacing it; the result is sent with code -1 and
			// must carry its own code.
			string[] array24 = new String[]{
				"500 Command \"" + text + "\" Unrecognized"
			};
			this.svrConfig.OnCommand (
				this.GetConnectionId (),
				text,
				text2, array24);
			this.SendReply(-1, array24[0]);
		}

		/// <summary>
		/// v true builds a passive listener and v false connects out to z, given as "host port".
		/// Every session setting is copied onto the new connection before Open, so settings changed
		/// later do not affect a connection already built.
		/// </summary>
		private void SetupUDAHelper ( bool v, String z )
		{
			this.udaHelper = new DataConnection (this, base.dispatcher);
			this.udaHelper.SetLocalPortRange (this.svrConfig.GetLocalPortRange ());
			if ( !StringHelper.IsNullOrEmpty ( base.LocalIP ) )
			{
				this.udaHelper.SetLocalAddress (this.GetOutboundDataLocalIP());
			}
			this.udaHelper.SetConnectTimeout (this.connectTimeout);
			this.udaHelper.SetCompressMode(this.compressMode);
			this.udaHelper.SetModeZLevel(this.modeZLevel);
			try
			{
				this.udaHelper.SetDataCompSinkBufferSize (this.GetDataCompSinkBufferSize());
				this.udaHelper.SetServerMode (false);
				this.udaHelper.SetControlTimeout (this.GetControlTimeout ());
				this.udaHelper.SetTimeout (this.GetTimeout ());
				this.udaHelper.SetBuildDataConnectionAttempts (this.DataConnRetryAttempts ());
				this.udaHelper.SetBuildDataConnectionRetryInterval (this.DataConnRetryInterval ());
				this.udaHelper.SetBuildPassiveConnectionAttempts (this.NewListenSocketAttempts ());
				this.udaHelper.SetBuildPassiveConnectionRetryInterval (this.NewListenSocketRetryInterval ());
				this.udaHelper.SetDataConnAcceptLimit (this.DataPortAcceptLimit ());
				this.udaHelper.SetTlsFallback (this.TlsFallback ());
				this.udaHelper.SetWriteBufferSize (this.writeBufferSize);
				this.udaHelper.SetReadBufferSize (this.readBufferSize);
				this.udaHelper.SetDataXFCopyBufferSize (this.DataXFCopyBufferSize ());
				this.udaHelper.SetDataXFFlushInterval (this.DataXFFlushInterval ());
				this.udaHelper.SetDataXFMaxLongTransferTime (this.GetDataXFMaxLongTransferTime());
				this.udaHelper.SetDataXFMaxIdleTime (this.DataXFMaxIdleTime ());
				this.udaHelper.SetConnectionOptions (this.GetConnectionOptions ());
				this.udaHelper.SetProxy (base.GetProxy ());
				this.udaHelper.SetSocketOptions (this.GetSocketOptions ());
				this.udaHelper.SetKeepAlive (base.IsKeepAlive ());
				this.udaHelper.SetCharset (base.charset);
				this.udaHelper.SetSslProvider (this.GetSslProvider ());
				this.udaHelper.SetSslCert (this.GetSslCert ());
				this.udaHelper.SetSslCertStore (this.GetSslCertStore ());
				this.udaHelper.SetSslCertStoreType (this.GetSslCertStoreType ());
				this.udaHelper.SetSslCertSubject (base.GetSslCertSubject ());
				this.udaHelper.SetSslCertPassword (this.GetSslCertPassword ());
				this.udaHelper.SetSslProtocols (this.GetSslProtocols ());
				this.udaHelper.SetSslCipherSuites (base.GetSslCipherSuites ());
				this.udaHelper.SetSslFlags (this.GetSslFlags ());
				this.udaHelper.SetResumeEnabled (this.IsResumeEnabled ());
				// TLS mode 0 is chosen when the control channel is encrypted or protection value 1
				// is set, otherwise 3.
				this.udaHelper.SetTlsMode (
					this.isEncryptMode || this.DataChannelProtection () == 1 ? 0 : 3 );
				this.udaHelper.SetTlsStarted (false);
				this.udaHelper.SetSslNegotiationTimeout (this.GetSslNegotiationTimeout ());
				this.udaHelper.SetTransferPolicy (this.GetTransferPolicy ());
				this.udaHelper.addTransferEventListener (this);
				this.udaHelper.SetIdleMarker (this.GetIdleMarker ());
				this.udaHelper.connectionTag = this.connectionTag;
				this.udaHelper.SetParentContext (base.GetParentContext ());
				this.udaHelper.SetProtocolOptions (this.GetProtocolOptions ());
				this.udaHelper.SetLogMode (this.GetLogMode ());
				this.udaHelper.SetNotifyInterval (this.GetNotifyInterval ());
				if ( this.IsDataEncrypted () )
				{
					this.udaHelper.SetSslSessionCache (this.GetSslSessionCache ());
					this.udaHelper.SetSslSessionTimeout (base.GetSslSessionTimeout ());
					this.udaHelper.Config ("SSLRequireReuseSSLSession=" + (this.IsReuseSslSession () ? "True" : "False"));
				}
				if ( !StringHelper.IsNullOrEmpty ( base.LocalIP ) )
				{
					this.udaHelper.SetLocalAddress ( this.GetOutboundDataLocalIP () );
				}
			}
			catch ( ProtocolException ex )
			{
				OnError ( ex.getErrorCode (), ex.getMessage () );
			}
			if ( !v )
			{
				string[] dataChannelSpecifier = StringHelper.Tokenize ( z, " ", true, false );
				this.udaHelper.SetConnectTimeout (20);
				this.udaHelper.SetRemoteHost ( dataChannelSpecifier[ 0 ] );
				this.udaHelper.SetRemotePort ( ( int )StringHelper.ParseLong ( dataChannelSpecifier[ 1 ] ));
			}
			else if ( this.svrConfig != null )
			{
				// The passive port range comes from the server config only; without one the
				// connection keeps its own default.
				this.udaHelper.SetPassivePortMin ( this.svrConfig.GetPassivePortMin () );
				this.udaHelper.SetPassivePortMax ( this.svrConfig.GetPassivePortMax () );
			}
			this.udaHelper.Open ( v );
		}

		/// <summary>
		/// Returns when the data connection reports isFinished or the control connection drops.
		/// Error 293 is answered with 425 before being rethrown, and any exception ends the wait.
		/// </summary>
		private void WaitForDataTransfer ()
		{
			while ( IsConnected () && !this.udaHelper.isFinished () )
			{
				try
				{
					base.ProcessDataStreams ();
				}
				catch ( ProtocolException ex )
				{
					if ( ex.getErrorCode () == 293 )
					{
						this.SendReply ( 425, "Unable to build data connection: TLS session of data connection not resumed.");
					}
					throw ex;
				}
			}
		}

		/// <summary>
		/// Whether data was being sent is read before Abort, because Abort may change it. With v
		/// below 0 the code becomes 204 if sending, else 206, and direction 1 (sending) or 0 is
		/// passed to FinishTransfer. It returns false only if something threw, and true when there
		/// is no data connection at all.
		/// </summary>
		private bool AbortTransfer ( int v, String z )
		{
			try
			{
				if ( this.udaHelper != null )
				{
					bool flag = this.udaHelper.IsSending ();
					this.udaHelper.Abort ();
					if ( this.downFileName != null )
					{
						if ( v < 0 )
						{
							v = flag ? 204 : 206;
						}
						this.FinishTransfer(flag ? 1 : 0, v, z);
					}
				}
				return true;
			}
			catch ( Exception )
			{
			}
			return false;
		}

		private String PassiveModeString ( bool passive )
		{
			String text = this.udaHelper.GetLocalAddress ();
			int num = this.udaHelper.GetLocalPort ();
			if ( this.svrConfig != null && !StringHelper.IsNullOrEmpty ( this.svrConfig.FtpConnectionIP () ) )
			{
				text = this.svrConfig.FtpConnectionIP ();
			}
			if ( passive )
			{
				return "(|||" + num + "|)";
			}
			EdiValueSink stringBuilder = new EdiValueSink ();
			if ( text.Equals ( "0.0.0.0" ) )
			{
				text = CollectionHelper.GetLocalIPAddress ();
			}
			stringBuilder.Append ( "(" );
			string [] array = StringHelper.Split ( text, "." );
			foreach (string text2 in array)
			{
				stringBuilder.Append ( text2 );
				stringBuilder.Append ( "," );
			}
			stringBuilder.Append ( ( num >> 8 ) + "," );
			stringBuilder.Append ( ( num & 255 ) + ")" );
			return stringBuilder.GetString ();
		}

		private String ParseAddress ( String v, bool z )
		{
			string[] array;
			if ( z )
			{
				array = StringHelper.Tokenize ( v, "|", true, false );
				if ( array.Length != 3 )
				{
					return null;
				}
				return array [ 1 ] + " " + array [ 2 ];
			}
			else
			{
				string[] array2 = StringHelper.Tokenize ( v, ",", true, false );
				try
				{
					if ( array2.Length != 6 )
					{
						return null;
					}
					int num = ( int )StringHelper.ParseLong ( array2[ 0 ] );
					int num2 = (int)StringHelper.ParseLong(array2[1]);
					int num3 = (int)StringHelper.ParseLong(array2[2]);
					int num4 = (int)StringHelper.ParseLong(array2[3]);
					int num5 = (int)StringHelper.ParseLong(array2[4]);
					int num6 = (int)StringHelper.ParseLong(array2[5]);
					return num + "." + num2 + "." + num3 + "." + num4 + " " + (
						num5 * 256 + num6);
				}
				catch ( Exception )
				{
					return null;
				}
			}
		}

		private String ConvertPathToVirtual ( String v )
		{
			// All client-supplied paths go through this combination with the current directory
			// before use.
			return PathUtil.Combine ( this.GetCurrentDirectory (), v );
		}

		private SchemaPath ConvertPathToActual ( String v )
		{
			return this.ConvertPathToActual ( v, false );
		}

		/// <summary>
		/// Returns null when the account has no home directory. With z true the server's MapPath
		/// hook is skipped, leaving the plain path under the home directory.
		/// </summary>
		private SchemaPath ConvertPathToActual ( String v, bool z )
		{
			string text = this.ConvertPathToVirtual ( v );
			if ( this.GetAccountHome ().Length > 0 )
			{
				string[] array = new String[]{
					PathUtil.ToLocalPath ( this.GetAccountHome (), this.GetRootDirectory (), text )
				};
				if ( !z && this.svrConfig != null )
				{
					this.svrConfig.MapPath ( array );
				}
				return new SchemaPath ( array[ 0 ] );
			}
			return null;
		}

		/// <summary>
		/// The data-connection callbacks below forward to the server config, tagging text with
		/// "[DI]" so data-channel events can be told apart from control events.
		/// </summary>
		public void OnDataInfo(DataConnection v, int z, String aa)
		{
			if ( this.svrConfig != null )
			{
				this.svrConfig.ReportStatus (
					GetConnectionId (), z, "[DI] " + aa );
			}
		}

		public void OnDataCode ( DataConnection v, int z )
		{
			UpdateDataStatus(z);
		}

		public void OnDataMessage(DataConnection v, String z)
		{
			if ( this.svrConfig != null )
			{
				this.svrConfig.LogMessage ( GetConnectionId (), "[DI] " + z );
			}
		}

		/// <summary>
		/// Forwards only traces whose level does not exceed the session's log level.
		/// </summary>
		public void OnDataTrace ( DataConnection v, int z, string aa, string @as )
		{
			if ( GetLogLevel () >= z )
			{
				this.svrConfig.AddTrace ( GetConnectionId (), z, "[DI] " + aa, @as );
			}
		}

		/// <summary>
		/// Progress and data blocks are reported against lastFilePath, the path of the file named
		/// by the transfer command.
		/// </summary>
		public void NotifyProgress(int v)
		{
			if ( this.svrConfig != null )
			{
				this.svrConfig.OnTransferProgress (
					GetConnectionId (), GetTransferPath (), v );
			}
		}

		public void NotifyDataBlock(int v, long z, byte[] aa)
		{
			if ( this.svrConfig != null )
			{
				this.svrConfig.OnTransferData (
					GetConnectionId (), GetTransferPath (), v, z, aa);
			}
		}

		/// <summary>
		/// v is 1 for a download and 0 for an upload, matching how AbortTransfer passes the sending
		/// flag. The code and message are put into one-element arrays, so the OnDownloadFile or
		/// OnUploadFile hook can replace them before the reply is chosen.
		/// </summary>
		public void FinishTransfer ( int v, int z, String aa )
		{
			if ( this.svrConfig != null )
			{
				this.svrConfig.OnTransferEnd (
					GetConnectionId (), GetTransferPath (), v, z, aa );
			}
			int[] array = new int[]
			{
				z
			};
			string[] array2 = new string[] {
				aa
			};
			if ( v == 1 )
			{
				if ( this.svrConfig != null )
				{
					this.svrConfig.OnDownloadFile (
						GetConnectionId (), this.downFileName,
							(udaHelper == null) ? 0L : udaHelper.CurrPosition (),
						false, new string[]
						{
							this.transferLocalPath
						}, array, array2);
				}
				if ( array[0] != 0 )
				{
					OnError ( array[0] , array2[0] );
				}
				if ( this.IsConnected () )
				{
					// A failure reply depends on the original code z, not the hook's value: 301
					// gives 426, 210 gives 421, and anything else gives 450. A zero code from the
					// hook gives 226. Nothing is sent if the control connection has already
					// dropped.
					if (array[0] != 0)
					{
						if ( z == 301 )
						{
							SendReply ( 426, array2 [ 0 ] );
						}
						else if ( z == 210 )
						{
							SendReply ( 421, array2 [ 0 ] );
						}
						else
						{
							SendReply ( 450, "Failed to download file \"" + this.downFileName
								+ "\" - " + array2[0]);
						}
					}
					else
					{
						SendReply ( 226, "Successfully transferred \""
							+ this.downFileName + "\"" );
					}
				}
			}
			if ( v == 0 )
			{
				if ( this.svrConfig != null )
				{
					this.svrConfig.OnUploadFile ( GetConnectionId (),
						this.downFileName,
						udaHelper == null ? 0L : udaHelper.CurrPosition (),
						StringHelper.EqualsIgnoreCase ( this.currentCommand, "APPE" ),
						StringHelper.EqualsIgnoreCase ( this.currentCommand, "STOU" ),
						false, new string[]
						{
							this.transferLocalPath
						}, array, array2 );
				}
				if ( array[0] != 0 )
				{
					this.OnError ( array[0], array2[0] );
				}
				if ( this.IsConnected () )
				{
					if ( array [ 0 ] != 0 )
					{
						if ( z == 301 )
						{
							this.SendReply ( 426, array2 [ 0 ] );
						}
						else if ( z == 210 )
						{
							this.SendReply ( 421, array2 [ 0 ] );
						}
						else
						{
							this.SendReply ( 450, "Failed to upload file \"" + this.downFileName + "\" - " + array2[0] );
						}
					}
					else
					{
						this.SendReply ( 226, "Successfully transferred \"" + this.downFileName + "\"" );
					}
				}
			}
			// Clearing downFileName here is what lets ProcessCommand accept commands other than
			// ABOR again.
			this.downFileName = null;
			this.transferLocalPath = null;
		}

		public bool ValidateLogin ( string v, string z )
		{
			return this.svrConfig.Authenticate ( this, v, z );
		}

		/// <summary>
		/// Returns 0 when the hooks handled the download with no stream, 1 on failure, and 2 when a
		/// stream was handed to the data connection. The first OnDownloadFile call (true) receives
		/// the mapped local path in array2 and may change it or set an error code. Mapping errors
		/// are swallowed and leave the path empty.
		/// </summary>
		public int PrepareDownload (string v, string[] z)
		{
			int[] array = new int[] { 0 };
			string[] array2 = new string[] { "" };
			if ( this.downloadStream == null && this.GetAccountHome ().Length > 0 )
			{
				try
				{
					SchemaPath localPath = ConvertPathToActual (v);
					if (localPath != null)
					{
						array2[0] = localPath.GetPath();
					}
				}
				catch ( Exception ) {}
			}
			this.downloadStream = null;
			this.svrConfig.OnDownloadFile (
				GetConnectionId (),
				v, udaHelper.CurrPosition (),
				true, array2, array, z );
			if ( array [ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], z[ 0 ] );
				this.udaHelper.Abort ();
				return 1;
			}
			// Non-empty fileData takes priority over both a local file and downloadStream, because
			// the branch below replaces downloadStream with a memory stream.
			bool flag = this.fileData == null || this.fileData.Length == 0;
			if ( ( this.downloadStream == null & flag ) && !StringHelper.IsNullOrEmpty ( array2 [ 0 ] ) )
			{
				this.transferLocalPath = array2[0];
				SchemaPath localPath = new SchemaPath ( array2[ 0 ] );
				if ( localPath.IsFile () )
				{
					try
					{
						this.downloadStream = new FileReadStream ( localPath.GetPath() );
						// A positive position left by REST makes the file stream start at that
						// offset.
						if ( udaHelper.CurrPosition () > 0 )
						{
							((FileReadStream)this.downloadStream).Seek ( udaHelper.CurrPosition () );
							LogInfo ( "Restart transferring file from " + udaHelper.CurrPosition () + "." );
						}
						LogInfo ( "Downloaded server file at \"" + v 
							+ "\"(" + localPath.GetPath() + ")" );
					}
					catch ( IOException ex )
					{
						array [ 0 ] = 203;
						z [ 0 ] = "Failed to create input file stream: "
							+ ProtocolException.Describe ( ex );
						udaHelper.Abort ();
						return 1;
					}
				}
				else
				{
					array [ 0 ] = 203;
					z [ 0 ] = "File \"" + v + "\" does not exist.";
					udaHelper.Abort ();
					return 1;
				}
			}
			else if ( this.downloadStream != null & flag )
			{
				LogInfo ( "Downloaded server file at \"" + v + "\"(InputStream)" );
			}
			if ( !flag )
			{
				LogInfo ( "Downloaded server file at \"" + v + "\"(FileData)" );
				this.downloadStream = new MemoryDataStream ( this.fileData );
			}
			// After the stream is handed over, downFileName is set, which blocks other commands
			// until FinishTransfer. The dispatcher is signalled so the background transfer starts;
			// the caller sends no reply for result 2.
			if ( this.downloadStream != null)
			{
				this.udaHelper.SetDownloadStream ( this.downloadStream );
				this.downloadStream = null;
				this.downFileName = v;
				this.udaHelper.Send ( null );
				CollectionHelper.Signal ( base.dispatcher );
				return 2;
			}
			// Reached only when there is no file, no stream and no fileData; the second hook call
			// (false) decides between success and failure.
			this.svrConfig.OnDownloadFile ( GetConnectionId (), v, udaHelper == null ? 0L : udaHelper.CurrPosition (),
				false, array2, array, z );
			if ( array [ 0 ] != 0 )
			{
				OnError ( array [ 0 ], z [ 0 ] );
				udaHelper.Abort ();
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// z requests append and aa requests a unique name; z2 receives the error message and ba,
		/// if given, the final virtual name. A missing upload permission sets code 209, but the
		/// OnUploadFile hook that follows may clear it.
		/// </summary>
		public int PrepareUpload ( string v, bool z, 
			bool aa, string[] z2, string[] ba )
		{
			String fileName;		
			fileName = v;
			int[] array = new int[]{ 0 };
			if ( !this.user.CanUpload () )
			{
				array [ 0 ] = 209;
				z2 [ 0 ] = "No permission to upload file \"" + v + "\" for user \"" + this.user.GetName () + "\"";
			}
			string[] array2 = new String[]{ "" };
			if ( this.uploadStream == null && this.GetAccountHome ().Length > 0 )
			{
				try
				{
					SchemaPath localPath = this.ConvertPathToActual ( v );
					if ( localPath != null )
					{
						array2 [ 0 ] = localPath.GetPath ();
					}
				}
				catch ( Exception )
				{
				}
			}
			this.uploadStream = null;
			this.svrConfig.OnUploadFile ( GetConnectionId (),
				v, udaHelper == null ? 0L : udaHelper.CurrPosition (),
				StringHelper.EqualsIgnoreCase(this.currentCommand, "APPE"),
				StringHelper.EqualsIgnoreCase(this.currentCommand, "STOU"), true,
				array2, array, z2 );
			if ( array[ 0 ] != 0 )
			{
				OnError ( array[ 0 ], z2[ 0 ] );
				udaHelper.Abort ();
				return 1;
			}
			if ( this.uploadStream == null && !StringHelper.IsNullOrEmpty ( array2[ 0 ] ) )
			{
				this.transferLocalPath = array2[0];
				SchemaPath target = new SchemaPath(array2[0]);
				if (target.IsFile())
				{
					// With unique naming and an existing target, GetUniqueFile picks a new local
					// file and reports its extension and added suffix. The virtual name is rebuilt
					// the same way: if it returned ".txt" and "(1)", "report.txt" becomes
					// "report(1).txt".
					if (aa)
					{
						try
						{
							string existingPath = target.GetPath();
							string[] extension = new string[1];
							string[] suffix = new string[1];
							target = PathUtil.GetUniqueFile(existingPath, extension, suffix);
							if (v.EndsWith(extension[0], StringComparison.Ordinal))
							{
								v = StringHelper.SubstringRange(v, 0, v.Length - extension[0].Length) + suffix[0] + extension[0];
							}
							if (ba != null)
							{
								ba[0] = v;
							}
							fileName = v;
						}
						catch (IOException ex)
						{
							array[0] = 206;
							z2[0] = "Failed to get unique file name: " + ProtocolException.Describe(ex);
							this.udaHelper.Abort();
							return 1;
						}
					}
					else if (!this.svrConfig.IsOverwriteAllowed())
					{
						array[0] = 205;
						z2[0] = "The file \"" + v + "\" already exists and Overwrite is false.";
						this.udaHelper.Abort();
						return 1;
					}
				}
				try
				{
					string filePath = target.GetPath();
					// A positive restart position opens a resumable stream at that offset;
					// otherwise a new output stream is opened, appending when z is true.
					if (this.udaHelper.CurrPosition() > 0)
					{
						this.uploadStream = new ResumableFileStream(filePath, true);
						((ResumableFileStream)this.uploadStream).Seek(this.udaHelper.CurrPosition());
						this.LogInfo("Restart transferring file from " + this.udaHelper.CurrPosition() + ".");
					}
					else
					{
						this.uploadStream = new StreamWrapper(new FileOutputStream(filePath, z));
					}
					this.LogInfo("Uploaded client file to server at \"" + fileName + "\"(" + filePath + ")");
				}
				catch (IOException ex2)
				{
					array[0] = 203;
					z2[0] = "Failed to create output file stream: " + ProtocolException.Describe(ex2);
					this.udaHelper.Abort();
					return 1;
				}
			}
			else if (this.uploadStream != null)
			{
				this.LogInfo("Uploaded client file to server at \"" + fileName + "\"(OutputStream)");
			}
			// When neither a local path nor a hook-supplied stream exists, the data goes to a
			// ClientStreamAdapter on this session.
			if (this.uploadStream == null)
			{
				this.LogInfo("Uploaded client file to server at \"" + fileName + "\"(FileData)");
				this.uploadStream = new ClientStreamAdapter(this, z);
			}
			if (this.uploadStream != null)
			{
				this.udaHelper.SetUploadStream(this.uploadStream);
				this.uploadStream = null;
				this.downFileName = fileName;
				this.udaHelper.StartReceive();
				CollectionHelper.Signal(base.dispatcher);
				return 2;
			}
			array[0] = 206;
			z2[0] = "The home directory is empty and an output stream is not specified.";
			this.udaHelper.Abort();
			return 1;
		}

		/// <summary>
		/// Follows the pattern the other file operations share: permission check, first hook (true)
		/// that may clear or set the error, then the local delete when a home directory exists, and
		/// a second hook (false) that sees the local result and may override it. Any non-zero code
		/// is reported through OnError and gives false.
		/// </summary>
		public bool DeleteFile ( String v, String[] z )
		{
			int[] array = new int[]
			{
				0
			};
			if ( !this.user.CanDelete () )
			{
				array [ 0 ] = 209;
				z [ 0 ] = "No permission to delete file \"" + v 
					+ "\" for user \"" + this.user.GetName () + "\"";
			}
			this.svrConfig.OnDeleteFile ( GetConnectionId (), v, true, array, z );
			if ( array[ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], z[ 0 ] );
				return false;
			}
			if ( this.GetAccountHome ().Length > 0 )
			{
				SchemaPath localPath = this.ConvertPathToActual (v);
				if ( localPath.IsFile () )
				{
					if ( !localPath.Delete () )
					{
						array[ 0 ] = 207;
						z[ 0 ] = "The file \"" + v + "\" cannot be deleted.";
					}
					else
					{
						this.LogInfo ( "Deleted file \"" + v + "\" successfully" );
					}
				}
				else
				{
					array [ 0 ] = 207;
					z [ 0 ] = "The file \"" + v + "\" does not exist.";
				}
			}
			this.svrConfig.OnDeleteFile ( GetConnectionId (), v, false, array, z );
			if ( array [ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], z[ 0 ] );
				return false;
			}
			return true;
		}

		/// <summary>
		/// The target skips MapPath when the source is a directory, so directories are renamed
		/// inside the home directory without the server's path mapping.
		/// </summary>
		public bool RenameFile ( String v, String z, String[] aa )
		{
			int[] array = new int[]{ 0 };
			if ( !this.user.CanRename () )
			{
				array [ 0 ] = 209;
				aa [ 0 ] = "No permission to rename \"" + v + "\" to \"" + z 
					+ "\" for user \"" + this.user.GetName () + "\"";
			}
			this.svrConfig.OnRenameFile ( GetConnectionId (), v, z, true, array, aa );
			if ( array[ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], aa[ 0 ] );
				return false;
			}
			if ( this.GetAccountHome ().Length > 0 )
			{
				SchemaPath source = this.ConvertPathToActual ( v );
				SchemaPath target = this.ConvertPathToActual ( z, source.IsDirectory () );
				if ( !source.RenameTo ( target ) )
				{
					array [ 0 ] = 208;
					aa [ 0 ] = "Failed to rename file \"" + v + "\" to \"" + z + "\"";
				}
				else
				{
					try
					{
						this.LogInfo ( "Renamed file \"" + v + "\" to \"" + z + "\" successfully" );
					}
					catch ( Exception )
					{
					}
				}
			}
			this.svrConfig.OnRenameFile ( GetConnectionId (), v, z, false, array, aa );
			if ( array [ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], aa[ 0 ] );
				return false;
			}
			return true;
		}

		/// <summary>
		/// z must be "SIZE" or "MDTM"; the value goes to aa[0] and the message to as[0]. If the
		/// first hook fills aa[0], that value is returned at once and both the local lookup and the
		/// second hook are skipped.
		/// </summary>
		public bool GetFileAttribute ( String v, String z, String[] aa, String[] @as )
		{
			int[] array = new int[]
			{
				0
			};
			if ( z.Equals ( "SIZE" ) )
			{
				this.svrConfig.OnGetFileSize ( GetConnectionId (), v, true, aa, array, @as );
			}
			else if ( z.Equals ( "MDTM" ) )
			{
				svrConfig.OnGetModifiedTime(GetConnectionId(), v, true, aa, array, @as);
			}
			if ( array [ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], @as[ 0 ] );
				return false;
			}
			if ( aa [ 0 ].Length > 0 )
			{
				return true;
			}
			if ( this.GetAccountHome ().Length > 0 )
			{
				SchemaPath localPath = this.ConvertPathToActual(v);
				if (!localPath.Exists())
				{
					// A missing local file sets code 303, which the second hook may still clear.
					array[0] = 303;
					@as[0] = "The file \"" + v + "\" does not exist.";
				}
				else if (z.Equals("SIZE"))
				{
					// Size is written as a plain decimal byte count.
					aa[0] = string.Concat(localPath.Length());
				}
				else if (z.Equals("MDTM"))
				{
					ModifiedTimeFormatter formatter = new ModifiedTimeFormatter(localPath.LastModified());
					aa[0] = formatter.Format("");
				}
			}
			if ( z.Equals ( "SIZE" ) )
			{
				this.svrConfig.OnGetFileSize ( GetConnectionId (), v, false, aa, array, @as );
			}
			else if ( z.Equals ( "MDTM" ) )
			{
				svrConfig.OnGetModifiedTime ( GetConnectionId (), v, false, aa, array, @as );
			}
			if ( array[ 0 ] != 0 )
			{
				this.OnError ( array[ 0 ], @as[ 0 ] );
				return false;
			}
			return true;
		}

		/// <summary>
		/// v is the verb (NLST, LIST, MLSD or MLST), which decides the output format, and z is the
		/// virtual path. If the first hook fills aa[0] or adds entries, that text is returned
		/// without listing the local directory or calling the second hook. Otherwise the local
		/// directory is listed and the second hook may replace the result.
		/// </summary>
		public bool ListDirectory ( string v, string z, string[] aa, string[] @as )
		{
			this.LogInfo("List directory \"" + z + "\"");
			int listFormat = (this.svrConfig == null) ? -1 : this.svrConfig.GetListFormat();
			int[] array = new int[] { 0 };
			string[] array2 = new string[] { "" };
			if (this.GetAccountHome().Length > 0)
			{
				array2[0] = PathUtil.ToLocalPath(this.GetAccountHome(), this.GetRootDirectory(), z);
			}
			this.dirEntries = new ObjectList2();
			this.svrConfig.OnListDirectory(this.GetConnectionId(), z, v, true, array2, aa, array, @as);
			if (array[0] != 0)
			{
				this.OnError(array[0], @as[0]);
				this.dirEntries = null;
				return false;
			}
			if (this.dirEntries.Count > 0)
			{
				aa[0] = PathUtil.FormatListing(v, z, this.newLine, this.user, this.dirEntries, listFormat, this);
				this.dirEntries = null;
			}
			if (aa[0].Length > 0)
			{
				return true;
			}
			if (!StringHelper.IsNullOrEmpty(array2[0]))
			{
				PathUtil.ListLocalDirectory(array2[0], z, v, this.newLine, aa, this.user, listFormat, array, @as);
			}
			this.dirEntries = new ObjectList2();
			this.svrConfig.OnListDirectory(this.GetConnectionId(), z, v, false, array2, aa, array, @as);
			if (array[0] != 0)
			{
				this.OnError(array[0], @as[0]);
				this.dirEntries = null;
				return false;
			}
			if (this.dirEntries.Count > 0)
			{
				aa[0] = PathUtil.FormatListing(v, z, this.newLine, this.user, this.dirEntries, listFormat, this);
				this.dirEntries = null;
			}
			return true;
		}

		/// <summary>
		/// The directory must exist under the home directory when there is one. That check fails
		/// without calling OnError or the second hook. currentDir is changed before the second hook
		/// runs, so a later hook error leaves the new directory in place even though false is
		/// returned.
		/// </summary>
		public bool ChangeDirectory(String v, String z, String[] aa)
		{
			int[] array = new int[] { 0 };
			this.svrConfig.OnChangeDirectory(GetConnectionId(), v, z, true, array, aa);
			if (array[0] != 0)
			{
				this.OnError(array[0], aa[0]);
				return false;
			}
			if (this.GetAccountHome().Length > 0
				&& !PathUtil.DirectoryExists(this.GetAccountHome(), this.GetRootDirectory(), z))
			{
				array[0] = 203;
				aa[0] = "Directory \"" + z + "\" does not exist.";
				return false;
			}
			this.SetCurrentDirectory(z);
			this.svrConfig.OnChangeDirectory(GetConnectionId(), v, z, false, array, aa);
			if (array[0] != 0)
			{
				this.OnError(array[0], aa[0]);
				return false;
			}
			return true;
		}

		public bool RemoveDirectory(string v, string[] z)
		{
			this.LogInfo("Remove directory \"" + v + "\"");
			int[] array = new int[] { 0 };
			if (!this.user.CanRemoveDirectory())
			{
				array[0] = 209;
				z[0] = "No permission to remove directory \"" + v + "\" for user \"" + this.user.GetName() + "\"";
			}
			this.svrConfig.OnRemoveDirectory(GetConnectionId(), v, true, array, z);
			if (array[0] != 0)
			{
				this.OnError(array[0], z[0]);
				return false;
			}
			if (this.GetAccountHome().Length > 0)
			{
				// The local path comes from ToLocalPath directly, so the server's MapPath hook is
				// not applied when removing a directory.
				string localDir = PathUtil.ToLocalPath(this.GetAccountHome(), this.GetRootDirectory(), v);
				SchemaPath m = new SchemaPath(localDir);
				if (m.IsDirectory())
				{
					if (!m.Delete())
					{
						array[0] = 207;
						z[0] = "The directory \"" + localDir + "\" cannot be deleted.";
					}
				}
				else
				{
					array[0] = 207;
					z[0] = "The directory \"" + localDir + "\" does not exist.";
				}
			}
			this.svrConfig.OnRemoveDirectory(GetConnectionId(), v, false, array, z);
			if (array[0] != 0)
			{
				this.OnError(array[0], z[0]);
				return false;
			}
			return true;
		}


		public bool CreateDirectory(string v, string[] z)
		{
			this.LogInfo("Create directory \"" + v + "\"");
			int[] array = new int[] { 0 };
			if (!this.user.CanCreateDirectory())
			{
				array[0] = 209;
				z[0] = "No permission to create directory \"" + v + "\" for user \"" + this.user.GetName() + "\"";
			}
			this.svrConfig.OnCreateDirectory(GetConnectionId(), v, true, array, z);
			if (array[0] != 0)
			{
				this.OnError(array[0], z[0]);
				return false;
			}
			if (this.GetAccountHome().Length > 0)
			{
				string localDir = PathUtil.ToLocalPath(this.GetAccountHome(), this.GetRootDirectory(), v);
				SchemaPath x = new SchemaPath(localDir);
				// An existing directory counts as success; only a failed create sets code 208.
				if (!x.IsDirectory() && !x.CreateDirectory())
				{
					array[0] = 208;
					z[0] = "Failed to create directory \"" + localDir + "\".";
				}
			}
			this.svrConfig.OnCreateDirectory(GetConnectionId(), v, false, array, z);
			if (array[0] != 0)
			{
				this.OnError(array[0], z[0]);
				return false;
			}
			return true;
		}

		/// <summary>
		/// z is the time string from MFMT. No hooks are called, and without a home directory
		/// nothing is changed but true is still returned.
		/// </summary>
		public bool SetModifiedTime(String v, String z, String[] aa)
		{
			if (this.GetAccountHome().Length > 0
				&& !PathUtil.SetFileModifiedTime(PathUtil.ToLocalPath(this.GetAccountHome(), this.GetRootDirectory(), v), z, aa))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Info lines are traced only at log level 1 or higher.
		/// </summary>
		public void LogInfo ( String v )
		{
			if ( this.GetLogLevel () >= 1 )
			{
				this.svrConfig.AddTrace ( GetConnectionId (), 1, v, "Info" );
			}
		}

		public override void OnError ( int v, string z )
		{
			this.svrConfig.ReportStatus ( this.GetConnectionId (), v, z);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so mode 1 is chosen for protection value 1, or for
		/// value 0 on a server port other than 21. For example, value 0 on port 990 gives 1, and
		/// value 0 on port 21 gives 3.
		/// </summary>
		internal override void ResolveTransferMode()
		{
			if ( this.DataChannelProtection () == 1 
				|| this.DataChannelProtection () == 0
					&& this.svrConfig.GetPort () != 21 )
			{
				this.securityMode = 1;
				return;
			}
			this.securityMode = 3;
		}
	}
}
