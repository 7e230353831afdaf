using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;

internal sealed partial class CrossTabFormatVM
{
    /// <summary>
    /// The undo step that writes the areas' formats into the cross table format of this screen's owner.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourModification() => CreerUndoRedoPourModification(_FormatTableauCroise, _IFormatTableauCroiseOwner);

    /// <summary>
    /// The undo step that writes each area's format into the given cross table format, then, with an owner, the
    /// format model, its assignment and the header layout into it.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourModification(FormatTableauCroise formatTableauCroise, IFormatTableauCroiseOwner owner)
    {
        var actions = Formats.DistinctBy(f => f.Disposition).Select(f => (vm: f, format: formatTableauCroise.GetFormat(f.Disposition)))
            .Where(f => f.format != null).Select(f => f.vm.CreateUndoRedoFor(f.format)).ToList();
        if (owner != null)
        {
            actions.Add(new FormatRestoreUndoAction(this, owner));
        }
        return new UndoRedoComposite(actions);
    }

    /// <summary>
    /// Vrai quand une zone ne montre plus le format du thème choisi.
    /// </summary>
    internal bool IsSurchargerFormatTU() => Formats.Any(f => f.IsModifie());
}
