/*
 * Runs an SCP file transfer over a channel by sending an "scp -f" (download) or "scp -t" (upload)
 * exec command and then speaking the SCP line protocol of T, C, D and E headers with single
 * zero-byte acknowledgements. Download and Upload are resumable state machines keyed on gkm: with
 * base.t set each call advances one step and ProcessPending calls back in, otherwise the call
 * loops until the transfer ends. ReceiveData writes file bytes straight to outputStream while a
 * downloaded file is being received and otherwise queues bytes in replyBuffer for ReadReply and
 * CheckReply. Upload first flattens the local source into uploadQueue, then sends one queued entry
 * at a time. The lock on gkn keeps ReceiveData's writes apart from the cleanup of outputStream and
 * from reply parsing.
 */
using System;
using System.IO;
using MelmeTro;
using System.Runtime.CompilerServices;

namespace OAuthClient {
	internal sealed class ScpCommand : Channel {
		/// <summary>
		/// While false, Download's step 3 raises error 1102 when target.q() holds for the local
		/// file, and opens FileByteSink with !overwrite as its second argument.
		/// </summary>
		private bool overwrite;
		private bool recursive;
		private bool preserveTimes;
		/// <summary>
		/// Set when Download opened outputStream itself rather than taking destinationStream; it
		/// gates the An call in the step-5 cleanup.
		/// </summary>
		private bool createdOutput;
		/// <summary>
		/// While true, ReceiveData sends packet bytes to outputStream instead of replyBuffer;
		/// cleared once fileSize bytes have arrived or a write fails.
		/// </summary>
		private bool receivingFile;
		/// <summary>
		/// Whole-second values from a received T line or from UpdateFileTimes; FormatTime
		/// multiplies them by 1000.
		/// </summary>
		private int modifiedTime;
		private int accessTime;
		/// <summary>
		/// Bytes of the current file counted so far, compared against fileSize to decide when the
		/// file is complete.
		/// </summary>
		private long bytesTransferred;
		/// <summary>
		/// When non-null, Download writes into this stream instead of opening a file at
		/// currentLocalPath.
		/// </summary>
		private DataStream destinationStream;
		/// <summary>
		/// When non-null, Upload sends this single stream instead of reading local files, and
		/// BuildCommandLine skips its local directory check.
		/// </summary>
		private DataStream sourceStream;
		/// <summary>
		/// Stream currently receiving file bytes, written by ReceiveData under the gkn lock.
		/// </summary>
		private DataStream outputStream;
		/// <summary>
		/// Null until Upload's first call builds it; each element is a ChannelSettings for a file
		/// to send or a directory to enter or leave, and it returns to null when the transfer
		/// finishes.
		/// </summary>
		private DirEntryList uploadQueue;
		private bool continueOnError = true;
		/// <summary>
		/// Upload calls (y).vO keepAliveInterval / 20 times after each C header, so the default of
		/// 20 gives one call and 100 gives five.
		/// </summary>
		private int keepAliveInterval = 20;
		/// <summary>
		/// -1 until a C header or queue entry supplies the size; a size of 0 makes the progress
		/// percent -1.
		/// </summary>
		private long fileSize = -1L;
		private string commandLine = "";
		private string remoteDirectory = "";
		private string fileName = "";
		private string localPath = "";
		/// <summary>
		/// Starting mode for upload C headers, handed to (y).nR in a one-element array whose first
		/// element is what gets sent; on download it takes each received C header's mode.
		/// </summary>
		private string filePermissions = "0600";
		/// <summary>
		/// Mode placed in upload D lines the same way; on download each received D header's mode
		/// replaces it.
		/// </summary>
		private string directoryPermissions = "0700";
		private string currentLocalPath = "";
		private string currentFileName = "";
		private string currentRemotePath = "";
		/// <summary>
		/// Header line read in Download step 1 and parsed in step 2.
		/// </summary>
		private string currentLine = "";
		/// <summary>
		/// Channel bytes that are not file content, read from the front by ReadReply and CheckReply
		/// under the gkn lock.
		/// </summary>
		private MemoryBuffer replyBuffer = new MemoryBuffer();
		/// <summary>
		/// Names of directories opened by received D lines and not yet closed by E lines; BuildPath
		/// joins them onto the local and remote base paths.
		/// </summary>
		private DirEntryList directoryStack = new DirEntryList();
		public ScpCommand(string name) : base(name) {
		}
		
		public void SetRecursive(bool value) {
			recursive = value;
		}
		
		public void SetContinueOnError(bool value) {
			continueOnError = value;
		}
		
		public void SetPreserveTimes(bool value) {
			preserveTimes = value;
		}
		
		public void SetKeepAliveInterval(int value) {
			this.keepAliveInterval = value;
		}
		
		public void SetDirectoryPermissions(string value) {
			this.directoryPermissions = value;
		}
		
		public bool IsRecursive() {
			return recursive;
		}
		
		public bool IsContinueOnError() {
			return continueOnError;
		}
		
		public bool IsPreserveTimes() {
			return preserveTimes;
		}
		
