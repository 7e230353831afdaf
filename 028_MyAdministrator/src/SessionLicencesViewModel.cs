/*
 * Lists the workstation sessions that use a user's licence and lets the administrator remove one.
 * Each session is wrapped in an item view model. Deleting asks for confirmation and calls the
 * serialisation service, and only on success removes the session from both the user's session list
 * and the displayed collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using App.Views;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.DTO;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class SessionLicencesViewModel : VueModeleBaseDC
{
    private readonly UtilisateurSysteme _Utilisateur;
    private readonly ServiceSerialisationClient _ServiceSerialisation;
    private readonly ObservableCollection<SessionItemVM> _Sessions;
    private ICommand _SupprimerCommand;
    private ICommand _FermerCommand;

    internal SessionLicencesViewModel(UtilisateurSysteme utilisateur, ServiceSerialisationClient serviceSerialisation)
    {
        _Utilisateur = utilisateur;
        _ServiceSerialisation = serviceSerialisation;
        _Sessions = new ObservableCollection<SessionItemVM>();
        // OrderBy on a bool puts false first, so the current workstation is listed last.
        foreach (SessionSysteme session in utilisateur.Sessions.OrderBy(s => s.IsPosteActuel))
        {
            // The suffix adds a translated label to the current workstation's name, and other
            // workstations get none.
            Func<SessionSysteme, string> fnObtenirNomPosteSuffixe = s => s.IsPosteActuel ? $" ({Traduction.rs_PosteActuel})" : string.Empty;
            Sessions.Add(new SessionItemVM(session, fnObtenirNomPosteSuffixe));
        }
    }

    public string Description => string.Format(Traduction.rs_ListePostesUtilisesLicenceX, _Utilisateur.Email);
    public ObservableCollection<SessionItemVM> Sessions => _Sessions;
    public bool HasPoste => Sessions.Count > 0;
    /// <summary>
    /// Commands are created on first access and then reused.
    /// </summary>
    public ICommand SupprimerCommand => _SupprimerCommand ?? (_SupprimerCommand = new DelegateCommand<SessionItemVM>(async s =>
    {
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VoulezVousSupprimerLePosteX, s.Nom)) != GalroVik.FW.MyEnum.EnumDialogResult.Yes)
        {
            return;
        }

        WindowHelper.SetCursorWait();
        RetourAvecErreur retour = await _ServiceSerialisation.SupprimerSessionLicenceAsync(_Utilisateur.Id, s.Valeur);
        // The wait cursor is reset before the result is checked, so it is also cleared when the
        // call fails.
        WindowHelper.SetCursorNull();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return;
        }

        // Removing the session from both lists keeps the model and the displayed collection in
        // step; on failure neither list is changed.
        _Utilisateur.Sessions.Remove(s.Valeur);
        Sessions.Remove(s);
    }));

    public ICommand FermerCommand => _FermerCommand
                                      ?? (_FermerCommand = new DelegateCommand(() => Fermer()));
}
