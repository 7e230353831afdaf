/*
 * Undoable step that replaces the sender of a diffusion being built. The constructor resolves the
 * chosen user, first from the project's user management and otherwise by generating one from the
 * identity-provider selection. It wraps that user in a new sender view model and captures the
 * previous sender and stored sender id. Do and undo both write the sender to the view model and to
 * its bound object. They then refresh the drive token state and re-run the construction and
 * diffusion rules, so the warnings follow the current sender.
 */
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.HMI.Resx;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Singleton;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

internal sealed class ChangeSenderAction : UndoRedoBase
{
    #region private

    private readonly ConstructionDiffusionVM _objetVM;
    private readonly ExpediteurDestinaireVM _expediteurNew;
    private readonly ExpediteurDestinaireVM? _expediteurOld;
    private readonly IdDestinataireBase? _idExpediteurOld;

    #endregion

    #region constructeur

    internal ChangeSenderAction(ConstructionDiffusionVM objetVM, SelectedUtilisateurVM? utilisateurSelected, Projet projetActuel)
    {
        _objetVM = objetVM;

        Utilisateur? utilisateur = utilisateurSelected.GetUtilisateurBaseDeGestionUtilisateurSiExiste(projetActuel.GestionUtilisateurs) as Utilisateur;

        if (utilisateur == null)
        {
            // A new user is generated from the selection only when no existing user matches; the
            // as-cast yields null if the result is not an Utilisateur.
            utilisateur = utilisateurSelected.GenererNouvelUtilisateurBaseIdentityProviderFromSelection(projetActuel) as Utilisateur;
        }

        _expediteurNew = new ExpediteurDestinaireVM(utilisateur);

        // Old values are captured at construction, before Do runs, so undo restores the state at
        // the time the action was created; the id is kept on its own because undo to a null sender
        // writes it back directly.
        _expediteurOld = objetVM.Expediteur;
        _idExpediteurOld = objetVM.ObjetBinded.IdExpediteur;
    }
    #endregion

    protected override void InternalDo()
    {
        _objetVM.Expediteur = _expediteurNew;
        _objetVM.ObjetBinded.Expediteur = _expediteurNew.ObjetBinded;

        // Token availability follows the sender, so it is refreshed after each change; the
        // null-conditionals skip it when there is no drive diffusion or selection.
        _objetVM.DiffusionOneDrive?.SelectionOneDrive?.UpdateHasToken();

        // The construction rules run before the diffusion rules, on each change.
        _objetVM.Regles.Verifier();
        _objetVM.DiffusionVM.Regles.Verifier();
    }

    protected override void InternalUnDo()
    {
        _objetVM.Expediteur = _expediteurOld;

        // When undoing to no sender, the bound object's sender is cleared as well, matching the
        // view model's null sender, and its stored sender id goes back to the one it had before.
        if (_expediteurOld != null)
        {
            _objetVM.ObjetBinded.Expediteur = _expediteurOld.ObjetBinded;
        }
        else
        {
            _objetVM.ObjetBinded.Expediteur = null;
            _objetVM.ObjetBinded.IdExpediteur = _idExpediteurOld;
        }

        _objetVM.DiffusionOneDrive?.SelectionOneDrive?.UpdateHasToken();

        _objetVM.Regles.Verifier();
        _objetVM.DiffusionVM.Regles.Verifier();
    }

    protected override bool InternalIsUtile()
    {
        if (_expediteurNew == null)
        {
            return false;
        }

        // The step is recorded when there was no previous sender or the names differ; for example,
        // swapping a sender named A for another also named A is not recorded.
        return _expediteurOld == null || _expediteurNew.Nom != _expediteurOld.Nom;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_ChangerExpediteurDiffusionX, _objetVM.ObjetBinded.Nom);
    }
}