		public int GetKeepAliveInterval() {
			return this.keepAliveInterval;
		}
		
		public string GetCommandLine() {
			return commandLine;
		}
		
		public string GetModifiedTime() {
			return this.FormatTime(modifiedTime);
		}
		
		public string GetAccessTime() {
			return this.FormatTime(this.accessTime);
		}
		
		public string GetRemoteDirectory() {
			return remoteDirectory;
		}
		
		public string GetFileName() {
			return this.fileName;
		}
		
		public string GetLocalPath() {
			return localPath;
		}
		
		public string GetDirectoryPermissions() {
			return this.directoryPermissions;
		}
		
		public DataStream GetDestinationStream() {
			return destinationStream;
		}
		
		public DataStream GetSourceStream() {
			return this.sourceStream;
		}
		
		/// <summary>
		/// Download uses SCP's -f (source) flag and upload -t (sink), adding p for preserveTimes
		/// and r for recursive, so a download of f.txt from /data with both set gives "scp -fpr
		/// /data/f.txt". For an upload from local files whose localPath has a wildcard or passes
		/// EG, the target becomes the remote parent directory with a trailing '/', matching where
		/// Upload queues its entries.
		/// </summary>
		public void BuildCommandLine(bool download) {
			string remotePath = AppendSeparator(remoteDirectory, '/') + this.fileName;
			string options = (download ? "-f" : "-t") + (preserveTimes ? "p" : "") + (recursive ? "r " : " ");
			if (!download && this.sourceStream == null) {
				if (HasWildcard(localPath) || new FileInfoPath(localPath).EG()) {
					remotePath = AppendSeparator(GetParentPath(remotePath), '/');
				}
			}
			commandLine = "scp " + options + QuotePath(remotePath);
		}
		
		/// <summary>
		/// Restores settings and per-transfer fields to their declared defaults and swaps in a
		/// fresh replyBuffer and directoryStack, so leftover reply bytes or open directories are
		/// not read again.
		/// </summary>
		public override void Reset() {
			overwrite = false;
			recursive = false;
			continueOnError = true;
			preserveTimes = false;
			createdOutput = false;
			receivingFile = false;
			this.keepAliveInterval = 20;
			modifiedTime = 0;
			this.accessTime = 0;
			this.fileSize = -1L;
			bytesTransferred = 0L;
			commandLine = "";
			remoteDirectory = "";
			this.fileName = "";
			localPath = "";
			currentLocalPath = "";
			currentFileName = "";
			currentRemotePath = "";
			currentLine = "";
			filePermissions = "0600";
			this.directoryPermissions = "0700";
			destinationStream = null;
			this.sourceStream = null;
			outputStream = null;
			replyBuffer = new MemoryBuffer();
			directoryStack = new DirEntryList();
		}
		
		/// <summary>
		/// Copies settings, the command line and stream references from another ScpCommand, but no
		/// per-transfer progress such as times, sizes or the directory stack; w must be an
		/// ScpCommand or the casts throw InvalidCastException.
		/// </summary>
		public override void CopyFrom(Channel w) {
			overwrite = ((ScpCommand)w).overwrite;
			recursive = ((ScpCommand)w).recursive;
			continueOnError = ((ScpCommand)w).continueOnError;
			preserveTimes = ((ScpCommand)w).preserveTimes;
			this.keepAliveInterval = ((ScpCommand)w).keepAliveInterval;
			commandLine = ((ScpCommand)w).commandLine;
			remoteDirectory = ((ScpCommand)w).remoteDirectory;
			this.fileName = ((ScpCommand)w).fileName;
			localPath = ((ScpCommand)w).localPath;
			this.directoryPermissions = ((ScpCommand)w).directoryPermissions;
			filePermissions = ((ScpCommand)w).filePermissions;
			destinationStream = ((ScpCommand)w).destinationStream;
			this.sourceStream = ((ScpCommand)w).sourceStream;
			outputStream = ((ScpCommand)w).outputStream;
		}
		
		/// <summary>
		/// Resumes whichever transfer base.h records (1 is set by Download, 2 by Upload), and only
		/// when base.t is set.
		/// </summary>
		public override void ProcessPending() {
			if(base.t) {
				if(base.h == 1) {
					Download();
					return ;
				}
				if(base.h == 2) {
					Upload();
				}
			}
		}
		
