using Microsoft.Data.Sqlite;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.Service.Serialisation;
using MyIdentity.Server.ServicePersistanceLicence;
using Xunit;

// The licence store is one context per process (SerialContext.GetInstance): its test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyIdentity.Server.Tests;

/// <summary>The Serialisation service on the licence store of a temporary folder.</summary>
public class SerialisationTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("licences-").FullName;
    private readonly Serialisation _serialisation = new();

    public SerialisationTests()
    {
        SQLiteLicenceHelper.VerifierEtatBase(Path.Combine(_dossier, "Licences.db"));
        FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());
        Assert.True(_serialisation.Initialiser().IsOperationReussie);
    }

    public void Dispose()
    {
        SerialContext.GetInstance()?.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    [Fact]
    public void LesComptesDuMagasinSontListes()
    {
        var contexte = SerialContext.GetInstance();
        contexte.Comptes.Add(new CompteEF { CleLicence = "CLE-1", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" });
        contexte.SaveChanges();

        var retour = _serialisation.GetComptes();

        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        Assert.Equal("Societe A", Assert.Single(retour.Retour).NomCompte);
    }

    [Fact]
    public void LActivationDesExtensionsEstRefuseeParLeServeurDeLicences()
    {
        var extension = new ExtensionDTO(0, null, "PRODUIT-1", "CLE-1", null, "Extension", null, "Projet", null,
            false, null, null, false, null, null, null, null, []);

        var retour = _serialisation.ActiverExtensions("Projet", [extension]);

        Assert.False(retour.IsOperationReussie);
        Assert.Equal(MyTranslation.FW.Traduction.rs_LeServeurLicenceNa, retour.MessageErreur);
    }
}
