/*
 * Builds one undoable action that writes dictionary values (label, description, qualification,
 * type and display mask) onto destination fields of several models. It does this by gathering
 * sub-actions from each model's multi-field property. The constructor first records the current
 * project selection, clears it and closes the field properties panel, and only then builds the
 * sub-actions. InternalDo and InternalUnDo have empty bodies, so any change comes from the added
 * sub-actions. After a do or an undo, the recorded items are selected again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

/// <summary>
/// Action d'application du dictionnaire aux champs destination des modeles du projet
/// </summary>
internal sealed class AppliquerDictionnaireAction : UndoRedoBase
{
    /// <summary>
    /// Copied with ToList before Deselectionner runs, so the list still holds the previously
    /// selected items once the selector is cleared.
    /// </summary>
    private readonly List<IItemProjetVM<ItemProjetBase>> _listeItemSelectionner;

    internal AppliquerDictionnaireAction(Dictionary<ItemModeleDataVM, List<Tuple<ChampDestinationVM, ValeurDictionnaire>>> dictionnairePourSauvegardeRUI, ProjetDataDC projetDataDC)
    {
        this._listeItemSelectionner = projetDataDC.GetSelecteurItemsProjet().SelectedItems.ToList();
        projetDataDC.GetSelecteurItemsProjet().Deselectionner(true);
        projetDataDC.IsProprietesChampsOuvert = false;

        foreach (var (itemModeleDataVM, value) in dictionnairePourSauvegardeRUI)
        {
            // All fields of one model go through the same multi-field property; each field is
            // handed to it just before the sub-actions for that field are created.
            var proprieteMultiChamp = itemModeleDataVM.GetOrCreateConstructionModele(false).ProprieteMultiChamps;
            foreach (var (champDestinationVM, valeurDictionnaire) in value)
            {
                // Applique le dictionnaire
                proprieteMultiChamp.AddChampUndoItems(new List<ChampBaseDestinationBaseVM> { champDestinationVM });
                // The name change may return null, so it is only added when one was built.
                var action = proprieteMultiChamp.CreateNameChangeUndo(valeurDictionnaire.Libelle, false);
                if (action is not null)
                    AddSousAction(action);
                action = proprieteMultiChamp.CreateFormuleUndo(valeurDictionnaire.Description, false);
                AddSousAction(action);
                action = proprieteMultiChamp.BuildQualificationUndo(valeurDictionnaire.Qualification, false);
                AddSousAction(action);
                // The dictionary type is converted using the field's own geolocation. The field's
                // current type is passed alongside it.
                action = proprieteMultiChamp.CreateTypeChangeUndo(proprieteMultiChamp.GetChampsDestination(),
                    TypeComposeChampVMHelper.ConvertTypeToVM(valeurDictionnaire.Type, champDestinationVM.Geolocalisation),
                    champDestinationVM.Type,
                    false, true, null);
                if (action is not null)
                    AddSousAction(action);
                action = proprieteMultiChamp.CreateMasqueAffichageUndo(valeurDictionnaire.Masque, false);
                AddSousAction(action);
            }
        }
    }

    protected override void InternalDo()
    {
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // Restores the selection cleared in the constructor, once the base post-step has run.
        this._listeItemSelectionner.ForEach(item => item.IsSelected = true);
    }

    protected override void InternalUnDo()
    {
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        this._listeItemSelectionner.ForEach(item => item.IsSelected = true);
    }
    
    /// <summary>
    /// Always reported as useful, whatever the dictionary held.
    /// </summary>
    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => Traduction.rs_ApplicationDuDictionnaireAuxChampsDuProjet;
}