		/// <summary>
		/// Logs the command line and passes it with "exec" to requests.H, so BuildCommandLine must
		/// run first or an empty command goes out.
		/// </summary>
		public override void ReportExecution(IChannelRequests requests) {
			base.ReportExecution(requests);
			y.pd("SCP command: " + this.GetCommandLine());
			requests.H((IChannel)this, "exec", this.GetCommandLine());
		}
		public string Download() {
			string remotePath = AppendSeparator(remoteDirectory, '/') + (this.fileName);
			// Several entries may arrive when recursive is set or the remote name has a wildcard;
			// then warnings and per-file failures go to (y).c and are skipped instead of thrown.
			bool multiple = recursive || HasWildcard(remotePath);
			// base.h is 0 only before the first step, so this setup and the first E(ack) run once
			// per transfer; in SCP the sink's opening zero byte lets the source start.
			if(base.h == 0) {
				directoryStack.Clear();
				base.h = 1;
				base.d = null;
				if(base.t)
					q = y.Ib();
				E(ack);
			}
			bool asyncMode;
			CryptoException error;
			// With base.t set the body runs once per call and returns; otherwise it repeats until
			// one of the breaks below.
			do {
				if(y != null && !(y).sQ() || lf() || (y).V())
					break;
				else if(base.d != null) {
					lv();
					while(!lf()) (y).vO();
					break;
				}
				try {
					switch(gkm) {
						// Per-entry state is cleared before each header; the break lets the next
						// pass read that header.
						case 0:
							createdOutput = false;
							receivingFile = false;
							this.fileSize = -1L;
							bytesTransferred = 0L;
							currentLocalPath = "";
							currentFileName = "";
							currentRemotePath = "";
							currentLine = "";
							gkm = 1;
							break;
						case 1:
							try {
								currentLine = ReadReply(false);
							} catch(CryptoException readError) {
								// A warning reply (1104) during a multi-entry download is passed
								// to (y).c and skipped; any other code, or any code for a single
								// file, is rethrown.
								if(continueOnError & multiple && readError.H() == 1104) {
									if(y != null)
										(y).c(q, readError.H(), readError.g());
								}
								else
									throw new CryptoException(readError.H(), readError.g());
							}
							if(StringUtil.al(currentLine)) break;
							if(lf()) {
								try {
									ReadReply(true);
									break;
								}
								catch(CryptoException drainError) {
									if(continueOnError & multiple && drainError.H() == 1104)
										(y).c(q, drainError.H(), drainError.g());
									else
										throw new CryptoException(drainError.H(), drainError.g());
									break;
								}
							}
							gkm = 2;
							goto case 2;
						case 2:
							// A T line such as "T100 0 200 0" sets modifiedTime to 100; the next
							// "0" parses as 0 and leaves accessTime at 0, so 200 fills it and the
							// final 0 stops the scan. Non-numeric tokens are ignored.
							if(currentLine.StartsWith("T", System.StringComparison.Ordinal)) {
								StringSplitter tokens = new StringSplitter(StringUtil.hi(currentLine, 1), " ", false);
								modifiedTime = 0;
								this.accessTime = 0;
								while(tokens.c()) {
									string token = tokens.M();
									if(token.Trim().Length != 0) {
										try {
											if(modifiedTime == 0)
												modifiedTime = int.Parse(token);
											else if(this.accessTime == 0)
												this.accessTime = int.Parse(token);
											else
												break;
										}
										catch(System.Exception) {}
									}
								}
								E(ack);
								gkm = 0;
								goto case 0;
							}
							else if(currentLine.StartsWith("E", System.StringComparison.Ordinal)) {
								// E closes the innermost open directory: its paths are built while
								// the name is still on directoryStack, then it is popped.
								currentRemotePath = BuildPath(GetParentPath(remotePath), directoryStack, '/');
								currentLocalPath = BuildPath(localPath, directoryStack, pathSeparator);
								(y).nz(q, 1, currentLocalPath, "", currentRemotePath);
								directoryStack.RemoveAt(directoryStack.Count - 1);
								E(ack);
								gkm = 0;
								goto case 0;
							}
							else {
								// Splits the header after its type letter at the first two spaces
								// into mode, size and name, the SCP layout <mode> <size> <name>; a
								// name containing spaces stays whole because only two splits are
								// made.
								string line = currentLine.Trim();
								int space = line.IndexOf(' ');
								string mode = StringUtil.c(line, 1, space);
								string rest = StringUtil.hi(line, space + 1);
								space = rest.IndexOf(' ');
								long size = StringUtil.hf(StringUtil.c(rest, 0, (0) + (space)), 10);
								string name = StringUtil.hi(rest, (0) + (space + 1));
								// Names that are empty, ".", "..", or contain '/', '\' or the
								// local separator are refused with 1103, so each received entry
								// stays one path component under the current directory.
								if(!IsValidEntryName(name)) {
									throw new CryptoException(1103, "SCP protocol error. " + StringUtil.hi(currentLine, 1));
								}
								// D opens a directory: the name is pushed on directoryStack before
								// the paths are built, so it becomes their last component, and its
								// mode replaces directoryPermissions.
								if(currentLine.StartsWith("D", System.StringComparison.Ordinal)) {
									directoryStack.Add(name);
									currentRemotePath = BuildPath(GetParentPath(remotePath), directoryStack, '/');
									currentLocalPath = BuildPath(localPath, directoryStack, pathSeparator);
									this.directoryPermissions = mode;
									(y).nR(q, 1, currentLocalPath, "", currentRemotePath, new string[]{mode});
									FileInfoPath directory = new FileInfoPath(currentLocalPath);
									directory.EN();
									E(ack);
									gkm = 0;
									goto case 0;
								}
								else if(currentLine.StartsWith("C", System.StringComparison.Ordinal)) {
									currentRemotePath = BuildPath(GetParentPath(remotePath), directoryStack, '/');
									currentFileName = name;
									bool isDirectory = false;
									// For a single file, localPath is the target unless EG holds
									// for it, in which case the remote name is appended; with
									// multiple entries the name always goes under localPath plus
									// the directory stack.
									if(!multiple) {
										currentLocalPath = localPath;
										isDirectory = new FileInfoPath(currentLocalPath).EG();
									}
									if(multiple | isDirectory) {
										currentLocalPath = BuildPath(localPath, directoryStack, pathSeparator) + (currentFileName);
									}
									(y).nR(q, 1, currentLocalPath, currentFileName, currentRemotePath, new string[]{mode});
									this.fileSize = size;
									filePermissions = mode;
								}
								else
									throw new CryptoException(1103, "SCP protocol error. " + StringUtil.hi(currentLine, 1));
							}
							if((y).V()) break;
							gkm = 3;
							goto case 3;
						case 3:
							// destinationStream takes precedence; only when it is null does this
							// step open a file at currentLocalPath.
							outputStream = destinationStream;
							if(outputStream == null) {
								FileInfoPath target = new FileInfoPath(currentLocalPath);
								if(!overwrite && target.q()) {
									string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
									// In a multi-entry transfer the refusal goes to (y).c, is sent
									// to the remote as an SCP warning by SendError, and the loop
									// moves on to the next header; for a single file it is thrown
									// before SendError is reached.
									if(multiple) {
										(y).c(q, 1102, message);
									}
									else
										throw new CryptoException(1102, message);
									SendError(message);
									gkm = 0;
									goto case 0;
								}
								try {
									outputStream = new FileByteSink(currentLocalPath, !overwrite);
								}
								catch(System.IO.IOException createError) {
									string createMessage = "Cannot create file: " + CryptoException.H(createError);
									if(multiple) {
										(y).c(q, 306, createMessage);
									}
									else
										throw new CryptoException(306, createMessage);
									SendError(createMessage);
									gkm = 0;
									goto case 0;
								}
								createdOutput = true;
							}
							// From here ReceiveData writes incoming bytes to outputStream.
							receivingFile = true;
							E(ack);
							gkm = 4;
							goto case 4;
						case 4:
							(y).vO();
							if(!(y).sQ()) {
								string disconnected = "Encountered error while waiting for packet: server disconnected.";
								throw new CryptoException(1001, disconnected);
							}
							// ReceiveData clears receivingFile after fileSize bytes or a write
							// error; the file is then acknowledged, passed to (y).nz and closed in
							// step 5.
							if(!receivingFile || base.d != null) {
								E(ack);
								(y).nz(q, 1, currentLocalPath, currentFileName, currentRemotePath);
								gkm = 5;
							}
							break;
					}
				}
				catch(System.Exception failure) {
					// Any failure becomes the CryptoException stored in base.d, goes to (y).c, and
					// sends the loop to cleanup; the next pass sees base.d and ends the transfer.
					if(failure is CryptoException)
						base.d = (CryptoException)failure;
					else
						base.d = new CryptoException(failure);
					(y).c(q, base.d.H(), base.d.g());
					gkm = 5;
				}
				if(gkm == 5) {
					// This lock matches ReceiveData's, so outputStream is not set to null while a
					// packet is being written to it.
					lock(gkn) {
						if(outputStream != null) {
							try {
								outputStream.fL();
							}
							catch(System.IO.IOException) {}
							if(createdOutput) {
								try {
									outputStream.An();
								}
								catch(System.IO.IOException) {}
							}
							outputStream = null;
						}
					}
					// Applies the T-line modified time to the local file when preserveTimes is
					// set.
					UpdateFileTimes(currentLocalPath, false);
					gkm = 0;
				}
			}
			while(!base.t);
			asyncMode = base.t;
			error = base.d;
			// Once lf() is true the transfer is finished: base.h returns to 0 so a later Download
			// starts fresh, and in asynchronous mode the code (0 when there was no error) goes to
			// y.nv.
			if(lf()) {
				if(destinationStream != null && y != null && y.sh()) {
					try {
						destinationStream.An();
					}
					catch(System.IO.IOException) {}
				}
				base.h = 0;
				if(asyncMode) {
					int code = error != null ? error.H() : 0;
					string description = error != null ? error.g() : "";
					y.nv(q, code, description, localPath, this.fileName, remoteDirectory);
				}
				base.V();
			}
			// Only synchronous callers get the stored error thrown.
			if(!asyncMode && error != null) {
				throw error;
			}
			return q;
		}
		
