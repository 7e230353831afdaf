/*
 * Serves the SFTP subsystem of a server session. Bytes arriving on the channel named by
 * transferPath are rebuilt into length-prefixed packets in ReceiveData, and each whole packet goes
 * to DispatchPacket, which picks a Handle method by packet type. Each handler reads the request
 * fields and calls a handler-interface method, which acts on the local file system and notifies
 * the backend; the handler then replies through SendPacket or SendStatus. Results come back
 * through one-element arrays used as out parameters, where element 0 of the int array is the
 * status code and 0 means success. Open files and directories live in the handles table under
 * string ids, and the dispatching and sending flags, guarded by the lock s, let only one packet be
 * handled and one reply be written at a time.
 */
using System;
using System.Net.Sockets;

namespace ODataProvider {

internal sealed class SftpSession : ServerSessionBase, ISftpHandler {
	public void SetMaxVersion(int aa) {
		maxVersion = aa;
	}

	public string GetTransferPath() {
		return transferPath;
	}

	public void SetTransferPath(string aa) {
		transferPath=aa;
	}

	public void SetLastMessage(string aa) {
		lastMessage=aa;
	}

	public string[] GetListingFilter() {
		return listingFilter;
	}

	public void SetListingFilter(string[] aa) {
		listingFilterSet=true;
		// A null filter is stored as the shared empty array, so GetListingFilter never returns
		// null. The flag lets OpenDirectory detect whether the backend set a filter during its
		// callback.
		listingFilter=aa!=null?aa:EmptyStrings;
	}

	public string GetCurrentDirectory() {
		return currentDirectory;
	}

	public void ChangeDirectory(string aa) {
		// An empty argument is stored as is, which makes HasCurrentDirectory false and skips every
		// local file-system step in the handlers. A non-empty one is replaced by z.Z() and loses
		// one trailing slash or backslash unless it is a single character, so "/" stays "/".
		if (aa.Length>0) {
			var z=new SchemaPath(aa);

			try {
				aa=z.Z();

				if (aa.EndsWith("\\",StringComparison.Ordinal) || aa.EndsWith("/",StringComparison.Ordinal))
					if (aa.Length>1)
						aa=StringHelper.Mc(aa,0,aa.Length-1);
			} catch (System.IO.IOException ex) {
				// The IOException is rethrown wrapped, and currentDirectory keeps its old value.
				throw new ProtocolException(ex);
			}
		}

		currentDirectory=aa;
	}


	public bool HasCurrentDirectory() {
		return currentDirectory.Length>0;
	}

	public bool IsChrooted() {
		return chrooted;
	}

	public void SetChrooted(bool aa) {
		chrooted=aa;
	}


	public bool FollowsLinks() {
		return followLinks;
	}

	public void SetFollowLinks(bool aa) {
		followLinks=aa;
	}

	public string GetBasePath() {
		return basePath;
	}

	public void SetBasePath(string aa) {
		// ResolvePath and ResolveLocalPath read this value back, both to anchor relative paths and
		// for the chroot check.
		basePath = PacketFactory.Q("/",aa,true);
	}

	/// <summary>
	/// Ids are decimal strings of a counter that is incremented under s, so two callers cannot get
	/// the same id; the first id is "1".
	/// </summary>
	string NextHandleId() {
		lock (s) {
			return (++handleCounter)+"";
		}
	}

	public string GetPathPrefix() {
		return pathPrefix;
	}

	public void SetPathPrefix(string aa) {
		pathPrefix=aa;
	}

	public string GetLastLongname() {
		return lastLongname;
	}

	public void SetLastLongname(string aa) {
		lastLongname=aa;
	}

	public int GetBatchSize() {
		return batchSize;
	}

	public void SetBatchSize(int aa) {
		batchSize=aa;
	}

	public string GetPendingError() {
		return pendingError;
	}

	public void SetPendingError(string aa) {
		pendingError=aa;
	}

	public override bool IsConnected() {
		return backend.LT();
	}

	/// <summary>
	/// Only one reply is written at a time. The caller loops on ha() while another send is in
	/// progress and then until xU() is true, and only then claims the sending flag. The flag is
	/// released in finally, even when the write throws.
	/// </summary>
	private void SendPacket(AmqpBuffer aa) {
		lock (s) {
			while (sending)
				ha();
			if (!sending) while (!xU())
				ha();
			sending=true;
		}

		try {
			// SFTP framing puts a 4-byte length before each packet that does not count itself. The
			// slot written as 0 by CreatePacket is therefore given the buffer size minus 4, so a
			// 13-byte buffer gets 9.
			aa.g(0,aa.S()-4);
			Ga(GetFileChannel(),aa.y(),0,aa.S());
		}
		finally {
			LogPacket(aa,true);

			lock (s) {
				sending=false;
				CollectionHelper.W(s);
			}
		}
	}

	/// <summary>
	/// Returns null once OnChannelClosed has cleared transferPath.
	/// </summary>
	internal SshChannel GetFileChannel() {
		if (transferPath==null || transferPath.Length==0)
			return null;

		return backend.Gf(transferPath);
	}

	internal byte ReadPacketType(AmqpBuffer aa) {
		return aa.u(0);
	}

	/// <summary>
	/// Every reply starts with the placeholder written by Sp(0), which SendPacket later overwrites,
	/// followed by the packet type byte.
	/// </summary>
	AmqpBuffer CreatePacket(byte aa) {
		var ba=new AmqpBuffer();

		ba.Sp(0);
		ba.l(aa);

		return ba;
	}

	/// <summary>
	/// A first pass starts at position u() and steps 4 plus the value found at each position until
	/// it passes S(), which counts the entries. Then that many UTF-8 strings are read. When nothing
	/// remains the result is an empty array.
	/// </summary>
	string[] ReadStringList(AmqpBuffer aa) {
		int ba=0;
		int bc=aa.u();

		while (bc<aa.S()) {
			int bd=aa.g(bc);
			bc+=4+bd;

			ba++;
		}

		string[] be=new string[ba];

		for (int bd=0; bd<ba; bd++)
			be[bd]=aa.SW("UTF-8");

		return be;
	}

	void SendStatus(int aa, int bb) {
		// When no handler or backend set a message, the text comes from PacketFactory.W for the
		// code. It is cleared after use, so it does not carry into the next reply.
		if (pendingError.Length==0) pendingError=PacketFactory.W(bb);

		var ba=CreatePacket(101);
		ba.Sp(aa);
		ba.Sp(bb);
		ba.t(pendingError,"UTF-8");
		pendingError="";
		ba.SD(languageTag);

		SendPacket(ba);
	}

