/*
 * Implements the persistence callback contract with methods that take each notification and
 * discard it. Every void method has an empty body, so no argument, whether a null string or a
 * Jeton, is read, stored or checked, and these bodies raise no exception. The one method that
 * returns a value, CallBack_IsUtilisateurVivant, returns a fixed true. The class has no fields, so
 * calls share no state and may come in any order or any number of times with the same result.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;





namespace TelbeZa.Obsolete.Service
{
    /// <summary>
    /// The class is sealed and has default internal access, so only its own assembly can use it and
    /// nothing can derive from it. An instance fits wherever
    /// IPersistanceMySystemServiceContractCallBack is expected.
    /// </summary>
    sealed class ServicePersistanceCallBackBouchonCore : IPersistanceMySystemServiceContractCallBack
    {





        #region IPersistanceMySystemServiceContractCallBack


        /// <summary>
        /// The binary group and the token passed in are neither kept nor disposed, so they stay
        /// owned by the caller.
        /// </summary>
        public void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur)
        {
        }

        public void CallBack_AjouterItemProjet(MyKernel.BI.BI.Classe.ConteneurCollaboratifDataContractData conteneur)
        {
        }

        public void CallBack_SupprimerItemProjet(MyKernel.BI.BI.Classe.ConteneurCollaboratifDataContractData conteneur)
        {
        }

        /// <summary>
        /// Lock and unlock notifications for items, diffusions, dashboards and correspondence
        /// tables are all empty. No record is kept of which item is locked or by which token, so an
        /// unlock without a prior lock has no effect.
        /// </summary>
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

        /// <summary>
        /// The EnumContexteEnregistrement argument is never inspected, so every recording context
        /// gives the same outcome: nothing happens.
        /// </summary>
        public void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur, EnumContexteEnregistrement contexteEnregistrement)
        {
        }

        public void CallBack_RenommerItem(string idItem, string nom)
        {
        }

        public void CallBack_DemanderUtilisateurDeconnecter()
        {
        }

        public void CallBack_AjouterDiffusion(MyKernel.BI.BI.Classe.ConteneurCollaboratifDataContractMessenger conteneur)
        {
        }

        public void CallBack_SupprimerDiffusion(MyKernel.BI.BI.Classe.ConteneurCollaboratifDataContractMessenger conteneur)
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

        /// <summary>
        /// The SMTP, FTP and other connection settings groups received from here down are dropped,
        /// and nothing is persisted from them.
        /// </summary>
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
        /// A fault notification triggers nothing, and no state is reset because the class holds
        /// none.
        /// </summary>
        public void OnFaulted()
        {
        }

        public bool CallBack_IsUtilisateurVivant()
        {
            // A liveness query answered by this object never reports the user as gone, whatever
            // the session state.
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

        /// <summary>
        /// The modification origin and the token are ignored, so a project change from any source
        /// is handled the same way.
        /// </summary>
        public void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur)
        {
        }


        #endregion




    }
}
