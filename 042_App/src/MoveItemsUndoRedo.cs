/*
 * Undoable move of one or more project items into another folder, keeping the view-model tree and
 * the persisted items in step. Do and UnDo follow the same sequence: delete each item from
 * storage, relink it under the target folder (the new one or the original) in both view model and
 * bound object, save it again, then decide whether model management must be saved. Both end by
 * updating the item registry and refreshing dependencies and favorites. The original-folder map
 * must hold every moved item, since both directions index it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

internal sealed partial class MoveItemsUndoRedo : UndoRedoBase
{
    private readonly ProjetDataDC _Projet;

    /// <summary>
    /// Items moved together; a null or empty list makes the step not useful, and GetLibelle picks
    /// its label from the count.
    /// </summary>
    private readonly IList<IItemProjetVM<ItemProjetBase>> _ItemProjets;

    /// <summary>
    /// Original folder of each moved item, read by Do to detach the item and by UnDo to put it
    /// back.
    /// </summary>
    private readonly Dictionary<IItemProjetVM<ItemProjetBase>, IDossierVM<Dossier>> _ItemProjetAncienDossier;

    private readonly IDossierVM<Dossier> _NouveauDossier;

    private readonly PersistanceMySystemClientLectureEcriture _Persistance;

    protected override void InternalDo()
    {
        foreach (var itemProjet in _ItemProjets)
        {
            // Each item is first deleted from storage; a failed deletion is shown to the user but
            // does not stop the loop or the move.
            var retour = _Persistance.SupprimerItemProjet(itemProjet.ObjetBinded, itemProjet.Nom, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }

        var rebuildModelVM = false;
        var rebuildModelMngt = false;
        // Models under published folders, captured before any parent changes, so a moved model is
        // judged by where it was before the move.
        var listOriginalModeleRef = _Projet.DossiersPublied.EnumererHierarchies().Select(x => x.Modele).ToList();
        foreach (var itemProjetVM in _ItemProjets)
        {
            // Detach from the old folder's list before adding to the new one, so the view-model
            // tree holds the item once.
            _ItemProjetAncienDossier[itemProjetVM].Liste.Remove(itemProjetVM);
            _NouveauDossier.Liste.Add(itemProjetVM);

            itemProjetVM.SetParent(_NouveauDossier);
            // The bound object's parent is set as well as the view model's, so the saved item
            // records the new folder.
            itemProjetVM.ObjetBinded.Parent = _NouveauDossier.ObjetBinded;
            itemProjetVM.IsOuvert = true;
            itemProjetVM.OuvrirTousLesParents();

            itemProjetVM.ObjetBinded.IsModified = true;
            // Saved as a creation because its record was deleted in the first loop; a failure is
            // reported and the loop goes on.
            var retour = _Persistance.EnregistrerItemProjet(itemProjetVM.ObjetBinded, true, false, EnumEnregistrerArgs.CreationItemProjet);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }

            // A folder or connection carries its whole subtree: every descendant is marked
            // modified, and model management must be saved if any model inside needs rebuilding. A
            // connection's bound object is cast to Dossier as well.
            if (itemProjetVM.ItemProjetType.IsIn(EnumItemProjetType.Connexion, EnumItemProjetType.Dossier))
            {
                ((Dossier)itemProjetVM.ObjetBinded).EnumererArbreItemProjet().ForEach(x => x.IsModified = true);

                var listeModele = ((Dossier)itemProjetVM.ObjetBinded)
                    .EnumererArbreItemProjet()
                    .OfType<Modele>();

                if (listeModele.Any(DoitReconstruireModele))
                {
                    rebuildModelMngt = true;
                }
            }
            else if (itemProjetVM.ItemProjetType == EnumItemProjetType.Modele && !rebuildModelVM)
            {
                // For a single model the test is whether it was in the pre-move published
                // hierarchies; once one such model is found, the check is skipped for the
                // remaining items.
                rebuildModelVM = listOriginalModeleRef.GetByIdentifiant(itemProjetVM.ObjetBinded.Identifiant) != null;
            }
        }

        // Model management is saved at most once per Do, after every item is placed.
        if (rebuildModelVM || rebuildModelMngt)
        {
            _Persistance.EnregistrerModelManagement(((Projet)_Projet.ObjetBinded).DossierPublies);
        }

        // The registry is updated from the whole project list, not only from the moved items.
        ItemProjetRegistry.AddOrUpdate(_Projet.Liste);

        // Il faut rafraichir les dépendances et les impacts car ils peuvent avoir changé (par exemple changement de dossier d'un item dans une formule pour appel d'un autre item)
        _Projet.DoRefreshImpactEtDependance();

        _Projet.DoRefreshBindingFavoris(Traduction.rs_EnregistrementTermine);
    }

    /// <summary>
    /// Undo mirrors Do: delete, put back in the original folder, save again; unlike Do, it may save
    /// model management once per folder, connection or model.
    /// </summary>
    protected override void InternalUnDo()
    {
        foreach (var itemProjet in _ItemProjets)
        {
            var retour = _Persistance.SupprimerItemProjet(itemProjet.ObjetBinded, itemProjet.Nom, false);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }
        }

        foreach (var itemProjetVM in _ItemProjets)
        {
            _NouveauDossier.Liste.Remove(itemProjetVM);

            // Indexing throws KeyNotFoundException if an item has no recorded original folder.
            var dossier = _ItemProjetAncienDossier[itemProjetVM];
            dossier.Liste.Add(itemProjetVM);

            itemProjetVM.SetParent(dossier);
            itemProjetVM.ObjetBinded.Parent = dossier.ObjetBinded;

            itemProjetVM.IsOuvert = true;
            itemProjetVM.OuvrirTousLesParents();

            itemProjetVM.ObjetBinded.IsModified = true;

            var retour = _Persistance.EnregistrerItemProjet(itemProjetVM.ObjetBinded, true, false, EnumEnregistrerArgs.CreationItemProjet);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
            }

            if (itemProjetVM.ItemProjetType.IsIn(EnumItemProjetType.Connexion, EnumItemProjetType.Dossier))
            {
                ((Dossier)itemProjetVM.ObjetBinded).EnumererArbreItemProjet().ForEach(x => x.IsModified = true);

                var rebuildModelMngt = ((Dossier)itemProjetVM.ObjetBinded)
                    .EnumererArbreItemProjet()
                    .OfType<Modele>()
                    .Any(DoitReconstruireModele);
                if (rebuildModelMngt)
                {
                    var projet = (Projet)_Projet.ObjetBinded;
                    _Persistance.EnregistrerModelManagement(projet.DossierPublies);
                }
            }
            else if (itemProjetVM.ItemProjetType == EnumItemProjetType.Modele
                     && DoitReconstruireModele((Modele)itemProjetVM.ObjetBinded))
            {
                // In UnDo, a moved model triggers a save only if it needs rebuilding itself; no
                // pre-move snapshot is consulted.
                _Persistance.EnregistrerModelManagement(((Projet)_Projet.ObjetBinded).DossierPublies);
            }
        }

        ItemProjetRegistry.AddOrUpdate(_Projet.Liste);

        // Il faut rafraichir les dépendances et les impacts car ils peuvent avoir changé (par exemple changement de dossier d'un item dans une formule pour appel d'un autre item)
        _Projet.DoRefreshImpactEtDependance();

        _Projet.DoRefreshBindingFavoris(Traduction.rs_EnregistrementTermine);
    }

    protected override bool InternalIsUtile()
    {
        // A null or empty item list reports the step as not useful.
        return _ItemProjets != null && _ItemProjets.Any();
    }

    public override string GetLibelle()
    {
        // Any count other than one, zero included, gets the generic multi-item label.
        if (_ItemProjets.Count != 1)
        {
            return Traduction.rs_DeplacementItems;
        }

        var itemProjetVM = _ItemProjets.First();
        switch (itemProjetVM.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                return string.Format(Traduction.rs_DeplacementModeleX, itemProjetVM.Nom);
            case EnumItemProjetType.Dossier:
                return string.Format(Traduction.rs_DeplacementDossierX, itemProjetVM.Nom);
            case EnumItemProjetType.Connexion:
                return string.Format(Traduction.rs_DeplacementConnexionX, itemProjetVM.Nom);
            default:
                // Only models, folders and connections have a single-item label; any other type
                // throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
