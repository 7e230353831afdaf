/*
 * Serves the SFTP subsystem of an SSH connection. ParseStream splits raw channel bytes into
 * length-prefixed packets, DispatchPacket routes each one by its type byte to a Handle* method,
 * and replies go out through SendPacket. Most Handle* methods read their fields and then call a
 * worker such as OpenFile, ReadFileData or ListDirectory, which reports its result through a
 * one-element int array holding an SFTP status code. Workers map client paths against the home
 * directory and touch the local disk only while a current directory is set. They surround that
 * work with Forward* notifications to the owning SftpSubsystemServer, which can change the status
 * code. Open files and directories stay in openHandles, keyed by the handle string sent to the
 * client, until they are closed or the session disconnects.
 */
using System;
using System.Collections;

namespace DataAccess {

  internal sealed partial class SftpSession : SftpChannelBase, ISftpChannelHandler {

    /// <summary>
    /// SFTP packet type codes. DispatchPacket compares the first byte of each incoming packet with
    /// these, and NewPacket writes one of them after the length field of each reply.
    /// </summary>
    private const byte SSH_FXP_INIT = 1;
    private const byte SSH_FXP_VERSION = 2;
    private const byte SSH_FXP_OPEN = 3;
    private const byte SSH_FXP_CLOSE = 4;
    private const byte SSH_FXP_READ = 5;
    private const byte SSH_FXP_WRITE = 6;
    private const byte SSH_FXP_LSTAT = 7;
    private const byte SSH_FXP_FSTAT = 8;
    private const byte SSH_FXP_SETSTAT = 9;
    private const byte SSH_FXP_FSETSTAT = 10;
    private const byte SSH_FXP_OPENDIR = 11;
    private const byte SSH_FXP_READDIR = 12;
    private const byte SSH_FXP_REMOVE = 13;
    private const byte SSH_FXP_MKDIR = 14;
    private const byte SSH_FXP_RMDIR = 15;
    private const byte SSH_FXP_REALPATH = 16;
    private const byte SSH_FXP_STAT = 17;
    private const byte SSH_FXP_RENAME = 18;
    private const byte SSH_FXP_STATUS = 101;
    private const byte SSH_FXP_HANDLE = 102;
    private const byte SSH_FXP_DATA = 103;
    private const byte SSH_FXP_NAME = 104;
    private const byte SSH_FXP_ATTRS = 105;
    private const byte SSH_FXP_EXTENDED = 200;
    private const byte SSH_FXP_EXTENDED_REPLY = 201;

    /// <summary>
    /// Status codes written into STATUS replies. SSH_FX_OK is 0, so every code array created with
    /// new int[1] starts out as success and workers only overwrite it on failure.
    /// </summary>
    private const int SSH_FX_OK = 0;
    private const int SSH_FX_EOF = 1;
    private const int SSH_FX_NO_SUCH_FILE = 2;
    private const int SSH_FX_FAILURE = 4;
    private const int SSH_FX_OP_UNSUPPORTED = 8;
    private const int SSH_FX_INVALID_HANDLE = 9;
    private const int SSH_FX_NO_SUCH_PATH = 10;
    private const int SSH_FX_CANNOT_DELETE = 22;
    private const int SSH_FX_FILE_IS_A_DIRECTORY = 24;

    /// <summary>
    /// Upper bound on the bytes returned by one READ. HandleRead replaces larger or negative
    /// lengths with it, so a request for 1,000,000 bytes gets at most 262,144.
    /// </summary>
    private const int MaxReadLength = 256 * 1024;

    /// <summary>
    /// Set only when the constructor's parent is an SftpSubsystemServer. While it is null, every
    /// Forward* notification is skipped.
    /// </summary>
    private SftpSubsystemServer server;
    /// <summary>
    /// Highest protocol version this side accepts. HandleVersion settles on the smaller of this
    /// value and the client's version.
    /// </summary>
    private int maxVersion;
    /// <summary>
    /// Negotiated version, which decides field layouts: the flags field of STAT and RENAME above
    /// version 3, the access field of OPEN from version 5, and the longname in NAME entries at
    /// version 3 and below.
    /// </summary>
    private int protocol;
    /// <summary>
    /// Set while one thread is inside SendPacket, so that replies from different threads reach the
    /// channel one after another.
    /// </summary>
    private bool sending;
    /// <summary>
    /// Parser state kept between chunks of channel data. In parseState 0 the 4 length bytes are
    /// collected into lengthBytes; in parseState 1 packetLength body bytes are collected into
    /// packetData.
    /// </summary>
    private int lengthBytesRead;
    private int packetLength;
    private int packetBytesRead;
    private int parseState;
    /// <summary>
    /// Set while DispatchPacket is handling a request, so that requests are handled one at a time.
    /// </summary>
    private bool dispatching;
    /// <summary>
    /// Source of numeric handle strings. NextHandleId increments it before use, so the first handle
    /// is "1".
    /// </summary>
    private int handleCounter;
    /// <summary>
    /// Records that SetFileMasks was called. ListDirectory clears it before its after-notification
    /// to learn whether masks were supplied during that call.
    /// </summary>
    private bool fileMasksSet;
    /// <summary>
    /// When true, a path that falls outside the home directory is replaced by the home directory.
    /// </summary>
    private bool rooted;
    private bool retryDeleteAfterClose;
    /// <summary>
    /// Channel name of the SFTP channel. Data on other channels goes to the base class, and an
    /// empty name makes GetChannel return null.
    /// </summary>
    protected internal string subsystemName = "";
    private byte[] lengthBytes = new byte[4];
    private byte[] packetData = new byte[4096];
    private string languageTag = "";
    private string statusText = "";
    /// <summary>
    /// Longname text used for NAME entries. GetFileStat resets it just before its attribute
    /// notification, and HandleRealPath and HandleReadDirectory read it afterwards.
    /// </summary>
    private string pendingDisplayName = "";
    /// <summary>
    /// Bytes of the current READ or WRITE, set under syncRoot by ReadFileData and WriteFileData.
    /// ReadFileData treats a different array found here after ForwardRead as the result.
    /// </summary>
    private byte[] transferBuffer = EmptyBytes.hmj;
    /// <summary>
    /// Local folder that client paths are mapped into. While it is empty, the disk-touching workers
    /// skip the disk and rely only on the server notifications.
    /// </summary>
    private string currentDirectory = "";
    private Hashtable openHandles = new Hashtable();
    private string[] fileMasks = NoStrings;
    private string homeDirectory = "";
    private string remoteRoot = "";
    private string errorMessage = "";
    private bool followLinks = true;
    /// <summary>
    /// Chooses the mode passed to SftpHandle.Open when a directory is opened: 0 while true, 1
    /// otherwise.
    /// </summary>
    private bool listAll = true;
    /// <summary>
    /// Most entries sent in one NAME reply to READDIR.
    /// </summary>
    private int batchSize = 200;

    internal SftpSession(object parent, System.Net.Sockets.Socket socket, string user) : base(parent, socket, user)  {
      // The typed reference is kept only for an SftpSubsystemServer parent. With any other parent
      // the session still answers requests, but without notifications.
      if (parent != null && parent is SftpSubsystemServer) {
        server = (SftpSubsystemServer)parent;
      }
      Y(100, 1);
    }

    public void SetMaxVersion(int version) {
      maxVersion = version;
    }

    public string GetSubsystemName() {
      return subsystemName;
    }

    public void SetSubsystemName(string name) {
      subsystemName = name;
    }

    public void SetStatusText(string text) {
      statusText = text;
    }

    public string[] GetFileMasks() {
      return fileMasks;
    }

    /// <summary>
    /// Sets fileMasksSet even for an empty array. A null argument is stored as the shared empty
    /// array.
    /// </summary>
    public void SetFileMasks(string[] masks) {
      fileMasksSet = true;
      fileMasks = masks != null ? masks : NoStrings;
    }

    public string GetCurrentDirectory() {
      return currentDirectory;
    }

