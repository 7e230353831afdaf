using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.Generateur;

/// <summary>
/// The search that a dashboard user types in a condition's value list.
/// </summary>
internal sealed partial class CenterTableProcess
{
    /// <summary>
    /// Keeps only the condition's values that contain the searched text: a filter on the condition's field is added
    /// to the WHERE that this run executes. An empty search, or a report with no condition field, lists every value.
    /// </summary>
    internal void AppliquerRecherche(string recherche)
    {
        var champSource = _reportCenter.GetChampCondition()?.ChampSource;
        if (string.IsNullOrEmpty(recherche) || champSource == null)
        {
            return;
        }
        var filtre = new FiltreReport(_reportCenter, _reportCenter.Identifiant, _FiltreWherePourExecution)
        {
            Champ = champSource,
            Operateur = EnumOperateur.Contient,
            FiltreType = EnumFiltre.Valeur,
        };
        filtre.Valeur1.Add(recherche);
        GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtre, false);
        _FiltreWherePourExecution.Liste.Add(filtre);
    }
}
