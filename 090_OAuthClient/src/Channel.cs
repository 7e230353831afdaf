namespace OAuthClient {
  /// <summary>
  /// The base of the SSH channels (OAuthClient.SessionChannels.cs's SessionChannel, ShellChannel and ExecChannel; ScpCommand.cs's ScpCommand, out of the build), which
  /// ScpCommandHolder holds: 089's ChannelBase (088's SshChannel), made with its name. The rest of 089's ChannelBase (the
  /// connection, the sends, the hooks) comes with the first channel that calls it under 090's names.
  /// </summary>
  internal partial class Channel {
    // 088's SshChannel.GetChannelName: the channel's name (the id it was made with)
    public readonly string Name;

    // 089's ChannelBase(n)
    public Channel(string name) {
      Name = name;
    }
  }
}
