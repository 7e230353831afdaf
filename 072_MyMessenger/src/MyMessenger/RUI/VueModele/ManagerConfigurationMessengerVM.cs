/*
 * Drives project selection for Messenger. It creates the Messenger data context for a chosen
 * project, then checks the licence, loads the information center, initialises the project and
 * switches the view to its diffusions. The shared MessengerDC holds the selected project and the
 * view state, which the source-change and back-navigation hooks also set.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Launcher;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyMessenger.RUI.VueModele.Regles;
using MyPersistance.FW;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyMessenger.RUI.VueModele
{
  public sealed class ManagerConfigurationMessengerVM : ManagerConfigurationMessengerFriendsBaseVM
  {
    #region Fields
    private readonly MessengerDC messengerDC;
    private InfosCenterDTO infosCenter;
    #endregion Fields

    #region Constructors
    internal ManagerConfigurationMessengerVM(ManagerProjetClient manager, MessengerDC messengerDC, UndoRedoManager undoRedoManager) : base(manager, undoRedoManager)
    {
      this.messengerDC = messengerDC;
    }
    #endregion Constructors

    #region Properties
    internal InfosCenterDTO GetInfosCenter()
    {
      return infosCenter;
    }

    private void SetInfosCenter(InfosCenterDTO value)
    {
      infosCenter = value;
    }
    #endregion Properties

    #region Overrides of ManagerConfigurationBaseVM
    protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
    {
      // The project is wrapped in a ProjetMessenger and given the edition from the account info of
      // the source's persistence.
      return new ProjetMessengerDC(new ProjetMessenger(projet), messengerDC, source, source.PersistanceProjet.InfoCompte.Edition, messengerDC.UndoRedoManager);
    }

    protected override IRetourAvecErreur FinaliserSelectionner(IAuthentificationPersistanceMySystemCallback projetDC, SourceProjetClient sourceProjet)
    {
      // A missing licence, or one not allowed to use Messenger, stops selection before any loading
      // and returns the licence message.
      if (sourceProjet.LicenceLogged == null || !sourceProjet.LicenceLogged.IsAutoriseUtiliserMessenger())
      {
        return new RetourAvecErreur(false, Traduction.rs_LicenceLectureProduits);
      }
      var persistanceActive = sourceProjet.PersistanceProjet;
      // This cast expects the Messenger persistence type; any other type throws
      // InvalidCastException.
      var persistance = (PersistanceMySystemClientLectureMessenger)persistanceActive.GetPersistance();
      var projet = ((ProjetMessengerDC)projetDC).ObjetBinded;
      var utilisateurLogged = sourceProjet.UtilisateurLogged;
      var serveurLogged = sourceProjet.Serveur;
      LibelleChargementEnCours = Traduction.rs_RecuperationInformationsADEnCours;
      // The info-center load runs on a pool thread while CallAndWait waits for it. A failed result
      // is returned as it is and leaves the project unselected.
      var retour = AsyncHelper.CallAndWait(async () => await Task.Run(() => messengerDC.ChargerInfoCenterDCApresConnexion(serveurLogged, projet, persistance, utilisateurLogged)));
      if (!retour.IsOperationReussie) return retour;
      LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
      ((ProjetMessengerDC)projetDC).Initialiser();

      // Only after a successful load is the project made current, InitialiserMarkerDelaiDiffusion
      // run on the source and the view moved to diffusions.
      messengerDC.SelectedProjet = (ProjetMessengerDC)projetDC;
      messengerDC.InitialiserMarkerDelaiDiffusion(sourceProjet);
      messengerDC.EtatVisualisation = EnumEtatVisualisationGeneral.Diffusions;
      AfficherListeDiffusionEnAutorisation();
      return RetourAvecErreur.OperationReussie;
    }

    private void AfficherListeDiffusionEnAutorisation()
    {
      // Only diffusions whose next-authorisation flag equals true are listed. With none, no dialog
      // appears; otherwise their names go one per line into a single warning.
      var diffusionsAutre = messengerDC.SelectedProjet.Diffusions.OfType<DiffusionVM>().Where(x => x.ObjetBinded.IsProchainAutorisationMaintenant == true).ToList();
      if (diffusionsAutre.Count > 0)
      {
        var text = diffusionsAutre.Select(x => x.ObjetBinded.Nom).Concatener(Environment.NewLine);
        GalroVik.FW.Classe.Prompt.ShowMessage(Traduction.rs_DiffusionsCiDessousSousExtensionLicenceCommerciale, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok, null, 
          text
          , false, false);
      }
    }

    protected override void OnSelectedSourceChanged()
    {
      messengerDC.EtatVisualisation = EnumEtatVisualisationGeneral.Diffusions;
    }

    protected override void OnGoingBackToSelectionProjet()
    {
      messengerDC.EtatVisualisation = EnumEtatVisualisationGeneral.Projet;
    }
    #endregion
  }
}