		public string Upload() {
			bool asyncMode;
			CryptoException error;
			// A null queue marks the first call: the transfer is set up and every item to send is
			// queued before any data moves.
			if(uploadQueue == null) {
				string remotePath = AppendSeparator(remoteDirectory, '/') + (this.fileName);
				bool fromDirectory = false;
				base.h = 2;
				base.d = null;
				if(base.t)
					q = y.Ib();
				uploadQueue = new DirEntryList();
				// A source stream is sent as one file named by the last component of the remote
				// path into its parent, with its Offset used as the size in the C header.
				if(this.sourceStream != null) {
					ChannelSettings entry = new ChannelSettings();
					entry.Stream = this.sourceStream;
					try {
						entry.Offset = this.sourceStream.vz();
					}
					catch(System.IO.IOException) {}
					UpdateFileTimes("", true);
					entry.FileName = "";
					entry.Label = GetFileNamePart(remotePath);
					entry.Note = GetParentPath(remotePath);
					entry.IsBuffered = (y).sh();
					uploadQueue.Add(entry);
				}
				else {
					string directory = "";
					string pattern = "*";
					if(HasWildcard(localPath)) {
						fromDirectory = true;
						directory = GetParentPath(localPath);
						pattern = GetFileNamePart(localPath);
					}
					else {
						FileInfoPath local = new FileInfoPath(localPath);
						if(local.EG()) {
							fromDirectory = true;
							directory = localPath;
						}
					}
					if(fromDirectory) {
						remotePath = GetParentPath(remotePath);
						AddDirectory(pattern, directory, remotePath);
					}
					else
						AddFile(localPath, remotePath);
				}
			}
			do {
				// The loop ends when the queue is empty; entries are taken from the front and
				// removed one at a time in step 5.
				if(uploadQueue.Count == 0 || (y).V())
					break;
				ChannelSettings current = (ChannelSettings)uploadQueue[0];
				try {
					// A stored error is rethrown into the catch below, which moves this entry to
					// cleanup.
					if(base.d != null)
						throw base.d;
					switch(gkm) {
						case 0:
							this.fileSize = current.Offset;
							bytesTransferred = 0L;
							gkm = 1;
							break;
						case 1:
							// Entries with a Tag are directory markers from AddDirectory:
							// IsEnabled true sends a D line with size 0 to enter, false sends E to
							// leave, and neither reads a reply before cleanup.
							if(current.Tag.Length > 0) {
								string line = "";
								if(current.IsEnabled) {
									string[] permissions = new string[]{this.directoryPermissions};
									(y).nR(q, 0, current.FileName, "", current.Label, permissions);
									line = "D" + (permissions[0]) + " 0 " + QuotePath(current.Tag) + ByteDefaults.y;
									E(StringUtil.ab(line));
								}
								else {
									line = "E" + ByteDefaults.y;
									E(StringUtil.ab(line));
									(y).nz(q, 0, current.FileName, "", current.Label);
								}
								gkm = 5;
							}
							else {
								// For a file, times are read from the local file first so the
								// optional T line carries them; the C header then announces mode,
								// size (Offset) and name, and each line's reply must pass
								// StringUtil.al or 1103 is thrown.
								UpdateFileTimes(current.FileName, true);
								string[] modes = new string[]{filePermissions};
								(y).nR(q, 0, current.FileName, current.Label, current.Note, modes);
								if(preserveTimes) {
									string times = "T" + (modifiedTime) + " 0 " + (this.accessTime) + " 0\n";
									E(StringUtil.ab(times));
									string timesReply = ReadReply(false);
									if(!StringUtil.al(timesReply)) {
										throw new CryptoException(1103, "SCP protocol error. " + (timesReply) + ".");
									}
								}
								string header = "C" + (modes[0]) + " " + (current.Offset) + " " + QuotePath(current.Label) + ByteDefaults.y;
								E(StringUtil.ab(header));
								string headerReply = ReadReply(false);
								if(!StringUtil.al(headerReply)) {
									throw new CryptoException(1103, "SCP protocol error. " + (headerReply) + ".");
								}
								for(int i = 0; i < this.keepAliveInterval / 20; i++) {
									(y).vO();
								}
								(y).TA(0);
								bytesTransferred = 0L;
								gkm = 4;
								goto case 4;
							}
							break;
						case 4:
							if(!(y).sQ()) {
								string disconnected = "Encountered error while waiting for packet: server disconnected.";
								throw new CryptoException(1001, disconnected);
							}
							try {
								// CheckReply does not wait, so data keeps flowing while an ack or
								// a complete 1 or 2 reply is picked up between chunks.
								CheckReply();
							}
							catch(CryptoException replyError) {
								throw new CryptoException(replyError.H(), replyError.g());
							}
							if(!(y).V()) {
								// At most 1024 bytes go out per pass; the next chunk is read on
								// the following pass.
								byte[] chunk = new byte[1024];
								int read = 0;
								try {
									read = (current.Stream).mT(chunk, 0, chunk.Length);
								}
								catch(System.Exception readError) {
									throw new CryptoException(readError);
								}
								if(read >= 0) {
									o(chunk, 0, read);
									(y).TA(0);
									bytesTransferred += read;
									// Exact multiples of 262144 bytes, that is every 256 full
									// chunks, trigger an extra (y).vO call.
									if(bytesTransferred % 262144L == 0L) {
										(y).vO();
									}
									byte[] data = StringUtil.P(chunk, 0, read);
									// Percent is bytesTransferred over fileSize, so 512 of 2048
									// gives 25; a zero size gives -1.
									int percent = this.fileSize != 0L ? (int)((double)bytesTransferred / (double)this.fileSize * 100d) : -1;
									(y).q(q, 0, current.FileName, current.Label, current.Note, bytesTransferred, percent, data);
									// After the last byte, ack goes to E and the remote's reply is
									// read before cleanup; a zero-size file gets here on its first
									// pass once the read returns 0.
									if(bytesTransferred >= this.fileSize) {
										(y).nz(q, 0, current.FileName, current.Label, current.Note);
										E(ack);
										ReadReply(false);
										gkm = 5;
									}
								}
							}
							break;
					}
				}
				catch(System.Exception failure) {
					if(failure is CryptoException)
						base.d = (CryptoException)failure;
					else
						base.d = new CryptoException(failure);
					(y).c(q, base.d.H(), base.d.g());
					gkm = 5;
				}
				if(gkm == 5) {
					// Only streams marked IsBuffered are closed here: every file opened by
					// AddFile, and a source stream only when (y).sh() was true at setup.
					if(current.IsBuffered) {
						try {
							current.Stream.An();
						}
						catch(System.IO.IOException) {}
					}
					uploadQueue.RemoveAt(0);
					// After the last entry, lv is called and the loop waits on (y).vO until lf()
					// is true.
					if(uploadQueue.Count == 0) {
						lv();
						while(!lf()) (y).vO();
					}
					gkm = 0;
				}
			}
			while(!base.t);
			asyncMode = base.t;
			error = base.d;
			// Same completion as Download, also dropping uploadQueue so the next Upload rebuilds
			// it; the asynchronous result goes to y.nA.
			if(lf()) {
				base.h = 0;
				uploadQueue = null;
				if(asyncMode) {
					int code = error != null ? error.H() : 0;
					string description = error != null ? error.g() : "";
					y.nA(q, code, description, localPath, this.fileName, remoteDirectory);
				}
				base.V();
			}
			if(!asyncMode && error != null) {
				throw error;
			}
			return q;
		}
		
