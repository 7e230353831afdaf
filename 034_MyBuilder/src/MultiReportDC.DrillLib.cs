/*
 * Undoable edit of a link's name and of the field used by each of its details. The constructor
 * records both the state before and the state after: the link's current name and the field of
 * every detail, then the name typed in the dialog and the field picked in each dialog row. Do and
 * undo write one set or the other back onto the link's details. Each then reinitialises the bound
 * object's fields and re-runs the rename rule and the report rule. Two small command items close
 * the file: one wraps an event handler, the other only carries a label.
 */
#pragma warning disable IDE0044
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

#region ModifierLiaison

internal sealed class LiaisonEditAction : UndoRedoBase
{
    private readonly LiaisonVM _Liaison;

    private readonly MultiReportDC _MultiReportDC;

    private readonly string _NomLiaison;

    private readonly string _NomLiaisonAvant;

    private readonly Dictionary<LiaisonDetailVM, NommableChampVM> _ChampRecord;

    private readonly Dictionary<LiaisonDetailVM, NommableChampVM> _ChampDansLiaison;

    public LiaisonEditAction(FenetreLiaisonDC liaisonDC, MultiReportDC multiReportDC)
    {
        _MultiReportDC = multiReportDC;
        _Liaison = liaisonDC.GetLiaison();
        _NomLiaisonAvant = _Liaison.Nom;
        _NomLiaison = liaisonDC.NomLiaison;
        // Before-state: every current detail mapped to its field, which InternalUnDo writes back;
        // Add throws if the same detail appears twice.
        _ChampRecord = [];
        foreach (LiaisonDetailVM det in _Liaison.LiaisonDetails)
        {
            _ChampRecord.Add(det, det.Champ);
        }

        _ChampDansLiaison = [];

        foreach (LiaisonDetailDC ldetail in liaisonDC.LiaisonsDetails)
        {
            // Each dialog row is matched to the detail it edits; First throws if the link has no
            // such detail.
            LiaisonDetailVM detVM = _Liaison.LiaisonDetails.First(x => x.ObjetBinded == ldetail.GetLiaisonDetail());
            // No selected item, a selection whose Valeur is null, or an empty Nom all mean "no
            // field", stored as null so that InternalDo clears that detail's field.
            if (ldetail.GetSelecteur().SelectedItem?.Valeur == null ||
                string.IsNullOrEmpty(ldetail.GetSelecteur().SelectedItem.Nom))
            {
                _ChampDansLiaison.Add(detVM, null);
            }
            else
            {
                // The detail's own field list is searched by value, and First throws if none of
                // its fields has the selected value.
                _ChampDansLiaison.Add(detVM, detVM.Champs.First(x => x.Valeur == ldetail.GetSelecteur().SelectedItem.Valeur));
            }
        }
    }

    protected override void InternalDo()
    {
        _Liaison.Nom = _NomLiaison;

        foreach (KeyValuePair<LiaisonDetailVM, NommableChampVM> kvp in _ChampDansLiaison)
        {
            LiaisonDetailVM det = kvp.Key;
            NommableChampVM ch = kvp.Value;
            det.Champ = ch;
        }

        // Runs only after every detail has its field, so the reinitialised fields, the rename rule
        // and the report rule all see the new state; undo repeats the same three steps.
        _Liaison.ObjetBinded.InitChamp();
        _Liaison.renameRule.Verifier();
        _MultiReportDC.ReportFinalVM.RegleVM.Verifier();
    }

    protected override void InternalUnDo()
    {
        _Liaison.Nom = _NomLiaisonAvant;

        foreach (KeyValuePair<LiaisonDetailVM, NommableChampVM> kvp in _ChampRecord)
        {
            LiaisonDetailVM det = kvp.Key;
            NommableChampVM ch = kvp.Value;
            det.Champ = ch;
        }

        _Liaison.ObjetBinded.InitChamp();
        _Liaison.renameRule.Verifier();
        _MultiReportDC.ReportFinalVM.RegleVM.Verifier();
    }

    /// <summary>
    /// Always true, so the edit is recorded even when the name and fields are unchanged.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => MyTranslation.FW.Traduction.rs_ModifierLiaison;
}

#endregion

internal sealed class HandlerActionItem : FileOpenCommandBase
{
    internal HandlerActionItem(EventHandler handler)
        : base(ResourceStrings.diy(-1113803450), false, handler)
    {
    }
}

internal sealed class LabelActionItem : CommandBase
{
    internal LabelActionItem()
        : base(ResourceStrings.diy(-1113803148))
    {
    }

    /// <summary>
    /// The command only names itself: it runs nothing.
    /// </summary>
    protected override System.Threading.Tasks.Task Appliquer(System.CommandLine.Invocation.InvocationContext context) => System.Threading.Tasks.Task.CompletedTask;
}
#pragma warning restore IDE0044
