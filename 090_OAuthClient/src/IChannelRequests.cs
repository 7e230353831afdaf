// IChannelRequests: the SSH connection the session channels (OAuthClient.SessionChannels.cs) are started on, 089's SshConnection
// (088's MultiplexedChannel over ChannelSession) under 090's short names. The channel requests (pty-req,
// exec/shell) and the channel messages are built as 089 builds them; the transport under them (opening a channel, sending a
// packet, a request and its reply, windowed data, the event pump, the connection state, the timeout and keep-alive
// interval) is abstract, as no SSH transport is in 090's build; the owner's events do nothing in the base.
using System.IO;
using System.Text;

namespace OAuthClient {
  internal abstract class IChannelRequests {
    private int operationCount;

    // 089's SshConnection.SyncRoot: the lock a channel's waiters wait on (Channel.gkn)
    public readonly object SyncRoot = new object();

    // 089's SshConnection.IsConnected
    public abstract bool sQ();

    // 089's SshConnection.DoEvents: one pass of the event pump
    public abstract void vO();

    // 089's SshConnection.GetTimeout: the timeout in seconds (0: a command's exit is not waited for)
    public abstract int vC();

    // 089's SshConnection.GetKeepAliveInterval
    public abstract int GetKeepAliveInterval();

    // 089's SshConnection.OpenChannel: opens the channel ("session") and sets its RemoteChannel from the confirmation
    protected internal abstract void OpenChannel(Channel channel);

    // 089's SshConnection.SendChannelData: channel data within the server's window
    protected internal abstract void SendChannelData(Channel channel, byte[] data, int offset, int length);

    // 089's SshConnection.SendPacket: a payload (message number first) as one SSH packet
    protected internal abstract void SendPacket(byte[] payload);

    // 089's SshConnection.SendRequest: a request that wants a reply; gives the reply's message number (99 success, 100 failure)
    protected internal abstract int SendRequest(byte[] payload);

    // 089's SshConnection.HandlesKeepAlive: a keepalive@openssh.com request is the connection's when keep-alive is on
    public bool Se() { return GetKeepAliveInterval() > 0; }

    // 089's SshConnection.NextChannelId: the id of a non-blocking operation
    public string Ib() {
      operationCount++;
      return GetHashCode() + "." + operationCount;
    }

    // 089's SshConnection.RequestPty: asks for a pseudo-terminal on a channel
    public void E(Channel channel, string terminalType, int width, int height, bool usePixels, string modes) {
      Uk("Attempting to open " + terminalType + " terminal for channel [" + channel.Name + "].");
      MemoryStream request = ChannelRequest(channel, "pty-req");
      WriteString(request, Encoding.Latin1.GetBytes(terminalType));
      WriteInt(request, usePixels ? 0 : width);
      WriteInt(request, usePixels ? 0 : height);
      WriteInt(request, usePixels ? width : 0);
      WriteInt(request, usePixels ? height : 0);
      WriteString(request, Encoding.Latin1.GetBytes(modes ?? ""));
      if (SendRequest(request.ToArray()) == 100) {
        throw new CryptoException(1033, "Could not open " + terminalType + " terminal for channel [" + channel.Name + "].");
      }
      Uk("Successfully opened " + terminalType + " terminal for channel [" + channel.Name + "].");
    }

    // 089's SshConnection.SendChannelRequest: starts a service ("exec", "shell") on a channel and waits for its answer
    public void H(Channel channel, string service, string parameter) {
      Uk("Attempting to start service \"" + service + "\" on channel [" + channel.Name + "].");
      MemoryStream request = ChannelRequest(channel, service);
      if (!string.IsNullOrEmpty(parameter)) {
        WriteString(request, Encoding.Latin1.GetBytes(parameter));
      }
      if (SendRequest(request.ToArray()) == 100) {
        throw new CryptoException(1033, "Channel request failed: could not start \"" + service + "\".");
      }
      Uk("Successfully started service \"" + service + "\" on channel [" + channel.Name + "].");
    }

    // 089's SshConnection.SendChannelMessage: a message of the channel alone (96 EOF, 97 CLOSE), sent while connected
    internal void SendChannelMessage(Channel channel, byte message) {
      MemoryStream packet = new MemoryStream();
      packet.WriteByte(message);
      WriteInt(packet, channel.RemoteChannel);
      if (sQ()) {
        SendPacket(packet.ToArray());
      }
    }

    // 089's SshConnection.FireStdout: a channel's standard output
    public virtual void D(string channelId, Channel channel, byte[] data) { }

    // 089's SshConnection.FireStderr: a channel's standard error
    public virtual void E(string channelId, Channel channel, byte[] data) { }

    // 089's SshConnection.FireError: an error of a channel
    public virtual void c(string channelId, int code, string description) { }

    // 089's SshConnection.FireCommandComplete: a non-blocking command done, with the exit status
    public virtual void r(string channelId, int code, string description, int exitStatus) { }

    // 089's SshConnection.Log: a log line
    public virtual void Uk(string message) { }

    // SSH_MSG_CHANNEL_REQUEST (98): recipient channel, request type, want reply
    private static MemoryStream ChannelRequest(Channel channel, string type) {
      MemoryStream request = new MemoryStream();
      request.WriteByte(98);
      WriteInt(request, channel.RemoteChannel);
      WriteString(request, Encoding.Latin1.GetBytes(type));
      request.WriteByte(1);
      return request;
    }

    private static void WriteInt(MemoryStream stream, int value) {
      stream.WriteByte((byte)(value >> 24));
      stream.WriteByte((byte)(value >> 16));
      stream.WriteByte((byte)(value >> 8));
      stream.WriteByte((byte)value);
    }

    private static void WriteString(MemoryStream stream, byte[] value) {
      WriteInt(stream, value.Length);
      stream.Write(value, 0, value.Length);
    }
  }
}
