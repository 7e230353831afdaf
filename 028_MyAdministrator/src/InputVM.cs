/*
 * Drives the licence activation dialog. It shows an outgoing key, accepts an incoming key typed by
 * the user and, on activation, sends that key to the serialisation service. Depending on the
 * reply, it shows the service error, passes a non-Ok status to the other Activer overload, or
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using DevExpress.Xpf.Core;
using MyIdentity.BI.DTO;
using MyAdministrator.BI.Classe;
using MyTranslation.FW.Message;
using MyKernel.RUI.Vue;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.Service;
using MyAdministrator.RUI.VueModele;
using MyAdministrator.BI.Message.Serveur.RechercherlicencesParPagination;
using MyCore.FW.Helper;
using MyTranslation.FW;
using MyAdministrator.RUI.Vue;


internal sealed partial class InputVM : VueModeleBaseDC
{
    private readonly ServiceSerialisationClient _serviceSerialisationClient;
    private readonly string _cleSortante;
    private string _cleEntrante;
    /// <summary>
    /// The property name is resolved once for the type and reused for every change notification of
    /// CleEntrante.
    /// </summary>
    private static readonly string CleEntranteNom = ReflexionHelper<InputVM>.GetNomMembreAvecAjout(p => p.CleEntrante);
    private ICommand _ActiverCommand;
    private ICommand _AnnulerCommand;

    public InputVM(ServiceSerialisationClient serviceSerialisationClient, string cleSortante)
    {
        _serviceSerialisationClient = serviceSerialisationClient;
        _cleSortante = cleSortante;
    }

    public string CleSortante
    {
        get { return _cleSortante; }
    }

    public string CleEntrante
    {
        get { return _cleEntrante; }
        // A notification is raised on every set, even when the value is unchanged.
        set { _cleEntrante = value; OnPropertyChanged(CleEntranteNom); }
    }

    public string Aide => string.Format(Traduction.rs_CopierCleEmailAdressServiceAdministratifPrestataireMisePlaceXSeinVotreEntreprise, Editeur.Solution);

    public ICommand ActiverCommand => _ActiverCommand ?? (_ActiverCommand = new DelegateCommand(Activer, CanActiver));

    public ICommand AnnulerCommand => _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(Annuler));

    private async void Activer()
    {
        var unlockKeyMaj = await _serviceSerialisationClient.MettreAJourVersionManualAsync(_cleEntrante);

        // Operation failure is checked first. Only a successful call with a non-null result whose
        // status is not Ok reaches the overload. A null result or an Ok status closes the window.
        if (!unlockKeyMaj.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(unlockKeyMaj, string.Empty);
        }
        else if (unlockKeyMaj.Retour != null && unlockKeyMaj.Retour.Erreur != EnumMessageUpdateLicensesVersion.Ok)
        {
            Activer(unlockKeyMaj.Retour.Erreur);
        }
        else
        {
            WindowManager.CloseWindow(this, true, true);
        }
    }
}
