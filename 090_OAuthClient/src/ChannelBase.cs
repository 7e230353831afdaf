// The rest of the SSH channels' base Channel (src/Channel.cs), as OAuthClient.SessionChannels.cs's SessionChannel,
// ShellChannel and ExecChannel call it: 089's ChannelBase (088's SessionChannelBase over SshChannel) under 090's
// short names. The connection a channel is started on, its run state and its sends; the hooks the connection calls as
// messages arrive do nothing in the base, as in 089.
namespace OAuthClient {
  internal partial class Channel {
    private IChannelRequests session;
    private bool eofSent;
    private bool closeSent;

    // 089's ChannelBase.RemoteChannel: the server's number for the channel, set by the connection when it opens it
    protected internal int RemoteChannel;

    // 089's ChannelBase.Owner: the connection the channel was started on, until it is released
    protected internal IChannelRequests y;

    // 089's ChannelBase.ChannelId: the id of the current operation ("" until a non-blocking run takes one)
    protected internal string q = "";

    // 089's ChannelBase.Phase: the step a run is at
    protected internal int gkm;

    // 089's ChannelBase.LastError
    protected internal CryptoException d;

    // 089's ChannelBase.IsNonBlocking: a run takes one step per call instead of running to its end
    protected internal bool t;

    // 089's ChannelBase.Requests: the connection's lock, which OnEof wakes
    protected internal object gkn;

    // 089's ChannelBase.Start: starts the channel on a connection and opens it there
    public virtual void pv(IChannelRequests requests) {
      y = requests;
      session = requests;
      gkn = requests.SyncRoot;
      eofSent = false;
      closeSent = false;
      requests.OpenChannel(this);
    }

    // 089's ChannelBase.Reset: the per-run state cleared
    public virtual void Reset() { }

    // 089's ChannelBase.CopyFrom: settings taken from another channel
    public virtual void CopyFrom(Channel other) { }

    // 089's ChannelBase.Flush: the next step of a non-blocking run, called by the connection each event cycle
    public virtual void Poll() { }

    // 089's ChannelBase.OnRequest: a channel request of the server; reply[0] tells whether it succeeds
    public virtual void HandleRequest(string request, ByteReader3 reader, bool[] reply) { }

    // 089's ChannelBase.OnExtendedData: SSH_MSG_CHANNEL_EXTENDED_DATA
    public virtual void OnExtendedDataReceived(ByteReader3 reader) { }

    // 089's ChannelBase.OnData: SSH_MSG_CHANNEL_DATA
    public virtual void OnChannelData(ByteReader3 reader) { }

    // 089's ChannelBase.OnClose: SSH_MSG_CHANNEL_CLOSE
    public virtual void OnEof() { }

    // 089's ChannelBase.GetSession: the connection the channel sends on (none once it is closed)
    public IChannelRequests la() { return session; }

    // 089's ChannelBase.Send: data sent on the channel
    public void o(byte[] data, int offset, int length) {
      if (session != null) {
        session.SendChannelData(this, data, offset, length);
      }
    }

    // 089's ChannelBase.Write
    public void E(byte[] data) { o(data, 0, data.Length); }

    // 089's ChannelBase.SendEof (message 96): no more data from this side, sent once
    public void lv() {
      if (!eofSent && session != null) {
        session.SendChannelMessage(this, 96);
      }
      eofSent = true;
    }

    // 089's ChannelBase.CloseChannel (message 97): the channel closed, sent once, and detached from its connection
    public void lI() {
      if (!closeSent && session != null) {
        IChannelRequests connection = session;
        session = null;
        closeSent = true;
        connection.SendChannelMessage(this, 97);
      }
    }

    // 089's ChannelBase.ReleaseChannel: the channel detached and its state cleared, so it can be started again
    public void V() {
      t = false;
      gkm = 0;
      y = null;
      session = null;
      gkn = null;
      d = null;
    }
  }
}
