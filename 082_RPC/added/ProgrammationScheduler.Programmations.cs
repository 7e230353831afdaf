using System.Diagnostics;
using Grpc.Core;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyServer.RPC.ServiceProgrammation;
using TelbeZa.RPC;

// What ProgrammationScheduler and ServiceProgrammationServeur call: the project of a source
// loaded once with its ETL programmes, distributions and plannings, the plannings started, the subscribed
// sessions told of each start and end, a command line run as a process, and the running plannings listed.
internal static partial class ProgrammationScheduler
{
    /// <summary>Temporary error logs of a run, found in the planning's CheminLogTempErreur and mailed on failure.</summary>
    private const string FichierFullPathJournalPatch = "Journal.log";
    private const string FichierFullPathJournalJsonPatch = "Journal.json";
    private const string FichierFullPathJournalModeleErreurJsonPatch = "JournalModeleErreur.json";

    /// <summary>The project of a source as the scheduler runs it, kept until the cache is emptied or it is reloaded.</summary>
    private static RetourAvecErreur<ProjetAdministrator> GetAdministration(SourceProjetServeur source, bool isRecharger)
    {
        lock (LockDicProjetAdmin)
        {
            if (!isRecharger && DicServeursProjetProgrammation.TryGetValue(source, out ProjetAdministrator existant))
            {
                return RetourAvecErreurHelper.Create(existant);
            }

            // The served source already holds the project as the server serves it, so the planning's view is loaded
            // through a source of its own on the same configuration.
            SourceProjetServeur sourceProgrammation = new SourceProjetServeur(EnumProduit.Server, source.Configuration, source.Nom, new InfoCompte());
            RetourAvecErreur<Projet> retourProjet = sourceProgrammation.PersistanceProjet.CreerProjet(new ProjetAdministrator(EnumProduit.Administrator));
            if (!retourProjet.IsOperationReussie)
            {
                return retourProjet.ToRetour<ProjetAdministrator>();
            }

            ProjetAdministrator projet = (ProjetAdministrator)retourProjet.Retour;
            PersistanceMySystemClientProgramation persistance = (PersistanceMySystemClientProgramation)sourceProgrammation.PersistanceProjet.GetPersistance();
            IRetourAvecErreur retour = persistance.ChargerETLs(projet.ProgrammesETLs);
            if (retour.IsOperationReussie)
            {
                retour = persistance.ChargerDiffusions(projet.ProjetMessenger, sourceProgrammation);
            }

            if (retour.IsOperationReussie)
            {
                retour = persistance.ChargerProgrammations(projet, projet, true);
            }

            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<ProjetAdministrator>();
            }

            DicServeursProjetProgrammation[source] = projet;
            return RetourAvecErreurHelper.Create(projet);
        }
    }

    /// <summary>Each planning starts on its own; none waits for another.</summary>
    private static void LancerProgrammations(List<Programmation> programmations, ProjetAdministrator projet, SourceProjetServeur source)
    {
        foreach (Programmation programmation in programmations)
        {
            LancerProgrammationServeur(projet, programmation, source);
        }
    }

    /// <summary>A planning runs only with each of its programmes still in the project.</summary>
    private static RetourAvecErreur VerifierProgrammation(SourceProjetServeur source, ProjetAdministrator projet, Programmation programmation)
    {
        return programmation.Programmes.Any(programme => programme == null)
            ? new RetourAvecErreur(false, programmation.Nom, null, false, null)
            : RetourAvecErreur.OperationReussie;
    }

    private static void EcrireJournal(string message)
    {
        Journal.EcrireJournal(message);
        _messageRecu?.Invoke(null, new MessageEventArgs(message));
    }

    private static List<ProgrammationCallBackWriter> GetCallBacks()
    {
        lock (LockSessions)
        {
            return DicSessionsCallBack.Values.ToList();
        }
    }

    private static void NotifierLancementProgrammation(string idProgrammation, Jeton jeton, DateTime lancement, string nomProgrammation)
    {
        GetCallBacks().ForEach(callBack => callBack.ProgrammationWriter.CallBack_LancerProgrammation(idProgrammation, jeton, lancement, nomProgrammation));
    }

    private static void TerminerProgrammation(string idProgrammation, Jeton jeton)
    {
        GetCallBacks().ForEach(callBack => callBack.ProgrammationWriter.CallBack_ProgrammationTermined(idProgrammation, jeton));
    }

    /// <summary>The command runs as a process on the server; a non-zero exit code is a failure.</summary>
    private static RetourAvecErreur LancerCommande(SourceProjetServeur source, ProjetAdministrator projet, LigneCommande commande, Programmation programmation, string nom, DateTime dateExecution, Jeton jeton)
    {
        GetCallBacks().ForEach(callBack => callBack.CommandeWriter.CallBack_LancerCommande(commande.Identifiant, programmation.Identifiant, jeton, DateTime.Now, commande.Nom));
        EnumEtatProgression etat = EnumEtatProgression.TermineAvecErreur;
        try
        {
            using Process process = Process.Start(new ProcessStartInfo(commande.Commande, commande.Arguments ?? string.Empty) { UseShellExecute = false });
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                return new RetourAvecErreur(false, commande.Nom + " : " + process.ExitCode, null, false, null);
            }

            etat = EnumEtatProgression.Termine;
            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            GetCallBacks().ForEach(callBack => callBack.CommandeWriter.CallBack_CommandeTermined(commande.Identifiant, etat, programmation.Identifiant, jeton));
        }
    }

    /// <summary>The loaded projects are dropped, so the next run reads them again.</summary>
    private static void ViderCache(bool isActif)
    {
        lock (LockDicProjetAdmin)
        {
            DicServeursProjetProgrammation.Clear();
        }
    }

    internal static void AbonnerCallBack(CleSession session, IServerStreamWriter<CallBackResponseProgrammation> responseStream)
    {
        lock (LockSessions)
        {
            DicSessionsCallBack[session] = new ProgrammationCallBackWriter(responseStream);
        }
    }

    internal static void DesabonnerCallBack(CleSession session)
    {
        lock (LockSessions)
        {
            DicSessionsCallBack.Remove(session);
        }
    }

    /// <summary>The running plannings, all of them for an empty id.</summary>
    internal static void AddEventHandlerMessage(EventHandler<MessageEventArgs> handler) { _messageRecu += handler; }

    internal static void RemoveEventHandlerMessage(EventHandler<MessageEventArgs> handler) { _messageRecu -= handler; }

    /// <summary>
    /// Stops the schedule's timers, so that nothing new starts, and marks the running schedules to stop before their next programme.
    /// </summary>
    internal static RetourAvecErreur ArreterOperations()
    {
        _serveurProgrammation?.Stop();
        _serveurSurveillance?.Stop();
        lock (SyncroDicTache)
            TacheExecutionEnCours.ForEach(x => x.SetEtat(EnumEtatProgression.EnAttente));
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Forgets the administration of the project of the folder that the server no longer serves.
    /// </summary>
    internal static void OnProjetRemoved(string cheminProjet)
    {
        lock (LockDicProjetAdmin)
            foreach (SourceProjetServeur source in DicServeursProjetProgrammation.Keys.Where(x => x.Configuration.CheminMySystem == cheminProjet).ToList())
                DicServeursProjetProgrammation.Remove(source);
    }

    /// <summary>
    /// The scheduler reads a project's plannings when it first starts one of them (GetAdministration): a project newly
    /// served at this folder starts with none read, so nothing kept for the folder stays.
    /// </summary>
    internal static void EnregistrerService(ConfigurationMySystemLocal configuration) => OnProjetRemoved(configuration.CheminMySystem);

    internal static OperationsEnCours IsOperationEnCours(string idProgrammation)
    {
        List<TacheEnCours> taches;
        lock (SyncroDicTache)
        {
            taches = TacheExecutionEnCours
                .Where(controle => string.IsNullOrEmpty(idProgrammation) || controle.Programmation.Identifiant == idProgrammation)
                .Select(controle => new TacheEnCours(controle.Jeton, controle.Programmation.Identifiant, controle.Programmation.Nom, controle.Start, EnumTypeTache.Programmation, controle.Etat, controle.IdProgrammeEnCours, controle.ProgrammeEnCours?.Identifiant, controle.ProgrammeEnCours?.Identifiant))
                .ToList();
        }

        return taches.Count == 0 ? OperationsEnCours.AucuneOperations : new OperationsEnCours(string.Empty, taches);
    }
}
