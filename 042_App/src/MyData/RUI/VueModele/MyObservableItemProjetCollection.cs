/*
 * Wraps a list of project items into view models for one parent folder. The constructor keeps the
 * shared context (undo/redo manager, data context, client source, parent folder, project data and
 * selector), registers the raw items with ItemProjetRegistry, then fills the collection through
 * the base class. Convertir picks the view model type from each item's ItemProjetType. It then
 * derives the logged-in user's right on that item and hides the item when that right is Aucun.
 */
using System;
using App.Views;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Interface;
using MyEnum = MyKernel.BI.BI.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyData.RUI.VueModele;

public sealed partial class MyObservableItemProjetCollection : MyObservableVueModeleCollectionSimpleBase<IItemProjetVM<ItemProjetBase>, ItemProjetBase> {
    private readonly UndoRedoManager _undoRedoManager;
    private readonly ProjetDataDC _projetDataDC;
    private readonly SourceProjetClient _sourceProjetClient;
    private readonly IDossierVM<Dossier> _dossierParent;
    private readonly MyData.BI.Classe.ProjetData _projetData;
    private readonly ISelecteur _selecteur;
    private readonly bool _option;

    /// <summary>
    /// Every stored field is later handed to the view models that Convertir builds, so the fields
    /// are assigned before the collection is filled.
    /// </summary>
    internal MyObservableItemProjetCollection(List<ItemProjetBase> items, UndoRedoManager undoRedoManager, ProjetDataDC projetDataDC, SourceProjetClient sourceProjetClient, IDossierVM<Dossier> dossierParent, MyData.BI.Classe.ProjetData projetData, ISelecteur selecteur, bool option = false) : base(items) {
        _undoRedoManager = undoRedoManager;
        _projetDataDC = projetDataDC;
        _sourceProjetClient = sourceProjetClient;
        _dossierParent = dossierParent;
        _projetData = projetData;
        _selecteur = selecteur;
        _option = option;
        // Items are registered before any view model exists for them.
        ItemProjetRegistry.Enregistrer(items);
        // Called last so that every field Convertir reads is already set.
        this.PeuplerCollection();
    }

    /// <summary>
    /// Modele becomes ItemModeleDataVM and Dossier becomes DossierPresenter. Connexion becomes
    /// ConnexionItemVM, using the database overload when IsConnexionDatabase is true and the web
    /// service overload otherwise. Any other type throws ArgumentOutOfRangeException.
    /// </summary>
    public override IItemProjetVM<ItemProjetBase> Convertir(ItemProjetBase objet) {
        //BINDING MConverter :  ItemProjet -> ItemProjetVM
        IItemProjetVM<ItemProjetBase> rslt = objet.ItemProjetType switch {
            EnumItemProjetType.Modele => new ItemModeleDataVM((Modele)objet, _projetDataDC, _undoRedoManager, _dossierParent, _selecteur),
            EnumItemProjetType.Dossier => new DossierPresenter((Dossier)objet, _projetDataDC, _sourceProjetClient, _undoRedoManager, _dossierParent, _projetData, _selecteur),
            EnumItemProjetType.Connexion => ((ConnexionBase)objet).IsConnexionDatabase ? new ConnexionItemVM((ConnexionBaseDeDonnee)objet, _projetDataDC, _sourceProjetClient, _undoRedoManager, _dossierParent, _projetData, _selecteur) : new ConnexionItemVM((ConnexionWebService)objet, _projetDataDC, _sourceProjetClient, _undoRedoManager, _dossierParent, _projetData, _selecteur),
            _ => throw new ArgumentOutOfRangeException()
        };
        // The right is computed from the item's own Droit, the client source and the project data
        // viewed as a Projet.
        rslt.DroitUtilisateurLogued = DroitChecker.GetDroitUtilisateurLogue(rslt.Droit, _sourceProjetClient, (MyKernel.BI.BI.Classe.Projet)_projetData);
        // An item with no right stays in the collection but is hidden rather than removed.
        rslt.IsVisible = rslt.DroitUtilisateurLogued != EnumDroit.Aucun;
        return rslt;
    }
}