		/// <summary>
		/// Queues entries of directory, each mapped to the same name under remotePath; pattern
		/// filters only files and is passed unchanged into subdirectories. Subdirectories are
		/// followed only when recursive, bracketed by an enter marker and a leave marker so the
		/// queue mirrors the tree: directory a holding file x yields enter a, x, leave a. Per-item
		/// errors go to (y).c and the item is skipped, except code 1001, which is rethrown.
		/// </summary>
		private void AddDirectory(string pattern, string directory, string remotePath) {
			// An empty directory, as GetParentPath gives for a bare name like "*.txt", means the
			// current directory.
			if(directory.Equals("")) {
				directory = ".";
			}
			FileInfoPath folder = null;
			try {
				folder = new FileInfoPath(directory).EX();
			}
			catch(System.IO.IOException openError) {
				string message = "Cannot open LocalFile: " + CryptoException.H(openError);
				(y).c(q, 303, message);
				return ;
			}
			string[] names = folder.Ek();
			if(names == null) {
				return ;
			}
			for(int index = 0; index < names.Length; index++) {
				string name = names[index];
				string localItem = AppendSeparator(directory, pathSeparator) + (name);
				string remoteItem = AppendSeparator(remotePath, '/') + (name);
				try {
					FileInfoPath item = new FileInfoPath(localItem);
					if(item.EG()) {
						if(recursive) {
							ChannelSettings entry = new ChannelSettings();
							entry.FileName = localItem;
							entry.Label = remoteItem;
							entry.Tag = name;
							entry.IsEnabled = true;
							uploadQueue.Add(entry);
							AddDirectory(pattern, localItem, remoteItem);
							entry = new ChannelSettings();
							entry.FileName = localItem;
							entry.Label = remoteItem;
							entry.Tag = name;
							entry.IsEnabled = false;
							uploadQueue.Add(entry);
						}
					}
					else if(FileComparer.q(name, pattern, !(('/' == pathSeparator)))) {
						AddFile(localItem, remoteItem);
					}
				}
				catch(CryptoException itemError) {
					if(itemError.H() == 1001) {
						throw itemError;
					}
					(y).c(q, itemError.H(), itemError.g());
				}
			}
		}
		