	/// <summary>
	/// Writes one name entry: the filename, then for versions up to 3 a long name, then the
	/// attributes. A long name from the backend in cc is used verbatim. Otherwise one is built in
	/// ls -l style from the attributes, or is just the filename when there are none.
	/// </summary>
	private void WriteName(AmqpBuffer aa, FileAttributes2 bb, string cc, string dd) {
		aa.t(dd,"UTF-8");

		if (version<=3) {
			if (cc.Length>0) {
				aa.t(cc,"UTF-8");
			}
			else {
				string type="MMM d HH:mm";

				string longname=dd;

				if (bb!=null) {
					longname=bb.xF()+" 1";
					longname=longname+" "+(bb.xp().Length>0?bb.xp():"0");
					longname=longname+" "+(bb.xn().Length>0?bb.xn():"0");
					longname+=" "+bb.xI();
					var date=new DateTime(DateTimeTicks.E(bb.xx()));
					// This is the age in milliseconds, since ticks are 100 ns. When backend.f() is
					// true, entries dated in the future or older than 15552000000 ms (180 days)
					// show the year instead of the time.
					long tmp=(DateTime.Now.Ticks-date.Ticks)/10000;
					if (backend!=null && backend.f()) if (tmp<0 || tmp>15552000000L) type="MMM dd yyyy";
					
					longname=longname+" "+DateFormatter.S(new DateTime(DateTimeTicks.E(bb.xx())),type)+" "+dd;
				}

				aa.t(longname,"UTF-8");
			}
		}

		// Missing attributes are still written as an empty FileAttributes2, so every entry has the
		// same layout.
		if (bb==null)
			bb=new FileAttributes2();

		bb.cY(aa,version);
	}

	/// <summary>
	/// For versions up to 3, xY() values 2, 1 and 3 are folded into xD() as the POSIX type bits
	/// 0x4000 (directory), 0x8000 (regular file) and 0xA000 (symbolic link), because those versions
	/// carry the file type only inside the permissions.
	/// </summary>
	private void NormalizeAttributes(FileAttributes2 aa) {
		aa.S(4799);

		if (version<=3) {
			if (aa.xY()==2) aa.Sa(aa.xD()|0x4000);
			if (aa.xY()==1) aa.Sa(aa.xD()|0x8000);
			if (aa.xY()==3) aa.Sa(aa.xD()|0xA000);
		}
	}

	public void LogPacket(AmqpBuffer aa, bool bb) {
		// Logs only when ew() exceeds 1; when ew() exceeds 2, the third argument to FormatPacket
		// is true.
		if (ew()>1)
			OD(ew(),SftpFileSession.FormatPacket(aa,bb,ew()>2,base.y()),"Info");
	}

	/// <summary>
	/// A caller loops on ha() until it can claim the dispatching flag under s, so requests never
	/// overlap. The flag is cleared in finally, even when a handler throws.
	/// </summary>
	internal void DispatchPacket(AmqpBuffer aa) {
		while (true) {
			lock (s) {
				if (!dispatching) {
					dispatching=true;
					break;
				}
			}
			ha();
		}

		lastMessage="";
		try {
			LogPacket(aa,false);

			// Cases follow the SFTP packet numbers: 1 init, 3 open, 4 close, 5 read, 6 write, 7
			// lstat, 8 fstat, 9 setstat, 10 fsetstat, 11 opendir, 12 readdir, 13 remove, 14 mkdir,
			// 15 rmdir, 16 realpath, 17 stat, 18 rename and 200 extended.
			switch (ReadPacketType(aa)) {
			case 1:
				NegotiateVersion(aa);
				break;
			case 16:
				HandleRealPath(aa);
				break;
			case 11:
				HandleOpenDir(aa);
				break;
			case 12:
				HandleReadDir(aa);
				break;
			case 4:
				HandleClose(aa);
				break;
			case 7:
			case 8:
			case 17:
				HandleStat(aa);
				break;
			case 13:
				HandleRemove(aa);
				break;
			case 18:
				HandleRename(aa);
				break;
			case 15:
				HandleRmdir(aa);
				break;
			case 14:
				HandleMkdir(aa);
				break;
			case 9:
			case 10:
				HandleSetStat(aa);
				break;
			case 3:
				HandleOpen(aa);
				break;
			case 5:
				HandleRead(aa);
				break;
			case 6:
				HandleWrite(aa);
				break;
			case 200:
				HandleExtended(aa);
				break;
			default:
				// Send generic failed response for unsupported packet types
				uC("Received unsupported SFTP packet type: "+ReadPacketType(aa)+".");
				// Status 8 is the SFTP unsupported-operation code. The first value read from the
				// packet is the request id that the reply echoes.
				SendStatus(aa.l(),8);
				break;
			}
		} finally {
			lock (s) {
				dispatching=false;
			}
		}
	}

	/// <summary>
	/// The client's version is raised to at least 1 and then capped at maxVersion, so a client
	/// offering 6 against a maxVersion of 4 gets 4. From version 4 on, the type 2 reply also
	/// carries a "newline" extension whose value is backend.R().
	/// </summary>
	internal void NegotiateVersion(AmqpBuffer aa) {
		int bc=aa.l();
		if (bc<=0) bc=1;
		version=System.Math.Min(bc,maxVersion);
		uC("Negotiated SFTP protocol draft version: "+version);
		aa=CreatePacket(2);
		aa.Sp(version);
		if (backend!=null && version>3) {
			aa.SD("newline");
			aa.SD(backend.R());
		}

		SendPacket(aa);
	}

	/// <summary>
	/// Reads the request id and the path, then a control byte (default 1) and compose paths, but
	/// only while data remains. A failed stat of the canonical path rejects the request with status
	/// 2 only when the control byte is 3; otherwise the name is returned even for a path that does
	/// not exist.
	/// </summary>
	internal void HandleRealPath(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");
		int bd=1;
		string[] be=EmptyStrings;

		if (aa.g()>0)
			bd=aa.C();

		if (aa.g()>0)
			be=ReadStringList(aa);

		int[] bg=new int[1];

		string[] bh=new string[1];
		bh[0]="";

		FileAttributes2 bi=new FileAttributes2();

		CanonicalizePath(bc,bd,be,bh,bg);
		
		if (bg[0]==0) {
			StatPath(bh[0],false,0,bi,bg);
			if (bd==3 && bg[0]!=0) {
				SendStatus(bb,2);
				return;
			}
			aa=CreatePacket(104);
			aa.Sp(bb);
			// A realpath reply holds exactly one name.
			aa.Sp(1);
			WriteName(aa,bi,lastLongname,bh[0]);
			SendPacket(aa);
		}
		else
			SendStatus(bb,bg[0]);
	}

