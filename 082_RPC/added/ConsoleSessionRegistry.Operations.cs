using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using Grpc.Core;
using MyException.FW.Classe;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using TelbeZa.RPC;

/// <summary>
/// The console sessions of ServiceConsoleServeur: Initialiser opens one ConsoleSimpleService per session key,
/// each call of that session goes to it, and a key that opened none gets the session error.
/// </summary>
internal static partial class ConsoleSessionRegistry
{
    internal static void AddCispConsole(CleSession cle, IServerStreamWriter<CallBackResponseConsole>? stream)
    {
        var console = new ConsoleSimpleService();
        console.Initialiser();
        ConsoleCallBackWriter? avant;
        lock (_sync)
        {
            _dicoServeursExpeditions.Remove(cle, out avant);
            _dicoServeursExpeditions[cle] = new ConsoleCallBackWriter(console, stream);
        }
        avant?.ConsoleSimple.Deconnecter();
    }

    internal static void RemoveCispConsole(CleSession cle)
    {
        ConsoleCallBackWriter? writer;
        lock (_sync)
            _dicoServeursExpeditions.Remove(cle, out writer);
        writer?.ConsoleSimple.Deconnecter();
    }

    internal static void SetStreamCallBackConsole(CleSession cle, IServerStreamWriter<CallBackResponseConsole>? stream = null)
    {
        lock (_sync)
        {
            if (_dicoServeursExpeditions.TryGetValue(cle, out var writer))
                writer.CallBack = stream;
        }
    }

    private static IConsoleSimple? Console(CleSession cle)
    {
        lock (_sync)
            return _dicoServeursExpeditions.TryGetValue(cle, out var writer) ? writer.ConsoleSimple : null;
    }

