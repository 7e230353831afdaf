using GalroVik.RUI.VueModele;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// The format editor window's view model: the font and colours of a field's or an alert's format, edited
/// on a copy; the caller takes the step that writes them back once the window is confirmed.
/// </summary>
internal sealed class FormatEditorVM : VueModeleBaseDC
{
    private readonly PodiumFormatViewModel _format;
    private readonly bool _isAgrege;
    private readonly ChampReportVM _champ;

    internal FormatEditorVM(PodiumFormatViewModel format, bool isAgrege, ChampReportVM champ)
    {
        _format = format;
        _isAgrege = isAgrege;
        _champ = champ;
    }

    public PodiumFormatViewModel Format => _format;

    /// <summary>
    /// The edited field is aggregated.
    /// </summary>
    public bool IsAgrege => _isAgrege;

    /// <summary>
    /// The edited field, or null for an alert's format.
    /// </summary>
    public ChampReportVM Champ => _champ;

    /// <summary>
    /// The undoable step that applies the edited format.
    /// </summary>
    internal UndoRedoBase GetUdo() => _format.CreerUndoRedoPourModification();
}
