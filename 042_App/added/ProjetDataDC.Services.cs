using System.Collections.Generic;
using System.Linq;
using App.Views;
using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

/// <summary>
/// The project's selection, source, persistence, history and logged user under the names that its screens and actions call.
/// </summary>
public sealed partial class ProjetDataDC
{
    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> SelectionProjetVM => itemsSelector;

    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetSelecteur() => itemsSelector;

    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetItemsSelecteur() => itemsSelector;

    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetListe() => itemsSelector;

    internal MyObservableItemProjetCollection Items => GetItems();

    internal IEnumerable<ItemModeleDataVM> EnumererTousModelesDataItem() => ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>();

    internal SourceProjetClient SourceBase => sourceProjetClient;

    internal SourceProjetClient GetIdentite() => sourceProjetClient;

    internal SourceProjetClient TraitementsDataVM => sourceProjetClient;

    /// <summary>The project's datawarehouse connection.</summary>
    internal ConnexionItemVM ConnexionBaseDeDonnees => GetConnexion();

    /// <summary>The project receives the drops on its tree.</summary>
    internal ProjetDataDC KDataVM => this;

    /// <summary>The logged user's token, named as the holder of the locks that this session takes.</summary>
    internal Jeton CurrentDossierCommunicationPublic => GetJeton();

    internal SourceProjetClient GetUtilisateurLoggedVM() => sourceProjetClient;

    internal Utilisateur UtilisateurLogged => sourceProjetClient.UtilisateurLogged;

    /// <summary>The server's item locks, taken and freed through the project's persistence.</summary>
    internal PersistanceMySystemClientLecture VerrouillageData => GetPersistanceClient();

    internal PersistanceMySystemClientLecture GetVerrousManager() => GetPersistanceClient();

    internal PersistanceMySystemClientLecture GetHistoFichier() => GetPersistanceClient();

    internal ProjetData GetById() => ObjetBinded;

    internal IRetourAvecErreur ChargerItem(IItemProjetVM<ItemProjetBase> itemProjetVM, bool isCharger) => ChargerItemProjet(itemProjetVM, isCharger);

    internal UndoRedoBase CreerRenommerUndo(IItemProjetVM<ItemProjetBase> itemProjetVM, string nom) => GetRenommerItemProjetAction(itemProjetVM, nom);

    internal UndoRedoBase CreerUndoRedoModificationNom(IItemProjetVM<ItemProjetBase> itemProjetVM, string nom) => GetRenommerItemProjetAction(itemProjetVM, nom);

    internal UndoRedoBase RenommerModeleCmd(IItemProjetVM<ItemProjetBase> itemProjetVM, string nom) => GetRenommerItemProjetAction(itemProjetVM, nom);

    /// <summary>The published folders are edited in the publication tab.</summary>
    internal bool IsEditeurDossierPublie() => IsAfficherOngletPublication;

    /// <summary>The project's items can be edited once it is loaded.</summary>
    internal bool IsAvailable() => !IsLoading;

    /// <summary>A dialog of the project records its changes in the project's history.</summary>
    internal UndoRedoManager CreerUndoRedo() => undoRedoManager;
}