	internal void HandleOpenDir(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");

		string[] bd=new string[1];
		bd[0]="";

		int[] be=new int[1];

		OpenDirectory(bc,bd,be);

		if (be[0]==0) {
			aa=CreatePacket(102);
			aa.Sp(bb);
			aa.SD(bd[0]);
			SendPacket(aa);
		}
		else
			SendStatus(bb,be[0]);
	}

	internal void HandleClose(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.Sr();
		int[] bd=new int[1];

		CloseFile(bc,bd);

		SendStatus(bb,bd[0]);
	}

	/// <summary>
	/// Collects up to batchSize entries. The loop stops at the first call that yields status 1 (end
	/// of file) or 9 (invalid handle) and sends only the entries before it. For example, with
	/// batchSize 200 and 5 entries left, the sixth call returns 1, bj becomes 5 and a five-name
	/// reply goes out. When the very first call fails, bj is 0 and only the status is sent, which
	/// is how the client sees end of listing.
	/// </summary>
	internal void HandleReadDir(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.Sr();

		int[] bd=new int[1];

		string[] be=new string[1];
		be[0]="";

		FileAttributes2[] bg=new FileAttributes2[batchSize];
		string[] bh=new string[batchSize];
		string[] bi=new string[batchSize];

		int bj=batchSize;

		for (int bk=0; bk<batchSize; bk++) {

			bg[bk]=new FileAttributes2();

			ReadDirEntry(bc,be,bg[bk],bd);
			bh[bk]=be[0];
			bi[bk]=lastLongname;
			if (bd[0]==1 || bd[0]==9) {
				bj=bk;
				break;
			}
		}

		if (bj>0) {
			aa=CreatePacket(104);
			aa.Sp(bb);
			aa.Sp(bj);

			for (int bk=0; bk<bj; bk++)
				WriteName(aa,bg[bk],bi[bk],bh[bk]);

			SendPacket(aa);
		}
		else
			SendStatus(bb,bd[0]);
	}

	/// <summary>
	/// Serves stat, lstat and fstat. The flags default to 65535 and are read from the packet only
	/// for versions above 3. Only fstat (type 8) treats the path field as a handle id.
	/// </summary>
	void HandleStat(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");
		int bd=65535;

		if (version>3) bd=aa.l();
		bool be=ReadPacketType(aa)==8;

		int[] bg=new int[1];
		
		FileAttributes2 bh=new FileAttributes2();

		StatPath(bc,be,bd,bh,bg);

		if (bg[0]==0) {
			aa=CreatePacket(105);
			aa.Sp(bb);
			bh.cY(aa,version);
			SendPacket(aa);
		}
		else
			SendStatus(bb,bg[0]);
	}

	internal void HandleSetStat(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");
		// Type 10 (fsetstat) names a handle and type 9 a path; the attributes are decoded for the
		// negotiated version.
		bool bd=ReadPacketType(aa)==10;

		FileAttributes2 be=new FileAttributes2(aa,version);

		int[] bg=new int[1];
		SetFileAttributes(bc,bd,be,bg);

		SendStatus(bb,bg[0]);
	}

	internal void HandleMkdir(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");

		FileAttributes2 bd=new FileAttributes2(aa,version);

		int[] be=new int[1];
		MakeDirectory(bc,bd,be);

		SendStatus(bb,be[0]);
	}

	internal void HandleRename(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");
		string bd=aa.SW("UTF-8");

		int be=0;

		// The rename flags field exists only from version 4 on; older clients get 0.
		if (version>3)
			be=aa.l();

		int[] bg=new int[1];

		RenamePath(bc,bd,be,bg);

		SendStatus(bb,bg[0]);
	}

	internal void HandleRemove(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");

		int[] bd=new int[1];

		RemoveFile(bc,bd);

		SendStatus(bb,bd[0]);
	}

	internal void HandleRmdir(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");

		int[] bd=new int[1];

		RemoveDirectory(bc,bd);

		SendStatus(bb,bd[0]);
	}

	internal void HandleOpen(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.SW("UTF-8");

		int bd=0;
		// From version 5 on, an extra field precedes the open flags; earlier versions leave it 0.
		if (version>=5)
			bd=aa.l();

		int be=aa.l();

		FileAttributes2 bg=new FileAttributes2(aa,version);

		int[] bh=new int[1];

		string[] bi=new string[1];
		bi[0]="";

		OpenFile(bc,bd,be,bg,bi,bh);

		if (bh[0]==0) {
			aa=CreatePacket(102);
			aa.Sp(bb);
			aa.SD(bi[0]);
			SendPacket(aa);
		}
		else
			SendStatus(bb,bh[0]);
	}

	internal void HandleRead(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.Sr();

		long bd=aa.Z();
		int be=aa.l();
		// A negative or oversized length is clamped to MaxReadLength, which is 262144 - 1024 =
		// 261120 bytes, so the data reply stays under MaxPacketLength.
		if (be<0 || be>MaxReadLength)
			be=MaxReadLength;

		int[] bg=new int[1];
		var bh=new byte[be];

		// ReadFile can return fewer bytes than requested, and only that many go into the reply.
		int bi=ReadFile(bc,bd,be,bh,bg);

		if (bg[0]==0) {
			aa=CreatePacket(103);
			aa.Sp(bb);
			aa.K(bh,0,bi);
			SendPacket(aa);
		}
		else
			SendStatus(bb,bg[0]);
	}

	internal void HandleWrite(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.Sr();
		long bd=aa.Z();

		byte[] bh=aa.SS();

		int[] bi=new int[1];

		// A write is always answered with a status reply, success included.
		WriteFile(bc,bh,bd,bi);

		SendStatus(bb,bi[0]);
	}

