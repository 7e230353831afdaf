using Google.Protobuf;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using TelbeZa.RPC;
using Xunit;

namespace MyIdentity.Service.Tests;

public class ConverterIdentityHelperTests
{
    [Fact]
    public void Une_erreur_traverse_en_RetourAvecErreurProto_et_revient_identique()
    {
        var erreur = new RetourAvecErreur(false, "Connexion refusée", "serveur injoignable", true, "à Appel()");

        var proto = RetourAvecErreurProto.Parser.ParseFrom(erreur.ToProto().ToByteArray());
        var retour = proto.ToRetour();

        Assert.False(retour.IsOperationReussie);
        Assert.Equal("Connexion refusée", retour.MessageErreur);
        Assert.Equal("serveur injoignable", retour.DetailErreur);
        Assert.True(retour.IsException);
        Assert.Equal("à Appel()", retour.PileAppel);
    }

    [Fact]
    public void Un_retour_reussi_ne_donne_pas_de_proto_erreur()
    {
        var retour = new RetourAvecErreur<int>(42);

        Assert.False(retour.TryGetErreurProto(out var erreurProto));
        Assert.Null(erreurProto);
    }

    [Fact]
    public void Une_date_nulle_traverse_comme_IsNull_et_une_date_garde_son_instant()
    {
        DateTime? absente = null;
        DateTime? date = new DateTime(2026, 3, 1, 10, 30, 0, DateTimeKind.Local);

        Assert.Null(absente.ToProto().ToDto());
        Assert.Equal(date.Value.ToUniversalTime(), date.ToProto().ToDto()!.Value.ToUniversalTime());
    }

    [Fact]
    public void Une_version_en_erreur_revient_en_erreur()
    {
        var erreur = new RetourAvecErreur<Version>(null, false, "version inconnue");

        var retour = erreur.ToRetourVersionProto().ToRetourVersion();

        Assert.False(retour.IsOperationReussie);
        Assert.Equal("version inconnue", retour.MessageErreur);
    }
}