		/// <summary>
		/// Queues one local file with its opened reader; the size from file.k() becomes the C
		/// header size. Failures go to (y).c as 305 or 303 and the file is skipped rather than
		/// thrown.
		/// </summary>
		private void AddFile(string path, string remotePath) {
			FileInfoPath file = new FileInfoPath(path);
			if(!file.q()) {
				(y).c(q, 305, "Could not open file \"" + (path) + "\".");
				return ;
			}
			DataStream input = null;
			try {
				input = new FileReaderStream(path);
			}
			catch(System.IO.IOException openError) {
				string message = "Cannot open LocalFile: " + CryptoException.H(openError);
				(y).c(q, 303, message);
				return ;
			}
			ChannelSettings entry = new ChannelSettings();
			entry.Stream = input;
			entry.FileName = path;
			entry.Label = GetFileNamePart(remotePath);
			entry.Note = GetParentPath(remotePath);
			entry.Offset = file.k();
			entry.IsBuffered = true;
			uploadQueue.Add(entry);
		}
		
		/// <summary>
		/// Builds an SCP warning from byte 1, the message and ByteDefaults.r, the same terminator
		/// ReadReply looks for, and passes it to E.
		/// </summary>
		private void SendError(string message) {
			MemoryBuffer buffer = new MemoryBuffer();
			buffer.u(((byte)1));
			buffer.V(message);
			buffer.Y(ByteDefaults.r);
			E(buffer.t());
		}
		
