/*
 * Records an edit of a command line's command, arguments and description as an undoable step. The
 * constructor snapshots the current values, InternalDo copies the editor's values onto the model,
 * and InternalUnDo restores the snapshot. Both then refresh the displayed name and description and
 * flag the programming as modified.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class LigneCommandeUndoRedo : UndoRedoBase
{
    private readonly EditerNommableVM _EditerNommableVM;
    private readonly NommableValeurArbreProgrammeVM _NommableValeurVM;
    private readonly ProgrammationVM _ProgrammationVM;
    private readonly LigneCommande _LigneCommande;
    private readonly string _AncienneCommande;
    private readonly string _AnciensArguments;
    private readonly string _AncienneDescription;

    internal LigneCommandeUndoRedo(EditerNommableVM editerNommableVM, NommableValeurArbreProgrammeVM nommableValeurVM, ProgrammationVM programmationVM)
    {
        _EditerNommableVM = editerNommableVM;
        _NommableValeurVM = nommableValeurVM;
        _ProgrammationVM = programmationVM;
        // The snapshot must be taken here, before InternalDo runs, or undo would restore the new
        // values.
        _LigneCommande = (LigneCommande)_NommableValeurVM.Valeur;
        _AncienneCommande = _LigneCommande.Commande;
        _AnciensArguments = _LigneCommande.Arguments;
        _AncienneDescription = _LigneCommande.Description;
    }

    protected override void InternalDo()
    {
        _LigneCommande.Commande = _EditerNommableVM.LigneCommande;
        _LigneCommande.Arguments = _EditerNommableVM.Arguments;
        _LigneCommande.Description = _EditerNommableVM.Description;
        _NommableValeurVM.RaiseNameAndDescriptionChanged();
        _ProgrammationVM.SetIsModified(true);
    }

    protected override void InternalUnDo()
    {
        _LigneCommande.Commande = _AncienneCommande;
        _LigneCommande.Arguments = _AnciensArguments;
        _LigneCommande.Description = _AncienneDescription;
        _NommableValeurVM.RaiseNameAndDescriptionChanged();
        _ProgrammationVM.SetIsModified(true);
    }

    protected override bool InternalIsUtile()
    {
        // True when any of the three fields differs from the editor, for example when only
        // Arguments was changed. After InternalDo the model matches the editor, so this returns
        // false.
        return _LigneCommande.Commande != _EditerNommableVM.LigneCommande
               || _LigneCommande.Arguments != _EditerNommableVM.Arguments
               || _LigneCommande.Description != _EditerNommableVM.Description;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationLigneCommande;
    }
}
