using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client.Converters;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyBuilder.RPC.Client.Tests;

/// <summary>The progress of a table creation as the server writes it on the callback stream and the client reads it back.</summary>
public sealed class ConverterCreationTableauHelperTests
{
	[Fact]
	public void UneProgressionASonLibelleParametreTraverseLeFlux()
	{
		var progression = new ProgressionExecution(new MessageRessource(EnumMessageRessource.Pivot, ["Ventes"]), 40);

		var relue = progression.ToProto().ToProgressionExecution();

		Assert.Equal(new[] { "Ventes" }, relue.LibelleSousEtape.Parametres);
		Assert.Equal(40, relue.Progression);
	}
}