    private static RetourAvecErreur Appeler(CleSession cle, Func<IConsoleSimple, RetourAvecErreur> appel) =>
        Console(cle) is { } console ? appel(console) : new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur);

    private static RetourAvecErreur<T> Appeler<T>(CleSession cle, Func<IConsoleSimple, RetourAvecErreur<T>> appel) =>
        Console(cle) is { } console ? appel(console) : new RetourAvecErreur<T>(Traduction.rs_ErreurSessionServeur);

    private static RetourAvecErreur<T> Lire<T>(CleSession cle, Func<IConsoleSimple, T> lecture) =>
        Appeler(cle, console => new RetourAvecErreur<T>(lecture(console), true));

    private static RetourAvecErreur Faire(CleSession cle, Action<IConsoleSimple> action) =>
        Appeler(cle, console => { action(console); return RetourAvecErreur.OperationReussie; });

    internal static RetourAvecErreur<string> GetVersionWebServices(CleSession cle) => Lire(cle, c => c.GetVersion());
    internal static RetourAvecErreur<OperationsEnCours> IsOperationEnCours(CleSession cle) => Appeler(cle, c => c.IsOperationsEnCours());
    internal static RetourAvecErreur ArreterLesOperations(CleSession cle) => Appeler(cle, c => c.ArreterOperations());
    internal static RetourAvecErreur<OperationsEnCours> IsUtilisateurConnecter(CleSession cle) => Appeler(cle, c => c.IsUtilisateurConnected());
    internal static RetourAvecErreur SetDemandeDeconnexionDesUtilisateur(CleSession cle) => Appeler(cle, c => c.DemanderUtilisateurDeconnecter());
    internal static RetourAvecErreur MyServerAjouterProjet(CleSession cle, string chemin, int? idCompte) => Appeler(cle, c => c.AjouterProjet(chemin, idCompte));
    internal static RetourAvecErreur MyServerSupprimerProjet(CleSession cle, string nomProjet) => Appeler(cle, c => c.SupprimerProjet(nomProjet));
    internal static RetourAvecErreur MyServerModifierProjet(CleSession cle, string nomProjet, string chemin) => Appeler(cle, c => c.ModifierProjet(nomProjet, chemin));
    internal static RetourAvecErreur SetNbThreadsPourETL(CleSession cle, int valeur) => Appeler(cle, c => c.SetNbThreadsPourETL(valeur));
    internal static RetourAvecErreur SetMaxAllowedMemory(CleSession cle, int valeur) => Appeler(cle, c => c.SetMaxAllowedMemory(valeur));
    internal static RetourAvecErreur SetCheminReferenceMySystem(CleSession cle, string valeur) => Appeler(cle, c => c.SetCheminReferenceMySystem(valeur));
    internal static RetourAvecErreur SetIsJournalActivite(CleSession cle, bool valeur) => Appeler(cle, c => c.SetIsJournalActiviteActif(valeur));
    internal static RetourAvecErreur SetCheminJournalActivite(CleSession cle, string valeur) => Appeler(cle, c => c.SetCheminJournalActivite(valeur));
    internal static RetourAvecErreur SetAdresseServeurCenter(CleSession cle, string valeur) => Appeler(cle, c => c.SetAdresseServeurCenter(valeur));
    internal static RetourAvecErreur SetAdresseServeurAPI(CleSession cle, string valeur) => Appeler(cle, c => c.SetAdresseServeurAPI(valeur));
    internal static RetourAvecErreur SetAdresseServeurAuthentification(CleSession cle, string valeur) => Appeler(cle, c => c.SetAdresseServeurAuthentification(valeur));
    internal static RetourAvecErreur SetIdServeurPourPersistancePourEcouteCenter(CleSession cle, string valeur) => Appeler(cle, c => c.SetServeurPourCenter(valeur));
    internal static RetourAvecErreur SetPortPourEcouteDuCenter(CleSession cle, int valeur) => Appeler(cle, c => c.SetPortPourCenter(valeur));
    internal static RetourAvecErreur SetIsObjectSSL(CleSession cle, bool valeur) => Appeler(cle, c => c.SetIsSSLPourCenter(valeur));
    internal static RetourAvecErreur ChangerLangue(CleSession cle, EnumLangue langue) => Appeler(cle, c => c.ChangerLangue(langue));
    internal static RetourAvecErreur SetIsSSL(CleSession cle, bool isActif, string sujet, StoreName store) => Appeler(cle, c => c.SetSSL(isActif, sujet, store));
    internal static RetourAvecErreur SetPort(CleSession cle, int port) => Appeler(cle, c => c.SetPort(port));
    internal static RetourAvecErreur SetIsNFR(CleSession cle, bool valeur) => Appeler(cle, c => c.SetIsNFR(valeur));
    internal static RetourAvecErreur<bool> IsActiverDiagnostics(CleSession cle) => Lire(cle, c => c.GetIsDiagnosticsActif());
    internal static RetourAvecErreur SetIsActiverDiagnostics(CleSession cle, bool valeur) => Faire(cle, c => c.SetIsDiagnosticsActif(valeur));
    internal static RetourAvecErreur<bool> IsInsererValeurDansETL(CleSession cle) => Lire(cle, c => c.GetIsInsererValeurDansETL());
    internal static RetourAvecErreur SetIsInsererValeurDansETL(CleSession cle, bool valeur) => Faire(cle, c => c.SetIsInsererValeurDansETL(valeur));
    internal static RetourAvecErreur<string> GetNbObjetConstruitGC(CleSession cle) => Lire(cle, c => c.GetObjetConstruitGC());
    internal static RetourAvecErreur<string> GetNbObjetLibereGC(CleSession cle) => Lire(cle, c => c.GetObjetLibereGC());
    internal static RetourAvecErreur<string> GetNbObjetNonLibereGC(CleSession cle) => Lire(cle, c => c.GetObjetNonLibereGC());
    internal static RetourAvecErreur ReinitialiserInstanceCompteurGCConsoleService(CleSession cle) => Faire(cle, c => c.ReinitialiserInstanceCompteurGC());
    internal static RetourAvecErreur<string> GetNbObjetConstruitDisposable(CleSession cle) => Lire(cle, c => c.GetElementConstruitDisposable());
    internal static RetourAvecErreur<string> GetNbObjetLibereDisposable(CleSession cle) => Lire(cle, c => c.GetElementLibereDisposable());
    internal static RetourAvecErreur<string> GetNbObjetNonLibereDisposable(CleSession cle) => Lire(cle, c => c.GetElementNonSupprimableDisposable());
    internal static RetourAvecErreur ReinitialiserInstanceCompteurDisposableConsoleService(CleSession cle) => Faire(cle, c => c.ReinitialiserInstanceCompteurDisposable());
    internal static RetourAvecErreur<string> GetDureeObjet(CleSession cle) => Lire(cle, c => c.GetDuree());
    internal static RetourAvecErreur<string> GetNbAppel(CleSession cle) => Lire(cle, c => c.GetNombreAppel());
    internal static RetourAvecErreur ReinitialiserChronometreManagerConsoleService(CleSession cle) => Faire(cle, c => c.ReinitialiserChronometreManager());
    internal static RetourAvecErreur GCConsoleService(CleSession cle) => Faire(cle, c => c.GC());
    internal static RetourAvecErreur<string> GetLogMessage(CleSession cle) => Lire(cle, c => c.VoirMessages());
    internal static RetourAvecErreur ViderLogMessage(CleSession cle) => Faire(cle, c => c.ViderConsole());
    internal static RetourAvecErreur<bool> GetIsMoteurCascade(CleSession cle) => Lire(cle, c => c.GetIsMoteurCascade());
    internal static RetourAvecErreur SetIsMoteurCascade(CleSession cle, bool valeur) => Faire(cle, c => c.SetIsMoteurCascade(valeur));
    internal static RetourAvecErreur MyServerAjouterServeur(CleSession cle, GroupePersistantBinaire serveur) => Appeler(cle, c => c.AjouterServeur(serveur));
    internal static RetourAvecErreur MyServerRetirerServeur(CleSession cle, string serveur) => Appeler(cle, c => c.RetirerServeur(serveur));
    internal static RetourAvecErreur<GroupePersistantBinaire> GetServeurActuel(CleSession cle) => Appeler(cle, c => c.GetServeurConnected());
    internal static RetourAvecErreur<GroupePersistantBinaire> GetListeGroupePersistance(CleSession cle) => Appeler(cle, c => c.GetServeurSecondaires());
    internal static Task<RetourAvecErreur> TestServeurCenter(CleSession cle) => Console(cle) is { } c ? c.TesterServeurCenter() : Task.FromResult(new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur));
    internal static Task<RetourAvecErreur> TestServeurAPI(CleSession cle) => Console(cle) is { } c ? c.TesterServeurAPI() : Task.FromResult(new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur));
    internal static Task<RetourAvecErreur> TestServeurAuthetification(CleSession cle) => Console(cle) is { } c ? c.TesterServeurAuthentification() : Task.FromResult(new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur));
    internal static RetourAvecErreur TesterExistanceGroupePersistant(CleSession cle, GroupePersistantBinaire serveur) => Appeler(cle, c => c.TesterServeurSecondaire(serveur));
}
