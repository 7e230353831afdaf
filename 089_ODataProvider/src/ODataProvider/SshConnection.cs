// SshConnection: the SSH connection the session channels (SessionChannel, ExecChannel, ShellChannel) run on, like its
// readable twin 088's MultiplexedChannel over ChannelSession and SshTransport (gyp, the owner of 088's SessionChannelBase).
// Only what the channels call is here: the channel requests (pty-req, exec/shell) and the channel messages are built as
// 088's ChannelSession and SshChannel build them; the transport under them (opening a channel, sending a packet, the send
// window, the event pump, the connection state, the timeout and keep-alive settings) is abstract, as no SSH transport is
// in 089's build (SshClient's base SessionRequest, 088's SshTransport, is out); the owner's events do nothing in the base,
// as 088's chain ends in its listener.
using System;
using System.IO;
using System.Text;

namespace ODataProvider {
    internal abstract class SshConnection {
        private int operationCount;

        // 088's ChannelBase.syncRoot: the lock a channel's waiters wait on (SessionChannelBase.lockObject)
        public readonly object SyncRoot = new object();

        // 088's ChannelBase.Wd: whether the transport is connected
        public abstract bool IsConnected();

        // 088's ChannelBase.uA: one pass of the event pump (reads and dispatches what the server sent)
        public abstract void DoEvents();

        // 088's ChannelBase.uj: the timeout in seconds (0: a command is not waited for)
        public abstract int GetTimeout();

        // 088's SshTransport.GetKeepAliveInterval
        public abstract int GetKeepAliveInterval();

        // 088's SessionChannelBase.Open -> SshTransport.SendChannelOpen: opens the channel ("session") and sets its RemoteChannel
        // from the server's confirmation
        protected internal abstract void OpenChannel(ChannelBase channel);

        // 088's SshTransport.SendChannelDataWindowed: channel data within the server's window
        protected internal abstract void SendChannelData(ChannelBase channel, byte[] data, int offset, int length);

        // 088's SshTransport.SendPacket: a payload (message number first) as one SSH packet
        protected internal abstract void SendPacket(byte[] payload);

        // 088's SshTransport.SendAndReadUntilBytes(request, {99, 100}): sends a request that wants a reply and gives the reply's
        // message number (99 SSH_MSG_CHANNEL_SUCCESS, 100 SSH_MSG_CHANNEL_FAILURE)
        protected internal abstract int SendRequest(byte[] payload);

        // 088's ChannelSession.Tunnel Xb: a keepalive@openssh.com request is the connection's when keep-alive is on
        public bool HandlesKeepAlive() { return GetKeepAliveInterval() > 0; }

        // 088's MultiplexedChannel.NextChannelId: the id of a non-blocking operation
        public string NextChannelId() {
            operationCount++;
            return GetHashCode() + "." + operationCount;
        }

        // 088's ChannelSession.RequestPty: asks for a pseudo-terminal on a channel
        public void RequestPty(ChannelBase channel, string terminalType, int width, int height, bool usePixels, string modes) {
            Log("Attempting to open " + terminalType + " terminal for channel [" + channel.Name + "].");
            MemoryStream request = ChannelRequest(channel, "pty-req");
            WriteString(request, Encoding.Latin1.GetBytes(terminalType));
            WriteInt(request, usePixels ? 0 : width);
            WriteInt(request, usePixels ? 0 : height);
            WriteInt(request, usePixels ? width : 0);
            WriteInt(request, usePixels ? height : 0);
            WriteString(request, Encoding.Latin1.GetBytes(modes ?? ""));
            if (SendRequest(request.ToArray()) == 100) {
                throw new ProtocolException(1033, "Could not open " + terminalType + " terminal for channel [" + channel.Name + "].");
            }
            Log("Successfully opened " + terminalType + " terminal for channel [" + channel.Name + "].");
        }

        // 088's ChannelSession.SendChannelRequest: starts a service ("exec", "shell", "subsystem") on a channel and waits for its answer
        public void SendChannelRequest(ChannelBase channel, string service, string parameter) {
            string description = (service == "subsystem" && !string.IsNullOrEmpty(parameter) ? parameter + " " : "") + service;
            Log("Attempting to start service \"" + description + "\" on channel [" + channel.Name + "].");
            MemoryStream request = ChannelRequest(channel, service);
            if (!string.IsNullOrEmpty(parameter)) {
                WriteString(request, Encoding.Latin1.GetBytes(parameter));
            }
            if (SendRequest(request.ToArray()) == 100) {
                throw new ProtocolException(1033, "Channel request failed: could not start \"" + description + "\".");
            }
            Log("Successfully started service \"" + description + "\" on channel [" + channel.Name + "].");
        }

        // 088's SshChannel.SendClose/SendEof: a message of the channel alone (96 SSH_MSG_CHANNEL_EOF, 97 SSH_MSG_CHANNEL_CLOSE),
        // sent while connected
        internal void SendChannelMessage(ChannelBase channel, byte message) {
            MemoryStream packet = new MemoryStream();
            packet.WriteByte(message);
            WriteInt(packet, channel.RemoteChannel);
            if (IsConnected()) {
                SendPacket(packet.ToArray());
            }
        }

        // 088's MultiplexedChannel.ReportExtendedData: a channel's standard output
        public virtual void FireStdout(string channelId, ChannelBase channel, byte[] data) { }

        // 088's MultiplexedChannel.ReportStreamData: a channel's standard error
        public virtual void FireStderr(string channelId, ChannelBase channel, byte[] data) { }

        // 088's MultiplexedChannel.ReportStatus: an error of a channel
        public virtual void FireError(string channelId, int code, string description) { }

        // 088's MultiplexedChannel.ReportFileResult: a non-blocking command done, with the exit status
        public virtual void FireCommandComplete(string channelId, int code, string description, int exitStatus) { }

        // 088's SshTransport.LogInfo: a log line
        public virtual void Log(string message) { }

        // 088's PacketBuffer3 writes for SSH_MSG_CHANNEL_REQUEST (98): recipient channel, request type, want reply
        private static MemoryStream ChannelRequest(ChannelBase channel, string type) {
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
