using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// Tells the other sessions of a project, through their callback streams, that an item of it was saved, renamed or
/// deleted, with the rights that the item now carries, and the project settings that a session changed.
/// </summary>
internal static partial class PersistanceSessionRegistry
{
    internal static void EnregistrerPermission(string idItem, string nomItem, GroupePersistantBinaire nouveauxDroits, Jeton jeton, ItemPersistantBinaire item = default,
        EnumContexteEnregistrement contexte = EnumContexteEnregistrement.EnregistrementData)
    {
        Notifier(jeton, new CallBackResponsePersistanceMySystem
        {
            EnregistrerItem = new CallBack_EnregistrerItemProto { IdItem = idItem, NouveauxDroits = nouveauxDroits.ToProto(), JetonModificateur = jeton.ToProto(), ContexteEnregistrement = contexte.ToProto() }
        });
    }

    internal static void EnregistrerPermissionDiffusion(string nomDiffusion, string idDiffusion, Jeton jeton, GroupePersistantBinaire groupe, string nomDossier) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem { EnregistrerDiffusion = new CallBack_DiffusionProto { IdDiffusion = idDiffusion, JetonModificateur = jeton.ToProto() } });

    internal static void ModifierLibelle(string identifiant, string nouveauNom, Jeton jeton) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem { RenommerDiffusion = new CallBack_RenommerDiffusionProto { IdDiffusion = identifiant, Nom = nouveauNom } });

    internal static void SupprimerAssociation(EnumItemProjetType type, string identifiant, string idParent, Jeton jeton)
    {
        Notifier(jeton, new CallBackResponsePersistanceMySystem
        {
            SupprimerItemProjet = new CallBack_ItemProjetProto
            {
                Conteneur = new ConteneurCollaboratifProto
                {
                    ItemProjetType = (EnumItemProjetTypeProto)(int)type,
                    Base = new BaseProto { Identifiant = identifiant ?? string.Empty, IdentifiantParent = idParent ?? string.Empty, JetonModificateur = jeton.ToProto() }
                }
            }
        });
    }

    internal static void SupprimerPermissionDepuisDescendant(string identifiant, bool isDossier, Jeton jeton) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem
        {
            SupprimerDiffusion = new CallBack_ConteneurDiffusionProto
            {
                Conteneur = new ConteneurCollaboratifDataContractMessengerProto { IsDossier = isDossier, Base = new BaseProto { Identifiant = identifiant ?? string.Empty, JetonModificateur = jeton.ToProto() } }
            }
        });

    internal static void EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe, CleSession cleSession) =>
        NotifierDepuis(cleSession, new CallBackResponsePersistanceMySystem { EnregistrerEmailErreurParDefaut = new CallBack_GroupeProto { Groupe = groupe.ToProto() } });

    internal static void EnregistrerIdentifiantConnexion(GroupePersistantBinaire groupe, CleSession cleSession) =>
        NotifierDepuis(cleSession, new CallBackResponsePersistanceMySystem { EnregistrerProprietesIdentifiantConnexion = new CallBack_GroupeProto { Groupe = groupe.ToProto() } });

    internal static void EnregistrerProprietesOneDrives(GroupePersistantBinaire proprietes, CleSession cleSession) =>
        NotifierDepuis(cleSession, jeton => new CallBackResponsePersistanceMySystem { EnregistrerProprietesOneDrives = new CallBack_GroupeJetonProto { Groupe = proprietes.ToProto(), Jeton = jeton.ToProto() } });

    internal static void EnregistrerProprietesCenter(string cheminCenter, CleSession cleSession) =>
        NotifierDepuis(cleSession, new CallBackResponsePersistanceMySystem { EnregistrerProprietesCenter = new CallBack_EnregistrerProprietesCenterProto { CheminCenter = cheminCenter ?? string.Empty } });

    internal static void NotifierSMTP(GroupePersistantBinaire groupe, Jeton jeton) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem { NotifierServeurSMTP = new CallBack_GroupeProto { Groupe = groupe.ToProto() } });

    private static void NotifierDepuis(CleSession cleSession, CallBackResponsePersistanceMySystem reponse) => NotifierDepuis(cleSession, _ => reponse);

    /// <summary>
    /// The project's other sessions, from the session that made the change.
    /// </summary>
    private static void NotifierDepuis(CleSession cleSession, System.Func<Jeton, CallBackResponsePersistanceMySystem> reponse)
    {
        Jeton jeton = GetCallBackHandler(cleSession)?.GetJeton();
        if (jeton != null)
            Notifier(jeton, reponse(jeton));
    }

    /// <summary>
    /// Every open session of the modifier's project but the modifier's own.
    /// </summary>
    private static void Notifier(Jeton jeton, CallBackResponsePersistanceMySystem reponse)
    {
        List<KeyValuePair<CleSession, CallBackPersistanceHandler>> handlers;
        lock (verrouSessions)
            handlers = sessions.Where(x => x.Value.GetJeton()?.NomProjet == jeton?.NomProjet && !EstMemeSession(x.Value.GetJeton(), jeton)).ToList();
        foreach (var (cle, handler) in handlers)
        {
            handler.WriteCallback(reponse);
            GetMiroir(cle)?.WriteCallback(reponse);
        }
    }
}