	internal void HandleExtended(AmqpBuffer aa) {
		int bb=aa.l();
		string bc=aa.Sr();

		AmqpBuffer reply=null;

		// Only four hash extensions are served. check-file-handle and md5-hash-handle name an open
		// handle, while check-file-name and md5-hash name a path. Any other extension gets status
		// 8.
		if (bc.Equals("check-file-handle") || bc.Equals("check-file-name") || bc.Equals("md5-hash-handle") || bc.Equals("md5-hash")) {
			string algorithm="";
			string target=aa.Sr();
			string filePath="";

			bool isMd5=bc.Equals("md5-hash-handle") || bc.Equals("md5-hash");
			bool byHandle=bc.Equals("check-file-handle") || bc.Equals("md5-hash-handle");

			long fileSize=0;

			OpenFileHandle handle=null;

			if (byHandle) {
				handle=FindHandle(target);
				if (handle==null) {
					SendStatus(bb,9);
					return;
				}

				// When handle.d() is true the reply is status 24, the SFTP file-is-a-directory
				// code.
				if (handle.d()) {
					SendStatus(bb,24);
					return;
				}

				filePath=handle.u();

				if (StringHelper.ia(filePath)) {
					SendStatus(bb,8);
					return;
				}

				fileSize=(new SchemaPath(filePath)).m();
			}
			else {
				filePath=ResolveLocalPath(target);

				SchemaPath file=new SchemaPath(filePath);

				// By name, file.uy() gives status 24 and a false file.N() gives status 10, the
				// no-such-path code.
				if (file.uy()) {
					SendStatus(bb,24);
					return;
				}

				if (!file.N()) {
					SendStatus(bb,10);
					return;
				}

				fileSize=file.m();
			}

			if (isMd5)
				algorithm="md5";
			else {
				// The client's comma-separated list is scanned in order, and the first entry found
				// in the supported list is used.
				string[] proposed=StringHelper.SS(aa.Sr(),",");

				for (int i=0; i<proposed.Length; i++)
					if ("sha256,sha224,sha384,sha512,sha1,md5".IndexOf(proposed[i],StringComparison.Ordinal)>=0) {
						algorithm=proposed[i];
						break;
					}
			}

			if (algorithm.Length==0) {
				pendingError="Unsupported hash algorithms proposed. Supported hash algorithms: sha256,sha224,sha384,sha512,sha1,md5";
				SendStatus(bb,4);
				return;
			}

			long offset=aa.Z();
			long length=aa.Z();

			// A length of 0 means up to the end of the file: with fileSize 1000 and offset 200 it
			// becomes 800. A range that ends past fileSize is refused with status 4.
			if (length==0)
				length=fileSize-offset;

			if (offset+length>fileSize) {
				pendingError="Hash data more than file size.";
				SendStatus(bb,4);
				return;
			}

			var hash=new ByteBuffer();

			if (isMd5) {
				// Hashes the first 2048 bytes of the file at most and compares them with the
				// client's expected value. Only on a match is the requested range hashed and sent;
				// otherwise hash.i() is called before the reply. Exceptions from hashing are
				// swallowed.
				string expected=aa.Sr();

				// Preliminary quick check of the whole file
				if (fileSize==0) {
					SendStatus(bb,8);
					return;
				}
				int quickLength=(fileSize<2048?(int)fileSize:2048);
				try {
					hash.H(PacketFactory.P(filePath,0,quickLength,algorithm));
				} catch (Exception) {}

				if (expected.Equals(hash.X())) {
					// Check the actual requested data only if whole file hash matches
					try	{
						hash.E(PacketFactory.P(filePath,offset,length,algorithm));
					} catch (Exception) {}
				} else {
					hash.i();
				}
				
				reply=CreatePacket(201);
				reply.Sp(bb);
				reply.SD("md5-hash");
				reply.SD(hash.X());
			}
			else {
				int blockSize=aa.l();

				try {
					// Splits the range into blocks, rounding up, and appends one hash per block,
					// with the last block covering the remainder. For example, length 10000 with
					// blockSize 4096 gives three blocks of 4096, 4096 and 1808 bytes. A blockSize
					// of 0 hashes the whole range as one block.
					int blockCount=blockSize==0?1:(int)((length+blockSize-1)/blockSize);

					for (int block=0; block<blockCount; block++) {
						if (block==blockCount-1)
							hash.H(PacketFactory.P(filePath,offset+(long)block*blockSize,length-(long)block*blockSize,algorithm));
						else
							hash.H(PacketFactory.P(filePath,offset+(long)block*blockSize,blockSize,algorithm));
					}
				} catch (Exception) {}

				reply=CreatePacket(201);
				reply.Sp(bb);
				reply.SD(algorithm);
				reply.C(hash.K());
			}
		}
		else {
			SendStatus(bb,8);
			return;
		}

		SendPacket(reply);
	}

	// Remote side callbacks

	protected internal override SshChannel CreateChannel(SessionRequest aa, string bb, string cc) {
		// While no SFTP channel is named, the base class creates the channel. Otherwise an
		// SftpChannel is built and given 4096, maxVersion and the value derived from backend.R().
		if (StringHelper.ia(transferPath))
			return base.CreateChannel(aa,bb,cc);

		var dd=new SftpChannel(aa,bb,cc);

		dd.E(4096);
		dd.t(maxVersion);
		dd.y(StringHelper.WT(backend.R()));

		return dd;
	}

	protected internal override void OnChannelClosed(SshChannel aa) {
		// Clearing transferPath makes GetFileChannel return null and sends later channel data to
		// the base class.
		if (StringHelper.SQ(transferPath,aa.B()))
			transferPath="";

		base.OnChannelClosed(aa);
	}

	protected internal override void OnChannelData(SshChannel aa, AmqpBuffer bb) {
		// Only data on the channel named by transferPath is parsed as SFTP.
		if (!transferPath.Equals(aa.B())) {
			base.OnChannelData(aa,bb);
			return;
		}

		ProcessData(bb.SS());
	}

	// Local helpers

	private int CopyBytes(byte[] aa, int bb, byte[] cc, int dd, int ee) {
		// Copies at most what remains in the source after offset bb and returns the count copied.
		ee=System.Math.Min(aa.Length-bb,ee);

		Clock2.A(aa,bb,cc,dd,ee);

		return ee;
	}

	internal void ProcessData(byte[] aa) {
		ReceiveData(aa);
	}