		/// <summary>
		/// Reads one SCP reply from replyBuffer under the gkn lock, calling (y).vO each pass so
		/// data can arrive. A leading 0 byte yields an empty line; a leading 1 or 2 waits for the
		/// terminator and throws 1104 or 1103 with the text after the code byte; anything else
		/// returns the text up to the terminator. With once set it makes one pass and returns
		/// whatever it found, possibly empty; otherwise it stops when lf() is true, or throws 1001
		/// once (y).sQ() is false.
		/// </summary>
		private string ReadReply(bool once) {
			string line = "";
			while(!lf() | once) {
				lock(gkn) {
					(y).vO();
					if(replyBuffer.r() > 0) {
						int end = -1;
						if(replyBuffer.PO(0) == 0) {
							replyBuffer.W(0, 1);
							break;
						}
						if(replyBuffer.PO(0) == 1 || replyBuffer.PO(0) == 2) {
							end = replyBuffer.PP(ByteDefaults.r);
							if(end > 0) {
								string message = StringUtil.bW(replyBuffer.hy(1, end));
								int code = replyBuffer.PO(0) == 1 ? 1104 : 1103;
								replyBuffer.W(0, (0) + (end + 1));
								throw new CryptoException(code, message);
							}
						}
						else {
							end = replyBuffer.PP(ByteDefaults.r);
							if(end > 0) {
								line = StringUtil.bW(replyBuffer.hy(0, end));
								replyBuffer.W(0, (0) + (end + 1));
								break;
							}
						}
					}
				}
				if(once) {
					return line;
				}
				if(y != null && !(y).sQ()) {
					throw new CryptoException(1001, "Encountered error while waiting for packet: server disconnected.");
				}
			}
			return line;
		}
		
		/// <summary>
		/// Single look at replyBuffer with the same rules as ReadReply, except that other complete
		/// lines are passed to W without being returned, and nothing is waited for.
		/// </summary>
		private void CheckReply() {
			if(replyBuffer.r() > 0) {
				int end = -1;
				if(replyBuffer.PO(0) == 0) {
					replyBuffer.W(0, 1);
					return ;
				}
				if(replyBuffer.PO(0) == 1 || replyBuffer.PO(0) == 2) {
					end = replyBuffer.PP(ByteDefaults.r);
					if(end > 0) {
						string message = StringUtil.bW(replyBuffer.hy(1, end));
						int code = replyBuffer.PO(0) == 1 ? 1104 : 1103;
						replyBuffer.W(0, (0) + (end + 1));
						throw new CryptoException(code, message);
					}
				}
				else {
					end = replyBuffer.PP(ByteDefaults.r);
					if(end > 0) {
						replyBuffer.W(0, (0) + (end + 1));
					}
				}
			}
		}
		
		/// <summary>
		/// With read set, fills modifiedTime and accessTime with one value from the file at path,
		/// or from a new DateFormatter when q() is false, divided by 1000, and leaves both 0
		/// without preserveTimes. Without read, writes modifiedTime times 1000 back to path; a
		/// failure goes to (y).c as 1105 and is not thrown.
		/// </summary>
		private void UpdateFileTimes(string path, bool read) {
			if(read) {
				modifiedTime = this.accessTime = 0;
				if(preserveTimes) {
					if(new FileInfoPath(path).q()) {
						FileInfoPath file = new FileInfoPath(path);
						modifiedTime = (int)((file.F()) / 1000L);
						this.accessTime = modifiedTime;
					}
					else {
						DateFormatter now = new DateFormatter();
						modifiedTime = (int)((now.q()) / 1000L);
						this.accessTime = modifiedTime;
					}
				}
			}
			else {
				try {
					if(preserveTimes) {
						FileInfoPath file = new FileInfoPath(path);
						// The long literal widens the multiply, so a value like 2000000000 does
						// not overflow int.
						file.D(modifiedTime * 1000L);
					}
				}
				catch(System.Exception) {
					(y).c(q, 1105, "Failed to set the file time.(file:" + (path) + ")");
				}
			}
		}
		
