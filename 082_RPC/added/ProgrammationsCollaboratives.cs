using System.Linq;
using MyKernel.BI.BI.Classe;
using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// A project's schedules saved, renamed or removed by a session: announced to the project's other sessions, and the
/// scheduler's view of the served project read again on its next use.
/// </summary>
internal sealed class VerrouillageCollaboratifMySystem
{
    internal static readonly VerrouillageCollaboratifMySystem Instance = new VerrouillageCollaboratifMySystem();

    internal void VerrouillerProgrammation(string nom, GroupePersistantBinaire groupe, Jeton jeton) =>
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { AjouterProgrammation = new CallBack_AjouterProgrammationProto { Nom = nom ?? string.Empty, Groupe = groupe.ToProto() } });

    internal void VerrouillerTous(string identifiant, GroupePersistantBinaire groupe, Jeton jeton) =>
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { EnregistrerProgrammation = new CallBack_EnregistrerProgrammationProto { Identifiant = identifiant ?? string.Empty, Groupe = groupe.ToProto(), JetonModificateur = jeton.ToProto() } });
}

/// <summary>
/// The served projects as a session sees them: its own project's name, and the scheduler's projects following a schedule's change.
/// </summary>
internal sealed class GestionProjetsSession(string nomProjet)
{
    internal string NomProjet { get; } = nomProjet;

    internal void RenommerProgrammationDansTousLesProjets(string nomProjet, string nouveauNom, string identifiant) => ProgrammationScheduler.OublierProjet(nomProjet);

    internal void RetirerProgrammatioBDansTousLesProjets(string nomProjet, string identifiant) => ProgrammationScheduler.OublierProjet(nomProjet);
}

internal static class CleSessionProgrammations
{
    extension(CleSession cleSession)
    {
        internal VerrouillageCollaboratifMySystem VerrouillageCollaboratifMySystem
        {
            get
            {
                PersistanceSessionRegistry.GetServeurSession(cleSession);
                return VerrouillageCollaboratifMySystem.Instance;
            }
        }

        internal GestionProjetsSession GererProjets => new GestionProjetsSession(PersistanceSessionRegistry.GetServeurSession(cleSession).GetJeton().NomProjet);
    }
}

internal sealed partial class ProjetCollaboratif
{
    internal void RetirerProgrammation(string identifiant, Jeton jeton) =>
        PersistanceSessionRegistry.NotifierProjet(jeton, new CallBackResponsePersistanceMySystem { SupprimerProgrammation = new CallBack_SupprimerProgrammationProto { Identifiant = identifiant ?? string.Empty } });
}

internal static partial class ProgrammationScheduler
{
    /// <summary>The scheduler's loaded views of the named project are dropped, so that its next run reads the schedules as saved.</summary>
    internal static void OublierProjet(string nomProjet)
    {
        lock (LockDicProjetAdmin)
        {
            foreach (SourceProjetServeur source in DicServeursProjetProgrammation.Keys.Where(x => x.Nom == nomProjet).ToList())
                DicServeursProjetProgrammation.Remove(source);
        }
    }
}

namespace MyServer.RPC.Helper
{
    internal static class VerrouillageCollaboratifHelper
    {
        internal static RetourAvecErreur GenererEventCollaboratifProgrammation(string nomProjet, string nom, string identifiant, GroupePersistantBinaire groupe)
        {
            ProgrammationScheduler.OublierProjet(nomProjet);
            return RetourAvecErreur.OperationReussie;
        }
    }
}
