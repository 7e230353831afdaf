using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using MyAdministrator.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyIdentity.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The open project of the Administrator: its source, its save, its state flags and the server's
    /// notices; notices about items that the Administrator doesn't show have no effect here.
    /// </summary>
    public sealed partial class ProjetAdministratorDC : VueModeleBase<ProjetAdministrator>, IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack, IModifiable, IBandesAutorisationVMOwner, ISurchargesCountersOwner, ISpinner
    {
        private readonly AdministratorDC _administratorDC;
        private readonly SourceProjetClient contexteProjet;
        private bool _isModified;
        private bool _isChargementEnCours;
        private string _libelleChargementEnCours;

        internal ProjetAdministratorDC(AdministratorDC administratorDC, SourceProjetClient source, ProjetAdministrator projet) : base(projet)
        {
            _administratorDC = administratorDC;
            contexteProjet = source;
            SelectedTypeAutorisationUndoRedo.PropertyChanged += (_, _) => OnPropertyChanged(nameof(ElementsAutorisations));
        }

        /// <summary>The source (server connection) the project was opened from.</summary>
        public SourceProjetClient SourceProjet => contexteProjet;

        public PersistanceProjetClient PersistanceProjet => contexteProjet.PersistanceProjet;

        /// <summary>The Administrator's connection to the project's server.</summary>
        public SourceProjetClient CnxAdministrator => contexteProjet;

        /// <summary>The session's token, which the server's maintenance calls carry.</summary>
        public Jeton Jeton => contexteProjet.GetPersistance().Jeton;

        public bool IsModified
        {
            get => _isModified;
            set { _isModified = value; OnPropertyChanged(nameof(IsModified)); }
        }

        internal void SetIsModified(bool isModified) => IsModified = isModified;

        public bool IsChargementEnCours
        {
            get => _isChargementEnCours;
            set { _isChargementEnCours = value; OnPropertyChanged(nameof(IsChargementEnCours)); }
        }

        public string LibelleChargementEnCours
        {
            get => _libelleChargementEnCours;
            set { _libelleChargementEnCours = value; OnPropertyChanged(nameof(LibelleChargementEnCours)); }
        }

        /// <summary>
        /// Saves the project through its source's persistence; on failure the error is shown and the
        /// project stays modified.
        /// </summary>
        internal void SauvegarderProjet()
        {
            try
            {
                WindowHelper.SetCursorWait();
                var persistance = (PersistanceMySystemClientLectureEcriture)contexteProjet.PersistanceProjet.GetPersistance();
                IRetourAvecErreur retour = persistance.EnregistrerProjet(ObjetBinded, false);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour, string.Empty);
                    return;
                }

                IsModified = false;
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>Children that carry a right of their own, with their descendants.</summary>
        private static IEnumerable<ElementAvecAutorisationsBaseVM> SelectPossedeAutorisationAndParallel(IEnumerable<ElementAvecAutorisationsBaseVM> listeItem)
        {
            return listeItem.SelectMany(item => SelectPossedeAutorisationAndParallel(item.ListeEnfants).Prepend(item));
        }

        public void UpdateHasBandeExpanded() => OnPropertyChanged(string.Empty);

        public void ColumnsBeginUpdate()
        {
        }

        public void ColumnsEndUpdate() => OnPropertyChanged(string.Empty);

        public void MettreAJourCompteursSurcharges() => OnPropertyChanged(string.Empty);

        /// <summary>
        /// A forced disconnection or a faulted channel closes the project and returns home, on the UI
        /// thread.
        /// </summary>
        private void RetournerAccueil()
        {
            MyAppDispatcherHelper.BeginInvoquer(new Action(() => _administratorDC.InnerRetourAccueilExecute(false, false, false)), DispatcherPriority.ContextIdle);
        }

        public void OnFaulted() => RetournerAccueil();

        public void CallBack_DeconnecterUtilisateur() => RetournerAccueil();

        public void CallBack_IsAlive()
        {
        }

        public bool CallBack_IsUtilisateurVivant() => true;

        public void CallBack_DemanderUtilisateurDeconnecter()
        {
            Prompt.ShowInformation(string.Format(MyTranslation.FW.Traduction.rs_EnregistrerEtFermer, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(EnumProduit.Administrator, true)));
        }

        public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur)
        {
            if (nomProjet != ObjetBinded.Nom)
            {
                return;
            }

            Prompt.ShowInformation(origineModification.ToMessageProjetModifiedConsequence(EnumProduit.Administrator, jetonModificateur));
        }

        public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur) { }
        public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur) { }
        public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur) { }
        public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur) { }
        public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur) { }
        public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur) { }
        public void CallBack_DeverrouillerModelesPublied() { }
        public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom) { }
        public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp) { }
        public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) { }
        public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe) { }
        public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur) { }
        public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur) { }
        public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur) { }
        public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur) { }
        public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement) { }
        public void CallBack_RenommerItem(string idItem, string nom) { }
        public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) { }
        public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur) { }
        public void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur) { }
        public void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur) { }
        public void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur) { }
        public void CallBack_RenommerDiffusion(string idDiffusion, string nom) { }
        public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe) { }
        public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur) { }
        public void CallBack_SupprimerProgrammation(string identifiant) { }
        public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton) { }
        public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe) { }
        public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton) { }
        public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton) { }
        public void CallBack_EnregistrerTokensOAuth() { }
        public void CallBack_EnregistrerProprietesCenter(string cheminCenter) { }
        public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe) { }
        public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton) { }
        public void CallBack_DeverrouillerEmailSiErreurMessenger() { }
        public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe) { }
        public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur) { }
        public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur) { }
    }
}
