using System;
using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// Internal implementation handling the communication of SFTP-specific logic.
	/// </summary>
	internal sealed class SftpChannel : SessionChannelBase
	{
		private bool overwriteExisting;
		private bool windowsPaths;
		private int protocolVersion;
		private int filePermissions;
		// the number of bytes in each read/write request
		private int bufferSize;
		private bool processing;
		private int requestId;
		// the lock shared with the session
		private object syncRoot;
		// the time at which the cache is checked for eviction next
		private long nextCacheCheck;
		private int readState;
		private byte[] lengthBytes;
		private int lengthBytesRead;
		private int packetLength;
		private byte[] packetBuffer;
		private int packetBytesRead;
		private bool dispatching;
		private int handlerVersion;
		private ISftpChannelHandler handler;
		private IChannelContext context;
		private bool includeHidden;
		private bool preserveTimes;
		private bool followSymlinks;
		private long startOffset;
		private long maxTransferBytes;
		private long availableBytes;
		private long capacityBytes;
		private SftpFileAttributes cachedAttributes;
		private DataStream downloadStream;
		private DataStream uploadStream;
		private SftpFileAttributes currentEntryAttributes;
		private byte[] directoryHandle;
		private long transferOffset;
		private bool isClient = true;
		private int maxProtocolVersion = 3;
		private byte[] prefixBytes = EmptyBytes.r;
		private byte[] terminatorBytes = EmptyBytes.hml;
		// The collection of unfulfilled requests
		private ObjectList3 pendingRequests = new ObjectList3();
		// The collection of packets that have been received but have not been
		// processed yet.
		private ObjectList3 receivedPackets = new ObjectList3();
		// milliseconds a cached handle stays valid after its last use
		private int handleLifetime = 5000;
		// the cache of open remote file handles
		private Hashtable handleCache = new Hashtable();
		// the language tag sent with status replies
		private string statusLanguage = "";
		private bool normalizePaths = true;
		private bool caseInsensitiveMatch = true;
		private int realPathControl = 1;
		private int stallRetries = 1;
		private int maxOutstanding = 8;
		private string currentDirectory = "";
		private string targetPath = "";
		private string localFile = "";
		private string filterPattern = "";
		private string timeFormat = "";
		private string shellCommand = "";
		// milliseconds between cache evictions
		private int cacheCheckInterval = 2000;
		private string transferPath = "";

		//==================================================================
		// initializers
		//==================================================================
		internal SftpChannel( string channelType ) : base( channelType )
		{
			pendingRequests.Clear();
			receivedPackets.Clear();
			handleCache.Clear();
			pendingFlag = true;
			lengthBytes = new byte [4];
			Consume( 32768 );
			isClient = true;
			currentDirectory  = ".";
		}
		   
		internal SftpChannel( SshTransport transport, string channelType, string channelName ) : base( transport, channelType, channelName )
		{
			pendingRequests.Clear();
			receivedPackets.Clear();
			handleCache.Clear();
			pendingFlag = true;
			lengthBytes = new byte [4];
			syncRoot = transport.hmx;
			isClient = !( transport is ISftpChannelHandler );
			if ( transport is IChannelContext ) {
				context = ( IChannelContext )transport;
			}
			if ( transport is ISftpChannelHandler ) {
				handler = ( ISftpChannelHandler )transport;
			}
		}

		//==================================================================
		// helper methods
		//==================================================================
		public void SetOverwriteExisting( bool value )
		{
			overwriteExisting = value;
		}
	   
		public void SetWindowsPaths( bool value )
		{
			this.windowsPaths = value;
		}
	   
		public void SetMaxProtocolVersion( int value )
		{
			this.maxProtocolVersion = value;
		}
	   
		public void SetPendingWindow( int value )
		{
			this.filePermissions = value;
		}
	   
		public void Consume( int value )
		{
			// Clamps the request size to 4096..131072 bytes. The receive buffer gets 256 spare
			// bytes for headers and is never smaller than 32768. Example: 200000 becomes 131072
			// with a 131328-byte buffer, and 1000 becomes 4096 with a 32768-byte buffer.
			bufferSize = Math.Max ( 4096, Math.Min ( value, 131072 ) );
			int capacity = Math.Max ( bufferSize + 256, 32768 );
			packetBuffer = new byte [capacity];
		}
	   
		public void SetPrefixBytes( byte [] value )
		{
			prefixBytes = value;
		}
	   
		public void SetPrefix( string value )
		{
			prefixBytes = StringUtil2.xu ( value );
		}
	   
		public void SetTerminatorBytes( byte [] value )
		{
			terminatorBytes = value;
		}
	   
		public void SetTerminator( string value )
		{
			terminatorBytes = StringUtil2.xu ( value );
		}
	   
		public void SetCurrentDirectory( string value )
		{
			currentDirectory = value;
		}
	   
		public void SetTargetPath( string value )
		{
			targetPath = value;
			// A new target discards attributes cached for the old one.
			cachedAttributes = null;
		}
	   
		public void SetShellCommand( string value )
		{
			shellCommand = value;
		}
	   
		public void SetActive( bool value )
		{
			includeHidden = value;
		}
		public void SetPreserveTimes( bool value )
		{
			preserveTimes = value;
		}
		public void SetFollowSymlinks( bool value )
		{
			followSymlinks = value;
		}
		public void SetNormalizePaths( bool value )
		{
			normalizePaths = value;
		}
		public void SetCaseInsensitiveMatch( bool value )
		{
			caseInsensitiveMatch = value;
		}
		public void SetFilterPattern( string value )
		{
			filterPattern = value;
		}
		public void SetTimeFormat( string value )
		{
			timeFormat = value;
		}
		public void SetMaxOutstanding( int value )
		{
			maxOutstanding = value;
		}
		public void SetMaxTransferBytes( long value )
		{
			maxTransferBytes = value;
		}
		public void SetStallRetries( int value )
		{
			stallRetries = value;
		}
		public void SetCacheLifetime( int value )
		{	
			cacheCheckInterval = value;
		}
		public bool GetPendingWindow()
		{
			return windowsPaths;
		}
		public string GetCurrentDirectory()
		{
			return currentDirectory;
		}
		public string GetBufferedBytes()
		{
			return targetPath;
		}
		public bool GetIncludeHidden()
		{
			return includeHidden;
		}
		public bool GetBufferedCount()
		{
			return preserveTimes;
		}
		public bool GetRequiredLength()
		{
			return followSymlinks;
		}
		public bool HasBufferedData()
		{
			return normalizePaths;
		}
		public bool GetChannelType()
		{
			return caseInsensitiveMatch;
		}
		public string GetPrefixString()
		{
			return StringUtil2.xh ( prefixBytes );
		}
		public string GetTerminatorString()
		{
			return StringUtil2.xh ( terminatorBytes );
		}
		public string GetFilterPattern()
		{
			return filterPattern;
		}
		public string GetRemotePacketSize()
		{
			return timeFormat;
		}
		public string GetShellCommand()
		{
			return shellCommand;
		}
		public int GetFilePermissions()
		{
			return filePermissions;
		}
		public int GetMaxOutstanding()
		{
			return maxOutstanding;
		}
		public long GetMaxTransferBytes()
		{
			return maxTransferBytes;
		}
		public long GetTotalSpace()
		{
			return availableBytes;
		}
		public long GetFreeSpace()
		{
			return capacityBytes;
		}
		public int IsActive()
		{
			return stallRetries;
		}
		public int GetBufferSize()
		{
			return bufferSize;
		}
		public int RemoveFromSession()
		{
			return maxProtocolVersion;
		}
		public int IsEofSent()
		{
			return protocolVersion;
		}
		public SftpFileAttributes GetCurrentEntryAttributes()
		{
			return currentEntryAttributes;
		}
		public void GetSession()
		{
			readState = 0;
			lengthBytes = new byte [4];
			lengthBytesRead = 0;
			packetLength = 0;
			packetBuffer = null;
			Consume ( 32768 );
		}
	   
		/// <summary>
		/// Invalidate the current file attributes cache.
		/// </summary>
		public void ClearCachedAttributes()
		{
			cachedAttributes = null;
		}
	   
		/// <summary>
		/// Add a packet <b><i>received</i></b> from an SSH2 server to this
		/// collection.  The packet is added to the end of the collection.
		/// </summary>
		/// <param name="packet">
		///  The packet to add.
		/// </param>
		public void EnqueueReceivedPacket( PacketBuffer3 packet )
		{
			lock ( syncRoot )
				receivedPackets.Add( packet );
		}

		/// <summary>
		/// Remove a file from the local handle cache. This operation does not affect the remote file.
		/// </summary>
		/// <param name="path">The remote file path of the cache entry for removal.</param>
		public void InvalidateCache( string path )
		{
			// Returns at once when the cache is empty, so no lookups are made for the common case.
			if ( handleCache.Count == 0 )
				return;

			// Both flag values are tried because the entry may have been cached under either one.
			// Only the first handle found is removed.
			bool forWrite = true;
			byte[] handle = GetCachedHandle( path, forWrite );
			if ( null == handle ) {
				forWrite = false;
				handle = GetCachedHandle( path, forWrite );
			}

			if ( handle == null )
				return;

			// The key is rebuilt from the flag that actually matched, so the removal hits the same
			// entry that was returned.
			handleCache.Remove( path + forWrite );
			lock ( syncRoot )
				SendCloseHandle ( handle );
		}

		public void InvalidateCacheForPath( string directory, string remotePath )
		{
			string path = remotePath;
			// A path that already starts with the separator is used as is; any other path is
			// joined to the directory first.
			if ( !path.StartsWith ( FileHelpers.NormalizeSeparator( windowsPaths, "\\" ), StringComparison.Ordinal ) ) {
				path = FileHelpers.CombineWithSeparator( windowsPaths, directory, remotePath );
			}
			InvalidateCache ( path );
		}
	   
		// dequeue an item from the incoming Packet queue
		private void DequeuePacket()
		{
			lock ( syncRoot )
				receivedPackets.RemoveAt( 0 );
		}
	   
		// get the next item in the incoming Packet queue
		private PacketBuffer3 PeekPacket()
		{
			return ( PacketBuffer3 ) receivedPackets [0];
		}
	   
		// get the number of Packets in the incoming Packet queue
		private int GetReceivedCount()
		{
			return receivedPackets.Count;
		}
		// Add a file handle to the local cache
		private void CacheHandle ( string path, bool forWrite, byte [] handle )
		{
			// The key is the path followed by the bool's text ("True" or "False"), so the same
			// path can have one entry for each flag value.
			CacheEntry entry = new CacheEntry ( handle );
			entry.R = ArrayUtil.o () + handleLifetime;
			DictionaryUtil.h ( handleCache, path + forWrite, entry );
		}
		// Fetch a file handle from the local cache
		private byte [] GetCachedHandle ( string path, bool forWrite )
		{
			CacheEntry entry = ( CacheEntry ) DictionaryUtil.Y ( handleCache, path + forWrite );
			if ( entry == null )
				return null;

			// Each lookup pushes the expiry forward by handleLifetime, so a handle in steady use
			// is never evicted for age alone.
			entry.R = ArrayUtil.o () + handleLifetime;
			return entry.c;
		}

		private ObjectList3 EvictExpiredHandles ()
		{
			// Eviction runs only once the check time has passed or the cache reaches 500 entries,
			// so frequent calls stay cheap.
			if ( ArrayUtil.o () < nextCacheCheck && handleCache.Count < 500 )
				return null;

			long margin = 0;
			ObjectList3 expired = new ObjectList3();
			// Each pass widens the expiry margin by 500 ms until at most 500 entries remain.
			// Example: with 600 live entries the first pass removes only expired ones, and the
			// second also removes those due within 500 ms.
			do {
				System.Collections.IEnumerator keys = DictionaryUtil.h ( handleCache );
				while ( keys.MoveNext () ) {
					string key = ( string ) keys.Current;
					CacheEntry entry = ( CacheEntry ) DictionaryUtil.Y ( handleCache, key );
					if ( ArrayUtil.o () + margin > entry.R ) {
						handleCache.Remove ( key );
						expired.Add ( entry.c );
					}
				}
				margin += 500;

			} while ( handleCache.Count > 500 );

			// advance the cache expiration timer
			nextCacheCheck = ArrayUtil.o () + cacheCheckInterval;
			// Returns the removed handles rather than closing them here, because closing sends
			// packets and the caller decides when that happens.
			return expired;
		}
	   
		// queue a request to remain outstanding until it is serviced
		private void AddPendingRequest ( SftpRequest request )
		{
			lock ( syncRoot )
				pendingRequests.Insert ( 0, request );
		}
	   
		// get the outstanding request at the index.
		private SftpRequest GetPendingRequest ( int index )
		{
			return ( SftpRequest ) pendingRequests [index];
		}
	   
		// remove an outstanding request
		private void RemovePendingRequest ( SftpRequest request )
		{
			lock ( syncRoot )
				pendingRequests.re ( request );
		}
	   
		// get the number of outstanding requests
		private int GetPendingCount ()
		{
			return pendingRequests.Count;
		}
	   
		// close the cached handles that timed out
		private void CloseExpiredHandles ()
		{
			ObjectList3 expired = EvictExpiredHandles ();
			for ( int index = 0; expired != null && index < expired.Count; index++ )
				SendCloseHandle ( ( byte [] ) expired [index] );
		}

		/// <summary>
		/// A close for an evicted or invalidated handle. No caller waits on it, and the reply is
		/// matched through the pending list like any other.
		/// </summary>
		private void SendCloseHandle ( byte [] handle )
		{
			SftpRequest request = new SftpRequest ();
			request.A = 19;
			PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 4 );
			packet.WriteBlock ( handle );
			int id = SendPacket ( packet );

			request.Y ( id );
			request.W = 2;
			AddPendingRequest ( request );
		}

		// add new incoming data to the packet queue
		protected internal override void OnChannelMessage( PacketBuffer3 data )
		{
			// Reassembles SFTP packets from channel data that may split or join them at any byte.
			// readState 0 collects the 4-byte length prefix and readState 1 collects the body.
			// Both keep their progress across calls, so a packet can be finished by a later
			// message.
			int remaining = data.ReadInt32 ();
			int count = 0;
			// Example: a 10-byte message holding a length prefix of 20 plus 6 body bytes completes
			// the prefix, leaves packetBytesRead at 6 and waits for 14 more bytes in a later call.
			while ( remaining > 0 ) {
				if ( readState == 0 ) {
					count = Math.Min ( remaining, 4 - lengthBytesRead );
					data.ReadInto ( lengthBytes, lengthBytesRead, count );
					lengthBytesRead += count;
					remaining -= count;
					if ( lengthBytesRead >= 4 ) {
						packetLength = StringUtil2.GM ( lengthBytes, 0 );
						// A length with the top bit set reads as a negative int, and it would
						// break every count and buffer size below, so the channel stops here.
						if ( packetLength < 0 )
							throw new EdiException ( 1105, "Received invalid SFTP packet length: " + packetLength + "." );

						// The body counter must restart for every packet, because the buffer is
						// reused for each one.
						packetBytesRead  = 0;
						readState = 1;
					}
				} else {
					count = Math.Min ( remaining, packetLength - packetBytesRead  );
					// The buffer grows only as bytes actually arrive, so a large declared length
					// alone never allocates the whole packet up front.
					EnsurePacketCapacity ( packetBytesRead + count );
					data.ReadInto ( packetBuffer, packetBytesRead , count );
					packetBytesRead  += count;
					remaining -= count;
					if ( packetBytesRead  == packetLength ) {
						PacketBuffer3 packet = new PacketBuffer3 ( packetBuffer, 0, packetLength );
						// Advances past the type byte so handlers start reading at the request id.
						// GetPacketType still reads offset 0 directly.
						packet.ReadByte ();
						EnqueueReceivedPacket ( packet );
						// Only the serving side dispatches here. On the client side, OnClosed
						// drains the queue from the waiting caller's loop.
						if ( !isClient ) ProcessIncomingRequests ();
						// The length counter is reset only after a full packet, so a prefix split
						// across two messages is still assembled correctly.
						lengthBytesRead = 0;
						readState = 0;
					}
				}
			}
		}

		// grow the packet buffer as the packet data actually arrives
		private void EnsurePacketCapacity ( int required )
		{
			if ( required <= packetBuffer.Length )
				return;
			// Doubles the buffer, caps it at the declared packet length, and never goes below what
			// is needed now. Example: buffer 32768, packetLength 100000, required 40000 gives
			// 65536; the next growth stops at 100000.
			int capacity = Math.Max ( required, ( int ) Math.Min ( ( long ) packetBuffer.Length * 2, ( long ) packetLength ) );
			byte[] grown = new byte [capacity];
			// Only the bytes received so far are copied; the rest of the old buffer holds no data
			// for this packet.
			Buffer.BlockCopy ( packetBuffer, 0, grown, 0, packetBytesRead );
			packetBuffer = grown;
		}

		// process any incoming request packets in the order they were received.
		private void ProcessIncomingRequests ()
		{
			// Keeps a second thread from dispatching at the same time and answering requests out
			// of order. The flag is set under the lock and cleared in finally, so an exception
			// never leaves dispatch blocked.
			lock ( syncRoot ) {
				if ( dispatching ) return;
				dispatching  = true;
			}
			try {
				while ( GetReceivedCount () > 0 ) {
					PacketBuffer3 packet = PeekPacket ();
					// The packet is dequeued before it is handled, so a handler that throws cannot
					// cause the same packet to be processed again.
					DequeuePacket ();

					// fire the received packet bytes event
					if ( handler != null )
						handler.eH ( packet, false );

					switch ( GetPacketType ( packet ) ) {
					case 1: // SSH_FXP_INIT
						HandleInit( packet );
						break;
					case 16: // SSH_FXP_REALPATH
						HandleRealPath( packet );
						break;
					case 11: // SSH_FXP_OPENDIR
						HandleOpenDirectory( packet );
						break;
					case 12: // SSH_FXP_READDIR
						HandleReadDirectory( packet );
						break;
					case 4: // SSH_FXP_CLOSE
						HandleClose( packet );
						break;
					case 7: // SSH_FXP_LSTAT
					case 8: // SSH_FXP_FSTAT
					case 17: // SSH_FXP_STAT
						HandleStat( packet );
						break;
					case 13: // SSH_FXP_REMOVE
						HandleRemove( packet );
						break;
					case 18: // SSH_FXP_RENAME
						HandleRename( packet );
						break;
					case 15: // SSH_FXP_RMDIR
						HandleRemoveDirectory( packet );
						break;
					case 14: // SSH_FXP_MKDIR
						HandleMakeDirectory( packet );
						break;
					case 9: // SSH_FXP_SETSTAT
					case 10: // SSH_FXP_FSETSTAT
						HandleSetStat( packet );
						break;
					case 3: // SSH_FXP_OPEN
						HandleOpen( packet );
						break;
					case 5: // SSH_FXP_READ
						HandleRead( packet );
						break;
					case 6: // SSH_FXP_WRITE
						HandleWrite( packet );
						break;
					case 200: // SSH_FXP_EXTENDED
						HandleExtended( packet );
						break;
					default:
						base.GetSession ().LogInfo ( "Received unsupported SFTP packet type: " + GetPacketType ( packet ) + "." );
						// respond with ID and SSH_FX_OP_UNSUPPORTED
						SendStatus ( packet.ReadInt32 (), 8 );
						break;
					}
				}
			}
			finally {
				lock ( syncRoot )
					dispatching  = false;
			}
		}

		/// <summary>
		/// Delivers received responses and services the queued requests.
		/// </summary>
		public override void OnClosed ()
		{
			// Nothing is processed before a session exists; requests stay queued until then.
			if ( base.GetSession () == null )
				return;

			// Only one thread drives the request state machines at a time. A concurrent caller
			// calls DictionaryUtil.V with 20 on the lock object and returns without processing.
			lock ( syncRoot ) {
				if ( processing ) {
					DictionaryUtil.V ( syncRoot, 20 );
					return;
				}

				processing = true;
			}
			bool complete = true;

			try {
				// give fair weight to received packets first since they may unblock
				// the waiting requests
				while ( GetReceivedCount () > 0 ) {
					PacketBuffer3 response = PeekPacket ();
					DequeuePacket ();

					// deliver this response to the corresponding request
					int responseId = response.GetInt32 ( 1 );
					for ( int index = 0; index < GetPendingCount (); index++ ) {
						SftpRequest pending = GetPendingRequest ( index );
						// Only the first matching request receives the response; ids come from one
						// counter in SendPacket.
						if ( !pending.f ( responseId ) )
							continue;

						pending.V ( response );

						// Type-19 closes have no owner polling them, so they are finished here as
						// soon as their reply arrives.
						if ( pending.A == 19 )
							ProcessCloseResponse ( pending );

						break;
					}
				}

				// we must lock around accesses of the request queue because all requests
				// add themselves to this collection before they flush output
				lock ( syncRoot ) {
					int count = GetPendingCount ();
					// Walks from the end because requests remove themselves when they finish. This
					// keeps the lower indexes valid and, given the insert order, handles the
					// oldest request first.
					for ( int index = count - 1; index >= 0; index-- ) {
						SftpRequest request = GetPendingRequest ( index );
						// A channel-level error is passed to every pending request; each one then
						// fails with it on its next step.
						if ( lastError != null )
							request.gpm = lastError;

						switch ( request.A ) {
						case 18: // buffered write
							if ( !ProcessBufferedWrite ( request ) )
								// this request could not be completed because sufficient data is not
								// yet available.
								complete = false;
							continue;
						case 17: // buffered read
							if ( !ProcessBufferedRead ( request ) )
								// this request could not be completed because sufficient data is not
								// yet available.
								complete = false;
							continue;
						case 4: // upload
						case 5:
							ProcessUpload ( request );
							continue;
						case 3: // download
							ProcessDownload ( request );
							continue;
						case 14: // open remote file
							ProcessOpen ( request );
							continue;
						case 6: // delete file
							ProcessDelete ( request );
							continue;
						case 8: // list directory
							ProcessListDirectory ( request );
							continue;
						case 9: // make directory
							ProcessMakeDirectory ( request );
							continue;
						case 10: // remove directory
							ProcessRemoveDirectory ( request );
							continue;
						case 7: // rename
							ProcessRename ( request );
							continue;
						case 12: // set file attributes
							ProcessSetStat ( request );
							continue;
						case 20:
							ProcessExists ( request ); // check file exists
							continue;
						case 13: // get file attributes
							ProcessStat ( request );
							continue;
						case 21: // read link
							ProcessReadLink ( request );
							continue;
						case 22:
							ProcessRealPath ( request ); // canonicalize
							continue;
						case 16:
							ProcessSpaceAvailable ( request ); // file space available
							continue;

						case 23:
							ProcessOpenDirectory ( request );
							continue;

						case 24:
							ProcessOpenHandle ( request );
							continue;

						case 25:
							ProcessCloseHandle ( request );
							continue;
						}
					}

					// the pending error has been handed to every request
					lastError = null;
					// Expired handles are closed while the lock is held, alongside the other
					// request traffic.
					CloseExpiredHandles ();
				}
			}
			finally {
				// Cleared in finally so a failing request cannot block all later processing.
				processing = false;
			}
			// A buffered request lacked data, so OnClosed calls DictionaryUtil.V with 20 on the
			// lock object before calling OnIdle2.
			if ( !complete ) {
				lock ( syncRoot ) {
					DictionaryUtil.V ( syncRoot, 20 );
				}
				OnIdle2 ();
			}
		}

		protected internal void OnIdle2 ()
		{
		}

		/// <summary>
		/// Blocking buffered write: keeps driving the shared processing loop until this request
		/// reaches state 99.
		/// </summary>
		public void ExecuteRequest ( string directory, string remotePath, long offset, int length, byte [] data )
		{
			SftpRequest request = CreateRequest ( directory, remotePath, offset, length, data );

			try {
				while ( request.W != 99 ) {
					if ( base.IsEofSent () )
						throw new EdiException ( "Channel is closed." );

					if ( !base.GetSession ().Wd () )
						throw new EdiException ( "Connection disconnected." );

					OnClosed ();
				}
			}
			catch ( EdiException ex ) {
				// On a closed channel or dropped connection the request is removed so it does not
				// stay pending forever.
				RemovePendingRequest ( request );
				throw ex;
			}
		}

		public SftpRequest CreateRequest ( string directory, string remotePath, 
		               long offset, int length, byte [] data )
		{
			SftpRequest request = new SftpRequest ();
			request.A = 18; // buffered write
			request.d = directory;
			request.P = remotePath;
			request.gor = request.gos = offset;
			request.H = length;
			request.gow = data;
			// Reuses a cached open handle for this path if there is one. When there is none,
			// ProcessBufferedWrite opens the file first.
			request.Q = GetCachedHandle ( directory + remotePath, false );
			request.W = 0;
			AddPendingRequest ( request );

			return request;
		}

		public void ChangeDirectory ( string path )
		{
			// resolve the working directory
			if ( path == null || path.Length == 0 ) path = ".";
			if ( !StringUtil2.TQ ( currentDirectory ) )
				path = FileHelpers.CombineWithSeparator ( windowsPaths, currentDirectory, path );
			// The server resolves the path only while connected and with normalizePaths set;
			// otherwise the joined path is stored as it is.
			if ( base.GetSession () != null && base.GetSession ().Wd () && normalizePaths )
				path = ResolveRealPath ( EnsureTrailingSlash ( path ) );
			SetCurrentDirectory ( path );
		}

		public void CancelOperation ( string operationId )
		{
			lock ( syncRoot ) {
				// Cancelling only sets an error on the request. The request notices it on its next
				// processing step, sends no further packets, and then finishes.
				for ( int index = GetPendingCount () - 1; index >= 0; index-- ) {
					SftpRequest request = GetPendingRequest ( index );
					// locate the correct outstanding request
					if ( operationId.Equals ( request.gpg ) ) {
						// cancel the transfer
						request.gpm = new EdiException ( 1040, "Operation has been canceled." );
						// Stops at the first match, since an operation id belongs to one request.
						break;
					}
				}
			}
		}

		public string OpenRemoteFile ( bool async )
		{
			SftpRequest request = CreateOperation ( 14 );

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		/// <summary>
		/// Opens the remote file and closes the handle again straight away, so the open flags take
		/// effect without a handle staying open.
		/// </summary>
		private void ProcessOpen ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // setup phase - open the remote file
					// figure out what path is accurate
					string path = request.P;
					// Paths that do not start with the separator are joined to the request's
					// directory. The same rule is used by every operation below.
					if ( !request.P.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.P );
					}
					PacketBuffer3 openPacket = FileHelpers.CreateFileMessage ( request.d, path, request.A,
					                        0, protocolVersion,
					                        request.gpd, request.c, request.gpb,
					                        "\\", base.GetSession ().LX () );
					int openId = SendPacket ( openPacket );
					request.Y ( openId );
					request.W = 2;
					goto case 2;
				case 2: // the open has been flushed to the server, get response
					// State 2 waits without blocking: when no reply has arrived yet it calls uA on
					// the session and returns, so the loop can retry later.
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 102, 0, responseId, "Open remote file" );
					request.Q = response.ReadBlock ();
					request.o ();
					request.C ();
					request.W = 7;
					goto case 7;
				case 7: // close the handle again
					PacketBuffer3 closePacket = FileHelpers.CreateTypedMessage ( 4 );
					closePacket.WriteBlock ( request.Q );
					int closeId = SendPacket ( closePacket );
					request.Y ( closeId );
					request.W = 8;
					goto case 8;
				case 8: // (non-blocking) check for handle close response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int closeResponseId = request.D ();
					PacketBuffer3 closeResponse = request.b ();
					CheckResponse ( closeResponse, 101, 0, closeResponseId, "Close file handle" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				// Any failure, thrown here or set by a cancel, is reported through Xd and then
				// ends the operation in state 11, so the handle is never left half processed.
				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					int code = request.gpm == null ? 0 : request.gpm.n ();
					string message = request.gpm == null ? "" : request.gpm.q ();
					context.NO ( request.gpg, code, message, request.P, request.d );
				}
				// State 99 is what the wait loops look for; after it is set the request is removed
				// from the pending list.
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string DeleteFile ( bool async )
		{
			SftpRequest request = CreateOperation ( 6 );

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessDelete ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // setup phase - request the file removal
					// figure out what path is accurate
					string path = request.P;
					if ( !request.P.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.P );
					}
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 13 );
					packet.WriteEncoded ( path, base.GetSession ().LX () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the remove has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 101, 0, responseId, "File delete" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n ();
				string message = request.gpm == null ? "" : request.gpm.q ();
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					context.NX ( request.gpg, code, message, request.P, request.d );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}
	   
		public string RenameFile ( string newPath, bool async )
		{
			SftpRequest request = CreateOperation ( 7 );
			request.s = newPath;

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessRename ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // setup phase - request the rename
					// figure out what path is accurate
					string newPath = request.s;
					if ( !request.s.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						newPath = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.s );
					}
					// The old path is always joined to the directory, while the new path is joined
					// only when it is not already absolute.
					string oldPath = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.P );
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 18 );
					packet.WriteEncoded ( oldPath, base.GetSession ().LX () );
					packet.WriteEncoded ( newPath, base.GetSession ().LX () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the rename has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 101, 0, responseId, "File rename" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n ();
				string message = request.gpm == null ? "" : request.gpm.q ();
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					context.Xc ( request.gpg, code, message, request.P, request.d, request.s );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}
	   
		public bool IsDirectory ( bool async )
		{
			SftpRequest request = CreateOperation ( 20 );

			if ( async )
				return false;

			WaitForOperation ( request );
			return request.goy;
		}

		private void ProcessExists ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // setup phase - request the file properties
					// figure out what path is accurate
					string path = request.P;
					if ( !path.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, path );
					}
					// request the file properties
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 17 );
					packet.WriteEncoded ( path, base.GetSession ().LX () );
					// only send flags when protocol is 4 or greater.
					// in ver < 4 flags are not supported, so don't send them
					if ( protocolVersion >= 4 )
						packet.WriteInt32 ( 0x00000000 );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the stat has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();

					// Status 2 (no such file) is accepted here, so a missing file gives false
					// instead of an error.
					CheckResponse ( response, 105, 2, responseId, "Get file properties" );
					if ( GetPacketType ( response ) == 101 ) {
						// For a status reply, the result is true whenever the status is not 2. The
						// status code is read at offset 5, just after the type and the id.
						request.goy = response.GetInt32 ( 5 ) != 2;
					}
					else request.goy = GetPacketType ( response ) == 105;

					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}

			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public SftpFileAttributes GetFileAttributes ( bool async )
		{
			// A cached result is returned without a server round trip; SetTargetPath and
			// ClearCachedAttributes discard it.
			if ( cachedAttributes != null ) return cachedAttributes;

			SftpRequest request = CreateOperation ( 13 );

			// The async path returns null at once; the attributes become available on the request
			// later.
			if ( async ) return null;
		
			WaitForOperation ( request );
			return request.gpk;
		}
	   
		private void ProcessStat ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // setup phase - get the attributes from the remote file
					// figure out what path is accurate
					string path = request.P;
					if ( !path.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, path );
					}
					// "get this info on symlinks only" flag
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( request.gpc ? ( byte ) 7 : ( byte ) 17 );
					packet.WriteEncoded( path, base.GetSession ().LX () );
					// only send flags when protocol is 4 or greater.
					if ( protocolVersion >= 4 )
						packet.WriteInt32( 65535 );
					int id = SendPacket ( packet );
					request.Y( id );
					request.W = 2;
					goto case 2;
				case 2: // the stat has been flushed to the server, get response
					// (non-blocking)
					if ( request.a() == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse( response, 105, 0, responseId, "Get file properties" );

					request.gpk = new SftpFileAttributes ( response, protocolVersion );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string SetFileAttributes ( SftpFileAttributes attributes, bool async )
		{
			SftpRequest request = CreateOperation( 12 );
			request.gpk = attributes;

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}
	   
		private void ProcessSetStat ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0:
					// if permitted, open the remote file first
					if ( protocolVersion < 4 ) {
						request.W = 9;
						goto case 9;
					}
					request.W = 3;
					goto case 3;

				case 3: // setup phase - open the remote file
					PacketBuffer3 openPacket = FileHelpers.CreateFileMessage ( currentDirectory, targetPath, 14,
					                        startOffset, protocolVersion,
					                        filePermissions, overwriteExisting, windowsPaths,
					                        "\\", base.GetSession ().LX () );
					int openId = SendPacket ( openPacket );
					request.Y ( openId );
					request.W = 4;
					goto case 4;
				case 4: // the open has been flushed to the server, get response
					// (non-blocking)
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int openResponseId = request.D ();
					PacketBuffer3 openResponse = request.b ();
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote file" );
					request.Q = openResponse.ReadBlock ();
					request.o ();
					request.C ();
					request.W = 9;
					goto case 9;
				case 9: // set the file's properties
					PacketBuffer3 setPacket = null;
					// A handle gives FSETSTAT (10) and a missing handle gives SETSTAT (9) with the
					// joined path.
					if ( request.Q != null ) {
						setPacket = FileHelpers.CreateTypedMessage ( 10 );
						setPacket.WriteBlock ( request.Q );
					} else {
						string path = FileHelpers.CombineWithSeparator ( windowsPaths, currentDirectory, targetPath );
						setPacket = FileHelpers.CreateTypedMessage ( 9 );
						setPacket.WriteEncoded ( path, LN () );
					}

					request.gpk.Serialize ( setPacket, protocolVersion );
					int setId = SendPacket ( setPacket );
					request.Y ( setId );
					request.W = 10;
					goto case 10;

				case 10:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int setResponseId = request.D ();
					PacketBuffer3 setResponse = request.b ();
					CheckResponse ( setResponse, 101, 0, setResponseId, "Set file properties" );

					request.o ();
					request.C ();
					// The handle is closed only if this operation opened one.
					if ( request.Q != null ) {
						request.W = 7;
					}
					else {
						request.W = 11;
						break;
					}
					goto case 7;

				case 7: // get rid of file handle
					PacketBuffer3 closePacket = FileHelpers.CreateTypedMessage ( 4 );
					closePacket.WriteBlock ( request.Q );
					int closeId = SendPacket ( closePacket );
					request.Y ( closeId );
					request.W = 8;
					goto case 8;
				case 8: // close remote file (non-blocking)
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int closeResponseId = request.D ();
					PacketBuffer3 closeResponse = request.b ();
					CheckResponse ( closeResponse, 101, 0, closeResponseId, "Close file handle" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				case 11: //end the operation
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n ();
				string message = request.gpm == null ? "" : request.gpm.q ();
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					context.Ny ( request.gpg, code, message, request.P, request.d );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string CreateDirectory ( string path, bool async )
		{
			SftpRequest request = CreateOperation ( 9 );
			request.gpf = path;

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessMakeDirectory ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0:	// setup phase - split the path into its parts
					string root = "";
					// if the path starts with a / then make it an absolute path
					if ( request.gpf.StartsWith ( AlgorithmNames.Separator, StringComparison.Ordinal ) )
						root = "/";
					else
						root = request.d;
					string[] parts = StringUtil2.Gx ( request.gpf, AlgorithmNames.Separator );
					// gpf now holds the path built so far, and the remaining parts queue up in
					// gpl.
					request.gpf = root;

					for ( int index = 0; index < parts.Length; index++ )
						request.gpl.Add ( parts [index] );
					request.W = 1;
					goto case 1;
				case 1: // (non-blocking) check the next part of the path
					// When no parts are left, every level exists or has been created.
					if ( request.gpl.Count == 0 ) {
						request.W = 11; //ALL DONE!
						break;
					}

					request.gpf = FileHelpers.CombineWithSeparator ( request.gpb, request.gpf, ( string ) request.gpl [0] );
					request.gpl.RemoveAt ( 0 );

					// figure out what path is accurate
					if ( !request.gpf.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						request.gpf = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.gpf );
					}
					// request properties
					PacketBuffer3 statPacket = FileHelpers.CreateTypedMessage ( 17 );
					statPacket.WriteEncoded ( request.gpf, base.GetSession ().LX () );
					// only send flags when protocol is 4 or greater.
					// in ver < 4 flags are not supported, so don't send them
					if ( protocolVersion >= 4 )
						statPacket.WriteInt32 ( 0x00000000 );
					int statId = SendPacket ( statPacket );
					request.Y ( statId );
					request.W = 2;
					goto case 2;
				case 2: // the stat has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int statResponseId = request.D ();
					PacketBuffer3 statResponse = request.b ();
					// Status 2 is accepted so a missing level leads to creating it rather than to
					// an error.
					CheckResponse ( statResponse, 105, 2, statResponseId, "Get file properties" );
					request.o ();
					request.C ();

					// if the stat command indicated that there is
					// no such directory, then request to create it
					if ( GetPacketType ( statResponse ) == 101 ) {
						// Any status other than 2 (not found) is treated as existing and the walk
						// moves on. Only a missing level is created.
						if ( statResponse.GetInt32 ( 5 ) != 2 ) {
							request.W = 1;
							goto case 1;
						}

						request.W = 5;
						goto case 5;
					}

					if ( GetPacketType ( statResponse ) == 105 ) {
						request.W = 1;
						goto case 1;
					}

					request.W = 5;
					goto case 5;
				case 5: // (non-blocking) setup the request to make the directory
					PacketBuffer3 mkdirPacket = FileHelpers.CreateTypedMessage ( 14 );
					mkdirPacket.WriteEncoded ( request.gpf, base.GetSession ().LX () );
					// Writes an attribute flags field of zero, so no attributes are set on the new
					// directory.
					mkdirPacket.WriteInt32 ( 0x00000000 );
					// The extra type byte depends on maxProtocolVersion, not on the version
					// actually negotiated.
					if ( this.maxProtocolVersion >= 4 )
						mkdirPacket.WriteInt8 ( 0x00000002 );
					int mkdirId = SendPacket ( mkdirPacket );
					request.Y ( mkdirId );
					request.W = 6;
					goto case 6;

				case 6: // (non-blocking) check for the make directory response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}
					int mkdirResponseId = request.D ();
					PacketBuffer3 mkdirResponse = request.b () ;
					CheckResponse ( mkdirResponse, 101, 0, mkdirResponseId, "Make directory" );
					request.o ();
					request.C ();
					// After a successful create the walk continues with the next level. Example:
					// "a/b/c" with only "a" present stats a, stats and creates b, then stats and
					// creates c.
					request.W = 1;
					goto case 1;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n (); 
				string message = request.gpm == null ? "" : request.gpm.q (); 
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					context.tI ( request.gpg, code, message, request.d );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string RemoveDirectory ( string path, bool async )
		{
			SftpRequest request = CreateOperation ( 10 );
			request.gpf = path;

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessRemoveDirectory ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // setup phase - request removal
					// figure out what path is accurate
					string  path = "";
					// A path starting with the separator is sent as given; any other path is
					// joined to the request's directory.
					if ( request.gpf.StartsWith ( AlgorithmNames.Separator, StringComparison.Ordinal ) ) {
						path = request.gpf;
					}
					else {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.gpf );
					}
					// request directory removal
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 15 );
					packet.WriteEncoded ( path, base.GetSession ().LX () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the remove has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 101, 0, responseId, "Remove directory" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n (); 
				string message = request.gpm == null ? "" : request.gpm.q (); 
				// notify the end of the operation
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					context.NN ( request.gpg, code, message, request.gpf, request.d );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string ListDirectory ( bool async )
		{
			SftpRequest request = CreateOperation( 8 );

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessListDirectory ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // setup phase - open the remote directory
					request.W = 3;
					goto case 3;
				case 3: // (non-blocking) setup the request to open the directory
					PacketBuffer3 openPacket = FileHelpers.CreateTypedMessage ( 11 );
					openPacket.WriteEncoded ( request.d, base.GetSession ().LX () );
					int openId = SendPacket ( openPacket );
					request.Y ( openId );
					request.W = 4;
					goto case 4;
				case 4: // (non-blocking) check for directory existance response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int openResponseId = request.D ();
					PacketBuffer3 openResponse = request.b ();
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote directory" );
					request.Q = openResponse.ReadBlock ();
					request.o ();
					request.C ();
					string[] startInfo = new string [1] {""};
					// The listing start is reported only after the directory handle has been
					// obtained.
					context.Xv ( request.gpg, 1, "", request.P, request.d, startInfo );
					request.W = 1;
					goto case 1;
				case 1: // (non-blocking) setup the request to list the directory
					PacketBuffer3 readPacket = FileHelpers.CreateTypedMessage ( 12 );
					readPacket.WriteBlock ( request.Q );
					int readId = SendPacket ( readPacket );
					request.Y ( readId );
					request.W = 2;
					goto case 2;

				case 2: // (non-blocking) check for the directory listing response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int readResponseId = request.D ();
					PacketBuffer3 listing = request.b ();
					// Status 1 (end of file) is accepted as a normal reply, because it ends the
					// listing.
					CheckResponse ( listing, 104, 1, readResponseId, "Read remote directory" );

					request.o ();
					request.C ();

					// versions up to 3 return a long name with each
					// name; later versions return just the name
					if ( GetPacketType ( listing ) == 104 ) {
						int count = listing.ReadInt32 ();
						// interpret the listing info
						for ( int index = 0; index < count; index++ ) {
							string name = listing.ReadEncodedString ( base.GetSession ().LX () );
							string longName = name;
							// Versions up to 3 send a long name after each name; later versions do
							// not, and reading one would shift every following field.
							if ( protocolVersion <= 3 )
								longName = listing.ReadEncodedString ( base.GetSession ().LX () );
							SftpFileAttributes attributes = new SftpFileAttributes ( listing, protocolVersion );
							// currentEntryAttributes is set only while an entry is being reported,
							// so a callback can read the attributes of the current entry.
							currentEntryAttributes = attributes;
							DnsRecord entry = new DnsRecord ( longName, name, attributes.IsDirectory, attributes.IsSymbolicLink, attributes.Size, FileHelpers.FormatTimestamp ( attributes.ModifiedTime, request.w, "MM/dd/yyyy HH:mm:ss" ) );

							// apply any appropriate filter to this next list item
							bool matches = request.P == null || request.P.Length == 0;
							if ( !matches ) {
								if ( !StringUtil2.TQ ( request.X ) ) {
									// the filter may list several patterns
									string[] patterns = StringUtil2.M ( request.P, request.X, true );
									for ( int patternIndex = 0; patternIndex < patterns.Length && !matches; patternIndex++ )
										matches = WildcardMatcher2.a ( name, patterns [patternIndex], request.q );
								}
								else
									matches = WildcardMatcher2.a ( name, request.P, request.q );
							}

							if ( matches ) {
								// send the next file information name and status
								context.eQ ( request.gpg, entry );
							}
							currentEntryAttributes = null;
						}
					}
					else if ( GetPacketType ( listing ) == 101 ) {
						// status packet to indicate EOF
						request.W = 7;
						goto case 7;
					}
					// setup the next request for directory contents
					request.W = 1;
					goto case 1;
				case 7: // get rid of directory handle
					PacketBuffer3 closePacket = FileHelpers.CreateTypedMessage ( 4 );
					closePacket.WriteBlock ( request.Q );
					int closeId = SendPacket ( closePacket );
					request.Y ( closeId );
					request.W = 8;
					goto case 8;

				case 8: // close remote directory (non-blocking)
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int closeResponseId = request.D ();
					PacketBuffer3 closeResponse = request.b ();
					CheckResponse ( closeResponse, 101, 0, closeResponseId, "Close file handle" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				int code = request.gpm == null ? 0 : request.gpm.n ();
				string message = request.gpm == null ? "" : request.gpm.q ();
				// XZ is called for every finished listing, whether it succeeded or failed, before
				// the end notification.
				context.XZ ( request.gpg, 1, "", request.P, request.d );
				// notify the end of the listing
				if ( !StringUtil2.TQ ( request.gpg ) )
					context.tG ( request.gpg, code, message, request.d );
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string ReadLink ( string path, bool async )
		{
			SftpRequest request = CreateOperation ( 21 );
			request.d = path;

			if ( async )
				return "";

			WaitForOperation ( request );
			return request.gpf;
		}

		private void ProcessReadLink ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // setup phase - get link value
					// READLINK is only sent when at least version 3 was negotiated.
					if ( protocolVersion < 3 )
						throw new EdiException ( 1103, "Not supported for SFTP version " + protocolVersion );

					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 19 );
					packet.WriteEncoded ( request.d, LN () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the readlink has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 104, 5, responseId, "Read link." );
					// Status 5 is accepted by CheckResponse but turned into this error, which
					// gives a clearer message for a link whose target does not exist.
					if ( response.GetInt32 ( 5 ) == 5 )
						throw new EdiException ( 1106, "Cannot resolve symbol link \"" + request.d + "\": link target does not exist." );

					// Skips the name count; only the first name is read.
					response.ReadInt32 ();
					request.gpf = response.ReadEncodedString ( LN () );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}
		public void BeginOpenDirectory ( string path )
		{
			SftpRequest request = CreateOperation ( 23 );
			request.d = path;
			WaitForOperation ( request );
		}
		private void ProcessOpenDirectory ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // request the directory handle
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 11 );
					packet.WriteEncoded ( request.d, LN () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the open has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 102, 0, responseId, "Open remote directory" );
					// The directory handle is kept on the channel, not on the request, so
					// GetDirectoryHandle can close it later.
					directoryHandle = response.ReadBlock ();
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public byte [] OpenFileHandle ( string directory, string remotePath, bool forWrite )
		{
			SftpRequest request = CreateOperation ( 24 );
			request.d = directory;
			request.P = remotePath;
			request.m = forWrite;
			WaitForOperation ( request );

			return request.M;
		}

		private void ProcessOpenHandle ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // request the file opened
					// Opening for write uses open type 4 and opening for read uses type 3.
					PacketBuffer3 packet = FileHelpers.CreateFileMessage ( request.d, request.P,
						request.m ? 4 : 3,
						0, protocolVersion, request.gpd, request.c, request.gpb, 
						"\\", base.GetSession ().LX () );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the open has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 102, 0, responseId, "Open remote file" );
					request.M = response.ReadBlock ();
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public void GetDirectoryHandle ()
		{
			SftpRequest request = CreateOperation ( 25 );
			request.M = directoryHandle;
			WaitForOperation ( request );
			// The stored handle is dropped even if the close failed, because WaitForOperation
			// throws before reaching this line only on error.
			directoryHandle = null;
		}

		public void CloseHandleAsync ( byte [] handle )
		{
			SftpRequest request = CreateOperation ( 25 );
			request.M = handle;
			WaitForOperation ( request );
		}

		private void ProcessCloseHandle ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // request the handle closed
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 4 );
					packet.WriteBlock ( request.M );
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the close has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 101, 0, responseId, "Close Handle" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		public string CanonicalizeCurrentDirectory ( bool async )
		{
			SftpRequest request = CreateOperation ( 16 );
			request.d = currentDirectory;

			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}
	   
		private void ProcessSpaceAvailable ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // get statvfs property
					PacketBuffer3 statvfsPacket = FileHelpers.CreateTypedMessage ( 200 );
					statvfsPacket.WriteString ( "statvfs@openssh.com" );
					statvfsPacket.WriteEncoded ( request.d, LN () );
					int statvfsId = SendPacket ( statvfsPacket );
					request.Y ( statvfsId );
					request.W = 2;
					goto case 2;
				case 2: // the statvfs packet has been flushed to the server, get response

					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int statvfsResponseId = request.D ();
					PacketBuffer3 statvfs = request.b ();

					try {
						CheckResponse ( statvfs, 201, 0, statvfsResponseId, "Statvfs" );
						// Reads the statvfs reply as 11 64-bit fields in a fixed order. All fields
						// must be consumed in that order, even those that are not used.
						long blockSize = 0, blocks = 0, freeBlocks = 0;

						// parse out the statvfs data
						/*	f_bsize		file system block size
						f_frsize	fundamental fs block size
						f_blocks	number of blocks (unit f_frsize)
						f_bfree		free blocks in file system
						f_bavail	free blocks for non-root
						f_files		total file inodes
						f_ffree		free file inodes
						f_favail	free file inodes for non-root
						f_fsid		file system id
						f_flag		bit mask of f_flag values
						f_namemax	maximum filename length
						*/

						// block size
						blockSize = statvfs.ReadInt64 ();
						// fundamental block size
						statvfs.ReadInt64 ();
						// blocks
						blocks = statvfs.ReadInt64 ();
						// free blocks
						freeBlocks = statvfs.ReadInt64 ();
						// skip the remaining values
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();
						statvfs.ReadInt64 ();

						// get the remaining blocks in bytes
						availableBytes = freeBlocks * blockSize;
						// get the size of the file system in bytes
						capacityBytes = blocks * blockSize;
						request.W = 11;
						goto case 11;
					}
					// some servers don't support this call
					// the server returns 'SSH_FXP_STATUS', then throws an error if unsupported.
					catch ( EdiException statvfsError ) {
						// On failure both values are zeroed so stale numbers are not reported, and
						// then the fallback is tried.
						capacityBytes = availableBytes = 0;
						context.yv ( statvfsError.GetHashCode (), statvfsError.q () );
						request.gpm = statvfsError;
					}
					request.o ();
					request.C ();
					if ( request.gpm != null ) {
						// the alternative method decides the outcome
						request.gpm = null;
						request.W = 3;
						goto case 3;
					}

					request.W = 11;
					goto case 11;
				case 3: // try alternative method using vendor-id
					PacketBuffer3 spacePacket = FileHelpers.CreateTypedMessage ( 200 );
					spacePacket.WriteString ( "space-available" );
					spacePacket.WriteEncoded ( request.d, LN () );
					int spaceId = SendPacket ( spacePacket );
					request.Y ( spaceId );
					request.W = 4;
					goto case 4;
				case 4: // the space-available packet has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int spaceResponseId = request.D ();
					PacketBuffer3 space = request.b ();
					try {
						CheckResponse ( space, 201, 0, spaceResponseId, "Query avaliable space" );
						long deviceBytes = 0, deviceFreeBytes = 0, userBytes = 0, userFreeBytes = 0;
						// bytes on the device
						deviceBytes = space.ReadInt64 ();
						// bytes free on the device
						deviceFreeBytes = space.ReadInt64 ();
						// user available space
						userBytes = space.ReadInt64 ();
						// bytes available to the user
						userFreeBytes = space.ReadInt64 ();
						// bytes/allocation unit
						space.ReadInt32 ();

						// Device figures are preferred; the per-user figures are used only when
						// the device reports zero.
						availableBytes = deviceFreeBytes > 0 ? deviceFreeBytes : userFreeBytes;
						capacityBytes = deviceBytes > 0 ? deviceBytes : userBytes;
					}
					catch ( EdiException spaceError ) {
						capacityBytes = availableBytes = 0;
						request.gpm = spaceError;
					}
					request.o ();
					request.C ();
					request.W = 11;
					goto case 11;
				case 11:
					// State 11 rethrows a stored error so it goes through the common failure
					// report.
					if ( request.gpm != null )
						throw request.gpm;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		// convenience method for downloading remote files
		public string AwaitOperation ( bool async )
		{
			SftpRequest request = CreateOperation ( 3 );
			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		// convenience method for uploading local files
		public string AwaitTransfer ( bool append, bool async )
		{
			SftpRequest request = CreateOperation ( append ? 4 : 5 );
			if ( async )
				return request.gpg;

			WaitForOperation ( request );
			return "";
		}

		private void ProcessDownload ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;

				switch ( request.W ) {
				case 0: // prepare the local destination
					try {
						// The remote read offset starts at the requested start byte, so a resumed
						// download continues where the local file ends.
						request.gos = request.gpe;
						if ( request.gph != null ) {
							request.gox = context.cL ();
						}
						else if ( request.N.Length > 0 ) {
							TempFile target = new TempFile ( request.N );
							// request.c is copied from overwriteExisting. An existing local file
							// is refused only for a fresh download starting at offset 0.
							if ( !request.c && target.w () && request.gpe == 0 )
								throw new EdiException ( 1108, "Cannot download file: LocalFile exists and Overwrite is set to false." );
							// A resume with a start offset above 0 needs the local file to exist
							// already.
							if ( request.gpe > 0 && !target.w () )
								throw new EdiException ( 1107, "Cannot download file: LocalFile does not exist and StartByte > 0" );
							try {
								// The second argument is true when overwriting is off or a start
								// offset is given.
								request.gph = new FileByteStream ( request.N, !request.c || request.gpe > 0 );
							}
							catch ( System.IO.IOException createError ) {
								throw new EdiException ( 306, "Cannot create file: " + EdiException.J ( createError ) );
							}
						}
					}
					catch ( EdiException setupError ) {
						// close the local file
						try {
							// Releases whatever local stream was opened before the setup error is
							// rethrown.
							request.x ();
						}
						catch ( EdiException ) {
						}
						throw setupError;
					}

					// notify the download start
					string[] startInfo = new string [1] { "" };
					context.Xv ( request.gpg, 1, request.N, request.P, request.d, startInfo );
					// The channel's start offset is consumed by this download and reset, so it
					// does not carry over to the next one.
					startOffset = 0;
					request.W = 1;
					goto case 1;
				case 1: // (non-blocking) get properties on the remote file
					string path = request.P;
					if ( !path.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, path );
					}
					PacketBuffer3 statPacket = FileHelpers.CreateTypedMessage ( request.gpc ? ( byte ) 7 : ( byte ) 17 );
					statPacket.WriteEncoded ( path, base.GetSession ().LX () );
					// only send flags when protocol is 4 or greater.
					if ( protocolVersion >= 4 )
						statPacket.WriteInt32 ( 65535 );
					int statId = SendPacket ( statPacket );
					request.Y ( statId );
					request.W = 2;
					goto case 2;
				case 2:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int statResponseId = request.D ();
					PacketBuffer3 statResponse = request.b ();
					CheckResponse ( statResponse, 105, 0, statResponseId, "Get file properties" );

					request.gpk = new SftpFileAttributes ( statResponse, protocolVersion );
					if ( request.gpk != null )
						request.gou = request.gpk.Size;
					request.o ();
					request.C ();
					request.W = 3;
					goto case 3;
				case 3: // (non-blocking) open the remote file for reading
					PacketBuffer3 openPacket = FileHelpers.CreateFileMessage ( request.d, request.P, 3,
										request.gpe, protocolVersion, request.gpd, request.c, request.gpb,
										"\\", base.GetSession ().LX () );
					int openId = SendPacket ( openPacket );
					request.Y ( openId );
					request.W = 4;
					goto case 4;
				case 4:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int openResponseId = request.D ();
					PacketBuffer3 openResponse = request.b ();
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote file" );
					request.Q = openResponse.ReadBlock ();
					request.o ();
					request.C ();
					request.W = 5;
					goto case 5;
				case 5: // request reads while the window allows
					// && binds tighter than ||. The loop fills the window while bytes remain, or
					// sends exactly one read when the size is unknown (0).
					while ( request.n () < request.O && request.gos < request.gou || request.gou == 0 ) {
						// Example: t 32768, size 100000, offset 98304 gives a last chunk of 1696
						// bytes.
						int chunk = ( int ) ( request.t < request.gou - request.gos ? request.t : request.gou - request.gos );
						PacketBuffer3 readPacket = FileHelpers.CreateDataMessage ( request.Q, request.gos, chunk );
						int readId = SendPacket ( readPacket );
						request.gos += chunk;
						request.Y ( readId );
						if ( request.gou == 0 )
							break;
					}
					request.W = 6;
					goto case 6;
				case 6:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int dataResponseId = request.D ();
					PacketBuffer3 dataResponse = request.b ();
					// Status 1 (end of file) is accepted here and ends the transfer.
					CheckResponse ( dataResponse, 103, 1, dataResponseId, "Read remote file" );
					request.o ();
					request.C ();

					bool [] cancel = null;
					if ( dataResponse.GetByte ( 0 ) == 103 ) {
						bool limitReached = false;
						int length = dataResponse.ReadInt32 ();
						byte [] data = dataResponse.ReadBytes ( length );
						// Caps the total delivered at request.K when it is positive. Example: K
						// 1000, U 900 and 300 new bytes truncates the data to 100 bytes and marks
						// the limit as reached.
						if ( request.K > 0 && data.Length + request.U > request.K ) {
							data = StringUtil2.a ( data, 0, ( int ) ( request.K - request.U ) );
							limitReached = true;
						}
						request.U += data.Length;
						DataStream stream = request.gph;
						if ( stream != null ) {
							try {
								// Writes through FileHelpers.WriteWithReplacement when gpd is 1
								// and FileHelpers.CanReplace allows it; otherwise the bytes are
								// written directly.
								if ( request.gpd == 1 && FileHelpers.CanReplace ( request.e, request.gpi ) )
									FileHelpers.WriteWithReplacement ( stream, data, request.gpi, request.e );
								else
									stream.vr ( data );
							}
							catch ( System.IO.IOException ) {
							}
						}
						// Example: 50000 of 200000 bytes gives 25. The value is -1 when the size
						// is unknown.
						int percent = request.gou != 0 ? ( int ) ( ( double ) request.U / ( double ) request.gou * 100d ) : -1;
						cancel = new bool [1] { limitReached };
						context.H ( request.gpg, 1, request.N, request.P, request.d, request.U, percent, data, cancel );
					}
					else if ( GetPacketType ( dataResponse ) == 101 && dataResponse.GetInt32 ( 5 ) == 1 ) {
						// status packet to indicate EOF
						request.W = 7;
						goto case 7;
					}

					// did we receive all of the bytes requested?
					if ( request.n () != 0 )
						break;
					// Stops when the callback sets cancel or the limit is reached, or when every
					// requested byte has been requested.
					if ( cancel [0] || request.gos == request.gou ) {
						request.W = 7;
						goto case 7;
					}
					request.W = 5;
					goto case 5;
				case 7: // get rid of file handle
					PacketBuffer3 closePacket = FileHelpers.CreateTypedMessage ( 4 );
					closePacket.WriteBlock ( request.Q );
					int closeId = SendPacket ( closePacket );
					request.Y ( closeId );
					request.W = 8;
					goto case 8;
				case 8: // close remote file (non-blocking)
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int closeResponseId = request.D ();
					PacketBuffer3 closeResponse = request.b ();
					CheckResponse ( closeResponse, 101, 0, closeResponseId, "Close file handle" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				// close the local file
				request.x ();
				if ( request.gpm != null && request.gpm.n () == 1103 ) {
					TempFile partial = new TempFile ( request.N );
					partial.M ();
				}
				context.XZ ( request.gpg, 1, request.N, request.P, request.d );
				// if permitted, copy the remote timestamps to the local file
				if ( request.gpa && request.gpk != null )
					SetLocalFileTimes ( request.N, request.gpk.ModifiedTime, request.gpk.AccessTime, request.gpk.ChangeTime );
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					int code = request.gpm == null ? 0 : request.gpm.n ();
					string message = request.gpm == null ? "" : request.gpm.q ();
					context.Xe ( request.gpg, code, message, request.N, request.P, request.d );
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}
	   
		private void ProcessUpload ( SftpRequest request )
		{
			try {
				if ( request.gpm != null )
					throw request.gpm;
				
				switch ( request.W ) {
				case 0: // either the file will be created, opened for appending, or opened
					// for writing to a specified offset.
					long[] size = new long [1];
					DataStream localStream = null;
					try {
						// When no upload stream was supplied, the local file is opened here, and
						// its size is returned in size[0].
						if ( request.L == null ) {
							localStream = FileHelpers.OpenLocalFile ( request.N, size, request.gpe );
						}
					}
					catch ( EdiException openError ) {
						if ( localStream != null ) {
							try {
								localStream.uZ ();
							}
							catch ( System.IO.IOException ) {
							}
						}
						throw openError;
					}

					request.gos = request.gpe;
					// Append (4) goes straight to opening the file, while type 5 first stats it to
					// learn its current size.
					if ( request.A == 4 )
						request.W = 3;
					else
						if ( request.A == 5 )
							request.W = 1;
					try {
						if ( request.L != null ) {
							// skip the bytes before the start offset
							try {
								if ( request.gpe > 0 ) {
									request.L.uy( request.gpe );
								}
							}
							catch ( System.IO.IOException ) {
								context.yv ( 305, "Failed to skip '" + request.gpe + "' bytes for upload stream." );
							}

							// fire the transfer start phase process
							request.gox = context.cL ();

							try {
								// For append, the start offset is added to the total, because gov
								// also starts at that offset below.
								request.gou = request.L.uP () + ( request.A == 4 ? request.gpe : 0 );
							}
							catch ( System.Exception ) {
							}
						}
						else {
							request.L = localStream;
							request.gox = true;
							// Example: a 1000-byte file with start offset 200 gives a total of 800
							// for type 5 and 1000 for type 4, where gov starts at 200.
							request.gou = size [0] - ( request.A == 4 ? 0 : request.gpe );
						}
						if ( request.A == 4 )
							request.gov = request.gpe;
					}
					catch ( EdiException streamError ) {
						// close the local file
						try {
							request.x ();
						}
						catch ( EdiException ) {
						}
						throw streamError;
					}

					// notify the UL start
					string [] startInfo = new string [1] { "" };
					context.Xv ( request.gpg, 0, request.N, request.P, request.d, startInfo );

					// Setup ends the pass; the next pass of OnClosed continues from the state
					// chosen above.
					break;
				case 1: // (non-blocking) get properties on the remote file
					string path = request.P;
					if ( !path.StartsWith ( FileHelpers.NormalizeSeparator ( request.gpb, "\\" ), StringComparison.Ordinal ) ) {
						path = FileHelpers.CombineWithSeparator ( request.gpb, request.d, request.P );
					}
					PacketBuffer3 statPacket = FileHelpers.CreateTypedMessage ( 17 );
					statPacket.WriteEncoded ( path, base.GetSession ().LX () );
					// only send flags when protocol is 4 or greater.
					// in ver < 4 flags are not supported, so don't send them
					if ( protocolVersion >= 4 )
						statPacket.WriteInt32 ( 65535 );
					int statId = SendPacket ( statPacket );
					request.Y ( statId );
					request.W = 2;
					goto case 2;

				case 2: // (non-blocking) check for file existance response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int statResponseId = request.D ();

					PacketBuffer3 statResponse = request.b ();
					// A failed stat is ignored, because the file may not exist yet and the open
					// will create it.
					try {
						CheckResponse ( statResponse, 105, 0, statResponseId, "Get file properties" );
						request.gpk = new SftpFileAttributes ( statResponse, protocolVersion );
					}
					catch ( EdiException ) {
					}
					request.o ();
					request.C ();
					request.W = 3;
					goto case 3;
				case 3: // (non-blocking) setup the request to open the remote file for writing
					PacketBuffer3 openPacket = FileHelpers.CreateFileMessage ( request.d, request.P, request.A, request.gpe, protocolVersion,
										request.gpd, request.c, request.gpb,
										"\\", base.GetSession ().LX () ); 
					int openId = SendPacket ( openPacket );
					request.Y ( openId );
					request.W = 4;
					goto case 4;
				case 4: // (non-blocking) check for open response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int openResponseId = request.D ();
					PacketBuffer3 openResponse = request.b ();
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote file" );
					request.Q  = openResponse.ReadBlock ();

					if ( request.A == 5 && request.gpk != null )  {
						// start writing at the current size of the remote file
						request.gos = request.gpk.Size;
					}
					this.startOffset = 0;
					request.o ();
					request.C ();	
					request.W = 5;
					goto case 5;
				case 5: // send chunks while the window allows
					while ( request.n () < request.O ) {
						// When request.i is set, gpj is created from request.I before reading.
						if ( request.i && request.gpj == null )
							request.gpj = new DateFormatter ().M ( request.I );
						request.gow = new byte [request.t];

						// read a chunk from the file
						try {
							int read = request.L.NQ ( request.gow, 0, request.gow.Length );
							// A read of zero or less means no data right now. With request.i set,
							// the loop tries again while gpj.J returns a positive value.
							if ( read <= 0 ) {
								if ( request.i && request.gpj.J ( DateFormatter.U () ) > 0 )
									continue;
								// With nothing outstanding the handle is closed at once; otherwise
								// the remaining write replies are collected first.
								if ( request.n () == 0 ) {
									request.W = 7;
									goto case 7;
								}
								request.W = 6;
								goto case 6;
							}

							// queue this chunk
							PacketBuffer3 writePacket = FileHelpers.CreateWriteMessage ( request.Q, request.gos, request.gow, 0, read, request.gpd, request.e, request.gpi );
							int writeId = SendPacket ( writePacket );
							// add the number of bytes added to this request for tracking in receipt
							request.gos += read;
							request.gov += read;

							request.Y ( writeId );
						}
						catch ( System.IO.IOException ) {
						}
					}
					request.W = 6;
					goto case 6;
				case 6:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int writeResponseId = request.D ();
					PacketBuffer3 writeResponse = request.b ();
					CheckResponse ( writeResponse, 101, 0, writeResponseId, "Write remote file" );

					// update file progress (in percent) this is an async call so we cannot use the returned cancel
					// flag to give us a true value - we only signal a cancel after another transfer block is
					// received.
					request.o ();
					request.C ();
					// With request.i set, no percentage is reported, because the total is not
					// treated as known.
					int percent = request.gou != 0 && !request.i ? ( int ) ( ( double ) request.gov / ( double ) request.gou * 100d ) : -1;
					bool [] cancel = new bool [1];
					context.H ( request.gpg, 0, request.N, request.P, request.d, request.gov, percent, request.gow, cancel );
					if ( request.i ) {
						request.gpj = (new DateFormatter ()).M ( request.I );
					}

					// did we transmit all of the bytes requested?
					if ( request.n () != 0 )
						break;
					// Closes on cancel, or once every byte has been sent when request.i is not
					// set.
					if ( cancel [0] || request.gov == request.gou && !request.i ) {
						request.W = 7;
						goto case 7;
					}
					request.W = 5;
					goto case 5;
				case 7: // get rid of file handle
					PacketBuffer3 closePacket = FileHelpers.CreateTypedMessage ( 4 );
					closePacket.WriteBlock ( request.Q );
					int closeId = SendPacket ( closePacket );
					request.Y ( closeId );
					request.W = 8;
					goto case 8;
				case 8:
					// close remote file (non-blocking)
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int closeResponseId = request.D ();
					PacketBuffer3 closeResponse = request.b ();
					CheckResponse ( closeResponse, 101, 0, closeResponseId, "Close file handle" );
					request.o ();
					request.C ();

					// end of upload
					if ( GetPacketType ( closeResponse ) != 101 )
						break;
					// if permitted, update the remote timestamps sent over to the server
					if ( request.gpa ) {
						request.W = 9;
						goto case 9;
					}

					request.W = 11;
					break;
				case 9:
					PacketBuffer3 timesPacket = CreateSetTimesMessage ( request );
					int timesId = SendPacket ( timesPacket );
					request.Y ( timesId );
					request.W = 10;
					goto case 10;
				case 10:
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int timesResponseId = request.D ();
					PacketBuffer3 timesResponse = request.b ();
					CheckResponse ( timesResponse, 101, 0, timesResponseId, "Set file properties" );
					request.o ();
					request.C ();
					request.W = 11;
					break;
				case 11:
					break;
				}
			}
			catch ( Exception ex ) {
				if ( ex is EdiException )
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				// close the local file
				request.x ();
				context.XZ ( request.gpg, 1, request.N, request.P, request.d );
				// notify the end of the upload
				if ( !StringUtil2.TQ ( request.gpg ) ) {
					int code = request.gpm == null ? 0 : request.gpm.n ();
					string message = request.gpm == null ? "" : request.gpm.q ();
					if ( request.A == 5 ) {
						context.XW ( request.gpg, code, message, request.N, request.P, request.d );
					}
					if ( request.A == 4 ) {
						context.Xu ( request.gpg, code, message, request.N, request.P, request.d );
					}
				}
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}
	   
		protected internal byte GetPacketType ( PacketBuffer3 packet )
		{
			return packet.GetByte ( 0 );
		}
	   
		private void SendStatus ( int id, int status )
		{
			string message = FileHelpers.GetErrorMessage ( status );
			PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 101 );
			// The request id goes at offset 5, after the length and type fields, so the peer can
			// match the reply.
			packet.SetInt32 ( 5, id );
			packet.WriteInt32 ( status );
			packet.WriteEncoded ( message, "UTF-8" );
			packet.WriteString ( statusLanguage );
			SendPacket ( packet );
		}

		private void HandleInit ( PacketBuffer3 packet )
		{
			int version = packet.ReadInt32 ();

			// A version of zero or below is treated as 1.
			if ( version <= 0 )
				version = 1;

			// use the lower version of the two packets for compatibility
			handlerVersion = Math.Min ( version, maxProtocolVersion );
			base.GetSession ().LogInfo ( "Negotiated SFTP protocol draft version: " + handlerVersion );
			packet = FileHelpers.CreateTypedMessage ( 2 );
			packet.WriteInt32 ( handlerVersion );

			// provide the newline character
			if ( handlerVersion > 3 ) {
				packet.WriteString ( "newline" );
				packet.WriteString ( StringUtil2.xR ( terminatorBytes ) );
			}

			SendPacket ( packet );
		}
	   
		private void HandleRealPath ( PacketBuffer3 packet )
		{
			// now just ignore these requests
		}
	   
		private void HandleOpenDirectory ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			string[] handle = new string[1] { "" };
			int[] status = new int[1];
			if ( handler != null ) {
				handler.KA ( path, handle, status );
			}
			// Without a handler the status stays 0 and an empty handle is returned.
			if ( status [0] == 0 ) {
				PacketBuffer3 reply = FileHelpers.CreateTypedMessage ( 102 );
				reply.SetInt32 ( 5, id );
				reply.WriteString ( handle [0] );
				SendPacket ( reply );
				return;
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleReadDirectory ( PacketBuffer3 packet )
		{
		}
	   
		private void HandleClose ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string handle = packet.ReadString ();
			int[] status = new int[1];
			if ( handler != null ) {
				handler.ev ( handle, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleStat ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			int flags = 65535;
			// Flags are read only above version 3, matching what such clients send; older ones get
			// 65535.
			if ( handlerVersion > 3 ) {
				flags = packet.ReadInt32 ();
			}
			bool isFileStat = GetPacketType ( packet ) == 8;
			int[] status = new int[1];
			SftpFileAttributes attributes = new SftpFileAttributes ();
			if ( handler != null ) {
				handler.NB ( path, isFileStat, flags, attributes, status );
			}
			if ( status [0] == 0 ) {
				PacketBuffer3 reply = FileHelpers.CreateTypedMessage ( 105 );
				reply.SetInt32 ( 5, id );
				attributes.Serialize ( reply, handlerVersion );
				SendPacket ( reply );
				return;
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleRemove ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			int[] status = new int[1];
			if ( handler != null ) {
				handler.ee ( path, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleRename ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string oldPath = packet.ReadEncodedString ( "UTF-8" );
			string newPath = packet.ReadEncodedString ( "UTF-8" );
			int flags = 0;

			if ( handlerVersion > 3 ) {
				flags = packet.ReadInt32 ();
			}
			int[] status = new int[1];
			if ( handler != null ) {
				handler.tP ( oldPath, newPath, flags, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleRemoveDirectory ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			int[] status = new int[1];
			if ( handler != null ) {
				handler.er ( path, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleMakeDirectory ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			SftpFileAttributes attributes = new SftpFileAttributes ( packet, handlerVersion );
			int[] status = new int[1];
			if ( handler != null ) {
				handler.KF ( path, attributes, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleSetStat ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			bool isHandle = GetPacketType ( packet ) == 10;
			SftpFileAttributes attributes = new SftpFileAttributes ( packet, handlerVersion );
			int[] status = new int[1];
			if ( handler != null ) {
				handler.tm ( path, isHandle, attributes, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleOpen ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string path = packet.ReadEncodedString ( "UTF-8" );
			int access = 0;
			// read the access attribute?
			if ( handlerVersion >= 5 ) {
				access = packet.ReadInt32 ();
			}
			int flags = packet.ReadInt32 ();
			SftpFileAttributes attributes = new SftpFileAttributes ( packet, handlerVersion );
			int[] status = new int[1];
			string[] handle = new string[1] { "" };
			if ( handler != null ) {
				handler.XL ( path, access, flags, attributes, handle, status );
			}
			if ( status [0] == 0 ) {
				PacketBuffer3 reply = FileHelpers.CreateTypedMessage ( 102 );
				reply.SetInt32 ( 5, id );
				reply.WriteString ( handle [0] );
				SendPacket ( reply );
				return;
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleRead ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string handle = packet.ReadString ();
			long offset = packet.ReadInt64 ();
			int length = packet.ReadInt32 ();
			// A negative length would break the buffer allocation and is answered with an error.
			if ( length < 0 ) {
				// SSH_FX_BAD_MESSAGE
				SendStatus ( id, 5 );
				return;
			}
			// a read may return fewer bytes than requested
			length = Math.Min ( length, bufferSize );
			int[] status = new int[1];
			byte[] buffer = new byte [length];
			int read = handler == null ? 0 : handler.NK ( handle, offset, length, buffer, status );
			if ( status [0] == 0 ) {
				PacketBuffer3 reply = FileHelpers.CreateTypedMessage ( 103 );
				reply.SetInt32 ( 5, id );
				// Only the bytes actually read are sent, which may be fewer than the buffer holds.
				reply.WriteLengthPrefixed ( buffer, 0, read );
				SendPacket ( reply );
				return;
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleWrite ( PacketBuffer3 packet )
		{
			int id = packet.ReadInt32 ();
			string handle = packet.ReadString ();
			long offset = packet.ReadInt64 ();
			byte[] data = packet.ReadBlock ();
			int[] status = new int[1];
			if ( handler != null ) {
				handler.tA ( handle, data, offset, status );
			}
			SendStatus ( id, status [0] );
		}
	   
		private void HandleExtended ( PacketBuffer3 packet )
		{
			// ignore all extension requests
		}
	   
		private bool ProcessBufferedWrite ( SftpRequest request )
		{
			bool ready = true;

			switch ( request.W ) {
			case 0: // if not done already, get a file handle for writing
				if ( request.Q == null ) {
					request.W = 1;
					goto case 1;
				}
				request.W = 3;
				goto case 3;
			case 1: // (non-blocking) request the remote file opened
				// Opens with the request's current offset, the channel's permissions and open
				// option 2.
				PacketBuffer3 openPacket = FileHelpers.BuildFileMessage ( request.d, request.P, request.A, request.gos, protocolVersion, filePermissions, 2, windowsPaths, "\\", base.GetSession ().LX () );
				int openId = SendPacket ( openPacket );
				request.Y ( openId );
				// wait for the open response
				request.W = 2;
				break;
			case 2: // (non-blocking) get the file handle ( if possible )
				if ( request.a () == 0 ) {
					ready = false;
					break;
				}

				int openResponseId = request.D ();
				bool opened = true;
				PacketBuffer3 openResponse = request.b ();
				try {
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote file" );
				}
				catch ( EdiException openError ) {
					opened = false;

					// Each failed open invalidates the cached handle and retries. The sixth
					// failure in a row throws the error.
					request.p ++;
					// invalidate the cache
					InvalidateCacheForPath ( request.d, request.P );
					if ( request.p > 5 )
						throw openError;
				}
				if ( opened ) {
					// A successful open resets the retry count.
					request.p = 0;
					request.Q = openResponse.ReadBlock ();
				}
				request.o ();
				request.C ();
				if ( opened )
					request.W = 3;
				else
					request.W = 1;

				// don't cache on failure
				if ( !opened )
					break;
				// save the cached item
				CacheHandle ( request.d + request.P, false, request.Q );
				break;

			case 3: // (non-blocking) send writes as responses are received
				// At most 5 writes are outstanding. Example: H 100000 with gov 98304 and
				// bufferSize 32768 sends a last chunk of 1696 bytes.
				while ( request.n () < 5 && request.gov < request.H ) {
					try {
						// length of data we will send to the remote file
						int chunk = request.H - ( int ) request.gov > bufferSize ? bufferSize : request.H - ( int ) request.gov;
						PacketBuffer3 writePacket = FileHelpers.CreateWriteMessage ( request.Q, request.gos, request.gow, ( int ) request.gov, chunk, filePermissions, prefixBytes, terminatorBytes );
						int writeId = SendPacket ( writePacket );
						request.gos += chunk;
						request.gov += chunk;
						request.Y ( writeId );
					}
					catch ( System.IO.IOException ) {
					}
				}
				request.W = 4;
				break;
			case 4: // (non-blocking) process responses
				if ( request.a () == 0 ) {
					ready = false;
					break;
				}

				int writeResponseId = request.D ();
				// A reply whose id is below the one at the head of the queue is not processed in
				// this pass.
				if ( writeResponseId < request.b ().GetInt32 ( 1 ) ) {
					ready = false;
					break;
				}

				PacketBuffer3 writeResponse = request.b ();
				CheckResponse ( writeResponse, 101, 0, writeResponseId, "Write remote file" );

				request.o ();
				request.C ();

				int percent = -1;
				bool [] cancel = new bool [1];
				try {
					// transferOffset and transferPath hold the request's position and directory
					// only while the callback runs, and are cleared in finally.
					transferOffset = request.gor;
					transferPath = request.d;
					// callback for progress and for supporting cancel
					context.H ( request.gpg, 0, request.N, request.P, request.d, request.gov, percent, request.gow, cancel );
				} finally {
					transferOffset = 0L;
					transferPath = "";
				}

				// did we transmit all of the bytes requested?
				if ( request.n () == 0 ) {
					// The request finishes only when all writes have been answered and every byte
					// has been sent.
					if ( request.gov == request.H ) {
						request.W = 99;
						RemovePendingRequest ( request );
					} else
						request.W = 3;
				}
				break;
			}
			return ready;
		}

		private bool ProcessBufferedRead ( SftpRequest request )
		{
			bool ready = true;

			switch ( request.W ) {
			case 0: // if not done already, get a file handle for reading
				if ( request.Q == null ) {
					request.W = 1;
					goto case 1;
				}
				request.W = 3;
				goto case 3;
			case 1: // (non-blocking)
				PacketBuffer3 openPacket = FileHelpers.CreateFileMessage ( request.d, request.P, request.A, request.gos, protocolVersion,
									filePermissions, overwriteExisting, windowsPaths,
									"\\", base.GetSession ().LX () );
				int openId = SendPacket ( openPacket );
				request.Y ( openId );
				request.W = 2;
				break;
			case 2: // (non-blocking) check for open response
				if ( request.a () == 0 ) {
					ready = false;
					break;
				}

				int openResponseId = request.D ();
				bool opened = true;
				PacketBuffer3 openResponse = request.b ();
				try {
					CheckResponse ( openResponse, 102, 0, openResponseId, "Open remote file" );
				}
				catch ( EdiException openError ) {
					opened = false;
					// invalidate the cache
					InvalidateCacheForPath ( request.d, request.P );

					// Same retry rule as buffered writes: the cache entry is invalidated and the
					// sixth failure in a row throws.
					request.p ++;
					if ( request.p > 5 )
						throw openError;
				}

				if ( opened ) {
					request.p = 0;
					request.Q = openResponse.ReadBlock ();
				}
				request.o ();
				request.C ();
				// read packets from the remote file for the length requested
				if ( opened ) {
					request.W = 3;
				}
				else {
					request.W = 1;
				}

				if ( !opened )
					break;
				// save the cached item
				CacheHandle ( request.d + request.P, true, request.Q );
				break;

			case 3: // (non-blocking) request reads
				// The window is limited to 5 reads; the range runs from gor to gor+H.
				while ( request.n () < 5 && request.gos - request.gor < request.H ) {
					// length of data we will request from the remote file
					int chunk = ( int ) ( ( bufferSize < ( request.H + request.gor - request.gos ) ) ? bufferSize : ( request.H + request.gor - request.gos ) );

					PacketBuffer3 readPacket = FileHelpers.CreateDataMessage ( request.Q, request.gos, chunk );
					int readId = SendPacket ( readPacket );
					request.gos += chunk;
					request.Y ( readId );
				}
				request.W = 4;
				break;
			case 4: // (non-blocking) process responses
				if ( request.a () == 0 ) {
					ready = false;
					break;
				}

				int readResponseId = request.D ();
				if ( readResponseId < request.b ().GetInt32 ( 1 ) ) {
					ready = false;
					break;
				}

				PacketBuffer3 readResponse = request.b ();
				// Status 1 (end of file) is accepted, so a short file ends the read without an
				// error.
				CheckResponse ( readResponse, 103, 1, readResponseId, "Read remote file" );

				// copy the received data into the buffer
				if ( GetPacketType ( readResponse ) == 103 ) {
					int length = readResponse.ReadInt32 ();
					// Data is placed in gow at the count received so far, which relies on replies
					// arriving in request order.
					readResponse.ReadInto ( request.gow, request.U, length );
					request.U += length;
				}

				request.C ();
				request.o ();

				if ( request.n () == 0 )
					if ( request.U == request.H || ( request.gos - request.gor == request.H ) ) {
						request.W = 99;
						RemovePendingRequest ( request );
					} else
						request.W = 3;
				break;
			}
			return ready;
		}
	   
		// because remote paths are slash delimited and ended.
		private string EnsureTrailingSlash ( string path )
		{
			// Remote directory paths must end in "/" before they are resolved.
			if ( !StringUtil2.TQ ( path ) && !path.EndsWith ( "/", StringComparison.Ordinal ) ) {
				return path + "/";
			}

			return path;
		}
	   
		// get the remote file's actual path
		private string ResolveRealPath ( string path )
		{
			SftpRequest request = CreateOperation ( 22 );
			request.d = path;
			WaitForOperation ( request );

			return request.d;
		}

		private void ProcessRealPath ( SftpRequest request )
		{
			try {
				switch ( request.W ) {
				case 0: // setup phase - request the canonical path
					PacketBuffer3 packet = FileHelpers.CreateTypedMessage ( 16 );
					packet.WriteEncoded ( request.d, base.GetSession ().LX () );
					// The control byte is sent only when request.F is 2 or 3.
					if ( request.F == 2 || request.F == 3 ) {
						packet.WriteByte ( ( byte ) request.F );
					}
					int id = SendPacket ( packet );
					request.Y ( id );
					request.W = 2;
					goto case 2;
				case 2: // the realpath has been flushed to the server, get response
					if ( request.a () == 0 ) {
						// there is no response yet, so restart this request
						base.GetSession ().uA ();
						break;
					}

					int responseId = request.D ();
					PacketBuffer3 response = request.b ();
					CheckResponse ( response, 104, 2, responseId, "Canonicalize path" );
					request.o ();
					request.C ();
					// fail?
					if ( response.GetInt32 ( 5 ) == 2 ) {
						throw new EdiException ( 1106, "Cannot resolve path \"" + request.d + "\": path does not exist." );
					}
					// parse out the name (path)
					response.ReadInt32 ();// skip count (always 1)
					request.d = response.ReadEncodedString ( base.GetSession ().LX () );
					// Resolved directories always end with the separator, so later joins do not
					// need to add one.
					if ( !request.d.EndsWith ( AlgorithmNames.Separator, StringComparison.Ordinal ) ) {
						request.d += AlgorithmNames.Separator;
					}

					request.W = 11;
					break;
				}
			}
			catch ( Exception ex ) {
				// something bad has happened - just abort
				if ( ex is EdiException ) 
					request.gpm = ( EdiException ) ex;
				else
					request.gpm = new EdiException ( ex );

				context.Xd ( request.gpg, request.gpm.n (), request.gpm.q (), request.N, request.P );
				request.W = 11;
			}
			if ( request.W == 11 ) {
				request.W = 99;
				RemovePendingRequest ( request );
			}
		}

		private void ProcessCloseResponse ( SftpRequest request )
		{
			// only service close requests
			if ( request.W != 2 || request.a () == 0 )
				return;

			PacketBuffer3 response = request.b ();
			CheckResponse ( response, 101, 0, request.D (), "Close file handle" );
			request.o ();
			request.C ();
			RemovePendingRequest ( request );
		}
	   
		private PacketBuffer3 CreateSetTimesMessage ( SftpRequest request )
		{
			PacketBuffer3 packet = null;
			try {
				TempFile local;
				// Version 4 and later sets times through the open handle; older versions use the
				// path.
				if ( protocolVersion >= 4 ) {
					packet = FileHelpers.CreateTypedMessage ( 10 );
					packet.WriteBlock ( request.Q );
				}
				else { // (we are lacking a valid handle, send the path name)
					string path = FileHelpers.CombineWithSeparator ( windowsPaths, currentDirectory, request.P );
					packet = FileHelpers.CreateTypedMessage ( 9 );
					packet.WriteEncoded ( path, base.GetSession ().LX () );
				}
				SftpFileAttributes attributes = new SftpFileAttributes ();
				local = new TempFile ( request.N );
				// set each attribute bit
				attributes.SetFlags ( 56 );
				attributes.SetModifiedTime ( local.E () );
				attributes.SetAccessTime ( local.g () );
				attributes.SetChangeTime ( local.f () );
				attributes.Serialize ( packet, protocolVersion );
			}
			catch ( Exception ex ) {
				context.yv ( 1100, "Failed to set remote file times. (" + EdiException.J ( ex ) + ")" );
			}

			return packet;
		}
	   
		private void SetLocalFileTimes ( string path, long modified, long accessed, long created )
		{
			TempFile file = new TempFile ( path );
			// Zero or negative times are skipped, and each failure is reported on its own so the
			// other times can still be set.
			if ( modified > 0 ) {
				try {
					file.M ( modified );
				}
				catch ( Exception ) {
					context.yv ( 1100, "Failed to set last modified time. (file: " + path + ")" );
				}
			}
			if ( accessed > 0 ) {
				try {
					file.i ( accessed );
				}
				catch ( Exception ) {
					context.yv ( 1100, "Failed to set last accessed time. (file: " + path + ")" );
				}
			}
			if ( created > 0 ) {
				try {
					file.Y ( created );
				}
				catch ( Exception ) {
					context.yv ( 1100, "Failed to set creation time. (file: " + path + ")" );
				}
			}
		}
	   
		private int SendPacket ( PacketBuffer3 packet )
		{
			// Nothing is sent until key exchange is complete; the lock is held while waiting.
			lock ( syncRoot ) {
				// wait until the session is ready
				while ( !base.GetSession ().IsKeyExchangeComplete () ) {
					if ( base.GetSession () != null )
						base.GetSession ().uA ();
				}
			}

			int id = 0;
			try {
				// The length field excludes its own 4 bytes. Example: a 13-byte packet is written
				// with length 9.
				packet.SetInt32 ( 0, ( packet.GetDataLength () - 4 ) );
				// every packet but INIT carries a request id
				if ( isClient && packet.GetByte ( 4 ) != 1 ) {
					// Ids increase by one for every packet sent on this channel.
					id = ++requestId;
					packet.SetInt32 ( 5, id );
				}
				SendExtendedData ( packet.GetBuffer (), 0, packet.GetDataLength () );
			}
			finally {
				// Logging happens in finally, so a packet is logged even when sending it fails.
				if ( isClient ) {
					if ( base.GetSession () is MultiplexedChannel )
						( ( MultiplexedChannel ) base.GetSession () ).SendTerminalInfo ( packet, true );
					else
						( ( SftpFileSystem ) base.GetSession () ).LogPacket ( packet, true );
				}
				else if ( handler != null )
					handler.eH ( packet, true );

				lock ( syncRoot ) {
					// Done after every send, with the lock held.
					DictionaryUtil.Y ( syncRoot );
				}
			}

			return id;
		}
	   
		private void CheckResponse ( PacketBuffer3 packet, int expectedType, int allowedStatus, int expectedId, string operation )
		{
			// Rewinds so the type is read from the start even when the packet was read before.
			packet.Rewind ();
			// VERSION packets carry no request id
			int type = packet.ReadByte ();
			try {
				if ( type != 2 ) {
					int id = packet.ReadInt32 ();
					if ( id != expectedId ) {
						string idMessage = operation + " failed: received invalid response from server (expected response id "
							+ expectedId + "; received " + id + ").";
						throw new EdiException ( 1105, idMessage );
					}
				}
				// An allowedStatus of -1 skips both the status check and the type check.
				if ( allowedStatus != -1 ) {
					if ( type == 101 ) {
						int status = packet.ReadInt32 ();
						// Status 0 and the one allowed code pass through, so the caller must check
						// the type to tell data from status.
						if ( status != 0 && status != allowedStatus ) {
							// the status reason text is only available after version 2,
							// for lower versions use only given error code
							string reason = null;
							// Reason text exists only after version 2, so the standard message for
							// the code is used before that.
							if ( protocolVersion > 2 )
								reason = packet.ReadEncodedString ( base.GetSession ().LX () );
							else
								reason = FileHelpers.GetErrorMessage ( status );
							string statusMessage = operation + " failed [" + status + "]";
							if ( reason != null && reason.Length > 0 )
								statusMessage += ": " + reason;
							if ( !statusMessage.EndsWith ( ".", StringComparison.Ordinal ) )
								statusMessage += ".";
							throw new EdiException ( 1103, statusMessage );
						}
					} else if ( type != expectedType ) {
						string typeMessage = operation + " failed: received invalid response from server (expected response type "
							+ expectedType + "; received " + type + ").";
						throw new EdiException ( 1105, typeMessage );
					}
				}
				// wait until the window allows sending again
				while ( base.GetWindowSize () <= 0 ) {
					if ( base.GetSession () != null )
						base.GetSession ().uA ();
				}
			}
			finally {
				if ( isClient ) {
					if ( base.GetSession () is MultiplexedChannel )
						( ( MultiplexedChannel ) base.GetSession () ).SendTerminalInfo ( packet, false );
					else
						( ( SftpFileSystem ) base.GetSession () ).LogPacket ( packet, false );
				}
				else if ( handler != null )
					handler.eH ( packet, false );
			}
		}

		//==================================================================
		public override void Open ( MultiplexedChannel channel )
		{
			base.Open ( channel );
			context = channel;
			// The channel's lock object replaces any earlier one, so the pending list and packet
			// queue share one lock with the session.
			syncRoot = channel.hmx;

			// SFTP specifically requires UTF-8 encoding for text
			( ( EmptyBytes ) channel ).a ( "UTF-8" );

			// clean up 
			pendingRequests.Clear ();
			receivedPackets.Clear ();
			handleCache.Clear ();

			// open the communication channel
			NegotiateVersion ( channel );
			// save the working directory
			if ( normalizePaths ) {
				// The start directory is resolved once after negotiation, and an error names the
				// path that failed.
				try {
					currentDirectory = ResolveRealPath ( EnsureTrailingSlash ( currentDirectory ) );
				}
				catch ( EdiException ex ) {
					string message = "Could not resolve initial remote path \"" + currentDirectory + "\": " + ex.q ();
					throw new EdiException ( ex.n (), message );
				}
			}
		}
	   
		/// <summary>
		/// Every operation takes a copy of the channel settings at creation, so later setter calls
		/// do not change a request that is already running.
		/// </summary>
		public SftpRequest CreateOperation ( int type )
		{
			SftpRequest request = new SftpRequest ();
			request.A = type;
			FillOperationSettings ( request );
			AddPendingRequest ( request );
			return request;
		}
	   
		public void WaitForOperation ( SftpRequest request )
		{
			// WaitForOperation sets gpg to "" on every request it waits for, before the first
			// processing step.
			request.gpg = "";
			try {
				while ( request.W != 99 ) {
					if ( base.IsEofSent () )
						throw new EdiException ( "Channel is closed." );

					if ( !base.GetSession ().Wd () )
						throw new EdiException ( "Connection disconnected." );

					OnClosed ();
				}
			}
			catch ( EdiException ex ) {
				// The request is removed before the error is rethrown so it leaves no orphan in
				// the queue.
				RemovePendingRequest ( request );
				throw ex;
			}

			// remove the request
			if ( request.gpm != null ) {
				RemovePendingRequest ( request );
				throw request.gpm;
			}
		}
	   
		public void FillOperationSettings ( SftpRequest request )
		{
			request.i = includeHidden;
			request.q = caseInsensitiveMatch;
			request.c = overwriteExisting;
			request.gpa = preserveTimes;
			request.gpb = windowsPaths;
			request.gpc = followSymlinks;
			// Each request captures the settings at this moment, including the start offset and
			// both streams.
			request.y = maxProtocolVersion;
			request.t = bufferSize;
			request.O = maxOutstanding;
			request.I = stallRetries;
			request.gpd = filePermissions;
			request.K = maxTransferBytes;
			request.X = filterPattern;
			request.w = timeFormat;
			request.N = localFile;
			request.gpe = startOffset;
			request.F = realPathControl;
			request.d = currentDirectory;
			request.P = targetPath;
			request.gph = downloadStream;
			request.L = uploadStream;
			request.e = prefixBytes;
			request.gpi = terminatorBytes;
			request.W = 0;
			request.gpg = context.FX();
		}
	   
		// 1) Open the channel
		// 2) Request a subsystem (SFTP), a command or a shell from the server
		// 3) Send the client-side protocol version
		// 4) Read SSH_FXP_VERSION and agree on the lower version
		protected internal void NegotiateVersion ( ChannelSession session )
		{
			// Opens the channel before any subsystem, exec or shell request is made.
			session.SendChannelOpen ( this, ( object[] ) null );

			try {
				// attempt to start an "sftp" subsystem
				if ( !StringUtil2.TQ ( shellCommand ) ) {
					session.Y ( this, "exec", shellCommand );
				}
				else {
					session.Y ( this, "subsystem", "sftp" );
				}
			}
			catch ( EdiException ) {
				session.Ut ( "Request for sftp subsystem failed; attempting fallback." );
				session.Y ( this, "shell", ( string ) null );
			}

			PacketBuffer3 initPacket = FileHelpers.CreateTypedMessage ( 1 );
			// offer the highest supported version
			initPacket.WriteInt32 ( maxProtocolVersion );
			int initId = SendPacket ( initPacket );

			// Blocks until the server's VERSION reply is queued; the reply carries no request id.
			while ( GetReceivedCount () == 0 ) {
				session.uA ();
			}
			PacketBuffer3 versionPacket = PeekPacket ();
			DequeuePacket ();
			CheckResponse ( versionPacket, 2, 0, initId, "FXP initialization" );
			// get the server's version
			protocolVersion = versionPacket.ReadInt32 ();
			// use the lower version of the two packets for compatibility
			protocolVersion = Math.Min ( maxProtocolVersion, protocolVersion );
			// Extension name and value pairs follow only above version 3; reading stops at the
			// newline extension.
			if ( protocolVersion > 3 ) {
				while ( versionPacket.GetPosition () < versionPacket.GetDataLength () ) {
					string extensionName = versionPacket.ReadString ();
					string extensionValue = versionPacket.ReadString ();
					// translate the newline character
					if ( extensionName.Equals ( "newline" ) ) {
						terminatorBytes = StringUtil2.xu ( extensionValue );
						break;
					}
				}
			}
			session.Ut ( "Negotiated SFTP protocol draft version: " + protocolVersion );

			// The channel is marked open only after negotiation succeeds.
			base.isOpen = true;
		}
	}
}
