using MyETL.Service.RPC.Client.Converters;
using MyKernel.BI.BI.Classe;
using TelbeZa.RPC;
using Xunit;

namespace MyETL.Service.RPC.Client.Tests;

public class ConverterMessageRessourceHelperTests
{
	[Fact]
	public void UnMessageDAvancementRevientAvecSonMembreEtSesParametres()
	{
		var proto = new MessageRessourceProto { EnumMessageRessourceProto = EnumMessageRessourceProto.CreationClePrimaireDw, Parametres = new ListeStringProto { Liste = { "DW_VENTES" } } };

		var message = proto.ToMessageRessource();

		Assert.Equal(EnumMessageRessource.CreationClePrimaireDW, message.MessageRessourceType);
		Assert.Equal(["DW_VENTES"], message.Parametres);
	}

	[Fact]
	public void UnMembreQue063NaPasEstRefuse()
	{
		Assert.Throws<ArgumentOutOfRangeException>(() => new MessageRessourceProto { EnumMessageRessourceProto = EnumMessageRessourceProto.Accessible }.ToMessageRessource());
	}
}
