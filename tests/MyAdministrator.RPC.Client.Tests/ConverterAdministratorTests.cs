using MyAdministrator.RPC.Client.Converters;
using MyCore.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using TelbeZa.RPC;
using Xunit;

namespace MyAdministrator.RPC.Client.Tests;

public class ConverterAdministratorTests
{
    [Fact]
    public void La_sortie_du_traitement_de_licence_passe_par_son_message_et_revient_avec_ses_valeurs()
    {
        var sortie = new SortieTraitementLicence("CLE-1", "SN-42", "srv-a", true, 3,
            [new SortieAttributionLicence("jdupont", 17, true, "2027-01-31", EnumLicence.Viewer, false, "ED")],
            [5, 9], 0, ["aucun"], "secret");

        var retour = new RetourSortieTraitementLicenceProto { Valeur = sortie.ToProto() }.ToRetour();

        Assert.True(retour.IsOperationReussie);
        var copie = retour.Retour;
        Assert.Equal(("CLE-1", "SN-42", "srv-a", true, 3, "secret"), (copie.CleLicence, copie.NumeroSeriesServeur, copie.NomServeur, copie.IsNFR, copie.Edition, copie.CleSecrete));
        Assert.Equal([5, 9], copie.Liberation);
        Assert.Equal(["aucun"], copie.DetailErreur);
        var attribution = Assert.Single(copie.Attribution);
        Assert.Equal(("jdupont", 17, true, "2027-01-31", EnumLicence.Viewer, "ED"), (attribution.Login, attribution.LicenceId, attribution.IsLocatif, attribution.DateFinLocation, attribution.Type, attribution.InsideEditorKey));
    }

    [Fact]
    public void Une_erreur_du_serveur_revient_comme_la_meme_erreur_et_une_reponse_vide_est_une_incoherence()
    {
        var erreur = new RetourSortieTraitementLicenceProto { Erreur = new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Clé refusée", DetailErreur = "CLE-1" } }.ToRetour();

        Assert.False(erreur.IsOperationReussie);
        Assert.Equal("Clé refusée", erreur.MessageErreur);
        Assert.Equal("CLE-1", erreur.DetailErreur);
        Assert.Throws<InterneException>(() => new RetourSortieTraitementLicenceProto().ToRetour());
    }
}
