using System.Linq;
using MyKernel.BI.BI.Helper;
using MyData.RUI.VueModele;

/// <summary>
/// The translations window opened on one text of the project: the text is the key translated, shown in the given language.
/// </summary>
internal sealed partial class TraductionsEditorVM
{
    /// <summary>Selects the language of that identifier and the key's entry, which each language gets empty when it lacks it.</summary>
    internal void SetLangueParDefautPapa(string identifiantLangue, string cle)
    {
        foreach (TraductionLangueVM langue in TraductionLangues.Where(l => l.Traductions.GetByNomOrDefault(cle, t => t.Cle) is null))
        {
            langue.Traductions.Add(new TraductionItemVM(cle, string.Empty));
        }
        SelectedTraductionLangue = TraductionLangues.FirstOrDefault(l => l.Identifiant == identifiantLangue) ?? SelectedTraductionLangue;
        TexteRecherche = cle;
        if (SelectedTraductionLangue is not null)
        {
            SelectedTraductionLangue.SelectedTraduction = SelectedTraductionLangue.Traductions.GetByNomOrDefault(cle, t => t.Cle);
        }
    }
}