	internal void ProcessBufferedPacket() {
		// When a channel opens, a packet already held in packetData is replayed, but only when
		// more than 21 bytes were read and C() returns 6, the SFTP write type. The reads before
		// DispatchPacket step over fields at the head of that packet.
		if (packetRead>21) {
			var aa=new AmqpBuffer(packetData,0,packetRead);

			if (aa.C()==6) {
				aa.l();
				aa.Sr();
				aa.Z();
				aa.g(aa.u(),packetRead-aa.u()-4);
				aa.y(1);

				DispatchPacket(aa);
			}
		}
	}

	/// <summary>
	/// A state machine rebuilds packets from chunks of any size. State 0 gathers the 4-byte length,
	/// possibly across several calls, and state 1 gathers that many body bytes. For example, a
	/// 13-byte chunk holding a 9-byte packet uses 4 bytes for the length and 9 for the body,
	/// dispatches the packet and ends with bb at 0. A chunk that stops mid-packet leaves
	/// lengthRead, packetRead and readState set for the next call.
	/// </summary>
	internal void ReceiveData(byte[] aa) {
		int bb=aa.Length;
		int cc=0;
		int dd=0;

		while (bb>0) {
			if (readState==0) {
				dd=System.Math.Min(bb,4-lengthRead);

				cc+=CopyBytes(aa,cc,lengthBuffer,lengthRead,dd);
				lengthRead+=dd;

				bb-=dd;

				if (lengthRead>=4) {
					packetLength=StringHelper.SX(lengthBuffer,0);

					// Lengths that are negative or larger than 262144 raise a protocol error.
					// lengthRead is reset first, so a later call starts on a fresh length.
					if (packetLength<0 || packetLength>MaxPacketLength) {
						lengthRead=0;
						throw new ProtocolException(1105,"Received invalid packet length from client.");
					}

					// packetData only grows and is reused, so its size can exceed packetLength.
					if (packetLength>packetData.Length)
						packetData=new byte[packetLength];

					packetRead=0;
					readState=1;
				}
			}
			else {
				dd=System.Math.Min(bb,packetLength-packetRead);

				cc+=CopyBytes(aa,cc,packetData,packetRead,dd);
				packetRead+=dd;

				bb-=dd;

				if (packetRead==packetLength) {
					var ee=new AmqpBuffer(packetData,0,packetLength);

					// ee.C() is read once here before dispatch; ReadPacketType looks at index 0
					// directly, so handlers start reading after this call.
					ee.C();

					// The parser is reset before dispatching, so it sits at a packet boundary even
					// when the handler throws.
					lengthRead=0;
					readState=0;

					DispatchPacket(ee);
				}
			}
		}
	}

	/// <summary>
	/// Assigns a fresh counter id, while the overload below keeps the caller's id. Both insert
	/// under s, keyed by the id returned from m().
	/// </summary>
	private void RegisterHandle(OpenFileHandle aa) {
		lock (s) {
			aa.A(NextHandleId());

			CollectionHelper.d(handles,aa.m(),aa);
		}
	}

	void RegisterHandle(OpenFileHandle aa, string bb) {
		lock (s) {
			aa.A(bb);

			CollectionHelper.d(handles,aa.m(),aa);
		}
	}

	internal OpenFileHandle FindHandle(string aa) {
		return (OpenFileHandle)CollectionHelper.i(handles,aa);
	}

	/// <summary>
	/// Closes the first handle whose u() equals the path and returns true. If that close throws,
	/// the search stops and false is returned. The closed handle is not removed from the table.
	/// </summary>
	public bool CloseHandlesForPath(string aa) {
		var bb=CollectionHelper.H(handles);

		while (bb.MoveNext()) {
			var cc=bb.Current;

			var dd=(OpenFileHandle)CollectionHelper.i(handles,cc);

			if (dd.u().Equals(aa)) {
				try {
					dd.Q();
					return true;
				} catch (Exception) {break;}
			}
		}

		return false;
	}

	private void UnregisterHandle(OpenFileHandle aa) {
		handles.Remove(aa.m());
	}

	/// <summary>
	/// Called on disconnect. The first close that throws ends the loop, and the table is cleared in
	/// every case.
	/// </summary>
	private void CloseAllHandles() {
		lock (s) {
			var aa=CollectionHelper.H(handles);

			try {
				while (aa.MoveNext()) {
					string bb=(string)aa.Current;
					((OpenFileHandle)CollectionHelper.i(handles,bb)).Q();
				}
			} catch (Exception) {}

			handles.Clear();
		}
	}

	/// <summary>
	/// Unless PacketFactory.i accepts the path, it is joined to basePath. When chrooted and
	/// PacketFactory.f(path, basePath) is true, the result becomes basePath. This result is the
	/// path passed to backend callbacks, whereas ResolveLocalPath goes on to combine it with
	/// currentDirectory.
	/// </summary>
	internal string ResolvePath(string aa) {
		if (!PacketFactory.i(aa))
			aa=PacketFactory.Q(GetBasePath(),aa,true);

		if (chrooted && PacketFactory.f(aa,GetBasePath()))
			aa=GetBasePath();

		return PacketFactory.E(aa);
	}

	internal string ResolveLocalPath(string aa) {
		if (!PacketFactory.i(aa))
			aa=PacketFactory.Q(GetBasePath(),aa,true);

		if (chrooted && PacketFactory.f(aa,GetBasePath()))
			aa=GetBasePath();

		return PacketFactory.l(GetCurrentDirectory(),aa);
	}

	public override void ReportError(ProtocolException aa) {
		if (backend!=null) backend.rT(v(),aa.m(),aa.l());
	}

	protected internal override void OnChannelOpened(SshChannel aa) {
		ProcessBufferedPacket();
		base.OnChannelOpened(aa);
	}

	public override void OnDisconnected(int aa, string bb) {
		CloseAllHandles();
		base.OnDisconnected(aa,bb);
	}

	/// <summary>
	/// When the backend sets ee[0], the path it wrote into ii[0] becomes the base path and aa
	/// becomes the prefix passed to every later callback.
	/// </summary>
	protected internal override void ApplyRequestResult(string aa, string bb, string cc, string dd, bool[] ee, bool[] ff, string[] gg, string hh) {
		string[] ii=new string[1];
		ii[0]="";

		if (backend!=null) backend.w(v(),aa,bb,cc,dd,ee,ff,gg,ii,hh);

		if (ee[0]) {
			SetBasePath(ii[0]);
			SetPathPrefix(aa);
		}
	}

	// Local implementation of the handler interface

