/*
 * Undoable removal of a field from a report view model. Do deselects the field, removes it from
 * the report's field list and runs the optional graphic action. For a sub-report that is not a KPI
 * sub-report, it also removes the matching complement from its complement group. Undo reinserts
 * both at the indexes stored in fields, and both directions then sort the complement group.
 */
#nullable enable
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Enum;
using MyBuilder.BI.BI.Enum.RenderTextbox;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.Engine;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Enum;
using MyBuilder.RUI.InterfaceGraphique;
using MyBuilder.RUI.View.Onglets;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.Helper.SmartTags.Cellule.Encadrement;
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.Engine.Evenement;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.GestionFeuille;
using MyKernel.RUI.VueModele.Helper.SmartTags;
using MyKernel.RUI.VueModele.SmartTag;
using MyOffice.FW.Win.Helper.GestionStyle;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Classe.Enum;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

internal sealed partial class RemoveFieldUndoRedo : UndoRedoBase
{
    private readonly ChampReportVM champ;
    private readonly Action? actionGraphiqueVMChampSupprimer;
    private readonly ReportVM report;
    private readonly ObservableCollection<ChampReportVM> listeChampReport;
    /// <summary>
    /// Position before removal; undo inserts back here, so the list must hold the same items as
    /// right after the removal.
    /// </summary>
    private readonly int indexChampDansReport;
    private readonly ChampGroupeComplementVM champGroupeComplementVM;
    private readonly ChampComplementVM champComplementVM;
    /// <summary>
    /// Stored position of the complement inside its group, used only on the sub-report path.
    /// </summary>
    private readonly int indexChampComplementDansChampGroupeComplement;
    private readonly bool isTrierChampGroupeComplement;

    protected override void InternalDo()
    {
        // The field is deselected before it leaves the list.
        champ.IsSelected = false;
        listeChampReport.Remove(champ);
        // The same optional action runs after both removal and reinsertion.
        actionGraphiqueVMChampSupprimer?.Invoke();
        // The same test guards undo, so the complement list is changed in both directions or in
        // neither.
        if (report.IsSousReport && !report.IsSousReportKPI)
        {
            champGroupeComplementVM.Liste.Remove(champComplementVM);
        }
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Sorting happens after base post-processing, once the removal is complete.
        TrierChampGroupeComplement();
    }
    protected override void InternalUnDo()
    {
        // List.Insert throws ArgumentOutOfRangeException if the list has become shorter than the
        // stored index.
        listeChampReport.Insert(indexChampDansReport, champ);
        actionGraphiqueVMChampSupprimer?.Invoke();
        if (report.IsSousReport && !report.IsSousReportKPI)
        {
            champGroupeComplementVM.Liste.Insert(indexChampComplementDansChampGroupeComplement, champComplementVM);
        }
    }
    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        TrierChampGroupeComplement();
    }
    /// <summary>
    /// Always true, so the removal is always kept as an undo entry.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    public override string GetLibelle()
    {
        // The label inserts the field's name into the translated text.
        return string.Format(Traduction.rs_SupprimerChamp, champ.Nom);
    }
}
