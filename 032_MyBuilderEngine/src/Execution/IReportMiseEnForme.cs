using System;
using System.Collections.Generic;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Execution;

/// <summary>
/// Service de mise en forme des report <br/>
/// Regroupe la mise en forme de tous les types et sous-types de report
/// </summary>
public interface IReportMiseEnForme
{
    /// <summary>
    /// Type du report global
    /// </summary>
    EnumTypeReport TypeReport { get; }

    /// <summary>
    /// Nom donné au report
    /// </summary>
    string NomZoneReport { get; }

    /// <summary> Récupère les champs de type Ligne du report. </summary>
    /// <returns> La liste des champs de type ligne. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampLignes();

    /// <summary> Récupère les champs de type Colonne du report. </summary>
    /// <returns> La liste des champs de type colonne. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampColonnes();

    /// <summary> Récupère les champs de type indicateur du report </summary>
    /// <returns> La liste des indicateur du report </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampIndicateurs();

    /// <summary> Récupère les champs de type Listing du report. </summary>
    /// <returns> La liste des champs de type listing. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampListings();

    /// <summary> Récupère les champs de type Cellule du report </summary>
    /// <returns> La liste des champs de type Cellules du report </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampCellules();

    /// <summary> Récupère les champs de type ListeDeroulante du report. </summary>
    /// <returns> La liste des champs de type ListeDeroulante. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampListeDeroulantes();


    /// <summary>
    /// Récupère les champs de type Invite du report.
    /// </summary>
    /// <returns> La liste des champs de type Invite. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampInvites();


    /// <summary> Récupère les champs de type rupture du report. </summary>
    /// <returns> La liste des champs de type rupture. </returns>
    IReadOnlyList<IChampMiseEnForme> GetChampRuptures();

    /// <summary>
    /// Retourne le nombre de ligne total du report
    /// </summary>
    /// <returns> Le nombre de Totaux Ligne du Report. </returns>
    int CountTotauxLigne();

    /// <summary>
    /// Retourne la position des Totaux Lignes du report
    /// </summary>
    /// <returns> La position des Totaux Lignes du Report. </returns>
    EnumPositionElement GetPositionTotalLigne();

    /// <summary>
    /// Retourne le nombre de Totaux Colonne du report.
    /// </summary>
    /// <returns> Le nombre de Totaux Colonne du Report. </returns>
    int CountTotauxColonne();

    /// <summary>
    /// Retourne la position des Totaux Colonnes du report.
    /// </summary>
    /// <returns> La position des Totaux Colonnes du Report. </returns>

    EnumPositionElement GetPositionTotalColonne();

    /// <summary>
    /// Retourne le nombre de Totaux Listing du report.
    /// </summary>
    /// <returns> Le nombre de Totaux Listing du Report. </returns>
    int CountTotauxListing();

    /// <summary>
    /// Retourne la position des Totaux Listing du report.
    /// </summary>
    /// <returns> La position des Totaux Listing du Report. </returns>
    EnumPositionElement GetPositionTotalListing();

    /// <summary>
    /// Retourne <c>True</c> si le libellé du listing doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.
    /// </summary>
    /// <returns> <c>True</c> si le libellé du listing doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.</returns>
    bool IsAfficheLibelleListing { get; }

    /// <summary>
    /// Retourne <c>True</c> si le libellé de la ligne doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.
    /// </summary>
    /// <returns> <c>True</c> si le libellé de la ligne doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.</returns>
    bool IsAfficheLibelleLigne { get; }

    /// <summary>
    /// Retourne <c>True</c> si le libellé de la colonne doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.
    /// </summary>
    /// <returns> <c>True</c> si le libellé de la colonne doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.</returns>
    bool IsAfficheLibelleColonne { get; }

    /// <summary>
    /// Retourne <c>True</c> si le libellé de l'indicateur doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.
    /// </summary>
    /// <returns> <c>True</c> si le libellé de l'indicateur doit être affiché sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.</returns>
    bool IsAfficheLibelleIndicateur { get; }

