using Google.Protobuf;
using MyExtensionManagerAPI.RPC.Client.Helpers;
using TelbeZa.ExtensionManagerAPI.RPC;
using Xunit;

namespace MyExtensionManagerAPI.RPC.Client.Tests;

public class RetourAvecErreurExtensionManagerAPITests
{
    [Fact]
    public async Task Une_reponse_en_erreur_traverse_le_fil_avec_son_RetourAvecErreurProto()
    {
        var reponse = await RetourAvecErreurExtensionManagerAPI.AccessTokenResponseCreateError("Jeton refusé");

        var recue = GetConnectionCustomHeaderResponse.Parser.ParseFrom(reponse.ToByteArray());

        Assert.Equal(GetConnectionCustomHeaderResponse.RetourOneofCase.Error, recue.RetourCase);
        Assert.False(recue.Error.IsOperationReussie);
        Assert.False(recue.Error.IsException);
        Assert.Equal("Jeton refusé", recue.Error.MessageErreur);
        Assert.Equal("", recue.Error.DetailErreur);
    }

    [Fact]
    public async Task La_liste_des_extensions_traverse_le_fil_sans_erreur()
    {
        var reponse = await RetourAvecErreurExtensionManagerAPI.ExtensionResponseCreateSuccess([new ExtensionProto { IdExtension = "E1", ProductKey = "LUCCA" }]);

        var recue = GetProjectExtensionsResponse.Parser.ParseFrom(reponse.ToByteArray());

        Assert.Equal(GetProjectExtensionsResponse.RetourOneofCase.Result, recue.RetourCase);
        Assert.Equal("LUCCA", Assert.Single(recue.Result.ExtensionList).ProductKey);
    }
}
