/*
 * Enumeration of fifteen add-menu items, from NouveauProjet to ImporterSource. Values are
 * implicit, so inserting an entry renumbers every entry after it.
 */
namespace MyKernel.RUI.VueModele;

public enum EnumItemMenuAjouter
{
    NouveauProjet,
    SourceFichier,
    SourceExcel,
    SourceLocale,
    SourceDistante,
    Importer,
    SourceWebService,
    ServeurProjet,
    NouveauServeur,
    NouveauCompte,
    // the entries that the programs' configuration managers (034, 044, 072, 077) add
    ConnexionServeurProjet,
    AjouterConnexionServeurProjet,
    Classeur,
    SourceExcelInstanceEnCours,
    ImporterSource,
}
