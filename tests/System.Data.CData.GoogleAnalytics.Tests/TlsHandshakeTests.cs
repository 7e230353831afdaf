using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>TlsHandshake as a client against .NET's TLS server: the peer certificate's key type (CertificateHandle
	/// read every key as type 255), the RSA check of the server's signature (RsaProvider took the signature for the hash) and
	/// the ECDSA one (CryptoFactory.E hashed TLS's hash again).</summary>
	public class TlsHandshakeTests
	{
		private sealed class Transport : IConnection2, ICallbackSink
		{
			public NetworkStream Stream;
			public TlsHandshake Tls;
			public readonly StringBuilder Received = new StringBuilder();

			public int Nd(byte[] data, int offset, int count) { Received.Append(Encoding.ASCII.GetString(data, offset, count)); return count; }
			public void XO(byte[] data, int offset, int count, int mode, int tag) { Stream.Write(data, offset, count); }
			public void uW(byte[] data) { }
			public void uc(EdiException error) { }
			public void Lu() { }
			public void uL(bool close) { }
			public void LW() { Pump(); }
			public void Qd(string message) { }
			public void v(byte[] certificate, string subject, string issuer, string status, bool[] accept) { accept[0] = true; }

			public void Pump()
			{
				byte[] buffer = new byte[16384];
				int read = Stream.Read(buffer, 0, buffer.Length);
				Assert.True(read > 0, "the server closed the connection");
				Tls.ProcessIncomingData(buffer, 0, read);
			}
		}

		private static X509Certificate2 Certificate(bool ec)
		{
			X509Certificate2 certificate;
			if (ec)
			{
				using ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
				certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			}
			else
			{
				using RSA key = RSA.Create(2048);
				certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			}
			return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
		}

		[Theory]
		[InlineData(false, SslProtocols.Tls12, 3072)]
		[InlineData(true, SslProtocols.Tls12, 3072)]
		[InlineData(false, SslProtocols.Tls13, 12288)]
		public void HandshakeAndEchoWithDotNetServer(bool ec, SslProtocols protocol, int versions)
		{
			X509Certificate2 certificate = Certificate(ec);
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string serverGot = null;
			Exception serverError = null;
			Thread server = new Thread(() =>
			{
				try
				{
					using TcpClient accepted = listener.AcceptTcpClient();
					using SslStream ssl = new SslStream(accepted.GetStream());
					ssl.AuthenticateAsServer(certificate, false, protocol, false);
					byte[] buffer = new byte[100];
					serverGot = Encoding.ASCII.GetString(buffer, 0, ssl.Read(buffer, 0, buffer.Length));
					ssl.Write(Encoding.ASCII.GetBytes("pong:" + serverGot));
					ssl.Flush();
					Thread.Sleep(200);
				}
				catch (Exception ex)
				{
					serverError = ex;
				}
			});
			server.Start();
			using TcpClient client = new TcpClient();
			client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
			client.ReceiveTimeout = 10000;
			Transport transport = new Transport { Stream = client.GetStream() };
			TlsHandshake tls = new TlsHandshake(true, unchecked((int)0x80000000));
			transport.Tls = tls;
			tls.SetEnabledVersions(versions);
			tls.SetListener(transport);
			tls.StartHandshake(transport);
			while (tls.IsHandshaking())
			{
				transport.Pump();
			}
			tls.WriteApplicationData(Encoding.ASCII.GetBytes("ping"), 0, 4, 1);
			while (transport.Received.Length < 9)
			{
				transport.Pump();
			}
			server.Join();
			listener.Stop();
			Assert.Null(serverError);
			Assert.Equal("ping", serverGot);
			Assert.Equal("pong:ping", transport.Received.ToString());
		}
	}
}
