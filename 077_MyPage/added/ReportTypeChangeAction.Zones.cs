using System.Collections.Generic;
using System.Linq;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// The moves of a dashboard report's fields into the zones of its new chart or map kind: lines stay lines,
/// columns stay columns where the new kind has them, every indicator (cells and aggregated listing fields
/// included) goes to the new kind's indicators. A field whose zone both kinds keep stays where it is.
/// </summary>
internal sealed partial class ReportTypeChangeAction
{
    /// <summary>
    /// Fields move between zones unless the KPI is entered or left or the report is a KPI's (those replace the whole
    /// report), or a condition changes kind (its kinds share one list).
    /// </summary>
    private static bool isReportKPI(EnumTypeReportVM oldReportType, EnumTypeReportVM newReportType, bool isSousReportKPI)
        => !isSousReportKPI && oldReportType != EnumTypeReportVM.KPI && newReportType != EnumTypeReportVM.KPI && !SuperTypeReportValues.IsCondition(newReportType);

    private void ChangerEnGraphe(bool isRemplacerChamp)
        => DeplacerChamps(isRemplacerChamp, _Report.ListeChampsLignes, _Report.ListeChampsColonnes, _Report.ListeChampsIndicateursGraphiques);

    private void ChangerEnGrapheMultiAxes(bool isRemplacerChamp)
        => DeplacerChamps(isRemplacerChamp, _Report.ListeChampsLignes, _Report.ListeChampsColonnes, _Report.ListeChampsIndicateursGraphiques);

    private void ChangerEnCarte(bool isRemplacerChamp)
        => DeplacerChamps(isRemplacerChamp, _Report.ListeChampsLignes, null, _Report.ListeChampsIndicateursChoroplethe);

    private void ChangerEnScatter(bool isRemplacerChamp)
        => DeplacerChamps(isRemplacerChamp, _Report.ListeChampsLignes, null, _Report.ListeChampsIndicateurs);

    private void ChangerEnCarteInteractive(bool isRemplacerChamp)
        => DeplacerChamps(isRemplacerChamp, null, null, _Report.ListeChampsIndicateurs);

    /// <summary>Whether both kinds keep the zone, as InitialiserSousActions leaves it unemptied.</summary>
    private bool IsConservee(MyObservableChampReportCollection liste)
    {
        bool Both(System.Func<EnumTypeReportVM, bool> famille) => famille(_OldReportType) && famille(_NewReportType);
        if (liste == _Report.ListeChampsLignes) return Both(SuperTypeReportValues.IsTableau);
        if (liste == _Report.ListeChampsColonnes) return Both(SuperTypeReportValues.IsWaterfall);
        if (liste == _Report.ListeChampsIndicateurs) return Both(SuperTypeReportValues.IsScatter);
        if (liste == _Report.ListeChampsIndicateursGraphiques) return Both(SuperTypeReportValues.IsPie);
        if (liste == _Report.ListeChampsIndicateursGraphiquesSecondaires) return Both(SuperTypeReportValues.IsSecondaryAxisGraph);
        if (liste == _Report.ListeChampsIndicateursGraphiquesTertiaires) return Both(SuperTypeReportValues.IsTertiaryAxisGraph);
        if (liste == _Report.ListeChampsIndicateursChoroplethe || liste == _Report.ListeChampsIndicateursMarqueur) return Both(SuperTypeReportValues.IsGeo);
        return false;
    }

    private void DeplacerChamps(bool isRemplacerChamp, MyObservableChampReportCollection? lignes, MyObservableChampReportCollection? colonnes, MyObservableChampReportCollection indicateurs)
    {
        if (!isRemplacerChamp)
        {
            return;
        }
        IEnumerable<ChampReportVM> listing = _Report.ListeChampsListing;
        Deplacer(_Report.ListeChampsLignes.Concat(listing.Where(c => !c.ObjetBinded.Agregation.IsAgreged())), lignes, EnumFonction.Ligne);
        Deplacer(_Report.ListeChampsColonnes, colonnes, EnumFonction.Colonne);
        // A chart's indicators are listed by their axis and a map's by their representation: a moved indicator takes
        // the main axis, or the choropleth.
        Deplacer(_Report.ListeChampsIndicateurs.Concat(_Report.ListeChampsIndicateursGraphiques).Concat(_Report.ListeChampsIndicateursGraphiquesSecondaires)
            .Concat(_Report.ListeChampsIndicateursGraphiquesTertiaires).Concat(_Report.ListeChampsIndicateursChoroplethe).Concat(_Report.ListeChampsIndicateursMarqueur)
            .Concat(_Report.ListeChampsIndicateursInfobulle).Concat(_Report.ListeChampsCellules)
            .Concat(listing.Where(c => c.ObjetBinded.Agregation.IsAgreged())), indicateurs, EnumFonction.Indicateur, champ =>
        {
            if (indicateurs == _Report.ListeChampsIndicateursGraphiques) AjouterSousActionModifierEnPrincipale(champ);
            if (indicateurs == _Report.ListeChampsIndicateursChoroplethe) AjouterSousActionModifierEnChoropletes(champ);
        });
    }

    private void Deplacer(IEnumerable<ChampReportVM> champs, MyObservableChampReportCollection? cible, EnumFonction fonction, System.Action<ChampReportVM>? avantAjout = null)
    {
        if (cible == null)
        {
            return;
        }
        foreach (ChampReportVM champ in champs.Distinct().ToList())
        {
            if (cible.Contains(champ) && IsConservee(cible))
            {
                continue;
            }
            avantAjout?.Invoke(champ);
            AddSousAction(new AjouterChampDansListe(_Report, cible, champ, fonction, -1));
        }
    }
}
