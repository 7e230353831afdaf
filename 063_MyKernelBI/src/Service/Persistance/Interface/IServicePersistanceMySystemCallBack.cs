/*
 * Defines the callbacks an implementer receives when shared objects change. These cover project
 * items, published models, correspondence tables, ETL management, diffusions, schedules, mail,
 * FTP, OneDrive, OAuth and connection settings, dashboards and projects. Lock and unlock come in
 * pairs, and most carry a Jeton for the modifying party. Structured payloads travel as
 * GroupePersistantBinaire. Every member returns void except one liveness query.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.Service.Streaming.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MyKernel.BI.Service.Persistance.Interface;

public interface IServicePersistanceMySystemCallBack
{
    /// <summary>
    /// The only member without the CallBack_ prefix, and it carries no payload.
    /// </summary>
    void OnFaulted();
    /// <summary>
    /// Delivers the changed folders as one binary persistent group together with the modifier's
    /// Jeton.
    /// </summary>
    void CallBack_ModificationModeleManagement(GroupePersistantBinaire dossiers,
        Jeton jetonModificateur);

    void CallBack_AjouterItemProjet(ConteneurCollaboratifDataContractData conteneur);
    void CallBack_SupprimerItemProjet(ConteneurCollaboratifDataContractData conteneur);
    void CallBack_VerrouillerItem(string idItem, Jeton jetonModificateur);
    void CallBack_DeverrouillerItem(string idItem, Jeton jetonModificateur);
    /// <summary>
    /// Locking the published models takes a Jeton, but the matching unlock below takes none.
    /// </summary>
    void CallBack_VerrouillerModelesPublied(Jeton jetonModificateur);
    void CallBack_DeverrouillerModelesPublied();
    void CallBack_RenommerTableCorrespondance(string ancienNom, string nouveauNom);
    void CallBack_SupprimerTableCorrespondance(string nomTableCorresp);
    void CallBack_AjouterTableCorrespondance(string tableNom, GroupePersistantBinaire groupe);
    void CallBack_EnregistrerTableCorrespondance(string tableNom, GroupePersistantBinaire groupe);
    void CallBack_DeverrouillerTablesCorrespondances(Jeton jetonModificateur);
    void CallBack_VerrouillerTablesCorrespondances(Jeton jetonModificateur);
    void CallBack_DeverrouillerGestionETL(Jeton jetonModificateur);
    void CallBack_VerrouillerGestionETL(Jeton jetonModificateur);
    /// <summary>
    /// Carries the item's new rights as a binary group, plus a context describing the kind of save.
    /// </summary>
    void CallBack_EnregistrerItem(string idItem, GroupePersistantBinaire nouveauxDroits, Jeton jetonModificateur,
        EnumContexteEnregistrement contexteEnregistrement);

    void CallBack_RenommerItem(string idItem, string nom);
    void CallBack_DemanderUtilisateurDeconnecter();
    void CallBack_AjouterDiffusion(ConteneurCollaboratifDataContractMessenger conteneur);
    void CallBack_SupprimerDiffusion(ConteneurCollaboratifDataContractMessenger conteneur);
    void CallBack_VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);
    void CallBack_DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);
    void CallBack_EnregistrerDiffusion(string idDiffusion, Jeton jetonModificateur);
    void CallBack_RenommerDiffusion(string idDiffusion, string nom);
    void CallBack_AjouterProgrammation(string nom, GroupePersistantBinaire groupe);
    void CallBack_EnregistrerProgrammation(string identifiant, GroupePersistantBinaire groupe, Jeton jetonModificateur);
    void CallBack_SupprimerProgrammation(string identifiant);
    void CallBack_NotifierServeurSMTP(GroupePersistantBinaire groupe);
    void CallBack_EnregistrerServeursFTP(GroupePersistantBinaire groupe, Jeton jeton);
    void CallBack_EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe, Jeton jeton);
    /// <summary>
    /// Carries no payload at all, unlike the other settings callbacks, which pass the new values.
    /// </summary>
    void CallBack_EnregistrerTokensOAuth();
    void CallBack_EnregistrerProprietesCenter(string cheminCenter);
    void CallBack_EnregistrerProprietesIdentifiantConnexion(GroupePersistantBinaire groupe);
    /// <summary>
    /// As with the published models, the lock takes a Jeton and the unlock that follows takes none.
    /// </summary>
    void CallBack_VerrouillerEmailSiErreurMessenger(Jeton jeton);
    void CallBack_DeverrouillerEmailSiErreurMessenger();
    void CallBack_EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe);
    /// <summary>
    /// The only callback that returns a value, so the implementer's answer goes back to the caller.
    /// </summary>
    bool CallBack_IsUtilisateurVivant();
    void CallBack_ModifierProgrammation(string nomProgrammation, Jeton jeton);
    void CallBack_VerrouillerDashboard(string idDashboard, Jeton jetonModificateur);
    void CallBack_DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur);
    /// <summary>
    /// Reports which project changed, the origin of the change and the modifier's Jeton in one
    /// call.
    /// </summary>
    void CallBack_ProjetModified(string nomProjet, EnumProjetOrigineModification origineModification, Jeton jetonModificateur);
}