	public void CanonicalizePath(string aa, int bb, string[] cc, string[] dd, int[] ee) {
		// Compose paths are applied before resolution. The backend can then replace dd[0] and set
		// the status.
		aa=PacketFactory.K(aa,cc);
		aa=ResolvePath(aa);

		dd[0]=aa;


		NotifyRealPath(v(),GetPathPrefix(),aa,bb,dd,ee);
	}

	/// <summary>
	/// When bb is true, aa is a handle id, and an unknown id gives status 9. With a current
	/// directory, the local file is read into dd first, and a failure gives status 2. The backend
	/// then sees the result and may change dd, lastLongname or the status, and the type bits for
	/// old versions are folded in last.
	/// </summary>
	public void StatPath(string aa, bool bb, int cc, FileAttributes2 dd, int[] ee) {
		string ff;

		if (bb) {
			var gg=FindHandle(aa);

			if (gg==null) {
				ee[0]=9;
				return;
			}

			ff=gg.v();
		}
		else
			ff=ResolvePath(aa);

		if (HasCurrentDirectory()) {
			try {
				if (!PacketFactory.l(ResolveLocalPath(ff),dd,version,followLinks))
					ee[0]=2;
			} catch (ProtocolException tmp) {
				ee[0]=2;
				ReportError(tmp);
			}
		}

		// Cleared so that WriteName builds its own long name unless the backend supplies one
		// during NotifyStat.
		lastLongname="";

		NotifyStat(v(),GetPathPrefix(),ff,cc,dd,ee);

		NormalizeAttributes(dd);
	}

	public void SetFileAttributes(string aa, bool bb, FileAttributes2 cc, int[] dd) {
		string ee=null;

		if (bb) {
			var ff=FindHandle(aa);

			if (ff==null) {
				dd[0]=9;
				return;
			}

			// When C() is false for the handle, the attributes go to ff.l(cc) and the method
			// returns without calling the backend or touching the file system.
			if (!ff.C()) {
				ff.l(cc);
				return;
			}

			ee=ff.v();
		}
		else
			ee=ResolvePath(aa);

		// The backend is asked before the change (true) and told after (false). A non-zero status
		// from the first call skips both the change and the second call.
		NotifySetAttributes(v(),GetPathPrefix(),ee,cc,true,dd);

		if (dd[0]!=0)
			return;

		ApplyAttributes(cc,dd,ee);

		NotifySetAttributes(v(),GetPathPrefix(),ee,cc,false,dd);
	}

	/// <summary>
	/// Does nothing without a current directory. A ProtocolException becomes status 2, and any
	/// other exception becomes status 4 with error 2003; both are reported.
	/// </summary>
	void ApplyAttributes(FileAttributes2 aa, int[] bb, string cc) {
		if (HasCurrentDirectory()) {
			try {
				PacketFactory.P(ResolveLocalPath(cc),aa);
			} catch (ProtocolException tmp) {
				bb[0]=2;
				ReportError(tmp);
			} catch (Exception tmp) {
				bb[0]=4;
				var ee=tmp.Message;
				ReportError(new ProtocolException(2003, ee));
			}
		}
	}

	/// <summary>
	/// Follows the pattern of the mutating operations. The first callback may veto with a non-zero
	/// status, the local step runs only with a current directory, and the second callback runs with
	/// the final status whenever there was no veto.
	/// </summary>
	public void MakeDirectory(string aa, FileAttributes2 bb, int[] cc) {
		aa=ResolvePath(aa);

		NotifyMakeDirectory(v(),GetPathPrefix(),aa,bb,true,cc);
		if (cc[0]!=0) return;

		if (HasCurrentDirectory()) {
			try {
				var dd=new SchemaPath(ResolveLocalPath(aa));

				if (!dd.uN()) {
					cc[0]=4;
					SetLastMessage("Cannot create directory \""+aa+"\".");
				}

				// The requested attributes are applied through SetFileAttributes, which also fires
				// the set-attributes callbacks.
				SetFileAttributes(aa, false, bb, cc);
			} catch (Exception ex) {
				string msg="Could not create directory \""+aa+"\": "+ProtocolException.K(ex);

				cc[0]=2;
				VL(2002,msg);
			}
		}

		NotifyMakeDirectory(v(),GetPathPrefix(),aa,bb,false,cc);
	}

	public void RemoveDirectory(string aa, int[] bb) {
		aa=ResolvePath(aa);

		NotifyRemoveDirectory(v(),GetPathPrefix(),aa,true,bb);
		if (bb[0]!=0) return;

		if (HasCurrentDirectory()) {
			try {
				var cc=new SchemaPath(ResolveLocalPath(aa));

				// Status 22 is the SFTP cannot-delete code.
				if (!cc.v()) bb[0]=22;
			} catch (ProtocolException tmp) {
				bb[0]=2;
				ReportError(tmp);
			}
		}

		NotifyRemoveDirectory(v(),GetPathPrefix(),aa,false,bb);
	}

	/// <summary>
	/// Resets the filter and lets the backend veto. With a current directory, the handle is bound
	/// to the local path and R() sets the status, with 0 or 1 chosen by defaultListing; without
	/// one, f() is called on the handle. listingFilterSet is cleared just before the
	/// after-callback, so a SetListingFilter call made by the backend during it can be detected and
	/// applied to the handle.
	/// </summary>
	public void OpenDirectory(string aa, string[] bb, int[] cc) {
		try {
			aa=ResolvePath(aa);

			SetListingFilter(EmptyStrings);

			NotifyOpenDirectory(v(),GetPathPrefix(),aa,true,cc);
			if (cc[0]!=0) return;

			var dd=new OpenFileHandle(aa,true);

			if (HasCurrentDirectory()) {
				string ee=ResolveLocalPath(aa);

				dd.Q(ee);
				cc[0]=dd.R(0,defaultListing?0:1,null,version);
			}
			else
				dd.f();

			listingFilterSet=false;

			NotifyOpenDirectory(v(),GetPathPrefix(),aa,false,cc);

			if (cc[0]==0) {
				if (listingFilterSet) {
					dd.o(GetListingFilter());
					dd.f();
				}

				RegisterHandle(dd);
				// Reset so the next listing does not inherit this filter.
				SetListingFilter(EmptyStrings);

				bb[0]=dd.m();
			}
		} catch (ProtocolException tmp) {
			cc[0]=4;
			SetLastMessage(tmp.l());
			VL(tmp.m(),tmp.l());
		} catch (Exception ex) {
			string msg="Could not get directory listing: "+ProtocolException.K(ex);

			cc[0]=4;
			SetLastMessage(msg);
			VL(-1,msg);
		}
	}

