using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.MyEnum;

internal sealed partial class ListingFormatVM
{
    /// <summary>
    /// The undo step that writes the areas' formats into the listing format of this screen's owner.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourModification() => CreerUndoRedoPourModification(_FormatListing, _FormatListingOwner);

    /// <summary>
    /// The undo step that writes each area's format into the given listing format, then the format model, its
    /// assignment, the header layout and the striping into the owner.
    /// </summary>
    internal UndoRedoBase CreerUndoRedoPourModification(FormatListing formatListing, IFormatListingOwner owner)
    {
        var actions = Formats.DistinctBy(f => f.Disposition).Select(f => (vm: f, format: formatListing.GetFormat(f.Disposition)))
            .Where(f => f.format != null).Select(f => f.vm.CreateUndoRedoFor(f.format)).ToList();
        if (owner != null)
        {
            actions.Add(new FormatListingEditAction(this, owner, formatListing));
        }
        return new UndoRedoComposite(actions);
    }

    /// <summary>
    /// Vrai quand une zone ne montre plus le format du thème choisi.
    /// </summary>
    internal bool IsSurchargerFormatTU() => Formats.Any(f => f.IsModifie());

    /// <summary>
    /// The detail rows 7 and 9 show the odd-row format with striping and the even-row one without.
    /// </summary>
    private void MettreAJourLignesDetail(bool isZebrage)
    {
        foreach (var format in Formats.Where(f => f.Disposition is EnumDisposition.DetailPair or EnumDisposition.DetailImpair && f.Ligne is 7 or 9))
        {
            format.IsVisible = (format.Disposition == EnumDisposition.DetailImpair) == isZebrage;
        }
    }
}
