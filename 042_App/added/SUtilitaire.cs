using MyTranslation.FW;

namespace MyData.RUI.Helper;

/// <summary>
/// Texts shared by the impacts' summary.
/// </summary>
internal static class SUtilitaire
{
    /// <summary>The size limit of a generated external file, as the label of its impact line tells it.</summary>
    internal static string STailleMaxFichier => Traduction.rs_fichierTailleMax;
}
