using Google.Protobuf;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using Xunit;

namespace MyKernel.RPC.Client.Tests;

public class ConverterKernelHelperTests
{
	[Fact]
	public void UnEnregistrementConvertiEnMessageEtRetourGardeSesValeurs()
	{
		var guid = Guid.NewGuid();
		var date = new DateTime(2024, 2, 29, 13, 45, 10);
		var enregistrement = new Enregistrement(new object[] { 42, "texte", -1.5m, 123456789012L, true, date, TimeSpan.FromMinutes(90), guid, null });

		// Through the wire form, as a client reads a server's record.
		var octets = enregistrement.ToProto().ToByteArray();
		var retour = EnregistrementProto.Parser.ParseFrom(octets).ToObjet();

		Assert.Equal(enregistrement.Taille, retour.Taille);
		for (int i = 0; i < enregistrement.Taille; i++)
			Assert.Equal(enregistrement[i], retour[i]);
	}

	[Fact]
	public void UnDecimalGardeNeufDecimalesEtTronqueLeReste()
	{
		var retour = new Enregistrement(new object[] { 3.1234567891m }).ToProto().ToObjet();

		Assert.Equal(3.123456789m, retour[0]);
	}

	[Fact]
	public void UnTypeNonGereEstRefuse()
	{
		Assert.Throws<ArgumentOutOfRangeException>(() => ((object)(short)1).ToObjectProto());
	}

	[Fact]
	public void UneErreurTraverseCommeRetourAvecErreurProtoEtRevientIdentique()
	{
		var erreur = new RetourAvecErreur<List<string>>(null, false, "message d'erreur", "détail");

		var proto = erreur.ToProto();
		Assert.Equal(RetourListStringProto.RetourOneofCase.Erreur, proto.RetourCase);

		var retour = RetourListStringProto.Parser.ParseFrom(proto.ToByteArray()).ToRetourListeString();

		Assert.False(retour.IsOperationReussie);
		Assert.Equal("message d'erreur", retour.MessageErreur);
		Assert.Equal("détail", retour.DetailErreur);
	}

	[Fact]
	public void UneChaineNulleReussieRevientNulleEtReussie()
	{
		var retour = new RetourStringProto().ToRetour();

		Assert.True(retour.IsOperationReussie);
		Assert.Null(retour.Retour);
	}

	[Fact]
	public void UneChaineNulleReussieTraverseLeFilEtRevientNulleEtReussie()
	{
		var proto = new RetourAvecErreur<string>((string)null!, true).ToProto();

		var retour = RetourStringProto.Parser.ParseFrom(proto.ToByteArray()).ToRetour();

		Assert.True(retour.IsOperationReussie);
		Assert.Null(retour.Retour);
	}

	[Fact]
	public void DesOctetsReviennentEnTableauDOctets()
	{
		var retour = new Enregistrement(new object[] { new byte[] { 1, 2, 3 } }).ToProto().ToObjet();

		Assert.Equal(new byte[] { 1, 2, 3 }, Assert.IsType<byte[]>(retour[0]));
	}
}