		/// <summary>
		/// While a download is receiving a file, bytes go to outputStream up to the declared size:
		/// with fileSize 10 and 8 received, a 5-byte packet writes 2 and the other 3 are not kept.
		/// Any other packet is appended to replyBuffer for the reply readers. A write failure is
		/// stored in base.d as 304 so Download's step 4 moves to cleanup.
		/// </summary>
		public override void ReceiveData(ByteReader3 packet) {
			byte[] data = packet.Iv();
			if(base.h == 1 && receivingFile) {
				try {
					int count = (int)System.Math.Min(this.fileSize - bytesTransferred, data.Length);
					bytesTransferred += count;
					lock(gkn) {
						if(outputStream != null) {
							(outputStream).ms(data, 0, count);
						}
					}
					data = StringUtil.P(data, 0, count);
					int percent = this.fileSize != 0L ? (int)((double)bytesTransferred / (double)this.fileSize * 100d) : -1;
					(y).q(q, 1, currentLocalPath, currentFileName, currentRemotePath, bytesTransferred, percent, data);
					if(bytesTransferred >= this.fileSize) {
						receivingFile = false;
					}
				}
				catch(System.IO.IOException writeError) {
					string message = "Cannot write LocalFile: " + CryptoException.H(writeError);
					(y).c(q, 304, message);
					base.d = new CryptoException(304, message);
					receivingFile = false;
				}
			}
			else if(data.Length != 0) {
				(replyBuffer).Y(data);
			}
		}
		
		/// <summary>
		/// Seconds are widened to long before multiplying by 1000, then rendered as month/day/year
		/// with 24-hour time.
		/// </summary>
		private string FormatTime(int seconds) {
			return new DateFormatter(seconds * (long)1000L).H("MM/dd/yyyy HH:mm:ss");
		}
		
		/// <summary>
		/// Joins path and each stack entry with separator, ending in a separator: "/home" with [a,
		/// b] and '/' gives "/home/a/b/".
		/// </summary>
		private static string BuildPath(string path, DirEntryList parts, char separator) {
			path = AppendSeparator(path, separator);
			for(int index = 0; index < parts.Count; index++) {
				path = path + ((string)parts[index]) + (separator.ToString());
			}
			return path;
		}
		
		/// <summary>
		/// Adds separator unless path already ends in the local separator or '/': "dir" becomes
		/// "dir/" and "dir/" is unchanged.
		/// </summary>
		private static string AppendSeparator(string path, char separator) {
			if(StringUtil.al(path))
				return "";
			char last = path[path.Length - 1];
			if(last == pathSeparator || last == '/') {
				return path;
			}
			return path + (separator.ToString());
		}
		
		/// <summary>
		/// Wraps the path in double quotes only when it has a space or backslash and is not already
		/// quoted: my file gets quotes while a/b is unchanged.
		/// </summary>
		private static string QuotePath(string path) {
			if(StringUtil.al(path)) {
				return path;
			}
			if(path[0] == '"' && path[path.Length - 1] == '"') {
				return path;
			}
			if(path.IndexOf(' ') < (0) && path.IndexOf('\\') < (0)) {
				return path;
			}
			return "\"" + (path) + "\"";
		}
		
		private static bool IsValidEntryName(string name) {
			if(string.IsNullOrEmpty(name) || name == "." || name == "..") {
				return false;
			}
			return name.IndexOf('/') < 0 && name.IndexOf('\\') < 0 && name.IndexOf(pathSeparator) < 0;
		}
		
		/// <summary>
		/// '?', '*' and '&lt;' count as wildcards.
		/// </summary>
		private static bool HasWildcard(string path) {
			for(int index = 0; index < path.Length; index++) {
				char ch = path[index];
				if(ch == '?' || ch == '*' || ch == '<') {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Position of the later of the last '\' and the last '/', or -1 when neither occurs.
		/// </summary>
		private static int LastSeparatorIndex(string path) {
			int backslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if(backslash > slash) {
				slash = backslash;
			}
			return slash;
		}
		
		/// <summary>
		/// Splits at the last separator of either kind: "a/b/c" gives "a/b", "/a" gives "/", "C:\x"
		/// keeps the separator after the drive colon as "C:\", and a bare name gives "".
		/// </summary>
		private static string GetParentPath(string path) {
			int index = LastSeparatorIndex(path);
			if(index == 0) {
				return StringUtil.c(path, 0, (0) + (1));
			}
			if(index == -1) {
				return "";
			}
			if(index > ((0) + (1)) && path[index - 1] == ':') {
				return StringUtil.c(path, 0, (0) + (index + 1));
			}
			return StringUtil.c(path, 0, (0) + (index));
		}
		
		/// <summary>
		/// Text after the last separator, or the whole path when there is none: "a/b/c" gives "c".
		/// </summary>
		private static string GetFileNamePart(string path) {
			int index = LastSeparatorIndex(path);
			if(index == -1) {
				return path;
			}
			return StringUtil.hi(path, (0) + (index + 1));
		}
		
		/// <summary>
		/// A single zero byte, the SCP acknowledgement, passed to E wherever a header or file is
		/// accepted.
		/// </summary>
		private static byte[] ack = new byte[1];
		
		/// <summary>
		/// Separator for local paths; remote paths are built with '/'.
		/// </summary>
		private static char pathSeparator = FileInfoPath.Ey();
	}
}
