using Google.Protobuf;
using MyETL.Service.RPC.Client.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using TelbeZa.RPC;
using Xunit;

namespace MyETL.Service.RPC.Client.Tests;

public class ConverterETLHelperTests
{
	[Fact]
	public void UnLogDErreurConvertiEnMessageEtRetourGardeSesValeurs()
	{
		LogDetailErreur? log = new LogDetailErreur("10.2", "10.1", "Cyritia", "Projet", "Modele ventes", "2026-12-13", "12:30:05", "42",
			"a@b.c", "ORA-00942", "table absente", "2026-12-13 12:29:00", "L1", "Lanceur", "MACHINE", "P1", "Programme", "S1", "Declencheur", "2026-12-13 12:28:00");

		// Through the wire form, as the server's error log reaches the client.
		var octets = log.ToProto().ToByteArray();
		var retour = LogDetailErreurProto.Parser.ParseFrom(octets).ToLogDetailErreur();

		Assert.Equal(log, retour);
	}

	[Fact]
	public void UnLogAbsentResteAbsent()
	{
		Assert.Null(((LogDetailErreur?)null).ToProto());
		Assert.Null(((LogDetailErreurProto)null).ToLogDetailErreur());
	}

	[Fact]
	public void LEtatPasLanceCroiseSousSonNomDeMessage()
	{
		Assert.Equal(EnumEtatTraitementProto.TraitementPasLanced, EnumEtatTraitement.PasLanced.ToProto());
		Assert.Equal(EnumEtatTraitement.PasLanced, EnumEtatTraitementProto.TraitementPasLanced.ToEnumEtatTraitement());
	}

	[Fact]
	public void UnModeDeParallelisationInconnuEstRefuse()
	{
		Assert.Throws<ArgumentOutOfRangeException>(() => ((EnumParallelisationProto)99).ToEnumParallelisation());
		Assert.Throws<ArgumentOutOfRangeException>(() => ((EnumParallelisation)99).ToEnumParallelisationProto());
	}
}
