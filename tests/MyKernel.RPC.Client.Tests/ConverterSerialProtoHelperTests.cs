using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using Xunit;

namespace MyKernel.RPC.Client.Tests;

public class ConverterSerialProtoHelperTests
{
	private static ExtensionDTO Extension() => new(4, null, "CP-1", "CL-1", "note", "Lucca", "srv", "Ventes", "pro-1", true, "ed", "Editeur", true,
		new DateTime(2027, 1, 31), null, null, "2.1", [EnumOptionExtension.AjouterModele, EnumOptionExtension.AjouterModeleFichier], EnumErreurLicenceLocatives.LocationTermined);

	[Fact]
	public void UneExtensionTraverseEnMessageEtRevientAvecSesOptionsEtSonEtat()
	{
		var retour = new RetourAvecErreur<ExtensionDTO>(Extension(), true).ToProto().ToRetour();

		Assert.True(retour.IsOperationReussie);
		var extension = retour.Retour;
		Assert.Equal(("Lucca", "Ventes", "2.1", true), (extension.Nom, extension.NomProjet, extension.Version, extension.IsLocatif));
		Assert.Equal(new DateTime(2027, 1, 31), extension.DateFinLocation);
		Assert.Null(extension.DateDebutOffline);
		Assert.Equal([EnumOptionExtension.AjouterModele, EnumOptionExtension.AjouterModeleFichier], extension.Options);
		Assert.Equal(EnumErreurLicenceLocatives.LocationTermined, extension.EtatLicence);
	}

	[Fact]
	public void UneOptionSansMessageEstRefusee()
	{
		var extension = Extension();
		extension.Options.Add(EnumOptionExtension.ModeleCreate);

		Assert.Throws<ArgumentOutOfRangeException>(() => extension.ToProto());
	}

	[Fact]
	public void UneReponseSansExtensionNiErreurEstUneErreurInterne()
	{
		Assert.Throws<InterneException>(() => new RetourExtensionDTOProto().ToRetour());
	}
}
