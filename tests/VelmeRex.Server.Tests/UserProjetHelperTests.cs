using VelmeRex.CacheAPI;
using Xunit;

namespace VelmeRex.Server.Tests;

public class UserProjetHelperTests
{
    /// <summary>
    /// The store's file lies in the working folder (its folder's hider gives no text): the tests
    /// run in a folder of their own.
    /// </summary>
    static UserProjetHelperTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("userprojet-").FullName);
    }

    [Fact]
    public async Task LesProjetsDUnUtilisateurSeRelisentSansTenirCompteDeLaCasse()
    {
        // Before the store is opened, a read gives an error rather than throwing.
        Assert.False(UserProjetHelper.GetProjetsByUser("Alice").IsOperationReussie);

        UserProjetHelper.VerifierEtatBase();
        Assert.True(File.Exists("cuser.mdf"));

        Assert.True((await UserProjetHelper.AjouterUserProjetAsync("Alice", new[] { "Ventes", "Stocks" })).IsOperationReussie);
        Assert.Equal(new[] { "Stocks", "Ventes" }, UserProjetHelper.GetProjetsByUser("alice").Retour.OrderBy(p => p));

        Assert.True((await UserProjetHelper.NettoyerUserProjetAsync("ALICE")).IsOperationReussie);
        Assert.Empty(UserProjetHelper.GetProjetsByUser("Alice").Retour);

        Assert.True((await UserProjetHelper.AjouterUserProjetAsync("Bob", new[] { "Ventes" })).IsOperationReussie);
        Assert.False((await UserProjetHelper.AjouterUserProjetAsync("bob", new[] { "VENTES" })).IsOperationReussie);
    }
}
