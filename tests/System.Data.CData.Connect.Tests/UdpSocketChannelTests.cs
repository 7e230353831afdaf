using System.Threading;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The UDP component: a datagram sent on the loopback reaches the component bound there.
public class UdpSocketChannelTests
{
    private sealed class Receiver : UdpSocketChannel
    {
        public byte[] Received;
        public Receiver() : base(new object()) { }
        public override void OnDataReceived(byte[] data, string host, int port) { Received = data; }
    }

    [Fact]
    public void Un_datagramme_envoye_sur_la_boucle_locale_est_recu()
    {
        var receiver = new Receiver();
        receiver.SetLocalHost("127.0.0.1");
        receiver.SetActive(true);
        var sender = new Receiver();
        sender.SetRemoteHost("127.0.0.1");
        sender.SetRemotePort(receiver.GetLocalPort());
        sender.SetActive(true);
        try
        {
            sender.SendData(new byte[] { 1, 2, 3 });
            for (int i = 0; i < 200 && receiver.Received == null; i++)
            {
                Thread.Sleep(10);
            }
            Assert.Equal(new byte[] { 1, 2, 3 }, receiver.Received);
        }
        finally
        {
            sender.SetActive(false);
            receiver.SetActive(false);
        }
    }
}
