/*
 * Declares the WCF operations that announce shared-state changes to the implementer: items,
 * distributions, correspondence tables, schedules, dashboards and server settings being added,
 * saved, renamed, deleted, locked or unlocked. It extends IServicePersistanceMySystemCallBack and
 * inherits that interface's operations as well. Each operation's Name fixes its wire name, so the
 * C# method can be renamed safely, but changing a Name breaks any peer that still expects the old
 * one. Every operation here is one-way except IsUserAliveCallback, which returns a bool.
 */
using System.ServiceModel;

using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.Service.Persistance.Interface
{
    /// <summary>
    /// Represents a callback interface for receiving asynchronous operations.
    /// </summary>
    public interface IPersistanceMySystemServiceContractCallBack : IServicePersistanceMySystemCallBack
    {
        /// <summary>
        /// Called when the model management is modified.
        /// </summary>
        /// <param name="dossiers">A dictionary containing the modified folders.</param>
        /// <param name="jetonModificateur">The token of the modifier.</param>
        [OperationContract(IsOneWay = true, Name = "ModelManagementModifiedCallback")]
        void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers, Jeton jetonModificateur);

        /// <summary>
        /// The container carries the added project item. Because the operation is one-way, the
        /// caller gets no reply and does not see exceptions thrown by the handler.
        /// </summary>
        [OperationContract(IsOneWay = true, Name ="AddProjectItemCallback")]
        void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur);

        /// <summary>
        /// Uses the same container type as the add notification, so the receiver can find the item
        /// to remove from the container's data.
        /// </summary>
        [OperationContract(IsOneWay = true, Name ="DeleteProjectItemCallback")]
        void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur);

        /// <summary>
        /// This operation and the unlock below form a pair. The item id says which item changed
        /// state, and the modifier's token says who took or released the lock.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "LockProjectItemCallback")]
        void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "UnlockProjectItemCallback")]
        void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur);

        /// <summary>
        /// Unlike the matching unlock operation, this one carries the token of the modifier who
        /// holds the lock.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "LockPublishedModelCallback")]
        void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur);

        /// <summary>
        /// Takes no arguments, so the receiver learns only that the published-model lock was
        /// released, not who released it.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "UnlockPublishedModelCallback")]
        void CallBack_DeverrouillerModelesPublied();

        /// <summary>
        /// Both names are sent so the receiver can find the table under its old name before it
        /// applies the new one.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "RenameCorrespondanceTablesCallback")]
        void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom);

        [OperationContract(IsOneWay = true, Name = "DeleteCorrespondanceTableCallback")]
        void CallBack_SupprimerTableCorrespondance(string nomTableCorresp);

        /// <summary>
        /// Add and save both send the table name with its serialized group, so the receiver can
        /// rebuild the table's contents from the message alone.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "AddCorrespondanceTableCallback")]
        void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe);

        [OperationContract(IsOneWay = true, Name = "SaveCorrespondanceTableCallback")]
        void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe);

        [OperationContract(IsOneWay = true, Name = "UnlockCorrespondanceTablesCallback")]
        void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "LockCorrespondanceTablesCallback")]
        void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "UnlockGestionETLCallback")]
        void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "LockGestionETLCallback")]
        void CallBack_VerrouillerGestionETL(Jeton jetonModificateur);

        /// <summary>
        /// Besides the item id and token, this sends the new rights group and an enum that gives
        /// the context of the save.
        /// </summary>
        [OperationContract(IsOneWay = true, Name ="SaveProjectItemCallback")]
        void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits,Jeton jetonModificateur,EnumContexteEnregistrement contexteEnregistrement);

        [OperationContract(IsOneWay = true, Name = "RenameProjectItemCallback")]
        void CallBack_RenommerItem(string idItem, string nom);

        /// <summary>
        /// Takes no arguments: the request carries no token or reason.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "RequestDisconnectCallback")]
        void CallBack_DemanderUtilisateurDeconnecter();

        /// <summary>
        /// Distributions use the messenger container type, not the data container used for project
        /// items.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "AddDistributionCallback")]
        void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur);

        [OperationContract(IsOneWay = true, Name = "DeleteDistributionCallback")]
        void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur);

        [OperationContract(IsOneWay = true, Name = "LockDistributionCallback")]
        void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "UnlockDistributionCallback")]
        void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);

        /// <summary>
        /// Unlike the item save operation, this sends only the id and token, without any serialized
        /// group.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SaveDistributionCallback")]
        void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "RenameDistributionCallback")]
        void CallBack_RenommerDiffusion(string idDiffusion, string nom);

        [OperationContract(IsOneWay = true, Name = "AddScheduleCallback")]
        void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe);

        /// <summary>
        /// Identifies the schedule by an identifier, while the add operation above sends a name.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SaveScheduleCallback")]
        void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "RemoveScheduleCallback")]
        void CallBack_SupprimerProgrammation(string identifiant);

        [OperationContract(IsOneWay = true, Name = "NotifySMTPServerCallback")]
        void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe);

        [OperationContract(IsOneWay = true, Name = "SaveFTPServersCallback")]
        void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton);

        [OperationContract(IsOneWay = true, Name = "SaveOneDrivesPropertiesCallback")]
        void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton);

        /// <summary>
        /// Takes no arguments, so the receiver gets no token data in the message itself.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SaveOauthTokensCallback")]
        void CallBack_EnregistrerTokensOAuth();

        /// <summary>
        /// Sends only a path string, not a serialized group.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SaveCenterPropertiesCallback")]
        void CallBack_EnregistrerProprietesCenter(string cheminCenter);

        [OperationContract(IsOneWay = true, Name = "SaveConnectIdPropertiesCallback")]
        void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe);

        [OperationContract(IsOneWay = true, Name = "LockEmailErrorCallback")]
        void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton);

        /// <summary>
        /// Like the published-model unlock, this release carries no token.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "UnlockEmailErrorCallback")]
        void CallBack_DeverrouillerEmailSiErreurMessenger();

        [OperationContract(IsOneWay = true, Name = "SaveEmailErrorCallback")]
        void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe);

        /// <summary>
        /// This is the only request-reply operation. The caller waits for the bool, and if the
        /// implementer does not answer, the call ends in a timeout or fault rather than a false
        /// result.
        /// </summary>
        [OperationContract(Name ="IsUserAliveCallback")]
        bool CallBack_IsUtilisateurVivant();

        /// <summary>
        /// Identifies the schedule by name, together with the modifier's token.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "ModifyScheduleCallback")]
        void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton);

        /// <summary>
        /// Dashboards follow the same lock and unlock pattern as project items: an id plus the
        /// modifier's token.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "LockDashboardCallback")]
        void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur);

        [OperationContract(IsOneWay = true, Name = "UnlockDashboardCallback")]
        void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur);
    }
}
