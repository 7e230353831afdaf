using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using TelbeZa.RPC;
using VelmeRex.BI.Classe;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// The dashboards and diffusions that a session holds locked (one holder per item), the session's active project,
/// and the notices of added diffusions, changed schedules and renamed dashboards sent to the project's other sessions.
/// </summary>
internal static partial class PersistanceSessionRegistry
{
    private static readonly Dictionary<string, Jeton> dashboardsVerrouilles = new Dictionary<string, Jeton>();

    private static readonly Dictionary<string, Jeton> diffusionsVerrouillees = new Dictionary<string, Jeton>();

    /// <summary>
    /// The session's handler; its persistence is the project the session opened.
    /// </summary>
    internal static CallBackPersistanceHandler GetServeurSession(CleSession cleSession) =>
        GetCallBackHandler(cleSession) ?? throw new System.InvalidOperationException(Traduction.rs_ErreurSessionServeur);

    internal static void VerrouillerDashBoard(string idDashboard, Jeton jeton)
    {
        if (VerrouillerItem(dashboardsVerrouilles, idDashboard, jeton))
            Notifier(jeton, new CallBackResponsePersistanceMySystem { VerrouillerDashboard = new CallBack_DashboardProto { IdDashboard = idDashboard, JetonModificateur = jeton.ToProto() } });
    }

    internal static void DeverrouillerDashBoard(string idDashboard, Jeton jeton)
    {
        if (DeverrouillerItem(dashboardsVerrouilles, idDashboard, jeton))
            Notifier(jeton, new CallBackResponsePersistanceMySystem { DeverrouillerDashboard = new CallBack_DashboardProto { IdDashboard = idDashboard, JetonModificateur = jeton.ToProto() } });
    }

    internal static Dictionary<string, Jeton> GetDashboardsVerrouilled()
    {
        lock (dashboardsVerrouilles)
            return new Dictionary<string, Jeton>(dashboardsVerrouilles);
    }

    internal static void VerrouillerDiffusion(string idDiffusion, Jeton jeton)
    {
        if (VerrouillerItem(diffusionsVerrouillees, idDiffusion, jeton))
            Notifier(jeton, new CallBackResponsePersistanceMySystem { VerrouillerDiffusion = new CallBack_DiffusionProto { IdDiffusion = idDiffusion, JetonModificateur = jeton.ToProto() } });
    }

    internal static void DeverrouillerDiffusion(string idDiffusion, Jeton jeton)
    {
        if (DeverrouillerItem(diffusionsVerrouillees, idDiffusion, jeton))
            Notifier(jeton, new CallBackResponsePersistanceMySystem { DeverrouillerDiffusion = new CallBack_DiffusionProto { IdDiffusion = idDiffusion, JetonModificateur = jeton.ToProto() } });
    }

    internal static Dictionary<string, Jeton> GetDiffusionsVerrouillees()
    {
        lock (diffusionsVerrouillees)
            return new Dictionary<string, Jeton>(diffusionsVerrouillees);
    }

    /// <summary>
    /// The item goes to the token unless another session holds it.
    /// </summary>
    private static bool VerrouillerItem(Dictionary<string, Jeton> verrous, string id, Jeton jeton)
    {
        lock (verrous)
        {
            if (verrous.TryGetValue(id, out var detenteur) && !EstMemeSession(detenteur, jeton))
                return false;
            verrous[id] = jeton;
            return true;
        }
    }

    /// <summary>
    /// Only the session that holds the item releases it.
    /// </summary>
    private static bool DeverrouillerItem(Dictionary<string, Jeton> verrous, string id, Jeton jeton)
    {
        lock (verrous)
            return verrous.TryGetValue(id, out var detenteur) && EstMemeSession(detenteur, jeton) && verrous.Remove(id);
    }

    internal static void AjouterDiffusionPersistanceMySystem(EnumTypeDiffusion type, bool isDossier, string id, string idParent, Jeton jeton, GroupePersistantBinaire groupe) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem
        {
            AjouterDiffusion = new CallBack_ConteneurDiffusionProto
            {
                Conteneur = new ConteneurCollaboratifDataContractMessengerProto
                {
                    TypeDiffusion = type.ToProto(),
                    IsDossier = isDossier,
                    Base = new BaseProto { Item = groupe.ToProto(), Identifiant = id ?? string.Empty, IdentifiantParent = idParent ?? string.Empty, JetonModificateur = jeton.ToProto() }
                }
            }
        });

    internal static void NotifierProjet(Jeton jeton, CallBackResponsePersistanceMySystem reponse) => Notifier(jeton, reponse);

    internal static void CallClientsPourNotificationProgrammation(string nomProgrammation, Jeton jeton) =>
        Notifier(jeton, new CallBackResponsePersistanceMySystem { ModifierProgrammation = new CallBack_ModifierProgrammationProto { NomProgrammation = nomProgrammation ?? string.Empty, Jeton = jeton.ToProto() } });

    /// <summary>
    /// The served project's cached dashboard (or folder) takes its new name.
    /// </summary>
    internal static void ModifierNomDashboardInDetailsProjet(string identifiant, string nouveauNom, Jeton jeton)
    {
        if (!ProjectServerCache.GetProjet(jeton.NomProjet).TryGetRetour(out var projet))
            return;
        lock (projet.LockInstance)
        {
            var dashboard = projet.Dashboards.EnumererDashboardBase().FirstOrDefault(x => x.Identifiant == identifiant);
            if (dashboard != null)
                dashboard.Nom = nouveauNom;
        }
    }
}
