using System.Linq;
using App.Views;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>After the edit and its undo: the connection's item and the models read through it show the connection again, and its databases keep one set of variables.</summary>
internal sealed partial class ConnexionEditUndoRedo
{
    /// <summary>The connection's item, changed by the edit (isDo) or by its undo alike, is marked modified and reads the connection again (kind, databases, rules).</summary>
    private void MettreAJourLaConnexion(bool isDo)
    {
        this.moConnexionItemVM.IsModified = true;
        this.moConnexionItemVM.RefreshState();
    }

    /// <summary>The models under the connection show their state and their tables again.</summary>
    private void MettreAJourLesConnexionSurLesRequêtesEPURE()
    {
        foreach (ItemModeleDataVM modele in ItemProjetHelper2.Aplatir(this.moConnexionItemVM.Liste).OfType<ItemModeleDataVM>())
        {
            modele.MettreAJourIconeModele();
            modele.MettreAJourIconesTables(true);
        }
    }

    /// <summary>Each database of the connection holds every variable that another one holds, empty where it had none, as the editor keeps them.</summary>
    private void SynchroniserLesVariablesDeConnexion()
    {
        if (this.moConnexionItemVM.ObjetBinded is not ConnexionBaseDeDonnee connexion)
        {
            return;
        }
        foreach (string cle in connexion.BaseDeDonnees.SelectMany(b => b.Variables.Keys).Distinct().ToList())
        {
            foreach (BaseDeDonnee baseDeDonnee in connexion.BaseDeDonnees)
            {
                baseDeDonnee.Variables.TryAdd(cle, string.Empty);
            }
        }
    }
}
