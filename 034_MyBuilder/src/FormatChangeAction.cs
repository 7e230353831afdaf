/*
 * Undoable change of six style properties of a Format, built from a format view model. The
 * constructor snapshots the format's current values as the undo state. It derives the redo state
 * from the view model, storing null wherever a value equals the parent format's, so that property
 * is left unset on this format. Do and undo then copy one snapshot or the other onto the same
 * Format instance.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.Interface;

internal sealed class FormatChangeAction : UndoRedoBase
{
    private readonly string libelle;
    private readonly Format format;
    private readonly System.Drawing.Color? ancienBackColor;
    private readonly System.Drawing.Color? ancienForeColor;
    private readonly bool? ancienIsItalic;
    private readonly bool? ancienIsSouligne;
    private readonly bool? ancienIsGras;
    private readonly int? ancienSize;
    private readonly System.Drawing.Color? nouveauBackColor;
    private readonly System.Drawing.Color? nouveauForeColor;
    private readonly bool? nouveauIsItalic;
    private readonly bool? nouveauIsSouligne;
    private readonly bool? nouveauIsGras;
    private readonly int? nouveauSize;

    public FormatChangeAction(PodiumFormatViewModel formatVM, string libelle)
    {
        this.libelle = libelle;
        // The format is read once here; Do and undo both write to this same instance.
        this.format = formatVM.GetFormat();
        IReadOnlyFormat formatParent = formatVM.GetFormatParent();
        this.ancienBackColor = this.format.BackColor;
        this.ancienForeColor = this.format.ForeColor;
        this.ancienIsItalic = this.format.IsItalic;
        this.ancienIsSouligne = this.format.IsSouligne;
        this.ancienIsGras = this.format.IsGras;
        this.ancienSize = this.format.Size;

        // Rebuilds the view model's colour channel by channel as a System.Drawing.Color so it can
        // be compared with the parent's value and stored.
        System.Drawing.Color backColor = System.Drawing.Color.FromArgb(formatVM.BackColor.A, formatVM.BackColor.R, formatVM.BackColor.G, formatVM.BackColor.B);
        // A value equal to the parent's becomes null; with no parent, or a parent lacking that
        // value, the explicit value is kept. The same test repeats for each property below.
        this.nouveauBackColor = formatParent != null && formatParent.BackColor.HasValue && backColor == formatParent.BackColor.Value
            ? (System.Drawing.Color?)null
            : backColor;

        System.Drawing.Color foreColor = System.Drawing.Color.FromArgb(formatVM.ForeColor.A, formatVM.ForeColor.R, formatVM.ForeColor.G, formatVM.ForeColor.B);
        this.nouveauForeColor = formatParent != null && formatParent.ForeColor.HasValue && foreColor == formatParent.ForeColor.Value
            ? (System.Drawing.Color?)null
            : foreColor;

        this.nouveauIsItalic = formatParent != null && formatParent.IsItalic.HasValue && formatVM.IsItalic == formatParent.IsItalic.Value
            ? (bool?)null
            : formatVM.IsItalic;

        this.nouveauIsSouligne = formatParent != null && formatParent.IsSouligne.HasValue && formatVM.IsSouligne == formatParent.IsSouligne.Value
            ? (bool?)null
            : formatVM.IsSouligne;

        this.nouveauIsGras = formatParent != null && formatParent.IsGras.HasValue && formatVM.IsGras == formatParent.IsGras.Value
            ? (bool?)null
            : formatVM.IsGras;

        // Example: parent size 10 and view model 10 give null, view model 12 gives 12, and a
        // parent whose size is null keeps 10.
        this.nouveauSize = formatParent != null && formatParent.Size.HasValue && formatVM.Size == formatParent.Size.Value
            ? (int?)null
            : formatVM.Size;
    }

    protected override void InternalDo()
    {
        this.format.BackColor = this.nouveauBackColor;
        this.format.ForeColor = this.nouveauForeColor;
        this.format.IsItalic = this.nouveauIsItalic;
        this.format.IsSouligne = this.nouveauIsSouligne;
        this.format.IsGras = this.nouveauIsGras;
        this.format.Size = this.nouveauSize;
    }

    /// <summary>
    /// Restores the snapshot taken in the constructor, not whatever the format held right before
    /// Do.
    /// </summary>
    protected override void InternalUnDo()
    {
        this.format.BackColor = this.ancienBackColor;
        this.format.ForeColor = this.ancienForeColor;
        this.format.IsItalic = this.ancienIsItalic;
        this.format.IsSouligne = this.ancienIsSouligne;
        this.format.IsGras = this.ancienIsGras;
        this.format.Size = this.ancienSize;
    }

    /// <summary>
    /// False only when all six pairs match, with two nulls counting as equal; a format already
    /// holding exactly the derived values yields false.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return this.ancienBackColor != this.nouveauBackColor
            || this.ancienForeColor != this.nouveauForeColor
            || this.ancienIsItalic != this.nouveauIsItalic
            || this.ancienIsSouligne != this.nouveauIsSouligne
            || this.ancienIsGras != this.nouveauIsGras
            || this.ancienSize != this.nouveauSize;
    }

    /// <summary>
    /// Returns the caption passed to the constructor unchanged.
    /// </summary>
    public override string GetLibelle()
    {
        return this.libelle;
    }
}
