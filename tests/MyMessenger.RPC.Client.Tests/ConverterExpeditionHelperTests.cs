using Google.Protobuf;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.RPC.Client.Converters;
using TelbeZa.RPC;
using Xunit;

namespace MyMessenger.RPC.Client.Tests;

public class ConverterExpeditionHelperTests
{
	[Fact]
	public void UneReponseFTPAvecCertificatConvertieEnMessageEtRetourGardeSesValeurs()
	{
		var debut = new DateTime(2026, 1, 15, 8, 30, 0, DateTimeKind.Local);
		var fin = new DateTime(2027, 1, 15, 8, 30, 0, DateTimeKind.Local);
		var certificat = new CertificatFTP(debut, fin, "0A1B2C", "3082010A", "AB:CD:EF", "CN=ftp.local", "CN=Autorite");
		var reponse = new RetourWelcomeFTP(EnumConnexionFTP.ProblemeCertificat, "220 Bienvenue", "certificat non approuve", certificat);

		// Through the wire form, as the server's FTP test answer reaches the client.
		var octets = reponse.ToProto().ToByteArray();
		var retour = RetourWelcomeFTPProto.Parser.ParseFrom(octets).ToRetourWelcomeFTP();

		Assert.Equal(EnumConnexionFTP.ProblemeCertificat, retour.Result);
		Assert.Equal("220 Bienvenue", retour.Message);
		Assert.Equal("certificat non approuve", retour.Detail);
		Assert.Equal(debut, retour.Certificat.EffectiveDateTime);
		Assert.Equal(fin, retour.Certificat.ExpirationDateTime);
		Assert.Equal("0A1B2C", retour.Certificat.NumeroSerie);
		Assert.Equal("3082010A", retour.Certificat.PublicKey);
		Assert.Equal("AB:CD:EF", retour.Certificat.Empreinte);
		Assert.Equal("CN=ftp.local", retour.Certificat.Subject);
		Assert.Equal("CN=Autorite", retour.Certificat.Issuer);
	}

	[Fact]
	public void UnEchecFTPCroiseSansCertificat()
	{
		var reponse = new RetourWelcomeFTP(new InvalidOperationException("connexion refusee"), false);

		var retour = RetourWelcomeFTPProto.Parser.ParseFrom(reponse.ToProto().ToByteArray()).ToRetourWelcomeFTP();

		Assert.Equal(EnumConnexionFTP.Echoued, retour.Result);
		Assert.Equal(reponse.Detail, retour.Detail);
		Assert.Null(retour.Certificat);
	}

	[Fact]
	public void UnResultatFTPInconnuEstRefuse()
	{
		var proto = new RetourWelcomeFTPProto { Result = (EnumConnexionFTPProto)99, Message = "", Detail = "" };

		Assert.Throws<ArgumentOutOfRangeException>(() => proto.ToRetourWelcomeFTP());
	}
}
