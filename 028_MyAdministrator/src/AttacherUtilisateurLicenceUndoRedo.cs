/*
 * Records an undoable attachment of a user to a licensed account. The constructor copies seven
 * values from the bound user: name, first name, login, email, licence id, SID and active flag. It
 * also copies the same seven values from the supplied UserLicenceDTO. InternalDo writes the DTO
 * values onto the bound user, and InternalUnDo writes the copied originals back. Both directions
 * therefore work from snapshots taken once at construction, not from the live objects. Each
 * direction then notifies the single-user view model and refreshes the users grid.
 */
using MyAdministrator.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Menu;
using MyAdministrator.RUI.Vue.Serveur;

internal sealed class AttacherUtilisateurLicenceUndoRedo : UndoRedoBase
{
    private readonly ProprietesUtilisateurVM _proprietesUtilisateurVM;
    private readonly ProprietesUtilisateursVM _proprietesUtilisateursVM;


    /// <summary>
    /// These are the bound user's values at construction. InternalUnDo restores exactly these, so
    /// any edits made to the user after this command was built are overwritten on undo.
    /// </summary>
    private readonly string _nomActuel;
    private readonly string _prenomActuel;
    private readonly string _loginActuel;
    private readonly string _emailActuel;
    private readonly int _idLicenceActuel;
    private readonly string _sidActuel;
    private readonly bool _isActifActuel;

    /// <summary>
    /// These values are copied out of the DTO at construction, so later changes to the DTO do not
    /// alter what InternalDo applies.
    /// </summary>
    private readonly string _nomUserLicenceDTO;
    private readonly string _prenomUserLicenceDTO;
    private readonly string _loginUserLicenceDTO;
    private readonly string _emailUserLicenceDTO;
    private readonly int _idLicenceUserLicenceDTO;
    private readonly string _sidUserLicenceDTO;
    private readonly bool _isActifUserLicenceDTO;


    internal AttacherUtilisateurLicenceUndoRedo(ProprietesUtilisateurVM proprietesUtilisateurVM, UserLicenceDTO userLicenceDTO, ProprietesUtilisateursVM proprietesUtilisateursVM)
    {
        _proprietesUtilisateurVM = proprietesUtilisateurVM;
        _proprietesUtilisateursVM = proprietesUtilisateursVM;
        _nomActuel = _proprietesUtilisateurVM.ObjetBinded.NomUtilisateur;
        _prenomActuel = _proprietesUtilisateurVM.ObjetBinded.Prenom;
        _loginActuel = _proprietesUtilisateurVM.ObjetBinded.Login;
        _emailActuel = _proprietesUtilisateurVM.ObjetBinded.Email;
        _idLicenceActuel = _proprietesUtilisateurVM.ObjetBinded.IdUtilisateurLicence;
        _sidActuel = _proprietesUtilisateurVM.ObjetBinded.Sid;
        _isActifActuel = _proprietesUtilisateurVM.ObjetBinded.IsActif;


        _nomUserLicenceDTO = userLicenceDTO.Nom;
        _prenomUserLicenceDTO = userLicenceDTO.Prenom;
        _loginUserLicenceDTO = userLicenceDTO.Login;
        _emailUserLicenceDTO = userLicenceDTO.Email;
        _idLicenceUserLicenceDTO = userLicenceDTO.Id;
        _sidUserLicenceDTO = userLicenceDTO.Sid;
        _isActifUserLicenceDTO = userLicenceDTO.IsActive;
    }

    #region UndoRedoBase

    #region implements


    protected override void InternalDo()
    {
        _proprietesUtilisateurVM.ObjetBinded.NomUtilisateur = _nomUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.Prenom = _prenomUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.Login = _loginUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.Email = _emailUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.IdUtilisateurLicence = _idLicenceUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.Sid = _sidUserLicenceDTO;
        _proprietesUtilisateurVM.ObjetBinded.IsActif = _isActifUserLicenceDTO;
        // Notification is raised once, after all seven assignments. The users grid is then
        // refreshed so its row shows the new identity as well.
        _proprietesUtilisateurVM.NotifyAllProperties();
        _proprietesUtilisateursVM.RafraichirLaGrille();
    }

    protected override void InternalUnDo()
    {
        _proprietesUtilisateurVM.ObjetBinded.NomUtilisateur = _nomActuel;
        _proprietesUtilisateurVM.ObjetBinded.Prenom = _prenomActuel;
        _proprietesUtilisateurVM.ObjetBinded.Login = _loginActuel;
        _proprietesUtilisateurVM.ObjetBinded.Email = _emailActuel;
        _proprietesUtilisateurVM.ObjetBinded.IdUtilisateurLicence = _idLicenceActuel;
        _proprietesUtilisateurVM.ObjetBinded.Sid = _sidActuel;
        _proprietesUtilisateurVM.ObjetBinded.IsActif = _isActifActuel;
        // Undo ends with the same notify-then-refresh sequence, so the grid and the detail view
        // agree again.
        _proprietesUtilisateurVM.NotifyAllProperties();
        _proprietesUtilisateursVM.RafraichirLaGrille();
    }


    /// <summary>
    /// This always returns true, so the command reports itself as useful even when the DTO holds
    /// the same values as the bound user.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_RattacherAUtilisateurAvecLicence;
    }
    #endregion

    #endregion
}
