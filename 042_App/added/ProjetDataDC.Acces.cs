using System.Collections.Generic;
using System.Linq;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele;

public sealed partial class ProjetDataDC
{
    /// <summary>Set while another user holds the correspondence tables (IsModificationTablesCorrespondanceVerrouillee).</summary>
    private bool isModificationTablesCorrespondanceVerrouillee;

    /// <summary>The clipboard format under which a copied project item is kept for pasting.</summary>
    private const string CLIP_FORMAT = nameof(ProjetDataDC);

    /// <summary>The project's items: several can be selected together.</summary>
    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetSelecteurItems() => itemsSelector;

    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetSelecteurItemProjet() => itemsSelector;

    /// <summary>The undo manager that the project's edits go through.</summary>
    internal UndoRedoManager GetModeEdition() => undoRedoManager;

    internal UndoRedoManager GetHistoryManager() => undoRedoManager;

    /// <summary>The server's project source that the project was opened from.</summary>
    internal SourceProjetClient GetContexteProjet() => sourceProjetClient;

    internal SourceProjetClient GetSourceProjet() => sourceProjetClient;

    internal SourceProjetClient ObtenirProjet() => sourceProjetClient;

    internal SourceProjetClient GetProjet() => sourceProjetClient;

    internal SourceProjetClient GetCurrentProjetClient() => sourceProjetClient;

    internal SourceProjetClient GetProjetClient() => sourceProjetClient;

    internal SourceProjetClient GetManagerProjetClient() => sourceProjetClient;

    internal SourceProjetClient GetSource() => sourceProjetClient;

    internal SourceProjetClient GetPartageSource() => sourceProjetClient;

    internal SourceProjetClient GetUtilisateurs() => sourceProjetClient;

    /// <summary>The project source, which also holds the logged user.</summary>
    internal SourceProjetClient GetContexteGlobal() => sourceProjetClient;

    internal SourceProjetClient SourceProjet => sourceProjetClient;

    internal SourceProjetClient SourceProjetDataDC => sourceProjetClient;

    internal SourceProjetClient PersistanceProjetDataDC => sourceProjetClient;

    internal SourceProjetClient Object => sourceProjetClient;

    /// <summary>The project source, with the logged user's licence, the server's configuration and the project's persistence.</summary>
    internal SourceProjetClient ProduitsLogged => sourceProjetClient;

    internal System.Collections.ObjectModel.ObservableCollection<IItemProjetVM<ItemProjetBase>> GetItemProjetSelectedList() => GetSelectedItemsProjet();

    /// <summary>The model open in the editor (ModeleActif); opening another one goes through OpenModeleUndo.</summary>
    internal ItemModeleDataVM ModeleOuvert
    {
        get => currentModele;
        set => currentModele = value;
    }

    internal ItemModeleDataVM ModeleActif => currentModele;

    /// <summary>Marks the project changed, or saved: every change flag that IsModified reads takes the value.</summary>
    internal void SetIsModified(bool value)
    {
        SetIsModifiedConnexions(value);
        SetIsModifiedModelesAudite(value);
        SetIsModifiedTablesCorrespondance(value);
    }

    /// <summary>The undo manager that the project's dialogs record their edits in.</summary>
    internal UndoRedoManager GetContexteDialogue() => undoRedoManager;

    /// <summary>The session's token, under which the logged user's changes and locks are made.</summary>
    internal MyKernel.BI.Classe.Jeton GetJetonSession() => GetPersistanceClient().Jeton;

    internal MyKernel.BI.Classe.Jeton GetUtilisateurCourant() => GetPersistanceClient().Jeton;

    /// <summary>The project's client persistence, which loads connections and models.</summary>
    internal PersistanceMySystemClientLecture GetPersistanceClient() => sourceProjetClient.PersistanceProjet.GetPersistance();

    /// <summary>
    /// The project itself is never locked for others (IsVerrouilleForOthers): its items take the
    /// locks, so it has none to take or release.
    /// </summary>
    public void VerrouillerItem()
    {
    }

    public void DeverrouillerItem()
    {
    }

    public void MettreAJourVerrouillage() => OnPropertyChanged(nameof(IsVerrouilled));

    /// <summary>
    /// Moves the dropped items into the folder under the pointer (a dataset's folder for a
    /// dataset, the project itself when there is none), through one undo step.
    /// </summary>
    public void Dropper(IList<IItemProjetVM<ItemProjetBase>> objet, int index, IConteneurDraggable draggable)
    {
        if (IsAllowDrop(objet) == System.Windows.DragDropEffects.None) return;
        IDossierVM<Dossier> destination = receiver == null || ReferenceEquals(receiver, this)
            ? this
            : receiver.ObjetBinded.ItemProjetType == EnumItemProjetType.Modele ? receiver.Parent : receiver as IDossierVM<Dossier> ?? receiver.Parent;
        GetUndoRedoManager().AjouterEtDo(new MoveItemsUndoRedo(this, objet.ToList(), destination, (PersistanceMySystemClientLectureEcriture)GetPersistanceClient()));
        draggable?.FinaliserDrag();
    }

    /// <summary>The model's item in the project's tree; null when the project holds no model with this identifier.</summary>
    internal ItemModeleDataVM GetItemModeleDataVM(string identifiant) => ItemProjetHelper2.EnumererItems(Liste).OfType<ItemModeleDataVM>().FirstOrDefault(item => item.ObjetBinded.Identifiant == identifiant);

    /// <summary>The connection's item in the project's tree; null when the project holds no connection with this identifier.</summary>
    internal App.Views.ConnexionItemVM GetItemFichierData(string identifiant) => ItemProjetHelper2.EnumererItems(Liste).OfType<App.Views.ConnexionItemVM>().FirstOrDefault(item => item.ObjetBinded.Identifiant == identifiant);
}
