/*
 * Undoable edit of a messenger condition: it copies name, workbook, sheet and cell from an edited
 * view model onto a target view model and its bound object, and restores a snapshot on undo. The
 * snapshot is a copy of the bound object taken in the constructor, so the action has to be built
 * before the target is changed. After both do and undo, the rules of the construction view model
 * and of its diffusion are checked again.
 */
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;
using static MyTranslation.FW.Traduction;

internal sealed class ConditionMessengerEditAction : UndoRedoBase
{
    #region Fields

    private readonly ConditionMessengerVM _modelonjet;
    private readonly ConditionMessengerVM _modeltem;
    private readonly ConditionMessenger _item;
    private readonly ConstructionDiffusionVM _modifierDiffusionMessenger;

    #endregion Fields

    #region Constructeurs

    internal ConditionMessengerEditAction(ConstructionDiffusionVM modifierDiffusionMessenger, ConditionMessengerVM modelObjet, ConditionMessengerVM model)
    {
        _modifierDiffusionMessenger = modifierDiffusionMessenger;
        _modelonjet = modelObjet;
        _modeltem = model;
        // The copy taken here, before InternalDo runs, is the only source InternalUnDo restores
        // from.
        _item = Cloneur.Cloner<ConditionMessenger>(modelObjet.ObjetBinded);
    }

    #endregion Constructeurs

    #region Methodes

    protected override void InternalDo()
    {
        _modelonjet.Nom = _modeltem.Nom;
        _modelonjet.ObjetBinded.Nom = _modeltem.Nom;
        _modelonjet.Classeur = _modeltem.Classeur;
        // The view model holds the selected objects while the bound object stores only their
        // names, so each field is written twice, and the cell also writes its label separately.
        _modelonjet.ObjetBinded.Classeur = _modeltem.Classeur.Nom;
        _modelonjet.Feuille = _modeltem.Feuille;
        _modelonjet.ObjetBinded.Feuille = _modeltem.Feuille.Nom;
        _modelonjet.Cellule = _modeltem.Cellule;
        _modelonjet.ObjetBinded.Cellule = _modeltem.Cellule.GetNom();
        _modelonjet.ObjetBinded.LibelleCellule = _modeltem.Cellule.Libelle;
        // Rules are re-run after the write so both the construction level and the diffusion level
        // see the new values; undo does the same.
        _modifierDiffusionMessenger.Regles.Verifier();
        _modifierDiffusionMessenger.DiffusionVM.Regles.Verifier();
    }

    protected override void InternalUnDo()
    {
        // RestoreSelection gets the stored names, not objects, to bring back the view model's
        // selections; the bound object's fields are then set directly from the snapshot.
        _modelonjet.RestoreSelection(_item.Nom, _item.Classeur, _item.Feuille, _item.Cellule);
        _modelonjet.ObjetBinded.Nom = _item.Nom;
        _modelonjet.ObjetBinded.Classeur = _item.Classeur;
        _modelonjet.ObjetBinded.Feuille = _item.Feuille;
        _modelonjet.ObjetBinded.Cellule = _item.Cellule;
        _modelonjet.ObjetBinded.LibelleCellule = _item.LibelleCellule;
        _modifierDiffusionMessenger.Regles.Verifier();
        _modifierDiffusionMessenger.DiffusionVM.Regles.Verifier();
    }

    /// <summary>
    /// Returns true unconditionally, whether or not any value actually differed.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return rs_Modification;
    }

    #endregion Methodes
}
