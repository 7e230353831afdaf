using Microsoft.Extensions.Logging.Abstractions;
using MyLiteDB.Database;
using MyLiteDB.Database.Entity;
using Xunit;

namespace MyLiteDB.Database.Tests;

public class MyLiteRepositoryBaseTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("litedb-").FullName;

    public void Dispose() => Directory.Delete(_dossier, true);

    public sealed class Jeton : ILiteEntitty
    {
        public LiteDB.ObjectId Id { get; set; }
        public string Index { get; set; }
        public string Valeur { get; set; }
    }

    private sealed class Depot(string connexion) : MyLiteRepositoryBase<Jeton>(connexion, NullLogger.Instance);

    private string Connexion => $"Filename={Path.Combine(_dossier, "grants.db")};Password=secret";

    [Fact]
    public void UnEnregistrementSeRelitApresReouverture()
    {
        var depot = new Depot(Connexion);
        depot.Insert(new Jeton { Index = "a", Valeur = "1" });
        depot.Insert(new[] { new Jeton { Index = "b", Valeur = "2" }, new Jeton { Index = "c", Valeur = "3" } });
        var a = depot.Find("a");
        a.Valeur = "10";
        depot.Update(a);
        depot.Remove("b");

        var relu = new Depot(Connexion);
        Assert.Equal(new[] { "a", "c" }, relu.Values().Select(j => j.Index).OrderBy(x => x));
        Assert.Equal("10", relu.Find("a").Valeur);
        Assert.Null(relu.Find("b"));
    }

    [Fact]
    public void UnIndexEnDoubleEstRefuseEtUneMiseAJourInconnueIgnoree()
    {
        var depot = new Depot(Connexion);
        depot.Insert(new Jeton { Index = "a", Valeur = "1" });

        Assert.ThrowsAny<LiteDB.LiteException>(() => depot.Insert(new Jeton { Index = "a", Valeur = "2" }));
        depot.Update(new Jeton { Index = "z", Valeur = "9" });

        Assert.Equal("1", depot.Find("a").Valeur);
        Assert.Null(depot.Find("z"));
    }
}
