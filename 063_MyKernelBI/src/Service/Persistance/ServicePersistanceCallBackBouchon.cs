using MyIdentity.BI.Service.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using System.ServiceModel;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance
{
    /// <summary>
    /// Callbacks run on a pool thread rather than the captured UI context, so a UI thread blocked
    /// waiting on a service call cannot deadlock with the server's callback.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed class ServicePersistanceCallBackBouchon : IAuthentificationPersistanceMySystemCallback,
        IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack
    {
        /// <summary>
        /// Decides whether the disconnect request shows the save-and-close message.
        /// </summary>
        private readonly bool bouchonProjetDC;

        public ServicePersistanceCallBackBouchon(bool isBouchonProjetDC)
        {
            bouchonProjetDC = isBouchonProjetDC;
        }

        public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur)
        {
        }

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

        public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement)
        {
        }

        public void CallBack_RenommerItem(string idItem, string nom)
        {
        }

        /// <summary>
        /// Only in project mode is the user asked to save and close; otherwise the request is
        /// silently ignored.
        /// </summary>
        public void CallBack_DemanderUtilisateurDeconnecter()
        {
            // Runs on a non-UI thread (see CallbackBehavior), so Prompt must be able to display
            // from there.
#if PRODUIT_STUDIO
            if (bouchonProjetDC)
                Prompt.ShowInformation(
                    string.Format(Traduction.rs_EnregistrerEtFermer,
                        Editeur.GetNomProduit(EnumProduit.MyStudio, true, EnumGamme.TelbeZa)));
#endif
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

        public void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe,
            Jeton jetonModificateur)
        {
        }

        public void CallBack_SupprimerProgrammation(string identifiant)
        {
        }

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

        /// <summary>
        /// Channel faults are ignored; no reconnection is attempted here.
        /// </summary>
        public void OnFaulted()
        {
        }

        /// <summary>
        /// Always answers alive so the server never treats this client as dead.
        /// </summary>
        public bool CallBack_IsUtilisateurVivant()
        {
            return true;
        }

        public void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton)
        {
        }

        public void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }

        public void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur)
        {
        }

        public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification,
            Jeton jetonModificateur)
        {
        }

        public void CallBack_IsAlive()
        {
        }
        
        public void CallBack_DeconnecterUtilisateur()
        {
        }
    }
}
