using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Requeteur;

namespace MyData.RUI.VueModele;

/// <summary>
/// The selected models' field descriptions read again from their database, and a model's published folder.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>The models selected in the tree, else the model of the selected published hierarchy.</summary>
    private List<ItemModeleDataVM> GetEtlModeleSelectionnesHierarchie()
    {
        var modeles = GetSelectedItemsProjet().OfType<ItemModeleDataVM>().ToList();
        if (modeles.Count == 0 && hierarchieSelector.SelectedItem is HierarchieVM hierarchie)
            modeles.Add(hierarchie.Modele);
        return modeles;
    }

    /// <summary>The selected models' descriptions, each read from its database and applied on the UI thread.</summary>
    private Task MettreAJourDescriptionPlageFiltreAsync()
    {
        foreach (ItemModeleDataVM modele in GetEtlModeleSelectionnesHierarchie())
            MyAppDispatcherHelper.Invoquer(modele.MajDescriptionDepuisBase);
        return Task.CompletedTask;
    }

    /// <summary>An execution runs on the selection when the ETL may run in order on it.</summary>
    private bool PeutExecuter() => CanEtlSurOrdre(false);

    /// <summary>The published folder that holds the model; none when the model is not published.</summary>
    private DossierPublied GetDossierPubliedFromModele(string identifiantModele) =>
        ObjetBinded.DossierPublies.FirstOrDefault(d => d.Modeles.Any(m => m.Identifiant == identifiantModele));
}

/// <summary>
/// What a published folder exposes to other models, and a model's descriptions read from its database.
/// </summary>
internal static class DescriptionsEtPublications
{
    extension(DossierPublied dossier)
    {
        /// <summary>The models that the folder's models read.</summary>
        public IEnumerable<Modele> ModelesUtilised() => dossier.Modeles.SelectMany(m => m.ModelesUtilised).Distinct();

        /// <summary>The fields of the folder's models that come from other models.</summary>
        public IEnumerable<Champ> MetadonneesUtilised() =>
            dossier.Modeles.SelectMany(m => ChampHelper.EnumererArbreChamp(m.ChampDestinations).OfType<Champ>().Where(c => c.ChampSource?.Owner is Modele source && source != m));
    }

    extension(ItemModeleDataVM item)
    {
        /// <summary>The descriptions of the model's tables' fields are read from its connection's database, through one undo step.</summary>
        public void MajDescriptionDepuisBase()
        {
            Modele modele = item.ObjetBinded;
            ConnexionBaseDeDonnee connexion = modele.GetConnexionBaseDeDonneeParent();
            BaseDeDonnee baseDeDonnee = connexion?.BaseDeDonnees.FirstOrDefault();
            if (baseDeDonnee == null)
                return;
            using var requeteur = new RequeteurClientSQL(item.ProjetDataDC.GetSourceProjetClient().Configuration);
            var retour = requeteur.GetDescriptions(modele.Tables.Select(t => t.Nom).ToList(), connexion, baseDeDonnee);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return;
            }
            item.ProjetDataDC.GetUndoRedoManager().AjouterEtDo(new DescriptionsUpdateUndo([item], retour.Retour, () => item.ProjetDataDC.SelectedItemProjet));
        }
    }
}

public sealed partial class ProjetDataDC
{
    /// <summary>Where the model's fields go in the project's other models.</summary>
    internal FieldReferenceIndex GetFieldReferenceIndex(Modele modele) => FieldReferenceIndex.Calculer(modele, ObjetBinded.GetModeles());
}
