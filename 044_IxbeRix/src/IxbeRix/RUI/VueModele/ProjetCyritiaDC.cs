/*
 * View model for one project in a Cyritia list, built on GestionEtlBaseVM over ProgrammeEtlRunVM
 * items, and also the WCF callback target for several persistence and authentication contracts.
 * InitialiserCommunication runs its body once: base initialisation, loading the ETLs, then
 * filtering the ETLs collection's default WPF view by TexteRecherche. GetProgrammeETL builds a run
 * view model only for programmes the logged-in user may use. Most callbacks have empty bodies.
 * Project modification, disconnection requests and channel faults are routed to the parent
 * CyritiaDC, whose selected project re-checks its connection through MyAppDispatcherHelper.
 */
using MyCore.FW.Helper;
using MyData.BI.Classe;
using IxbeRix.RUI.Vue.Fenetres;
using IxbeRix.RUI.VueModele;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace IxbeRix.RUI.VueModele
{
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class ProjetCyritiaDC : GestionEtlBaseVM<ProgrammeEtlRunVM>, IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack
    {
        /// <summary>
        /// Parent view model from the constructor; the callbacks use its SelectedProjet, Projets
        /// and SelectProjetCommand rather than this instance's own state.
        /// </summary>
        private readonly CyritiaDC _cyritia;

        /// <summary>
        /// Only code in the same assembly can create it; the third base argument is always false
        /// here.
        /// </summary>
        internal ProjetCyritiaDC(CyritiaDC cyritia, ProjetData projet, SourceProjetClient source)
            : base(projet, source, false)
        {
            _cyritia = cyritia;
        }

        /// <summary>
        /// Set only after the filtered view is configured, so a second InitialiserCommunication
        /// call does nothing.
        /// </summary>
        private bool _isInitialise;

        /// <summary>
        /// Null until InitialiserCommunication has run, so TexteRecherche must not be set before
        /// then, because its setter calls Refresh on this view.
        /// </summary>
        private ICollectionView _vueETLs;

        /// <summary>
        /// Starts empty rather than null, so FiltrerETL always passes a string to IsMatchRecherche.
        /// </summary>
        private string _texteRecherche = string.Empty;

        public string TexteRecherche
        {
            get
            {
                return _texteRecherche;
            }

            // There is no equality check, so every assignment refreshes the view and raises the
            // notification, even with the same text.
            set
            {
                _texteRecherche = value;
                // Refresh makes the view run FiltrerETL again on each ETL, so the visible list
                // follows the new text immediately.
                _vueETLs.Refresh();
                OnPropertyChanged(ProprieteTexteRecherche);
            }
        }

        /// <summary>
        /// Property name passed to OnPropertyChanged; it is computed once from an expression so it
        /// follows a rename of TexteRecherche.
        /// </summary>
        private static readonly string ProprieteTexteRecherche;

        static ProjetCyritiaDC()
        {
            ProprieteTexteRecherche = ReflexionHelper<ProjetCyritiaDC>.GetNomMembreAvecAjout(projet => projet.TexteRecherche);
        }

        private ICommand _voirJournalCommand;

        public ICommand VoirJournalCommand
        {
            get
            {
                // Created lazily on first read and reused afterwards; no can-execute function is
                // supplied.
                return _voirJournalCommand ?? (_voirJournalCommand = new DelegateCommand<ProgrammeEtlRunVM>(VoirJournal, default(Func<ProgrammeEtlRunVM, bool>), false));
            }
        }

        private void VoirJournal(ProgrammeEtlRunVM programme)
        {
            // The programme becomes the selected ETL before its journal window opens, so the
            // selection matches the journal shown.
            SelectedETL = programme;
            WindowManager.ShowWindow(new FormJournal(programme), programme, true, true);
        }

        internal override void InitialiserCommunication()
        {
            if (!_isInitialise)
            {
                // Order matters: base communication first, then InitialiserETLs fills ETLs, and
                // only then is the view taken from that collection.
                base.InitialiserCommunication();
                InitialiserETLs();
                // GetDefaultView returns the collection's shared default view, so the filter also
                // applies to any binding that uses that default view.
                _vueETLs = System.Windows.Data.CollectionViewSource.GetDefaultView(ETLs);
                _vueETLs.Filter = FiltrerETL;
                _isInitialise = true;
            }
        }

        /// <summary>
        /// Each element of the view is assumed to be a ProgrammeEtlRunVM; the cast throws for any
        /// other type.
        /// </summary>
        private bool FiltrerETL(object element)
        {
            return ((ProgrammeEtlRunVM)element).IsMatchRecherche(TexteRecherche, false);
        }

        /// <summary>
        /// Returns null for a programme the logged-in user may not use; otherwise builds a run view
        /// model from the account edition, the programme, this instance and _Source.
        /// </summary>
        protected override ProgrammeEtlRunVM GetProgrammeETL(ProgrammeEtl program)
        {
            if (_Projet.GestionUtilisateurs.CanUtilisateurUtiliserEtl(program, _Source.UtilisateurLogged))
            {
                return new ProgrammeEtlRunVM(_Source.PersistanceProjet.InfoCompte.Edition, program, this, _Source);
            }
            else
            {
                return null;
            }
        }

        protected override void FinaliserSelectedETL()
        {
            // Does nothing when no ETL is selected.
            SelectedETL?.Initialiser();
        }

        #region IAuthentificationPersistanceMySystemCallback Membres

        /// <summary>
        /// Handlers with empty bodies acknowledge the notification and change nothing on this view
        /// model.
        /// </summary>
        public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur)
        {
        }

        #endregion

        #region IPersistanceMySystemServiceContractCallBack Membres

        public void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur)
        {
        }

        public void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur)
        {
        }

        public void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur)
        {
        }

        public void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerModelesPublied()
        {
        }

        public void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom)
        {
        }

        public void CallBack_SupprimerTableCorrespondance(string nomTableCorresp)
        {
        }

        public void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur)
        {
        }

        public void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur)
        {
        }

        public void CallBack_VerrouillerGestionETL(Jeton jetonModificateur)
        {
        }

        public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrementF)
        {
        }

        public void CallBack_RenommerItem(string idItem, string nom)
        {
        }

        public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }

        /// <summary>
        /// Ignores notifications for any project other than the parent's selected one; the name
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur)
        {
            if (nomProjet != _cyritia.SelectedProjet._Projet.Nom)
            {
                return;
            }
            // The user is always informed before any reconnection, with a message built from the
            // origin and the modifying user's token.
            Prompt.ShowInformation(origineModification.ToMessageProjetModifiedConsequence(EnumProduit.Cyritia, jetonModificateur));
            // Only a backup restore, a project merge or a folder import trigger a connection
            // check. That check passes true, so it also re-selects the first project. Any other
            // origin only shows the message.
            switch (origineModification)
            {
                case EnumProjetOrigineModification.RestoreBackup:
                case EnumProjetOrigineModification.FusionProjet:
                case EnumProjetOrigineModification.ImportDossier:
                    {
                        _cyritia.SelectedProjet.VerifierConnexion(true);
                        break;
                    }
            }
        }

        public void CallBack_DemanderUtilisateurDeconnecter()
        {
            try
            {
                // Any exception from building or showing the message is logged and displayed here
                // instead of propagating back through the service callback.
                Prompt.ShowInformation(string.Format(Traduction.rs_EnregistrerEtFermer, Editeur.GetNomProduit(EnumProduit.CyriTiaStudio, true)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                Prompt.ShowException(ex);
            }
        }

        public void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
        {
        }

        public void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur)
        {
        }

        public void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur)
        {
        }

        public void CallBack_RenommerDiffusion(string idDiffusion, string nom)
        {
        }

        public void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur)
        {
        }

        public void CallBack_SupprimerProgrammation(string identifiant)
        {
        }

        #region Messenger

        public void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton)
        {
        }

        public void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton)
        {
        }

        public void CallBack_EnregistrerTokensOAuth()
        {
        }

        public void CallBack_EnregistrerProprietesCenter(string cheminCenter)
        {
        }

        public void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe)
        {
        }

        public void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton)
        {
        }

        public void CallBack_DeverrouillerEmailSiErreurMessenger()
        {
        }

        public void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe)
        {
        }

        #endregion

        #endregion

        #region IServiceAuthentificationCallBack membres

        public void OnFaulted()
        {
            // A faulted channel only re-checks the connection and keeps the current project
            // selection.
            VerifierConnexion(false);
        }

        /// <summary>
        /// Because callbacks run without the synchronization context, the work is handed to
        /// MyAppDispatcherHelper.BeginInvoquer at ContextIdle priority. It acts on the parent's
        /// selected project, which may be another instance than this one.
        /// </summary>
        private void VerifierConnexion(bool selectionnerPremierProjet)
        {
            MyAppDispatcherHelper.BeginInvoquer(new Action(delegate ()
            {
                _cyritia.SelectedProjet.VerifierSiToujoursConnecte();
                if (selectionnerPremierProjet)
                {
                    // FirstOrDefault gives null when the parent has no projects, and the command
                    // is still executed with that null.
                    _cyritia.SelectProjetCommand.Execute(_cyritia.Projets.FirstOrDefault());
                }
            }), DispatcherPriority.ContextIdle);
        }

        public bool CallBack_IsUtilisateurVivant()
        {
            // Liveness probe: the client always answers that the user is alive.
            return true;
        }

        #endregion

        #region IServicePersistanceMySystemCallBack

        public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton)
        {
        }

        #endregion

        #region IPersistanceMySystemServiceContractCallBack membres

        public void CallBack_IsAlive()
        {
        }

        public void CallBack_DeconnecterUtilisateur()
        {
            // A forced disconnection re-checks the connection and then selects the first project
            // of the parent list.
            VerifierConnexion(true);
        }

        #endregion
    }
}
