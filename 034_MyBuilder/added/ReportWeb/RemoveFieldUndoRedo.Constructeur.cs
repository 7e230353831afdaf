#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed partial class RemoveFieldUndoRedo
{
    /// <summary>
    /// Records the field's place in its list and, for a sub-report that is not a KPI sub-report,
    /// its complement in the final report's group of that sub-report. The filters of the given
    /// builders that stand on the field, and the indicator sorts that name it, are removed with it
    /// as sub-actions.
    /// </summary>
    internal RemoveFieldUndoRedo(ReportVM report, ObservableCollection<ChampReportVM> listeChampReport, ChampReportVM champ,
        FiltreGestionBuilderDC? filtreWhereBuilder, FiltreGestionBuilderDC? filtreHavingBuilder, bool isTrierChampGroupeComplement,
        Action? actionGraphiqueVMChampSupprimer, bool isSupprimerTriIndicateur)
    {
        this.report = report;
        this.listeChampReport = listeChampReport;
        this.champ = champ;
        this.isTrierChampGroupeComplement = isTrierChampGroupeComplement;
        this.actionGraphiqueVMChampSupprimer = actionGraphiqueVMChampSupprimer;
        indexChampDansReport = listeChampReport.IndexOf(champ);

        if (report.IsSousReport && !report.IsSousReportKPI)
        {
            var complementModele = report.GetReportFinalVM().SelectedComplementModeleVM;
            champGroupeComplementVM = IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), report.Identifiant);
            champComplementVM = champGroupeComplementVM.Liste.OfType<ChampComplementVM>().First(c => c.Identifiant == champ.Identifiant);
            indexChampComplementDansChampGroupeComplement = champGroupeComplementVM.Liste.IndexOf(champComplementVM);
        }
        else
        {
            champGroupeComplementVM = null!;
            champComplementVM = null!;
        }

        foreach (var builder in new[] { filtreWhereBuilder, filtreHavingBuilder })
        {
            if (builder is null)
                continue;
            var filtres = builder.FiltreGroupe.Enumerer().OfType<FiltreVM>()
                .Where(f => f.ObjetBinded.Champ?.Identifiant == champ.Identifiant).OfType<IFiltreBaseVM<FiltreBase>>().ToList();
            foreach (var filtre in filtres)
                AddSousAction(new SupprimerFiltre(filtre, [builder], true, report.Regles));
        }

        if (isSupprimerTriIndicateur)
            report.RemoveIndicateurSorts(this, champ);
    }

    /// <summary>
    /// Puts the complements of the sub-report's group back in the order of the report's fields.
    /// </summary>
    private void TrierChampGroupeComplement()
    {
        if (!isTrierChampGroupeComplement || champGroupeComplementVM is null)
            return;

        var ordre = report.GetChampsReport(true, false, true).Select(c => c.Identifiant).ToList();
        var liste = (Collection<ChampBaseComplementBaseVM>)champGroupeComplementVM.Liste;
        var tries = liste.OrderBy(c => ordre.IndexOf(c.Identifiant) is var i && i >= 0 ? i : int.MaxValue).ToList();
        for (int i = 0; i < tries.Count; i++)
        {
            if (!ReferenceEquals(liste[i], tries[i]))
            {
                liste.Remove(tries[i]);
                liste.Insert(i, tries[i]);
            }
        }
    }
}
