namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// Implicit values from 0; append only, so stored report types keep their meaning.
/// </summary>
public enum EnumTypeReport : int
{
    TableauCroise,
    Listing,
    Cellule,
    ListeDeroulante,
    Invite,
    Camembert,
    Graphique,
    Jauge,
    Titre,
    TableauCroiseTcd,
    ListingTcd,
    KPI,
    Liste,
    SaisieLibre,
    Carte,
    Waterfall,
    // The sheet layout kinds that StructureTableau reads back from the same TypeReport key (older formats).
    RStandard,
    RPromo,
    RPL,
    RLp,
    RLogistique,
    RColor,
    RFlux,
    RRang,
    RSalon,
    RTableau,
    // Report kinds that the totals engine tests.
    Tableau,
    ListingGroupe,
    Podium,
    Indicateur,
    Synthese,
    ReportAGraphique_Courbe,
    TEC,
    ReportUniversePersonnalise,
    ArbreRepetitif,
    ArbreSuperposition,
    Nomenclature,
    Report,
    // The dynamic indicator and listing kinds and the text report that the alert test reads.
    IndicateurDynamique,
    ListingDynamique,
    Texte,
    // A dashboard page that a multi-report may hold as a sub-report.
    Page,
    // The kinds that the workbook update draws with their chart from the command line.
    Matrice,
    TableauSurfaceMontee,
    // The dynamic and book kinds that get a named zone when copied for PowerPoint or Word.
    Dynamique,
    Livre
}