    /// <summary>
    /// A non-empty path is rewritten through TempFile.Pb and then loses one trailing slash or
    /// backslash unless it is a single character, so "C:\data\" becomes "C:\data" while "/" stays.
    /// An empty path clears the directory and turns off local disk access.
    /// </summary>
    public void SetCurrentDirectory(string path) {
      if (path.Length > 0) {
        TempFile file;

        file = new TempFile(path);
        try {
          path = file.Pb();
          if (path.EndsWith("\\", StringComparison.Ordinal) || path.EndsWith("/", StringComparison.Ordinal))
            if (path.Length > 1)
              path = StringUtil2.o(path, 0, path.Length - 1);
        } catch (System.IO.IOException e) {
          // An IOException from the rewrite surfaces as an EdiException, and currentDirectory
          // keeps its old value.
          throw new EdiException(e);
        }
      }

      currentDirectory = path;
    }

    /// <summary>
    /// Gate that the workers check before touching the local disk.
    /// </summary>
    public bool HasCurrentDirectory() {
      return currentDirectory.Length > 0;
    }

    public bool IsRooted() {
      return rooted;
    }

    public void SetRooted(bool value) {
      rooted = value;
    }

    public bool GetFollowLinks() {
      return followLinks;
    }

    public void SetFollowLinks(bool value) {
      followLinks = value;
    }

    public string GetHomeDirectory() {
      return homeDirectory;
    }

    public void SetHomeDirectory(string path) {
      // The value is combined with "/" before it is stored. The stored form is the base for
      // relative paths in ResolveLocalPath and ResolveFullPath.
      homeDirectory = FileHelpers.CombinePath("/", path, true);
    }

    /// <summary>
    /// Increments under syncRoot so two threads do not receive the same string. After three handles
    /// the next one is "4".
    /// </summary>
    private string NextHandleId() {
      lock (syncRoot) {
        handleCounter++;
        return handleCounter.ToString();
      }
    }

    public string GetRemoteRoot() {
      return remoteRoot;
    }

    public void SetRemoteRoot(string value) {
      remoteRoot = value;
    }

    public string GetPendingDisplayName() {
      return pendingDisplayName;
    }

    public void SetPendingDisplayName(string value) {
      pendingDisplayName = value;
    }

    public int GetBatchSize() {
      return batchSize;
    }

    public void SetBatchSize(int value) {
      batchSize = value;
    }

    public string GetErrorMessage() {
      return errorMessage;
    }

    public void SetErrorMessage(string message) {
      errorMessage = message;
    }

    public override bool IsReady() {
      return ((ChannelBase)server).cc();
    }

    /// <summary>
    /// Sends a reply built by NewPacket. Under syncRoot it loops calling uA until no other send is
    /// in progress and key exchange is complete, then claims the sending flag.
    /// </summary>
    private void SendPacket(PacketBuffer3 packet) {
      lock (syncRoot) {
        while (sending)
          uA();
        if (!sending)
          while (!IsKeyExchangeComplete())
            uA();
        sending = true;
      }

      try {
        // The placeholder at offset 0 becomes the data length minus those 4 bytes, because the
        // SFTP length excludes itself: a buffer holding 25 bytes gets length 21.
        packet.SetInt32(0, packet.GetDataLength() - 4);
        SendChannelDataWindowed(GetChannel(), packet.GetBuffer(), 0, packet.GetDataLength());
      } finally {
        // Runs in finally, so the flag is cleared and the packet logged even when the channel
        // write throws; later replies are not left waiting.
        LogPacket(packet, true);
        lock (syncRoot) {
          sending = false;
          DictionaryUtil.Y(syncRoot);
        }
      }
    }

    /// <summary>
    /// Looks up the SFTP channel on the server by subsystemName. It returns null while no name is
    /// set, for example after OnChannelClosed has cleared it.
    /// </summary>
    protected internal SshChannel GetChannel() {
      if (subsystemName == null || subsystemName.Length == 0)
        return null;

      return server.GetChannel(subsystemName);
    }

    /// <summary>
    /// Incoming packets built by ParseStream start with the type byte because the length has
    /// already been stripped, so offset 0 is the type whatever the read position.
    /// </summary>
    protected internal byte ReadPacketType(PacketBuffer3 packet) {
      return packet.GetByte(0);
    }

    /// <summary>
    /// Reserves 4 bytes for the length, which SendPacket fills in, and then writes the type.
    /// </summary>
    private PacketBuffer3 NewPacket(byte type) {
      PacketBuffer3 packet;

      packet = new PacketBuffer3();
      packet.WriteInt32(0);
      packet.WriteByte(type);

      return packet;
    }

    /// <summary>
    /// First counts the remaining length-prefixed strings by walking their 4-byte lengths from the
    /// current position without consuming them, then reads that many as UTF-8. For the bytes 00 00
    /// 00 02 'a' 'b' 00 00 00 01 'c', the walk steps 6 and then 5 bytes, counts 2, and returns "ab"
    /// and "c".
    /// </summary>
    private string[] ReadStringList(PacketBuffer3 packet) {
      string[] strings;
      int count, i, p, length;

      count = 0;
      p = packet.GetPosition();
      while (p < packet.GetDataLength()) {
        length = packet.GetInt32(p);
        p += 4 + length;
        count++;
      }
      strings = new string[count];
      for (i = 0; i < count; i++)
        strings[i] = packet.ReadEncodedString("UTF-8");

      return strings;
    }

    /// <summary>
    /// A message placed in errorMessage earlier wins over the default text from
    /// FileHelpers.GetErrorMessage. The field is emptied after use, so the next status does not
    /// repeat it.
    /// </summary>
    private void SendStatus(int id, int code) {
      PacketBuffer3 packet;

      if (errorMessage.Length == 0)
        errorMessage = FileHelpers.GetErrorMessage(code);

      packet = NewPacket(SSH_FXP_STATUS);
      packet.WriteInt32(id);
      packet.WriteInt32(code);
      packet.WriteEncoded(errorMessage, "UTF-8");
      errorMessage = "";
      packet.WriteString(languageTag);
      SendPacket(packet);
    }

    /// <summary>
    /// Writes one NAME entry: the filename, a longname for protocol 3 and below, and then the
    /// attributes. An empty longname is replaced by an ls-style line of permissions, link count 1,
    /// owner, group, size, date and name. For a 512-byte file with no owner or group, the middle of
    /// that line reads "1 0 0 512". Without attributes the line is just the filename.
    /// </summary>
    private void WriteNameEntry(PacketBuffer3 response, SftpFileAttributes attributes, string longname, string filename) {
      response.WriteEncoded(filename, "UTF-8");
      if (protocol <= 3) {
        if (longname.Length > 0)
          response.WriteEncoded(longname, "UTF-8");
        else {
          string format;
          string line;

          format = "MMM d HH:mm";
          line   = filename;
          if (attributes != null) {
            DateTime modified_time;
            long diff;

            line = attributes.ToPermissionString() + " 1";
            line += " " + (attributes.GetOwner().Length > 0 ? attributes.GetOwner() : "0");
            line += " " + (attributes.GetGroup().Length > 0 ? attributes.GetGroup() : "0");
            line += " " + attributes.GetSize();
            modified_time = new DateTime(DateUtil.Y(attributes.GetModifiedTime()));

            // Age in milliseconds, since one tick is 100 ns. When the server's
            // GetCompressionAlgorithmsText setting is on, a time in the future or older than
            // 15,552,000,000 ms (180 days) is shown with the year instead of the clock time.
            diff = (DateTime.Now.Ticks - modified_time.Ticks) / 10000;
            if (server != null && server.GetCompressionAlgorithmsText())
              if (diff < 0 || diff > 15552000000L)
                format = "MMM dd yyyy";
            line += " " + DateFormatter.E(new DateTime(DateUtil.Y(attributes.GetModifiedTime())), format) + " " + filename;
          }
          response.WriteEncoded(line, "UTF-8");
        }
      }

      // Null attributes are written as a fresh SftpFileAttributes, so each entry still carries an
      // attribute block.
      if (attributes == null)
        attributes = new SftpFileAttributes();
      attributes.Serialize(response, protocol);
    }