    /// <summary>
    /// Retourne <c>True</c> si le libellé de l'indicateur doit être affiché avant la dimension ligne sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.
    /// </summary>
    /// <returns> <c>True</c> si le libellé doit être affiché avant la dimension ligne sur la fenêtre de visualisation.
    /// Retourne <c>False</c> s'il ne doit pas être affiché.</returns>
    bool IsPositionIndicateurAmont { get; }

    /// <summary>
    /// Retourne la position du sparkline avant la dimension ligne sur la fenêtre de visualisation.
    /// </summary>
    /// <returns> La position du sparkline avant la dimension ligne sur la fenêtre de visualisation.</returns>
    EnumPositionElement SparklineLigne { get; }

    /// <summary>
    /// Retourne la position du sparkline avant la dimension colonne sur la fenêtre de visualisation.
    /// </summary>
    /// <returns> La position du sparkline avant la dimension colonne sur la fenêtre de visualisation.</returns>
    EnumPositionElement SparklineColonne { get; }

    /// <summary>
    /// Retourne <c>True</c> s'il y a au moins une dimension ligne ou colonne en mode fusion
    /// </summary>
    bool IsFusion { get; }

    /// <summary>
    /// Retourne <c>True</c> si le rapport doit les date detail (Horodatage), sinon retourne <c>False</c>. 
    /// </summary>
    bool IsHorodate { get; }

    /// <summary>
    /// Retourne <c>True</c> si le report est un TCD, sinon <c>False</c> (ListingAvecTCD, TableauAvecTCD)
    /// </summary>
    bool IsTcd { get; }

    /// <summary>
    /// Gives the layout of the indicators across the report.
    /// </summary>
    EnumAlignementIndicateur AlignementIndicateur { get; }

    /// <summary>
    /// Tells whether alternating row shading is used.
    /// </summary>
    bool IsFormatZebre { get; }

    IReadOnlyProprieteListeMiseEnForme GetProprieteListe { get; }

    /// <summary>
    /// Tells whether this report is a detail report, and IsMultiReport whether it holds
    /// sub-reports.
    /// </summary>
    bool IsReportDetail { get; }

    bool IsMultiReport { get; }

    /// <summary> Retourne <c>True</c> si le rapport est un type consolidation, sinon <c>False</c> </summary>
    bool IsConsolidation { get; }

    /// <summary> Retourne la liste des sous reports. </summary>
    IReadOnlyList<IReportMiseEnForme> GetSousReportList { get; }

    /// <summary>
    /// Uses the same header layout values that EnumDispositionEnteteTableauHelper labels.
    /// </summary>
    EnumDispositionEnteteTableau DispositionEntete { get; }

    /// <summary>
    /// The flags choose whether spreadsheet fields and break fields are included in the result.
    /// </summary>
    IEnumerable<IChampMiseEnForme> GetChampsReportMiseEnForme(bool isIntegrerChampTableur, bool isIntegrerRupture);

    /// <summary>
    /// When set, the report is produced even if the query returns no rows.
    /// </summary>
    bool IsGenererSansDonnees { get; }

    bool IsExecuterAvecGraphe { get; }

    /// <summary>
    /// Tells whether the chart's X axis comes from the column dimension and not from the line
    /// dimension.
    /// </summary>
    bool IsAbscisseColonneGraphe { get; }

    /// <summary>
    /// Tells whether the listing has a total for the field with this identifier.
    /// </summary>
    bool ContientTotalListing(Guid identifiant);

    /// <summary> Retourne le libellé du total Ligne associé à l'index. </summary>
    /// <param name="index"> L'index du total Ligne. </param>
    /// <returns> Le libellé du total Ligne. </returns>
    string GetLibelleTotalLigne(int index);

    /// <summary> Retourne le libellé du total Colonne associé à l'index. </summary>
    /// <param name="index"> L'index du total Colonne. </param>
    /// <returns> Le libellé du total Colonne. </returns>
    string GetLibelleTotalColonne(int index);

    /// <summary> Retourne le Filtre Where. </summary>
    /// <returns> Le Filtre Where. </returns>
    IFiltreGroupeExecution GetFiltreWhere { get; }

    /// <summary> Retourne le Filtre Having. </summary>
    /// <returns> Le Filtre Having. </returns>
    IFiltreGroupeExecution GetFiltreHaving { get; }
}