	public void ReadDirEntry(string aa, string[] bb, FileAttributes2 cc, int[] dd) {
		// Runs under s for each entry. A handle that is unknown or for which d() is false gives
		// status 9. When ee.A(...) is true, bb[0] is joined to the handle's path and stat'ed to
		// fill cc. When it is false, status 1 results, which is the value HandleReadDir stops on.
		lock (s) {
			OpenFileHandle ee=FindHandle(aa);
			if (ee==null || !ee.d()) {
				dd[0]=9;
				return;
			}

			if (ee.A(bb,cc,followLinks)) {
				string ff=PacketFactory.Q(ee.v(),bb[0],true);

				StatPath(ff,false,0,cc,dd);
				NormalizeAttributes(cc);
			} else
				dd[0]=1;
		}
	}

	public void OpenFile(string aa, int bb, int cc, FileAttributes2 dd, string[] ee, int[] ff) {
		OpenFileHandle gg=null;
		// hh records whether the local file existed before opening. On any failure after the
		// handle was created, the finally block closes it and deletes the file only if it did not
		// exist before, so a failed create leaves nothing behind while an existing file is kept.
		var hh=true;

		try {
			aa=ResolvePath(aa);

			NotifyOpenFile(v(),GetPathPrefix(),aa,bb,cc,dd,ee,true,ff);
			if (ff[0]!=0) return;

			gg=new OpenFileHandle(aa,false);
			if (HasCurrentDirectory()) {
				string ii=ResolveLocalPath(aa);

				gg.Q(ii);

				hh=new SchemaPath(ii).N();

				ff[0]=gg.R(bb,cc,dd,version);
				if (ff[0]==0) {
					// The backend may propose its own handle id in ee[0] during the first
					// callback; otherwise a counter id is taken.
					if (StringHelper.ia(ee[0])) ee[0]=NextHandleId();
					gg.A(ee[0]);
				}
			} else
				gg.f();

			NotifyOpenFile(v(),GetPathPrefix(),aa,bb,cc,dd,ee,false,ff);

			if (ff[0]==0) {
				// A non-empty id is registered as given. Otherwise RegisterHandle assigns one, and
				// it is copied back for the handle reply.
				if (!StringHelper.ia(ee[0])) RegisterHandle(gg,ee[0]);
				else {
					RegisterHandle(gg);
					ee[0]=gg.m();
				}
			}

			return;
		} catch (ProtocolException tmp) {
			ff[0]=4;
			SetLastMessage(tmp.l());
			VL(tmp.m(),tmp.l());
		} catch (Exception tmp) {
			string ii="Could not open file: "+ProtocolException.K(tmp);

			SetLastMessage(ii);
			ff[0]=4; VL(-1,ii);
		} finally {
			if (ff[0]!=0 && gg!=null) {
				try	{
					gg.Q();
					var jj=new SchemaPath(gg.u());
					if (!hh && jj.N()) jj.v();
				} catch (Exception) {}
			}
		}
	}

	/// <summary>
	/// Under s, closes the handle, applies the attributes returned by R() when they are not null,
	/// removes the handle from the table and notifies the backend. An unknown id gives status 9 and
	/// no callback.
	/// </summary>
	public void CloseFile(string aa, int[] bb) {
		lock (s) {
			OpenFileHandle cc=FindHandle(aa);

			if (cc==null) {
				bb[0]=9;
				return;
			}

			cc.Q();
			FileAttributes2 dd=cc.R();
			if (dd!=null)
				ApplyAttributes(dd,bb,cc.v());

			UnregisterHandle(cc);

			NotifyCloseFile(v(),GetPathPrefix(),cc.v(),cc.m(),bb);
		}
	}

	/// <summary>
	/// dataBuffer carries the bytes read to the backend callback. When P() is false, the handle is
	/// read into dd at offset bb, and 0 bytes read becomes status 1. A full read shares dd itself,
	/// while a shorter one stores FD(dd,0,hh). If the backend replaces dataBuffer during
	/// NotifyReadFile, the new bytes are copied into dd and their length is returned instead; a
	/// 10-byte replacement returns 10.
	/// </summary>
	public int ReadFile(string aa, long bb, int cc, byte[] dd, int[] ee) {
		lock (s) {
			dataBuffer=Buffers.Empty2;

			OpenFileHandle gg=FindHandle(aa);
			if (gg==null || gg.d()) {
				ee[0]=9;
				return 0;
			}

			int hh=0;

			if (!gg.P()) {
				if (!gg.H()) {
					ee[0]=9;
					return 0;
				}

				try {
					hh=gg.H(dd,bb);

					if (hh==0)
						ee[0]=1;
					else dataBuffer=hh==dd.Length?dd:StringHelper.FD(dd,0,hh);
				} catch (System.IO.IOException tmp) {
					string msg="Can't read from file \""+gg.v()+"\": "+ProtocolException.K(tmp);

					VL(305,msg);
					ee[0]=4;
				}
			}

			byte[] ii=dataBuffer;

			NotifyReadFile(v(),GetPathPrefix(),aa,bb,cc,ee);

			if (ii!=dataBuffer) {
				hh=dataBuffer.Length;
				Clock2.A(dataBuffer,0,dd,0,hh);
			}

			return hh;
		}
	}

	/// <summary>
	/// dataBuffer exposes the incoming bytes to the backend. When P() is false, the handle must
	/// pass o(), the backend may veto before the write, and an IOException gives status 4 with
	/// error 304. The after-callback runs whenever the handle checks and the veto are passed.
	/// </summary>
	public void WriteFile(string aa, byte[] bb, long cc, int[] dd) {
		lock (s) {
			dataBuffer=bb;

			OpenFileHandle gg=FindHandle(aa);

			if (gg==null || gg.d()) {
				dd[0]=9;
				return;
			}

			if (!gg.P()) {
				if (!gg.o()) {
					dd[0]=9;
					return;
				}

				NotifyWriteFile(v(),GetPathPrefix(),aa,cc,true,dd);
				if (dd[0]!=0) return;

				try {
					gg.N(bb,cc);
				} catch (System.IO.IOException ex) {
					string hh="Can't write to file \""+gg.v()+"\": "+ProtocolException.K(ex);
					VL(304,hh);
					dd[0]=4;
					SetLastMessage(hh);
				}
			}

			NotifyWriteFile(v(),GetPathPrefix(),aa,cc,false,dd);
		}
	}

