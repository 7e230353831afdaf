/*
 * Undoable command that replaces the bound filter's Attribut1 list and Attribut2 with the current
 * selections of an attribute view model. The constructor captures both the old and new values, so
 * later changes to the selectors do not affect Do, Undo or usefulness.
 */
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

internal sealed class SetAttributeValueCommand : UndoRedoBase
{
    private readonly FiltreVM _objetBinding;
    private readonly List<string> _ancienAttribut1;
    private readonly string? _ancienAttribut2;
    private readonly string? _nouveauAttribut1;
    private readonly string _nouveauAttribut2;

    public SetAttributeValueCommand(FiltreVM pObject, FiltreAttributVM pTo)
    {
        _objetBinding = pObject;
        _ancienAttribut1 = _objetBinding.ObjetBinded.Attribut1.ToList();
        _ancienAttribut2 = _objetBinding.ObjetBinded.Attribut2;
        _nouveauAttribut1 = pTo.GetSelecteurAttribut1().SelectedItem?.Nom;
        // With nothing selected, Attribut2 becomes an empty string, while Attribut1 stays null.
        _nouveauAttribut2 = pTo.GetSelecteurAttribut2().SelectedItem is null ? string.Empty : pTo.GetSelecteurAttribut2().SelectedItem.Nom;
    }

    protected override void InternalDo()
    {
        _objetBinding.ObjetBinded.Attribut1.Clear();
        // A null or empty selection leaves Attribut1 empty, so after Do the list holds at most one
        // entry.
        if (!string.IsNullOrEmpty(_nouveauAttribut1))
        {
            _objetBinding.ObjetBinded.Attribut1.Add(_nouveauAttribut1);
        }

        _objetBinding.ObjetBinded.Attribut2 = _nouveauAttribut2;
    }

    protected override void InternalUnDo()
    {
        _objetBinding.ObjetBinded.Attribut1.Clear();
        _objetBinding.ObjetBinded.Attribut1.AddRange(_ancienAttribut1);
        _objetBinding.ObjetBinded.Attribut2 = _ancienAttribut2!;
    }

    protected override bool InternalIsUtile()
    {
        // An old null Attribut2 and a new empty string count as different here, so the command is
        // reported as useful.
        if (_ancienAttribut2 != _nouveauAttribut2)
        {
            return true;
        }

        // Any old list with two or more entries differs from what Do produces.
        if (_ancienAttribut1.Count > 1)
        {
            return true;
        }

        // Example: old ["A"] with new "A" and the same Attribut2 returns false; old ["A"] with new
        // "B", or new empty, returns true.
        if (string.IsNullOrEmpty(_nouveauAttribut1) ? _ancienAttribut1.Count > 0 : !_ancienAttribut1.Contains(_nouveauAttribut1, StringComparer.Ordinal))
        {
            return true;
        }

        return false;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
