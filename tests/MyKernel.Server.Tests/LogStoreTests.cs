using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using MyKernel.BI.BI.Classe;
using MyKernel.Server.Log.Service;
using Xunit;

namespace MyKernel.Server.Tests;

/// <summary>The activity log store (LogDbContext, LogHelper, PersistanceLog) in a temporary data folder.</summary>
public class LogStoreTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("journal-").FullName;

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    [Fact]
    public void LaBaseDeJournalSeCreeVideParSesMigrations()
    {
        Assert.True(new PersistanceLog().VerifierEtatBase(_dossier).IsOperationReussie);

        Assert.True(File.Exists(LogDbContext.GetPath(_dossier)));
        using var contexte = LogDbContext.GetDbContext(_dossier);
        Assert.Empty(contexte.Database.GetPendingMigrations());
        Assert.Equal(0, contexte.DetailedDashboardLogs.Count());
    }

    [Fact]
    public void UneEntreeDeTableauDeBordSEcritEtSeCompte()
    {
        new PersistanceLog().VerifierEtatBase(_dossier);
        var execution = Guid.NewGuid();

        LogHelper.AddDashboardLogs(_dossier, [new DetailedDashboardLogsDTO(DateTime.Now, "jdupont", "Jean", "Dupont", "db-1", "Ventes", "Onglet 1", execution, false)]);

        using var contexte = LogDbContext.GetDbContext(_dossier);
        var entree = Assert.Single(contexte.DetailedDashboardLogs);
        Assert.Equal(("jdupont", "db-1", "Onglet 1", execution), (entree.Login, entree.DashboardId, entree.TabName, entree.ExecutionGuid));
    }

    [Fact]
    public void LeJournalDeFinEstActifTantQuIlNAPasEteEcrit()
    {
        new PersistanceLog().VerifierEtatBase(_dossier);
        Assert.True(LogHelper.ReadBoolParameter(_dossier).Retour);

        Assert.True(LogHelper.SetBoolParameter(_dossier, false).IsOperationReussie);

        Assert.False(LogHelper.ReadBoolParameter(_dossier).Retour);
    }

    [Fact]
    public void SansSonDossierLeJournalRendSonErreur()
    {
        var retour = LogHelper.ReadBoolParameter(Path.Combine(_dossier, "absent"));

        Assert.False(retour.IsOperationReussie);
        Assert.False(File.Exists(LogDbContext.GetPath(Path.Combine(_dossier, "absent"))));
    }

    [Fact]
    public void LeDrapeauDAuditEstLuPourChaqueBase()
    {
        var autre = Directory.CreateDirectory(Path.Combine(_dossier, "autre")).FullName;
        new PersistanceLog().VerifierEtatBase(_dossier);
        new PersistanceLog().VerifierEtatBase(autre);
        LogHelper.SetBoolParameter(autre, false);

        Assert.True(new PersistanceLog().GetIsAuditActived(_dossier).Retour);
        Assert.False(new PersistanceLog().GetIsAuditActived(autre).Retour);
    }
}