    /// <summary>
    /// Sets the attribute flag word to the fixed value 0x12BF before serialization. For protocol 3
    /// and below, which has no separate type field, the file type is folded into the permission
    /// bits: type 2 adds the POSIX directory bit 0x4000, type 1 the regular-file bit 0x8000, and
    /// type 3 the symlink bit 0xA000.
    /// </summary>
    private void NormalizeAttributes(SftpFileAttributes attributes) {
      attributes.SetFlags(0x12BF);

      if (protocol <= 3) {
        if (attributes.GetFileType() == 2)
          attributes.SetPermissions(attributes.GetPermissions() | 0x4000);
        if (attributes.GetFileType() == 1)
          attributes.SetPermissions(attributes.GetPermissions() | 0x8000);
        if (attributes.GetFileType() == 3)
          attributes.SetPermissions(attributes.GetPermissions() | 0xA000);
      }
    }

    /// <summary>
    /// Logs only above level 1. Above level 2 the description is built with its detail argument set
    /// to true.
    /// </summary>
    public void LogPacket(PacketBuffer3 packet, bool outgoing) {
      if (GetLogLevel() > 1)
        XA(GetLogLevel(), SftpFileSystem.DescribePacket(packet, outgoing, (GetLogLevel() > 2), ((SshTransport)this).GetLogSftpFileData()), "Info");
    }

    /// <summary>
    /// Claims the dispatching flag under syncRoot, calling uA between attempts, and releases it in
    /// finally even when a handler throws. statusText is cleared so text from the previous request
    /// does not carry over.
    /// </summary>
    protected internal void DispatchPacket(PacketBuffer3 request) {
      while (true) {
        lock (syncRoot) {
          if (!dispatching) {
            dispatching = true;
            break;
          }
        }
        uA();
      }

      statusText = "";
      try {
        LogPacket(request, false);
        switch (ReadPacketType(request)) {
          case SSH_FXP_INIT:
            HandleVersion(request);
            break;
          case SSH_FXP_REALPATH:
            HandleRealPath(request);
            break;
          case SSH_FXP_OPENDIR:
            HandleOpenDirectory(request);
            break;
          case SSH_FXP_READDIR:
            HandleReadDirectory(request);
            break;
          case SSH_FXP_CLOSE:
            HandleClose(request);
            break;
          // LSTAT, FSTAT and STAT share one handler, as do SETSTAT and FSETSTAT; the handlers read
          // the type again to tell a handle from a path.
          case SSH_FXP_LSTAT:
          case SSH_FXP_FSTAT:
          case SSH_FXP_STAT:
            HandleStat(request);
            break;
          case SSH_FXP_REMOVE:
            HandleRemove(request);
            break;
          case SSH_FXP_RENAME:
            HandleRename(request);
            break;
          case SSH_FXP_RMDIR:
            HandleRemoveDirectory(request);
            break;
          case SSH_FXP_MKDIR:
            HandleMakeDirectory(request);
            break;
          case SSH_FXP_SETSTAT:
          case SSH_FXP_FSETSTAT:
            HandleSetStat(request);
            break;
          case SSH_FXP_OPEN:
            HandleOpen(request);
            break;
          case SSH_FXP_READ:
            HandleRead(request);
            break;
          case SSH_FXP_WRITE:
            HandleWrite(request);
            break;
          case SSH_FXP_EXTENDED:
            HandleExtended(request);
            break;
          default:
            // ParseStream has already consumed the type byte, so ReadInt32 here reads the request
            // id that the OP_UNSUPPORTED status must echo.
            LogInfo("Received unsupported SFTP packet type: " + ReadPacketType(request) + ".");
            SendStatus(request.ReadInt32(), SSH_FX_OP_UNSUPPORTED);
            break;
        }
      }
      finally {
        lock (syncRoot) {
          dispatching = false;
        }
      }
    }

    /// <summary>
    /// Answers INIT by clamping the client's version to at least 1 and at most maxVersion. A client
    /// offering 6 against maxVersion 3 gets 3, and one sending 0 gets 1. Above version 3 the reply
    /// also carries the "newline" extension with the server's line ending.
    /// </summary>
    protected internal void HandleVersion(PacketBuffer3 request) {
      int ver;

      ver = request.ReadInt32();
      if (ver <= 0)
        ver = 1;
      protocol = Math.Min(ver, maxVersion);
      LogInfo("Negotiated SFTP protocol draft version: " + protocol);
      request = NewPacket(SSH_FXP_VERSION);
      request.WriteInt32(protocol);
      if (server != null && protocol > 3) {
        request.WriteString("newline");
        request.WriteString(server.GetServerLineEnding());
      }
      SendPacket(request);
    }

