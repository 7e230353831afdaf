using IxbeRix.RUI.VueModele.Interface;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

using Xunit;

public class ModeleExecutionETLVMTests
{
    private static readonly EnumEditionProduit AvecModelesNonSerialises = Enum.GetValues<EnumEditionProduit>().First(e => e.IsAutoriseModelesNonSerialised());
    private static readonly EnumEditionProduit SansModelesNonSerialises = Enum.GetValues<EnumEditionProduit>().First(e => !e.IsAutoriseModelesNonSerialised());
    private static readonly EnumEditionProduit AvecWebServices = Enum.GetValues<EnumEditionProduit>().First(e => e.IsAutoriseModelesWebService());
    private static readonly EnumEditionProduit SansWebServices = Enum.GetValues<EnumEditionProduit>().First(e => !e.IsAutoriseModelesWebService());

    private static ModeleExecutionETLVM Ligne(Modele modele, EnumEditionProduit edition) => new ModeleExecutionETLVM(null, modele, null, edition);

    [Fact]
    public void A_model_without_a_commercial_licence_is_ticked_for_a_run_only_in_an_edition_that_allows_unserialised_models()
    {
        var modele = new Modele("Clients", null, false);

        Assert.True(Ligne(modele, AvecModelesNonSerialises).IsCheckableForEtl);
        var refuse = Ligne(modele, SansModelesNonSerialises);
        Assert.False(refuse.IsCheckableForEtl);
        Assert.Equal(Traduction.rs_ModelesNonSerializedNonUtilisablesEditionStarter, refuse.ToolTipUncheckableForEtl);
    }

    [Fact]
    public void A_licensed_web_service_model_is_refused_in_an_edition_without_web_services_and_a_licensed_simple_one_is_not()
    {
        var simple = new Modele("Clients", null, false);
        simple.InfoExtension.IsLicenceCommerciale = true;
        var webService = new ModeleFichier("Api", null, EnumTypeModele.WebService, false);
        webService.InfoExtension.IsLicenceCommerciale = true;

        Assert.True(Ligne(simple, SansWebServices).IsCheckableForEtl);
        Assert.True(Ligne(webService, AvecWebServices).IsCheckableForEtl);
        var refuse = Ligne(webService, SansWebServices);
        Assert.False(refuse.IsCheckableForEtl);
        Assert.Equal(Traduction.rs_ModelesWebServiceNonUtilisablesEditionStarter, refuse.ToolTipUncheckableForEtl);
    }
}
