using System;
using System.Collections.Generic;
using System.Linq;

using MyKernel.RUI.UndoRedo;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Container;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.Controle.UiTraduction;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele.MyContainers;

/// <summary>
/// Undo redo sur la modification des sous totaux d'un champ de report
/// </summary>
internal sealed class SousTotalChangeAction : UndoRedoBase
{
    /// <summary>
    /// Le champ dont on modifie les sous totaux
    /// </summary>
    private readonly ChampReportVM champReport;

    /// <summary>
    /// Le report contenant le champ
    /// </summary>
    private readonly ReportVM report;

    /// <summary>
    /// La position des totaux avant la modification
    /// </summary>
    private readonly EnumPositionElement positionAvant;

    /// <summary>
    /// La position des totaux après la modification
    /// </summary>
    private readonly EnumPositionElement positionApres;

    /// <summary>
    /// Copie des totaux avant la modification
    /// </summary>
    private readonly List<Total> totauxAvant;

    /// <summary>
    /// Les totaux après la modification
    /// </summary>
    private readonly List<Total> totauxApres;

    /// <summary>
    /// La liste des totaux du sous total du champ
    /// </summary>
    private readonly List<Total> totauxModele;

    /// <summary>
    /// Constructeur
    /// </summary>
    internal SousTotalChangeAction(ReportFieldSubTotalVM sousTotalVM, ChampReportVM champReport, ReportVM report)
    {
        this.champReport = champReport;
        this.report = report;
        this.positionAvant = champReport.ObjetBinded.SousTotal.PositionTotal;
        this.positionApres = sousTotalVM.ProprieteSousTotalVM.PositionTotal;
        // This keeps a reference to the model's live list, which Do and Undo refill in place; the
        // before and after lists are kept separately.
        this.totauxModele = champReport.ObjetBinded.SousTotal.Totaux;
        this.totauxAvant = new List<Total>();
        // The current totals are copied by value, because the after-state edits below write into
        // total objects that may be shared with this list.
        MyKernel.BI.BI.Helper.Cloneur.CopyList<Total>(this.totauxAvant, champReport.ObjetBinded.SousTotal.Totaux, MyKernel.BI.BI.Interface.CopyArgs.Defaut, null);
        // The view model values are pushed into the total objects now, so totauxApres holds the
        // final state before InternalIsUtile compares the lists.
        foreach (TotalVM totalVM in sousTotalVM.ProprieteSousTotalVM.Totaux)
        {
            totalVM.total.Libelle = totalVM.GetLibelleCalcule();
            totalVM.total.IsBaseSurSource = totalVM.BaseSurSource;
            totalVM.total.RegroupementSur = totalVM.RegroupementSur.Valeur;
            totalVM.total.AgregationGenerale = totalVM.AgregationGenerale.Valeur;
        }
        this.totauxApres = sousTotalVM.ProprieteSousTotalVM.Totaux.Select(totalVM => totalVM.total).ToList();
        // Removing every total from a field in outline mode also turns outline mode off, as a
        // sub-action that is undone with this one.
        if (this.totauxApres.Count == 0 && champReport.IsModePlan())
        {
            this.AddSousAction(new ChangerPropriete<ChampReportVM, bool>(champReport, (champ, valeur) => champ.SetModePlan(valeur), champReport.IsModePlan(), false, string.Empty, false));
        }
    }

    /// <summary>
    /// Applique les nouveaux sous totaux
    /// </summary>
    protected override void InternalDo()
    {
        this.champReport.ObjetBinded.SousTotal.PositionTotal = this.positionApres;
        this.totauxModele.Clear();
        this.totauxModele.AddRange(this.totauxApres);
        // The field is notified and the report refreshed after both position and totals are set,
        // so the display shows a consistent state.
        this.champReport.NotifierShowSousTotal();
        this.report.RafraichirReport();
    }

    /// <summary>
    /// Rétablit les sous totaux d'origine
    /// </summary>
    protected override void InternalUnDo()
    {
        this.champReport.ObjetBinded.SousTotal.PositionTotal = this.positionAvant;
        this.totauxModele.Clear();
        this.totauxModele.AddRange(this.totauxAvant);
        this.champReport.NotifierShowSousTotal();
        this.report.RafraichirReport();
    }

    /// <summary>
    /// Fonction permettant de dire si c'est utile de faire l'undredo ou pas
    /// </summary>
    /// <returns></returns>
    protected override Boolean InternalIsUtile()
    {
        if (this.positionAvant != this.positionApres)
        {
            return true;
        }
        // Totals are compared by count first, then pairwise in order, so reordering alone counts
        // as a change.
        if (this.totauxApres.Count != this.totauxAvant.Count)
        {
            return true;
        }
        for (int i = 0; i < this.totauxApres.Count; i++)
        {
            Total totalApres = this.totauxApres[i];
            Total totalAvant = this.totauxAvant[i];
            if (!totalApres.Libelle.Equals(totalAvant.Libelle, StringComparison.CurrentCulture))
            {
                return true;
            }
            if (totalApres.IsBaseSurSource != totalAvant.IsBaseSurSource)
            {
                return true;
            }
            // RegroupementSur is compared by reference, so two equal but distinct objects count as
            // a change.
            if ((object)totalApres.RegroupementSur != (object)totalAvant.RegroupementSur)
            {
                return true;
            }
            if (totalApres.AgregationGenerale != totalAvant.AgregationGenerale)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fonction qui retourne le libellé de l'undredo
    /// </summary>
    /// <returns></returns>
    public override String GetLibelle()
    {
        return String.Format(MyTranslation.FW.Traduction.rs_ModificationSousTotauxSurChampX, this.champReport.Nom);
    }
}
