using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using MyCipher.Database;
using MyCipher.Database.Helper;
using Xunit;

namespace MyCipher.Database.Tests;

public class DbContextCipherBaseTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("cl2-cipher-").FullName;

    public void Dispose() => Directory.Delete(_dossier, true);

    public sealed class Ligne
    {
        [Key]
        public int Id { get; set; }
        public string Nom { get; set; }
    }

    private sealed class Contexte(string path, string password) : DbContextCipherBase(path, password)
    {
        public DbSet<Ligne> Lignes { get; set; }
    }

    [Fact]
    public void LaBaseEstChiffreeEtSeRelitAvecSaCle()
    {
        var path = Path.Combine(_dossier, "Licences.db");
        using (var contexte = new Contexte(path, "cle1"))
        {
            contexte.Database.EnsureCreated();
            contexte.Lignes.Add(new Ligne { Nom = "abc" });
            contexte.SaveChanges();
        }
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

        // An SQLite file in clear starts with "SQLite format 3".
        var entete = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 15);
        Assert.NotEqual("SQLite format 3", entete);

        using (var contexte = new Contexte(path, "cle1"))
        {
            Assert.Equal("abc", contexte.Lignes.Single().Nom);
        }
    }

    [Fact]
    public void UneMauvaiseCleNOuvrePasLaBase()
    {
        var path = Path.Combine(_dossier, "Licences.db");
        using (var contexte = new Contexte(path, "cle1"))
        {
            contexte.Database.EnsureCreated();
        }
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

        Assert.ThrowsAny<Exception>(() => new Contexte(path, "autre"));
    }

    [Fact]
    public void SansMigrationEnAttenteRienNEstSauvegarde()
    {
        var path = Path.Combine(_dossier, "Licences.db");
        using var contexte = new Contexte(path, "cle1");

        var retour = EFMigrationDatabaseHelper.MigrerBaseDeDonnees(contexte.Database, path, new object(), true, "backup");

        Assert.True(retour.IsOperationReussie);
        Assert.False(Directory.Exists(Path.Combine(_dossier, "backup")));
    }
}