	public void RenamePath(string aa, string bb, int cc, int[] dd) {
		aa=ResolvePath(aa);
		bb=ResolvePath(bb);

		if (HasCurrentDirectory()) {
			try {
				string ee=ResolveLocalPath(aa);
				string ff=ResolveLocalPath(bb);

				// The before-callback here receives local paths and runs only with a current
				// directory, while the after-callback receives the resolved virtual paths.
				NotifyRenamePath(v(),GetPathPrefix(),ee,ff,cc,true,dd);
				if (dd[0]!=0) return;

				var gg=new SchemaPath(ee);

				if (!gg.g(new SchemaPath(ff))) {
					dd[0]=4;
					SetLastMessage("Cannot rename file \""+aa+"\" to \""+bb+"\".");
				}
			} catch (ProtocolException tmp) {
				dd[0]=2;
				ReportError(tmp);
			}
		}

		NotifyRenamePath(v(),GetPathPrefix(),aa,bb,cc,false,dd);
	}

	public void RemoveFile(string aa, int[] bb) {
		aa=ResolvePath(aa);
		NotifyRemoveFile(v(),GetPathPrefix(),aa,true,bb);
		if (bb[0]!=0) return;

		if (HasCurrentDirectory()) {
			try {
				string cc=ResolveLocalPath(aa);
				var dd=new SchemaPath(cc);

				// When deletion fails and closeHandlesOnRemove is set, a handle open on the file
				// is closed and deletion is tried again; success then clears the status.
				if (!dd.v()) {
					if (closeHandlesOnRemove && CloseHandlesForPath(cc) && dd.v())
						bb[0]=0;
					else
						bb[0]=4;
				}
			} catch (ProtocolException tmp) {
				bb[0]=4;
				SetLastMessage(tmp.l());
				ReportError(tmp);
			}
		}

		NotifyRemoveFile(v(),GetPathPrefix(),aa,false,bb);
	}

	/// <summary>
	/// Each Notify method forwards only when a backend was supplied to the constructor; without
	/// one, the status set by the local steps stands.
	/// </summary>
	internal void NotifyRealPath(string aa, string bb, string cc, int dd, string[] ee, int[] ff) {
		if (backend!=null) backend.A(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifyStat(string aa, string bb, string cc, int dd, FileAttributes2 ee, int[] ff) {
		if (backend!=null) backend.Q(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifySetAttributes(string aa, string bb, string cc, FileAttributes2 dd, bool ee, int[] ff) {
		if (backend!=null) backend.v(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifyMakeDirectory(string aa, string bb, string cc, FileAttributes2 dd, bool ee, int[] ff) {
		if (backend!=null) backend.d(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifyRemoveDirectory(string aa, string bb, string cc, bool dd, int[] ee) {
		if (backend!=null) backend.rc(aa,bb,cc,dd,ee);
	}

	internal void NotifyOpenDirectory(string aa, string bb, string cc, bool dd, int[] ee) {
		if (backend!=null) backend.rJ(aa,bb,cc,dd,ee);
	}

	internal void NotifyOpenFile(string aa, string bb, string cc, int dd, int ee, FileAttributes2 ff, string[] gg, bool hh, int[] ii) {
		if (backend!=null) backend.S(aa,bb,cc,dd,ee,ff,gg,hh,ii);
	}

	internal void NotifyCloseFile(string aa, string bb, string cc, string dd, int[] ee) {
		if (backend!=null) backend.rq(aa,bb,cc,dd,ee);
	}

	internal void NotifyReadFile(string aa, string bb, string cc, long dd, int ee, int[] ff) {
		if (backend!=null) backend.E(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifyWriteFile(string aa, string bb, string cc, long dd, bool ee, int[] ff) {
		if (backend!=null) backend.f(aa,bb,cc,dd,ee,ff);
	}

	internal void NotifyRenamePath(string aa, string bb, string cc, string dd, int ee, bool ff, int[] gg) {
		if (backend!=null) backend.H(aa,bb,cc,dd,ee,ff,gg);
	}

	internal void NotifyRemoveFile(string aa, string bb, string cc, bool dd, int[] ee) {
		if (backend!=null) backend.re(aa,bb,cc,dd,ee);
	}

	/// <summary>
	/// 256 KiB, which is 262144 bytes, is the largest incoming packet that ReceiveData accepts.
	/// </summary>
	const int MaxPacketLength=256*1024;
	const int MaxReadLength=MaxPacketLength-1024;

	ISftpBackend backend;

	/// <summary>
	/// Name of the channel carrying SFTP traffic; empty when none is attached.
	/// </summary>
	internal string transferPath="";
	int maxVersion;
	byte[] lengthBuffer=new byte[4];

	/// <summary>
	/// The negotiated version is 0 until an init packet arrives, and it decides the field layout in
	/// several handlers.
	/// </summary>
	int version;
	bool sending;

	int lengthRead;
	int packetLength;

	int packetRead;
	int readState;
	/// <summary>
	/// Starts at 4096 bytes and grows to the largest packet seen.
	/// </summary>
	byte[] packetData=new byte[4096];

	bool dispatching;

	string languageTag="";
	string lastMessage="";
	string lastLongname="";
	byte[] dataBuffer=Buffers.Empty2;
	string currentDirectory="";

	System.Collections.Hashtable handles=new System.Collections.Hashtable(); // <String, OpenFileHandle>
	int handleCounter;

	static string[] EmptyStrings=new string[0];

	string[] listingFilter=EmptyStrings;
	string basePath="";
	string pathPrefix="";
	bool listingFilterSet;

	bool chrooted;
	string pendingError="";

	bool closeHandlesOnRemove;

	bool followLinks=true;
	bool defaultListing=true;

	/// <summary>
	/// Maximum number of entries in one readdir reply.
	/// </summary>
	int batchSize=200;

	internal SftpSession(object aa, Socket bb, string cc) : base(aa,bb,cc) {
		// A backend is attached only when the owner object implements ISftpBackend; otherwise
		// every Notify call is skipped.
		if (aa!=null && aa is ISftpBackend) backend=(ISftpBackend)aa;

		base.N(100,1);
	}
}

}
