/*
 * Undoable report edits built on UndoRedoBase: swapping the dimensions of a cross table, adding a
 * calculated field with the fields its formula uses, and showing or hiding a field, plus a command
 * that does nothing. Several actions register sub-actions through AddSousAction in their
 * constructor, so part or all of their effect lives there rather than in InternalDo.
 * AddCalculatedChampAction calls itself for each field its formula uses.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Service;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.MyType;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.ImportDetail;
using MyBuilder.RUI.Vue.ReportInterface;
using MyCore.FW.Helper;
using GalroVik.RUI.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Helper.WPF;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Collection;
using MyKernel.RUI.VueModele.Delegation;
using MyTableur.FW;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Switch de champ dans les ChampLigne/ChampColonne/Indicateur
/// </summary>
internal sealed partial class SwapDimensionsUndoAction : UndoRedoBase
{
    /// <summary>
    /// The field collections and cross-table properties are captured once at construction, so Do
    /// and Undo act on these instances.
    /// </summary>
    private readonly ReportVM reportVM;
    private readonly MyObservableChampReportCollection listeChampsColonnes;
    private readonly MyObservableChampReportCollection listeChampsLignes;
    private readonly MyObservableChampReportCollection listeChampsIndicateurs;
    private readonly ProprieteTableauCroise proprieteTableauCroise;

    /// <summary>
    /// One AlerteAppliqueAAction sub-action is registered per column field (flag true) and per row
    /// field (flag false); indicator fields get none.
    /// </summary>
    internal SwapDimensionsUndoAction(ReportVM reportVM)
    {
        this.reportVM = reportVM;
        this.listeChampsColonnes = this.reportVM.ListeChampsColonnes;
        this.listeChampsLignes = this.reportVM.ListeChampsLignes;
        this.listeChampsIndicateurs = this.reportVM.ListeChampsIndicateurs;
        this.proprieteTableauCroise = this.reportVM.ObjetBinded.ProprieteTableauCroise;
        foreach (var ccVM in this.listeChampsColonnes)
        {
            AddSousAction(new AlerteAppliqueAAction(ccVM, true));
        }

        foreach (var ccVM in this.listeChampsLignes)
        {
            AddSousAction(new AlerteAppliqueAAction(ccVM, false));
        }
    }

    protected override void InternalDo()
    {
        GestionPosition(true);
        RechercheProprieteCroisee();
    }

    protected override void InternalUnDo()
    {
        GestionPosition(false);
        RechercheProprieteCroisee();
    }

    protected override bool InternalIsUtile()
    {
        // Indicators alone do not make the swap useful; at least one row or column field is
        // needed.
        return this.listeChampsColonnes.Any() || this.listeChampsLignes.Any();
    }

    public override string GetLibelle()
    {
        return Traduction.rs_InversionDimensionsTableau;
    }
}

/// <summary>
/// Ajout d'un champ ChampReport
/// </summary>
internal sealed class AddCalculatedChampAction : UndoRedoBase
{
    private readonly string identifiantOld;
    private readonly string identifiantNew;

    /// <summary>
    /// All the work happens here: the field is cloned and given a new identifier, its dependencies
    /// are added recursively, and the additions are registered as sub-actions, which is why
    /// InternalDo and InternalUnDo are empty.
    /// </summary>
    internal AddCalculatedChampAction(ReportVM reportVM, ChampCalculedReport projectionChampReport,
        ReportExecutableBase report, int newIndex, EnumFonction enumFonction,
        MyObservableChampReportCollection collectionChampsReport)
    {
        // -1 means append: with 5 fields in the collection the field goes to index 5. Children
        // receive the index after this substitution.
        if (newIndex == -1)
        {
            newIndex = collectionChampsReport.Count;
        }

        var clone = Cloneur.Cloner(projectionChampReport.ChampReport);
        clone.ChangeOwner(report, false);
        // The identifier is recorded before and after regeneration so the parent action can swap
        // the old reference for the new one in its formula.
        this.identifiantOld = clone.Identifiant;
        GenerateurIdentifiant.GenererEtModifierId<IChampBase>(report, clone, true, clone.Nom, true,
            report.GetListeChamps(enumFonction).OfType<IChampBase>());
        this.identifiantNew = clone.Identifiant;

        // Each used field is added first as its own nested action; then every occurrence of its
        // old identifier, wrapped in the same resource-string delimiters, is replaced
        // case-insensitively by its new identifier in this clone's formula.
        foreach (var child in projectionChampReport.ChampsReportUtilised)
        {
            var action = new AddCalculatedChampAction(reportVM, child, report, newIndex, enumFonction, collectionChampsReport);
            AddSousAction(action);
            var text = clone.TexteFormule.TexteOrigine;
            text = text.Remplacer(ResourceStrings.GetString(-1113804386) + action.identifiantOld + ResourceStrings.GetString(-1113804378),
                    ResourceStrings.GetString(-1113804386) + action.identifiantNew + ResourceStrings.GetString(-1113804378), //idOld remplacer par idNew
                    StringComparison.OrdinalIgnoreCase);
            clone.TexteFormule.SetTexte(text, clone.TexteFormule.Langue, clone.Owner);
        }

        // A field that uses no other report field is treated as a leaf: its formula text, passed
        // through EnleverCrochet, is looked up as a source field identifier, and when found the
        // clone takes that field's type.
        if (!projectionChampReport.ChampsReportUtilised.Any())
        {
            var idOutil = clone.TexteFormule.TexteOrigine.EnleverCrochet();
            clone.ChampSource = (Champ)GestionnaireChampHelper.GetChampSourceByIdentifiant<ChampReport>(report, idOutil);
            if (clone.ChampSource != null)
            {
                clone.Type = clone.ChampSource.Type;
            }
        }

        // The clone is registered after the sub-actions of its dependencies, and its formula is
        // generated only after that registration.
        AddSousAction(reportVM.AjouterChamp(clone, enumFonction, collectionChampsReport, true, newIndex));
        clone.GenererFormule(false);
    }

    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_AjouterChampsReport;
    }
}

/// <summary>
/// L'action de visibilité du champ
/// </summary>
internal sealed class ChampVisibilityUndoAction : UndoRedoBase
{
    private readonly ReportVM reportVM;
    private readonly ChampReportVM cpsVM;
    private readonly bool isChecked;
    /// <summary>
    /// Set only for a sub-report that is not a KPI sub-report; otherwise both stay null, which is
    /// why Do and Undo repeat that test.
    /// </summary>
    private readonly ChampGroupeComplementVM parent;
    private readonly ChampComplementVM childDetail;

    /// <summary>
    /// Shows or hides the field; in a sub-report its complement in the final report's group of
    /// that sub-report follows.
    /// </summary>
    internal ChampVisibilityUndoAction(ReportVM reportVM, ChampReportVM cpsVM, bool isChecked)
    {
        this.reportVM = reportVM;
        this.cpsVM = cpsVM;
        this.isChecked = isChecked;
        if (reportVM.IsSousReport && !reportVM.IsSousReportKPI)
        {
            var complementModele = reportVM.GetReportFinalVM().SelectedComplementModeleVM;
            this.parent = MyKernel.BI.BI.Helper.IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), reportVM.Identifiant);
            // An existing complement with the field's identifier is reused; otherwise a new one is
            // built with its Parent set to the group.
            this.childDetail = this.parent.Liste.OfType<ChampComplementVM>().FirstOrDefault(c => c.Identifiant == cpsVM.Identifiant)
                ?? new ChampComplementVM(cpsVM.ObjetBinded, complementModele, null) { Parent = this.parent };
        }
    }

    protected override void InternalDo()
    {
        this.cpsVM.IsChampVisible = this.isChecked;
        if (this.reportVM.IsSousReport && !this.reportVM.IsSousReportKPI)
        {
            if (this.isChecked)
            {
                // The complement goes at the field's position among non-conditional fields: with
                // fields A, B (conditional) and C, showing C inserts at index 1.
                var indexInsertion = this.reportVM.GetChampsReport(true, false, true).Where(c => !c.IsConditionnel).MyIndexOf(this.cpsVM);
                this.parent.Liste.Insert(indexInsertion, this.childDetail);
            }
            else
            {
                this.parent.Liste.Remove(this.childDetail);
            }
        }

        // The rules are re-checked after every visibility change, in Do and Undo alike.
        RegleHelper.Verifier(this.cpsVM.Regles);
        this.reportVM.GetReportKwRules().Verifier();
        this.reportVM.GetReportKiRules().Verifier();
        this.reportVM.RegleChampsNecessaires.Verifier();
        this.reportVM.RegleVM.Verifier();
    }

    protected override void InternalUnDo()
    {
        this.cpsVM.IsChampVisible = !this.isChecked;
        if (this.reportVM.IsSousReport && !this.reportVM.IsSousReportKPI)
        {
            if (this.isChecked)
            {
                this.parent.Liste.Remove(this.childDetail);
            }
            else
            {
                var indexInsertion = this.reportVM.GetChampsReport(true, false, true).Where(c => !c.IsConditionnel).MyIndexOf(this.cpsVM);
                this.parent.Liste.Insert(indexInsertion, this.childDetail);

            }
        }

        RegleHelper.Verifier(this.cpsVM.Regles);
        this.reportVM.GetReportKwRules().Verifier();
        this.reportVM.GetReportKiRules().Verifier();
        this.reportVM.RegleChampsNecessaires.Verifier();
        this.reportVM.RegleVM.Verifier();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ModificationVisibiliteChamp, this.cpsVM.Nom);
    }
}

/// <summary>
/// A command whose Appliquer returns a completed task without doing anything.
/// </summary>
internal sealed class EmptyUndoAction : CommandBase
{
    internal EmptyUndoAction()
        : base(ResourceStrings.GetString(-1113803800))
    {
    }

    protected override System.Threading.Tasks.Task Appliquer(System.CommandLine.Invocation.InvocationContext context) => System.Threading.Tasks.Task.CompletedTask;
}