    /// <summary>
    /// Answers REALPATH with a single NAME entry. The optional control byte defaults to 1, and any
    /// trailing strings are composed with the path. With control 3, a failed stat turns into
    /// NO_SUCH_FILE. Otherwise the name is returned even when the stat failed, with whatever
    /// attributes were gathered.
    /// </summary>
    protected internal void HandleRealPath(PacketBuffer3 request) {
      int id, control;
      string path;
      string[] patterns, resolved;
      int[] code_ptr;
      SftpFileAttributes attributes;
      PacketBuffer3 response;

      id       = request.ReadInt32();
      path     = request.ReadEncodedString("UTF-8");
      control  = 1;
      patterns = NoStrings;
      if (request.GetRemaining() > 0)
        control = request.ReadByte();
      if (request.GetRemaining() > 0)
        patterns = ReadStringList(request);

      code_ptr   = new int[1];
      resolved   = new string[]{""};
      attributes = new SftpFileAttributes();
      ResolveWithPatterns(path, control, patterns, resolved, code_ptr);
      if (code_ptr[0] == SSH_FX_OK) {
        GetFileStat(resolved[0], false, 0, attributes, code_ptr);
        if (control == 3 && code_ptr[0] != SSH_FX_OK) {
          SendStatus(id, SSH_FX_NO_SUCH_FILE);
          return;
        }

        response = NewPacket(SSH_FXP_NAME);
        response.WriteInt32(id);
        response.WriteInt32(1);
        WriteNameEntry(response, attributes, pendingDisplayName, resolved[0]);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleOpenDirectory(PacketBuffer3 request) {
      int id;
      string path;
      string[] handle_ptr;
      int[] code_ptr;
      PacketBuffer3 response;

      id         = request.ReadInt32();
      path       = request.ReadEncodedString("UTF-8");

      handle_ptr = new string[]{""};
      code_ptr   = new int[1];
      ListDirectory(path, handle_ptr, code_ptr);
      if (code_ptr[0] == SSH_FX_OK) {
        response = NewPacket(SSH_FXP_HANDLE);
        response.WriteInt32(id);
        response.WriteString(handle_ptr[0]);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    /// <summary>
    /// Answers with whatever code CloseHandle leaves, which is INVALID_HANDLE for an unknown
    /// handle.
    /// </summary>
    protected internal void HandleClose(PacketBuffer3 request) {
      int id;
      string handle;
      int[] code_ptr;

      id     = request.ReadInt32();
      handle = request.ReadString();

      code_ptr = new int[1];
      CloseHandle(handle, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    /// <summary>
    /// Gathers up to batchSize entries. The loop stops at the first EOF or INVALID_HANDLE and
    /// leaves out that slot: with batchSize 200 and three entries left, the fourth call returns EOF
    /// and three entries are sent. Other codes do not stop the loop, and their entry is kept. When
    /// nothing was gathered, the STATUS carries the stopping code, which is how the client learns
    /// that the listing has ended.
    /// </summary>
    protected internal void HandleReadDirectory(PacketBuffer3 request) {
      int id, i, actual;
      string handle;
      int[] code_ptr;
      string[] name_ptr;
      SftpFileAttributes[] attrs;
      string[] attr_names, attr_longnames;
      PacketBuffer3 response;

      id       = request.ReadInt32();
      handle   = request.ReadString();

      code_ptr       = new int[1];
      name_ptr       = new string[]{""};
      attrs          = new SftpFileAttributes[batchSize];
      attr_names     = new string[batchSize];
      attr_longnames = new string[batchSize];
      actual = batchSize;
      for (i = 0; i < batchSize; i++) {
        attrs[i] = new SftpFileAttributes();
        ReadDirectoryEntry(handle, name_ptr, attrs[i], code_ptr);
        attr_names[i]     = name_ptr[0];
        // Captured right after each entry's stat, because pendingDisplayName is reset for the next
        // entry.
        attr_longnames[i] = pendingDisplayName;
        if (code_ptr[0] == SSH_FX_EOF || code_ptr[0] == SSH_FX_INVALID_HANDLE) {
          actual = i;
          break;
        }
      }

      if (actual > 0) {
        response = NewPacket(SSH_FXP_NAME);
        response.WriteInt32(id);
        response.WriteInt32(actual);
        for (i = 0; i < actual; i++)
          WriteNameEntry(response, attrs[i], attr_longnames[i], attr_names[i]);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    /// <summary>
    /// The first string is a path, or a handle for FSTAT. Protocol 3 and below send no flags field,
    /// so 0xFFFF is passed instead.
    /// </summary>
    protected internal void HandleStat(PacketBuffer3 request) {
      int id, flags;
      string path;
      bool by_handle;
      int[] code_ptr;
      SftpFileAttributes attributes;
      PacketBuffer3 response;

      id       = request.ReadInt32();
      path     = request.ReadEncodedString("UTF-8");
      flags    = 0xFFFF;
      if (protocol > 3)
        flags = request.ReadInt32();
      by_handle = ReadPacketType(request) == SSH_FXP_FSTAT;

      code_ptr   = new int[1];
      attributes = new SftpFileAttributes();
      GetFileStat(path, by_handle, flags, attributes, code_ptr);
      if (code_ptr[0] == SSH_FX_OK) {
        response = NewPacket(SSH_FXP_ATTRS);
        response.WriteInt32(id);
        attributes.Serialize(response, protocol);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleSetStat(PacketBuffer3 request) {
      int id;
      string path;
      bool by_handle;
      SftpFileAttributes attributes;
      int[] code_ptr;

      id         = request.ReadInt32();
      path       = request.ReadEncodedString("UTF-8");
      by_handle  = ReadPacketType(request) == SSH_FXP_FSETSTAT;
      // The attributes are parsed from the rest of the packet in the layout of the negotiated
      // protocol.
      attributes = new SftpFileAttributes(request, protocol);

      code_ptr = new int[1];
      SetFileAttributes(path, by_handle, attributes, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleMakeDirectory(PacketBuffer3 request) {
      int id;
      string path;
      SftpFileAttributes attributes;
      int[] code_ptr;

      id         = request.ReadInt32();
      path       = request.ReadEncodedString("UTF-8");
      attributes = new SftpFileAttributes(request, protocol);

      code_ptr = new int[1];
      CreateDirectory(path, attributes, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleRename(PacketBuffer3 request) {
      int id, flags;
      string oldpath, newpath;
      int[] code_ptr;

      id       = request.ReadInt32();
      oldpath  = request.ReadEncodedString("UTF-8");
      newpath  = request.ReadEncodedString("UTF-8");
      // Only versions above 3 send rename flags; older clients get 0.
      flags    = 0;
      if (protocol > 3)
        flags = request.ReadInt32();

      code_ptr = new int[1];
      RenameFile(oldpath, newpath, flags, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleRemove(PacketBuffer3 request) {
      int id;
      string path;
      int[] code_ptr;

      id       = request.ReadInt32();
      path     = request.ReadEncodedString("UTF-8");

      code_ptr = new int[1];
      DeleteFile(path, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleRemoveDirectory(PacketBuffer3 request) {
      int id;
      string path;
      int[] code_ptr;

      id       = request.ReadInt32();
      path     = request.ReadEncodedString("UTF-8");

      code_ptr = new int[1];
      RemoveDirectory(path, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleOpen(PacketBuffer3 request) {
      int id, access, flags;
      string path;
      SftpFileAttributes attributes;
      int[] code_ptr;
      string[] handle_ptr;
      PacketBuffer3 response;

      id     = request.ReadInt32();
      path   = request.ReadEncodedString("UTF-8");
      access = 0;
      // The desired-access field exists only from protocol 5, so earlier clients get access 0. The
      // open flags and initial attributes follow it.
      if (protocol >= 5)
        access = request.ReadInt32();
      flags      = request.ReadInt32();
      attributes = new SftpFileAttributes(request, protocol);

      code_ptr   = new int[1];
      handle_ptr = new string[]{""};
      OpenFile(path, access, flags, attributes, handle_ptr, code_ptr);
      if (code_ptr[0] == SSH_FX_OK) {
        response = NewPacket(SSH_FXP_HANDLE);
        response.WriteInt32(id);
        response.WriteString(handle_ptr[0]);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleRead(PacketBuffer3 request) {
      int id, length;
      string handle;
      long offset;
      byte[] data;
      int[] code_ptr;
      PacketBuffer3 response;

      id      = request.ReadInt32();
      handle  = request.ReadString();
      offset  = request.ReadInt64();
      length  = request.ReadInt32();
      // Any length outside 0 to 262,144 becomes the maximum before the buffer is allocated.
      if (length < 0 || length > MaxReadLength)
        length = MaxReadLength;

      code_ptr = new int[1];
      data = new byte[length];
      length = ReadFileData(handle, offset, length, data, code_ptr);
      if (code_ptr[0] == SSH_FX_OK) {
        response = NewPacket(SSH_FXP_DATA);
        response.WriteInt32(id);
        // Only the count returned by ReadFileData is sent. A short read near the end of a file
        // gives a shorter payload, and a zero count with an OK code gives an empty one.
        response.WriteLengthPrefixed(data, 0, length);
        SendPacket(response);
      } else
        SendStatus(id, code_ptr[0]);
    }

    protected internal void HandleWrite(PacketBuffer3 request) {
      int id;
      string handle;
      byte[] data;
      long offset;
      int[] code_ptr;

      id       = request.ReadInt32();
      handle   = request.ReadString();
      offset   = request.ReadInt64();
      data     = request.ReadBlock();

      code_ptr = new int[1];
      WriteFileData(handle, data, offset, code_ptr);
      SendStatus(id, code_ptr[0]);
    }

    /// <summary>
    /// Implements the file-hashing extensions; any other name gets OP_UNSUPPORTED. The names ending
    /// in -handle take an open handle and the others take a path. The md5 pair use MD5 with a
    /// quick-check value, while the check-file pair choose an algorithm from the client's list and
    /// hash the range in blocks.
    /// </summary>
    protected internal void HandleExtended(PacketBuffer3 request) {
      int id;
      string extension;
      PacketBuffer3 reply;

      id        = request.ReadInt32();
      extension = request.ReadString();
      reply = null;
      if (extension.Equals("check-file-handle") || extension.Equals("check-file-name") ||
          extension.Equals("md5-hash-handle") || extension.Equals("md5-hash")) {
        string algorithm, target, path;
        bool md5, by_handle;
        long size, start, length;
        ByteBuilder digest;

        algorithm = "";
        target    = request.ReadString();
        path      = "";
        md5       = extension.Equals("md5-hash-handle") || extension.Equals("md5-hash");
        by_handle = extension.Equals("check-file-handle") || extension.Equals("md5-hash-handle");
        size      = 0;
        if (by_handle) {
          SftpHandle dh;

          // A handle must refer to a file. Its size is read from the handle's directory path, the
          // local file behind it.
          dh = FindHandle(target);
          if (dh == null) {
            SendStatus(id, SSH_FX_INVALID_HANDLE);
            return;
          }
          if (dh.IsDirectory()) {
            SendStatus(id, SSH_FX_FILE_IS_A_DIRECTORY);
            return;
          }
          path = dh.GetDirectoryPath();
          if (StringUtil2.TQ(path)) {
            SendStatus(id, SSH_FX_OP_UNSUPPORTED);
            return;
          }
          size = new TempFile(path).a();
        } else {
          TempFile file;

          // A path is mapped to its local location with ResolveFullPath, and it is refused with
          // FILE_IS_A_DIRECTORY or NO_SUCH_PATH before any hashing.
          path = ResolveFullPath(target);
          file = new TempFile(path);
          if (file.Pt()) {
            SendStatus(id, SSH_FX_FILE_IS_A_DIRECTORY);
            return;
          }
          if (!file.w()) {
            SendStatus(id, SSH_FX_NO_SUCH_PATH);
            return;
          }
          size = file.a();
        }

        if (md5)
          algorithm = "md5";
        else {
          string[] hashes;
          int ndx;

          // The first name in the client's comma list that occurs in the supported list wins, so
          // "foo,sha512,sha1" selects sha512. With no match, the request fails with a message
          // listing the supported names.
          hashes = StringUtil2.Gx(request.ReadString(), ",");
          for (ndx = 0; ndx < hashes.Length; ndx++)
            if ("sha256,sha224,sha384,sha512,sha1,md5".IndexOf(hashes[ndx], StringComparison.Ordinal) >= 0) {
              algorithm = hashes[ndx];
              break;
            }
        }
        if (algorithm.Length == 0) {
          errorMessage = "Unsupported hash algorithms proposed. Supported hash algorithms: sha256,sha224,sha384,sha512,sha1,md5";
          SendStatus(id, SSH_FX_FAILURE);
          return;
        }

        start  = request.ReadInt64();
        length = request.ReadInt64();
        // A length of 0 means "to the end of the file": size 10,000 with start 4,000 gives length
        // 6,000. A range that ends past the file size fails.
        if (length == 0)
          length = size - start;
        if (start + length > size) {
          errorMessage = "Hash data more than file size.";
          SendStatus(id, SSH_FX_FAILURE);
          return;
        }
        digest = new ByteBuilder();
        // The client's quick-check string is compared with the digest built from the first
        // min(size, 2048) bytes, which is all 500 bytes of a 500-byte file. Only on a match is the
        // requested range hashed. Empty files are refused as unsupported.
        if (md5) {
          string received;
          int length1;

          received = request.ReadString();
          if (size == 0) {
            SendStatus(id, SSH_FX_OP_UNSUPPORTED);
            return;
          }

          length1 = size < 2048 ? (int)size : 2048;
          try {
            digest.C(FileHelpers.ComputeHash(path, 0, length1, algorithm));
          } catch (Exception) {
          }
          if (received.Equals(digest.C())) {
            try {
              digest.g(FileHelpers.ComputeHash(path, start, length, algorithm));
            } catch (Exception) {
            }
          } else
            digest.x();

          reply = NewPacket(SSH_FXP_EXTENDED_REPLY);
          reply.WriteInt32(id);
          reply.WriteString("md5-hash");
          reply.WriteString(digest.C());
        } else {
          int chunk, n, i;

          chunk = request.ReadInt32();
          try {
            // The range is cut into ceil(length / chunk) blocks, each hashed separately, with the
            // last block taking the remainder. Length 10,000 with chunk 4,096 gives blocks of
            // 4,096, 4,096 and 1,808. A chunk of 0 gives a single hash over the whole range.
            for (n = chunk == 0 ? 1 : (int)((length + chunk - 1) / chunk), i = 0; i < n; i++)
              if (i == n - 1)
                digest.C(FileHelpers.ComputeHash(path, start + (long)i * chunk, length - (long)i * chunk, algorithm));
              else
                digest.C(FileHelpers.ComputeHash(path, start + (long)i * chunk, chunk, algorithm));
          } catch (Exception) {
          }

          reply = NewPacket(SSH_FXP_EXTENDED_REPLY);
          reply.WriteInt32(id);
          reply.WriteString(algorithm);
          reply.WriteBytes(digest.g());
        }
      } else {
        SendStatus(id, SSH_FX_OP_UNSUPPORTED);
        return;
      }

      SendPacket(reply);
    }

    /// <summary>
    /// Depending on StringUtil2.TQ applied to subsystemName, either the base factory builds the
    /// channel or an SftpChannel is built. That SftpChannel gets Consume(4096), the session's
    /// maxVersion and the server's line ending.
    /// </summary>
    protected internal override SshChannel CreateChannelInstance(SshTransport transport, string type, string name) {
      SftpChannel channel;

      if (StringUtil2.TQ(subsystemName))
        return base.CreateChannelInstance(transport, type, name);
      channel = new SftpChannel(transport, type, name);
      channel.Consume(4096);
      channel.SetMaxProtocolVersion(maxVersion);
      channel.SetTerminatorBytes(StringUtil2.xI(server.GetServerLineEnding()));

      return channel;
    }

    protected internal override void OnChannelClosed(SshChannel channel) {
      // When the closed channel is the SFTP channel, its name is cleared so GetChannel stops
      // returning it.
      if (StringUtil2.Gd(subsystemName, channel.GetChannelName()))
        subsystemName = "";
      base.OnChannelClosed(channel);
    }

    /// <summary>
    /// Bytes on the SFTP channel go to the packet parser; all other channel data goes to the base
    /// class. A chunk may hold part of a packet or several packets.
    /// </summary>
    protected internal override void OnChannelData(SshChannel channel, PacketBuffer3 data) {
      if (!subsystemName.Equals(channel.GetChannelName())) {
        base.OnChannelData(channel, data);
        return;
      }
      ProcessBytes(data.ReadBlock());
    }

    private int CopyBytes(byte[] source, int src_pos, byte[] target, int tgt_pos, int length) {
      // Copies at most what is left in source after src_pos and returns that count, which callers
      // add to their read position.
      length = Math.Min(source.Length - src_pos, length);
      ArrayUtil.C(source, src_pos, target, tgt_pos, length);
      return length;
    }

    protected internal void ProcessBytes(byte[] data) {
      ParseStream(data);
    }

    /// <summary>
    /// Reassembles packets across calls. In state 0 it fills the 4 length bytes and in state 1 the
    /// body; a completed body is dispatched before the next bytes are taken. A 9-byte packet
    /// arriving in chunks of 3 and 10 bytes collects 3 length bytes, then 1 more length byte plus
    /// the 9 body bytes, dispatches, and is ready for the next length.
    /// </summary>
    protected internal void ParseStream(byte[] b) {
      int size, p, m;

      size    = b.Length;
      p       = 0;
      while (size > 0) {
        if (parseState == 0) {
          m = Math.Min(size, 4 - lengthBytesRead);
          p += CopyBytes(b, p, lengthBytes, lengthBytesRead, m);
          lengthBytesRead += m;
          size -= m;

          if (lengthBytesRead >= 4) {
            packetLength = StringUtil2.GM(lengthBytes, 0);
            // packetData only grows and is reused. DispatchPacket runs to completion before any
            // more bytes are copied into it.
            if (packetLength > packetData.Length)
              packetData = new byte[packetLength];
            packetBytesRead = 0;
            parseState = 1;
          }
        } else {
          m = Math.Min(size, packetLength - packetBytesRead);
          p += CopyBytes(b, p, packetData, packetBytesRead, m);
          packetBytesRead += m;
          size -= m;

          if (packetBytesRead == packetLength) {
            PacketBuffer3 packet;

            packet = new PacketBuffer3(packetData, 0, packetLength);
            // Skips the type byte so handlers start reading at the request id; ReadPacketType
            // still reads the type from offset 0.
            packet.ReadByte();
            lengthBytesRead = 0;
            parseState = 0;

            DispatchPacket(packet);
          }
        }
      }
    }

    /// <summary>
    /// The fresh numeric string becomes the handle's relative path and its key in openHandles,
    /// which is the handle string clients send back.
    /// </summary>
    private void RegisterHandle(SftpHandle handle) {
      lock (syncRoot) {
        handle.SetRelativePath(NextHandleId());
        DictionaryUtil.h(openHandles, handle.GetRelativePath(), handle);
      }
    }

    /// <summary>
    /// Registers under a given string, such as one chosen in OpenFile before the
    /// after-notification.
    /// </summary>
    private void RegisterHandle(SftpHandle handle, string handle_string) {
      lock (syncRoot) {
        handle.SetRelativePath(handle_string);
        DictionaryUtil.h(openHandles, handle.GetRelativePath(), handle);
      }
    }

    protected internal SftpHandle FindHandle(string handle) {
      return (SftpHandle)DictionaryUtil.Y(openHandles, handle);
    }

    /// <summary>
    /// Finds the first open handle whose directory path equals filename and returns true if Close
    /// did not throw. The search stops at that first match either way, and the handle stays in
    /// openHandles.
    /// </summary>
    public bool CloseHandlesByName(string filename) {
      IEnumerator keys;

      keys = DictionaryUtil.h(openHandles);
      while (keys.MoveNext()) {
        object key;
        SftpHandle handle;

        key    = keys.Current;
        handle = (SftpHandle)DictionaryUtil.Y(openHandles, key);
        if (handle.GetDirectoryPath().Equals(filename)) {
          try {
            handle.Close();
            return true;
          } catch (Exception) { }
          break;
        }
      }
      return false;
    }

    private void RemoveHandle(SftpHandle handle) {
      // Removes by relative path, the same key used at registration.
      openHandles.Remove(handle.GetRelativePath());
    }

    /// <summary>
    /// Run on disconnect: closes the registered handles in turn and then empties the table.
    /// </summary>
    private void CloseAllHandles() {
      lock (syncRoot) {
        IEnumerator keys;

        keys = DictionaryUtil.h(openHandles);
        try {
          while (keys.MoveNext()) {
            string key;

            key = (string)keys.Current;
            ((SftpHandle)DictionaryUtil.Y(openHandles, key)).Close();
          }
        } catch (Exception) { }
        openHandles.Clear();
      }
    }

    /// <summary>
    /// Maps a client path to the session's virtual form. A relative path is joined onto the home
    /// directory. In a rooted session, a path that IsOutsideBase flags against the home directory
    /// is replaced by the home directory. The result is then normalized.
    /// </summary>
    protected internal string ResolveLocalPath(string path) {
      if (!FileHelpers.IsAbsolutePath(path))
        path = FileHelpers.CombinePath(GetHomeDirectory(), path, true);
      if (rooted && FileHelpers.IsOutsideBase(path, GetHomeDirectory()))
        path = GetHomeDirectory();

      return FileHelpers.NormalizePath(path);
    }

    /// <summary>
    /// Starts like ResolveLocalPath, but canonicalizes against the current directory to give the
    /// local disk location. Workers feed ResolveLocalPath output in here before touching files,
    /// while most notifications see the virtual form.
    /// </summary>
    protected internal string ResolveFullPath(string value) {
      if (!FileHelpers.IsAbsolutePath(value))
        value = FileHelpers.CombinePath(GetHomeDirectory(), value, true);
      if (rooted && FileHelpers.IsOutsideBase(value, GetHomeDirectory()))
        value = GetHomeDirectory();

      return FileHelpers.CanonicalizePath(GetCurrentDirectory(), value);
    }

    public override void OnError(EdiException exception) {
      // Passes the exception's details, with the value from base.a(), to the server's log
      // callback. Without a server nothing is reported.
      if (server != null)
        server.OnLog(base.a(), exception.n(), exception.q());
    }

    public override void OnDisconnected(int code, string reason) {
      // Open handles are closed before the base class handles the disconnect.
      CloseAllHandles();
      base.OnDisconnected(code, reason);
    }

    protected internal override void ResolvePathRequest(string user, string method, string submethod, string data,
        bool[] accept, bool[] partial, string[] methods, string banner) {
      // Filled by the server during the forwarded request. On acceptance it becomes the home
      // directory, and the user name becomes the remote root passed as the root argument of the
      // Forward* notifications.
      string[] home = { "" };
      if (server != null)
        server.ForwardKeyboardInteractive(base.a(), user, method, submethod, data, accept, partial, methods, home, banner);
      if (accept[0]) {
        SetHomeDirectory(home[0]);
        SetRemoteRoot(user);
      }
    }

    public void ResolveWithPatterns(string path, int control, string[] patterns, string[] resolved, int[] code) {
      // Composes the path with the REALPATH strings and resolves it, and stores the result in
      // resolved[0] before the notification, which receives the same array along with the control
      // byte.
      path = ResolveLocalPath(FileHelpers.CombinePaths(path, patterns));
      resolved[0] = path;
      ForwardCommand(base.a(), GetRemoteRoot(), path, control, resolved, code);
    }

    /// <summary>
    /// Fills attributes for a path or an open handle. An unknown handle yields INVALID_HANDLE at
    /// once. With a current directory, a false result from FillAttributes or an EdiException gives
    /// NO_SUCH_FILE. The server notification still runs after such a failure and can change both
    /// the attributes and the code. NormalizeAttributes runs last.
    /// </summary>
    public void GetFileStat(string target, bool by_handle, int flags, SftpFileAttributes attributes, int[] code) {
      string filename;

      filename = null;
      if (by_handle) {
        SftpHandle dh;

        dh = FindHandle(target);
        if (dh == null) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return;
        }
        filename = dh.GetFullPath();
      } else
        filename = ResolveLocalPath(target);
      if (HasCurrentDirectory())
        try {
          if (!FileHelpers.FillAttributes(ResolveFullPath(filename), attributes, protocol, followLinks))
            code[0] = SSH_FX_NO_SUCH_FILE;
        } catch (EdiException e) {
          code[0] = SSH_FX_NO_SUCH_FILE;
          OnError(e);
        }
      // Cleared just before the notification, so a longname read afterwards belongs to this file
      // and not to an earlier one.
      pendingDisplayName = "";
      ForwardAttributes(base.a(), GetRemoteRoot(), filename, flags, attributes, code);

      NormalizeAttributes(attributes);
    }

    /// <summary>
    /// For a handle whose HasNoStream() is false, the attributes are only stored and are applied
    /// later by CloseHandle. Otherwise a before-notification can stop the operation with a non-OK
    /// code; then the modified time is applied on disk and an after-notification sees the result.
    /// </summary>
    public void SetFileAttributes(string target, bool by_handle, SftpFileAttributes attributes, int[] code) {
      string path;

      path = null;
      if (by_handle) {
        SftpHandle dh;

        dh = FindHandle(target);
        if (dh == null) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return;
        }
        if (!dh.HasNoStream()) {
          dh.SetAttributes(attributes);
          return;
        }
        path = dh.GetFullPath();
      } else
        path = ResolveLocalPath(target);
      ForwardDirectoryOp(base.a(), GetRemoteRoot(), path, attributes, true, code);

      if (code[0] != SSH_FX_OK)
        return;
      ApplyAttributes(attributes, code, path);
      ForwardDirectoryOp(base.a(), GetRemoteRoot(), path, attributes, false, code);
    }

    /// <summary>
    /// Only the modified time is written, and only with a current directory. An EdiException maps
    /// to NO_SUCH_FILE; any other exception maps to FAILURE and is reported as error 2003.
    /// </summary>
    private void ApplyAttributes(SftpFileAttributes attributes, int[] code, string path) {
      if (HasCurrentDirectory())
        try {
          FileHelpers.SetModifiedTime(ResolveFullPath(path), attributes);
        } catch (EdiException e) {
          code[0] = SSH_FX_NO_SUCH_FILE;
          OnError(e);
        } catch (Exception e) {
          string message;

          code[0] = SSH_FX_FAILURE;
          message = e.Message;
          OnError(new EdiException(2003, message));
        }
    }

    /// <summary>
    /// A non-OK code from the first ForwardFileOp stops the operation. TempFile.Pj returning false
    /// gives FAILURE with a status text. SetFileAttributes then applies the request's attributes
    /// and may overwrite that code. Exceptions give NO_SUCH_FILE and error 2002. The second
    /// ForwardFileOp sees the final code.
    /// </summary>
    public void CreateDirectory(string path, SftpFileAttributes attributes, int[] code) {
      path = ResolveLocalPath(path);
      ForwardFileOp(base.a(), GetRemoteRoot(), path, attributes, true, code);
      if (code[0] != SSH_FX_OK)
        return;
      if (HasCurrentDirectory())
        try {
          TempFile directory;

          directory = new TempFile(ResolveFullPath(path));
          if (!directory.Pj()) {
            code[0] = SSH_FX_FAILURE;
            SetStatusText("Cannot create directory \"" + path + "\".");
          }
          SetFileAttributes(path, false, attributes, code);
        } catch (Exception e) {
          string message;

          message = "Could not create directory \"" + path + "\": " + EdiException.J(e);
          code[0] = SSH_FX_NO_SUCH_FILE;
          yv(2002, message);
        }
      ForwardFileOp(base.a(), GetRemoteRoot(), path, attributes, false, code);
    }

    /// <summary>
    /// The first ForwardStatOp can stop the removal. M() returning false for the local path gives
    /// CANNOT_DELETE, and the second notification sees the outcome.
    /// </summary>
    public void RemoveDirectory(string path, int[] code) {
      path = ResolveLocalPath(path);
      ForwardStatOp(base.a(), GetRemoteRoot(), path, true, code);
      if (code[0] != SSH_FX_OK)
        return;
      if (HasCurrentDirectory())
        try {
          TempFile directory;

          directory = new TempFile(ResolveFullPath(path));
          if (!directory.M())
            code[0] = SSH_FX_CANNOT_DELETE;
        } catch (EdiException e) {
          code[0] = SSH_FX_NO_SUCH_FILE;
          OnError(e);
        }
      ForwardStatOp(base.a(), GetRemoteRoot(), path, false, code);
    }

    /// <summary>
    /// Builds a directory handle for OPENDIR after a before-notification that can refuse it. With a
    /// current directory the local folder is opened; otherwise the handle is only marked closed. If
    /// SetFileMasks is called during the after-notification, those masks become the handle's
    /// entries and the handle is marked closed. Exceptions become FAILURE with a status text.
    /// </summary>
    public void ListDirectory(string path, string[] handle_ptr, int[] code) {
      try {
        SftpHandle dh;

        path = ResolveLocalPath(path);
        SetFileMasks(NoStrings);
        ForwardPathOp(base.a(), GetRemoteRoot(), path, true, code);
        if (code[0] != SSH_FX_OK)
          return;
        dh = new SftpHandle(path, true);
        if (HasCurrentDirectory()) {
          string local_path;

          local_path = ResolveFullPath(path);
          dh.SetDirectoryPath(local_path);
          code[0] = dh.Open(0, listAll ? 0 : 1, null, protocol);
        } else
          dh.MarkAsClosed();
        fileMasksSet = false;
        ForwardPathOp(base.a(), GetRemoteRoot(), path, false, code);
        if (code[0] == SSH_FX_OK) {
          if (fileMasksSet) {
            dh.SetEntries(GetFileMasks());
            dh.MarkAsClosed();
          }
          // Registered only on an OK code, and the masks are emptied again so the next listing
          // starts clean.
          RegisterHandle(dh);
          SetFileMasks(NoStrings);
          handle_ptr[0] = dh.GetRelativePath();
        }
      } catch (EdiException e) {
        code[0] = SSH_FX_FAILURE;
        SetStatusText(e.q());
        yv(e.n(), e.q());
      } catch (Exception e) {
        string message;

        message = "Could not get directory listing: " + EdiException.J(e);
        code[0] = SSH_FX_FAILURE;
        SetStatusText(message);
        yv(-1, message);
      }
    }

    /// <summary>
    /// Under syncRoot, takes the next matching entry and stats it through GetFileStat on the joined
    /// path, which also runs the attribute notification for that entry. A missing or non-directory
    /// handle gives INVALID_HANDLE, and no remaining entry gives EOF.
    /// </summary>
    public void ReadDirectoryEntry(string handle, string[] name, SftpFileAttributes attributes, int[] code) {
      lock (syncRoot) {
        SftpHandle dh;

        dh = FindHandle(handle);
        if (dh == null || !dh.IsDirectory()) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return;
        }
        if (dh.NextMatchingEntry(name, attributes, followLinks)) {
          string path;

          path = FileHelpers.CombinePath(dh.GetFullPath(), name[0], true);
          GetFileStat(path, false, 0, attributes, code);
          NormalizeAttributes(attributes);
          return;
        }
        code[0] = SSH_FX_EOF;
      }
    }

    /// <summary>
    /// The before-notification can refuse the open or pre-fill handle_ptr[0]. With a current
    /// directory, the w() result for the local path is recorded in file_exists and the file is
    /// opened through SftpHandle.Open. Without one, the handle is only marked closed, so later
    /// reads and writes skip the disk.
    /// </summary>
    public void OpenFile(string path, int access, int flags, SftpFileAttributes attributes, string[] handle_ptr, int[] code) {
      SftpHandle dh = null;
      bool file_exists = true;

      try {
        path = ResolveLocalPath(path);
        ForwardOpenFile(base.a(), GetRemoteRoot(), path, access, flags, attributes, handle_ptr, true, code);
        if (code[0] != SSH_FX_OK)
          return;
        dh = new SftpHandle(path, false);
        if (HasCurrentDirectory()) {
          string local_path;

          local_path = ResolveFullPath(path);
          dh.SetDirectoryPath(local_path);
          file_exists = new TempFile(local_path).w();
          code[0] = dh.Open(access, flags, attributes, protocol);
          if (code[0] == SSH_FX_OK) {
            if (StringUtil2.TQ(handle_ptr[0]))
              handle_ptr[0] = NextHandleId();
            dh.SetRelativePath(handle_ptr[0]);
          }
        } else
          dh.MarkAsClosed();
        // The after-notification sees the handle string chosen so far. The handle is registered
        // under that string when it is set; otherwise a new id is used and written back for the
        // HANDLE reply.
        ForwardOpenFile(base.a(), GetRemoteRoot(), path, access, flags, attributes, handle_ptr, false, code);
        if (code[0] == SSH_FX_OK) {
          if (!StringUtil2.TQ(handle_ptr[0]))
            RegisterHandle(dh, handle_ptr[0]);
          else {
            RegisterHandle(dh);
            handle_ptr[0] = dh.GetRelativePath();
          }
        }
      } catch (EdiException e) {
        code[0] = SSH_FX_FAILURE;
        SetStatusText(e.q());
        yv(e.n(), e.q());
      } catch (Exception e) {
        string message;

        message = "Could not open file: " + EdiException.J(e);
        SetStatusText(message);
        code[0] = SSH_FX_FAILURE;
        yv(-1, message);
      } finally {
        // On any failure after the handle was built, the handle is closed. When file_exists was
        // false and w() is now true for that path, M() is called on it.
        if (code[0] != SSH_FX_OK && dh != null) {
          try {
            TempFile file;

            dh.Close();
            file = new TempFile(dh.GetDirectoryPath());
            if (!file_exists && file.w())
              file.M();
          } catch (Exception) { }
        }
      }
    }

    /// <summary>
    /// Closes the handle first, then applies any attributes stored by SetFileAttributes while it
    /// was open, removes it from openHandles and notifies the server.
    /// </summary>
    public void CloseHandle(string handle, int[] code) {
      lock (syncRoot) {
        SftpHandle dh;
        SftpFileAttributes attributes;

        dh = FindHandle(handle);
        if (dh == null) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return;
        }
        dh.Close();
        attributes = dh.GetAttributes();
        if (attributes != null)
          ApplyAttributes(attributes, code, dh.GetFullPath());
        RemoveHandle(dh);
        ForwardClose(base.a(), GetRemoteRoot(), dh.GetFullPath(), dh.GetRelativePath(), code);
      }
    }

    /// <summary>
    /// Reads at offset into data and returns the count. A handle with a local stream is read with
    /// ReadBlock: 0 bytes means EOF, and otherwise transferBuffer holds the bytes read, using the
    /// data array itself when it is full. A closed handle skips the disk and starts at count 0. If
    /// transferBuffer points to a different array after ForwardRead, that array's length becomes
    /// the returned count.
    /// </summary>
    public int ReadFileData(string handle, long offset, int length, byte[] data, int[] code) {
      lock (syncRoot) {
        SftpHandle dh;
        int count;
        byte[] previous;

        // Reset first, so the reference comparison after ForwardRead detects only a replacement
        // made during this call.
        transferBuffer = EmptyBytes.hmj;
        dh = FindHandle(handle);
        if (dh == null || dh.IsDirectory()) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return 0;
        }
        count = 0;
        if (!dh.IsClosed()) {
          if (!dh.IsReadable()) {
            code[0] = SSH_FX_INVALID_HANDLE;
            return 0;
          }
          try {
            count = dh.ReadBlock(data, offset);
            if (count == 0)
              code[0] = SSH_FX_EOF;
            else
              transferBuffer = count == data.Length ? data : StringUtil2.a(data, 0, count);
          } catch (System.IO.IOException e) {
            string message;

            message = "Can't read from file \"" + dh.GetFullPath() + "\": " + EdiException.J(e);
            yv(305, message);
            code[0] = SSH_FX_FAILURE;
          }
        }
        previous = transferBuffer;
        ForwardRead(base.a(), GetRemoteRoot(), handle, offset, length, code);
        if (previous != transferBuffer) {
          count = transferBuffer.Length;
          ArrayUtil.C(transferBuffer, 0, data, 0, count);
        }
        return count;
      }
    }

    /// <summary>
    /// transferBuffer is set to the payload before anything else. For a handle with a local stream,
    /// IsWritable and the before-notification must both allow the write before WriteBlock runs. For
    /// a closed handle the after-notification is the only processing.
    /// </summary>
    public void WriteFileData(string handle, byte[] data, long offset, int[] code) {
      lock (syncRoot) {
        SftpHandle dh;

        transferBuffer = data;
        dh = FindHandle(handle);
        if (dh == null || dh.IsDirectory()) {
          code[0] = SSH_FX_INVALID_HANDLE;
          return;
        }
        if (!dh.IsClosed()) {
          if (!dh.IsWritable()) {
            code[0] = SSH_FX_INVALID_HANDLE;
            return;
          }
          ForwardWrite(base.a(), GetRemoteRoot(), handle, offset, true, code);
          if (code[0] != SSH_FX_OK)
            return;
          try {
            dh.WriteBlock(data, offset);
          } catch (System.IO.IOException e) {
            string message;

            message = "Can't write to file \"" + dh.GetFullPath() + "\": " + EdiException.J(e);
            yv(304, message);
            code[0] = SSH_FX_FAILURE;
            SetStatusText(message);
          }
        }
        ForwardWrite(base.a(), GetRemoteRoot(), handle, offset, false, code);
      }
    }

    /// <summary>
    /// Both paths are resolved first. With a current directory, the before-notification receives
    /// the full local names and can refuse, and TempFile.C returning false gives FAILURE. The
    /// after-notification receives the virtual paths, and it is the only step when there is no
    /// current directory.
    /// </summary>
    public void RenameFile(string oldpath, string newpath, int flags, int[] code) {
      oldpath = ResolveLocalPath(oldpath);
      newpath = ResolveLocalPath(newpath);
      if (HasCurrentDirectory())
        try {
          string oldname, newname;
          TempFile file;

          oldname = ResolveFullPath(oldpath);
          newname = ResolveFullPath(newpath);
          ForwardSetStat(base.a(), GetRemoteRoot(), oldname, newname, flags, true, code);
          if (code[0] != SSH_FX_OK)
            return;
          file = new TempFile(oldname);
          if (!file.C(new TempFile(newname))) {
            code[0] = SSH_FX_FAILURE;
            SetStatusText("Cannot rename file \"" + oldpath + "\" to \"" + newpath + "\".");
          }
        } catch (EdiException e) {
          code[0] = SSH_FX_NO_SUCH_FILE;
          OnError(e);
        }
      ForwardSetStat(base.a(), GetRemoteRoot(), oldpath, newpath, flags, false, code);
    }

    /// <summary>
    /// The before-notification can refuse. Locally, M() returning false gives FAILURE unless
    /// retryDeleteAfterClose is set, CloseHandlesByName closes a handle on that file and a second
    /// M() succeeds. The after-notification sees the final code.
    /// </summary>
    public void DeleteFile(string path, int[] code) {
      path = ResolveLocalPath(path);
      ForwardDelete(base.a(), GetRemoteRoot(), path, true, code);
      if (code[0] != SSH_FX_OK)
        return;

      if (HasCurrentDirectory())
        try {
          string filename;
          TempFile file;

          filename = ResolveFullPath(path);
          file     = new TempFile(filename);
          if (!file.M()) {
            if (retryDeleteAfterClose && CloseHandlesByName(filename) && file.M())
              code[0] = SSH_FX_OK;
            else
              code[0] = SSH_FX_FAILURE;
          }
        } catch (EdiException e) {
          code[0] = SSH_FX_FAILURE;
          SetStatusText(e.q());
          OnError(e);
        }
      ForwardDelete(base.a(), GetRemoteRoot(), path, false, code);
    }

    /// <summary>
    /// The Forward* methods hand an operation to the matching server callback when a server is
    /// attached, and otherwise leave the code untouched. This one carries REALPATH to
    /// NotifyFileOpen.
    /// </summary>
    protected internal void ForwardCommand(string connection, string root, string path, int control, string[] resolved, int[] code) {
      if (server != null)
        server.NotifyFileOpen(connection, root, path, control, resolved, code);
    }

    /// <summary>
    /// Carries the stat result to NotifyAttributeChange, which receives the attributes and code
    /// that GetFileStat goes on to use.
    /// </summary>
    protected internal void ForwardAttributes(string connection, string root, string path, int flags, SftpFileAttributes attributes, int[] code) {
      if (server != null)
        server.NotifyAttributeChange(connection, root, path, flags, attributes, code);
    }

    /// <summary>
    /// Used before and after SETSTAT; with before true, a non-OK code stops the change.
    /// </summary>
    protected internal void ForwardDirectoryOp(string connection, string root, string path, SftpFileAttributes attributes, bool before, int[] code) {
      if (server != null)
        server.NotifyAttributeSet(connection, root, path, attributes, before, code);
    }

    protected internal void ForwardFileOp(string connection, string root, string path, SftpFileAttributes attributes, bool before, int[] code) {
      if (server != null)
        server.NotifyAttributeQuery(connection, root, path, attributes, before, code);
    }

    protected internal void ForwardStatOp(string connection, string root, string path, bool before, int[] code) {
      if (server != null)
        server.NotifyEntryListing(connection, root, path, before, code);
    }

    protected internal void ForwardPathOp(string connection, string root, string path, bool before, int[] code) {
      if (server != null)
        server.NotifyDirectoryOpen(connection, root, path, before, code);
    }

    /// <summary>
    /// Used around OPEN; the handle array lets the callback see or supply the handle string.
    /// </summary>
    protected internal void ForwardOpenFile(string connection, string root, string path, int access, int flags, SftpFileAttributes attributes, string[] handle, bool before, int[] code) {
      if (server != null)
        server.NotifyFileCreate(connection, root, path, access, flags, attributes, handle, before, code);
    }

    protected internal void ForwardClose(string connection, string root, string path, string handle, int[] code) {
      if (server != null)
        server.NotifyPathOperation(connection, root, path, handle, code);
    }

    /// <summary>
    /// Called after any local read, with the same code array that HandleRead checks.
    /// </summary>
    protected internal void ForwardRead(string connection, string root, string handle, long offset, int length, int[] code) {
      if (server != null)
        server.NotifyFileRead(connection, root, handle, offset, length, code);
    }

    protected internal void ForwardWrite(string connection, string root, string handle, long offset, bool before, int[] code) {
      if (server != null)
        server.NotifyFileWrite(connection, root, handle, offset, before, code);
    }

    protected internal void ForwardSetStat(string connection, string root, string oldpath, string newpath, int flags, bool before, int[] code) {
      if (server != null)
        server.NotifyLinkOperation(connection, root, oldpath, newpath, flags, before, code);
    }

    protected internal void ForwardDelete(string connection, string root, string path, bool before, int[] code) {
      if (server != null)
        server.NotifyPathCheck(connection, root, path, before, code);
    }

    /// <summary>
    /// Shared empty array used in place of null masks and compose lists.
    /// </summary>
    private static string[] NoStrings = new string[0];
  }
}
