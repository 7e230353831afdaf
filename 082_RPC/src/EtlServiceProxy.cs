/*
 * Exposes the ETL interface for one client session by forwarding to an inner ETL obtained when the
 * session registers with ControleurETL. Initialiser must run first, since it registers cleSession
 * with the caller's callback and stores InnerEtl and jeton for the other methods. Configuration
 * and query calls go to InnerEtl, while start, launch, pause, resume, cancel and the running-ETL
 * list go to ControleurETL by transfer id. Most methods log an exception through Journal and
 * return it as a failed result; Initialiser and Desabonner only log it, and GetVersion and
 * SupprimerSession let it propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;

/// <summary>
/// Classe d'accès a l'ETL hébergé dans les serveurs MyServer.
/// </summary>
internal sealed class EtlServiceProxy : IETLSimple
{
    /// <summary>
    /// Set by Initialiser from the registered session and null until then; forwarding methods that
    /// call it turn the resulting exception into a failed result.
    /// </summary>
    public IETLSimple InnerEtl;
    /// <summary>
    /// Key used to register and unregister the session with ControleurETL, and passed to its start,
    /// launch, pause and resume calls.
    /// </summary>
    private readonly CleSession cleSession;
    /// <summary>
    /// Jeton de connexion initialisé par Initialiser
    /// </summary>
    private Jeton jeton;

    /// <summary>
    /// Service de callback de l'appelant.
    /// </summary>
    private readonly IServiceETLCallBack callBack;

    public EtlServiceProxy(CleSession cleSessionAppelant, IServiceETLCallBack callBackAppelant)
    {
        cleSession = cleSessionAppelant;
        callBack = callBackAppelant;
    }

    public void Initialiser(Jeton valeur)
    {
        try
        {
            // Registration comes first: if it throws, neither InnerEtl nor jeton is set, the error
            // is only logged and Initialiser returns normally.
            InnerEtl = MyServer.RPC.ServiceETL.ControleurETL.RegisterSession(cleSession, valeur, null, callBack).GetEtl();
            // The token is stored before the inner initialisation, so pause and resume still have
            // it if InnerEtl.Initialiser throws.
            jeton = valeur;
            InnerEtl.Initialiser(valeur);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
        }
    }

    public string GetVersion()
    {
        return InnerEtl.GetVersion();
    }

    /// <summary>
    /// Returns success without touching InnerEtl or the registration; SupprimerSession is what
    /// removes the session from ControleurETL.
    /// </summary>
    public RetourAvecErreur Fermer()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur AbonnerService()
    {
        try
        {
            return InnerEtl.AbonnerService();
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public Task<RetourAvecErreur> AbonnerEcouteur()
    {
        try
        {
            // Only a synchronous throw is caught; a fault inside the returned task reaches whoever
            // awaits it.
            return InnerEtl.AbonnerEcouteur();
        }
        catch (Exception e)
        {
            return Task.FromResult(ErreurAvecJournalPourException(e));
        }
    }

    public void Desabonner()
    {
        try
        {
            // The null-conditional call makes this do nothing when Initialiser never set InnerEtl.
            InnerEtl?.Desabonner();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
        }
    }

    public void SupprimerSession()
    {
        MyServer.RPC.ServiceETL.ControleurETL.UnregisterSession(cleSession);
    }

    public RetourAvecErreur<int> InitialiserETL(int idETL, RecuperateurValeurs recuperateur, EnumParallelisation parallelisation, string nomConfiguration, GroupePersistantBinaire gpConfiguration, string launcherId, string launcherName, string launcherMachine, string programId, string programName, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, EnumProduit produit, bool isAvecBOM,
        bool isSimulation, int nbLigneALire, GroupePersistantBinaire? gpIdentifiantConnexion, bool isCreerTablesAVide, string dossierDestinationServeur)
    {
        try
        {
            // Every argument is forwarded unchanged and in the same order; the int result comes
            // straight from the inner ETL.
            return InnerEtl.InitialiserETL(idETL, recuperateur, parallelisation, nomConfiguration, gpConfiguration, launcherId, launcherName, launcherMachine, programId, programName, schedulesId, schedulesName, schedulesStartDateTime, cheminLogErreurSecondaire, produit, isAvecBOM, isSimulation, nbLigneALire, gpIdentifiantConnexion,
                isCreerTablesAVide, dossierDestinationServeur);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException<int>(e);
        }
    }

    public RetourAvecErreur AjouterDossier(GroupePersistantBinaire gDossier, string idParent)
    {
        try
        {
            return InnerEtl.AjouterDossier(gDossier, idParent);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public RetourAvecErreur AjouterConnexion(GroupePersistantBinaire groupePersistant, string nomConnexion)
    {
        try
        {
            return InnerEtl.AjouterConnexion(groupePersistant, nomConnexion);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public RetourAvecErreur AjouterConnexionWebService(GroupePersistantBinaire groupePersistant, string nomWebService)
    {
        try
        {
            return InnerEtl.AjouterConnexionWebService(groupePersistant, nomWebService);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public RetourAvecErreur AjouterModele(int idTransfert, string nomModele, GroupePersistantBinaire groupePersistant, string csNomConnexion, string applicationXMLTraitement)
    {
        try
        {
            // The log entry for the connection name is appended before the model is forwarded, so
            // if AppendLog throws the model is not added.
            MyServer.RPC.ServiceETL.ControleurETL.AppendLog(idTransfert, csNomConnexion);
            return InnerEtl.AjouterModele(idTransfert, nomModele, groupePersistant, csNomConnexion, applicationXMLTraitement);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire gOneDrive)
    {
        try
        {
            return InnerEtl.AjouterOneDrive(gOneDrive);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public RetourAvecErreur<List<JetonEtatTraitement>> PreparerETL(IEnumerable<string> valeur)
    {
        try
        {
            // The inner result is discarded; the caller gets one JetonEtatTraitement per ETL that
            // ControleurETL reports as running, so with none running the list is empty.
            InnerEtl.PreparerETL(valeur);
            return RetourAvecErreurHelper.Create(MyServer.RPC.ServiceETL.ControleurETL.GetRunningEtls().Select(r => r.GetJetonEtatTraitement()).ToList());
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException<List<JetonEtatTraitement>>(e);
        }
    }// fin de la methode PreparerETL

    public Task<RetourAvecErreur> LancerETLAsync(int idTransfert)
    {
        try
        {
            // Starting goes through ControleurETL with the session key rather than InnerEtl; only
            // an exception thrown before a task exists is caught, and it comes back as a task
            // whose result is the error.
            return MyServer.RPC.ServiceETL.ControleurETL.StartEtl(idTransfert, cleSession);
        }
        catch (Exception e)
        {
            Exception execptionAStocker = e;
            Journal.EcrireException(execptionAStocker);
            return Task.Factory.StartNew(() => ErreurAvecJournalPourException(execptionAStocker));
        }
    }

    public RetourAvecErreur LancerMiseAJourIndex(int idTransfert)
    {
        try
        {
            // Runs ControleurETL.LaunchEtl synchronously with the session key and returns its
            // result directly.
            return MyServer.RPC.ServiceETL.ControleurETL.LaunchEtl(idTransfert, cleSession);
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }

    public async Task<RetourAvecErreur> PauseETL(int idTransfert)
    {
        try
        {
            // Awaiting here, unlike ReprendreETL, makes a fault of the pause task land in the
            // catch and return as an error result.
            var x = await MyServer.RPC.ServiceETL.ControleurETL.PauseEtl(idTransfert, jeton, cleSession);
            return x;
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException(e);
        }
    }// fin de la methode PauseETL

    public Task<RetourAvecErreur> ReprendreETL(int idTransfert)
    {
        try
        {
            // The controller's task is returned directly, so only a synchronous throw is
            // converted; a faulted task reaches the caller unchanged.
            return MyServer.RPC.ServiceETL.ControleurETL.ResumeEtl(idTransfert, jeton, cleSession);
        }
        catch (Exception e)
        {
            Exception execptionAStocker = e;
            Journal.EcrireException(execptionAStocker);
            return Task.Factory.StartNew(() => ErreurAvecJournalPourException(execptionAStocker));
        }
    }// fin de la methode ReprendreETL

    public Task<RetourAvecErreur> AnnulerETL(int idTransfert)
    {
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Css, () => "<Debut AnnulerETL " + idTransfert + ">");
            // Cancellation passes null as the second argument, with neither jeton nor cleSession,
            // after the diagnostic entry above is written.
            return MyServer.RPC.ServiceETL.ControleurETL.CancelEtl(idTransfert, null);
        }
        catch (Exception e)
        {
            Exception execptionAStocker = e;
            Journal.EcrireException(execptionAStocker);
            return Task.Factory.StartNew(() => ErreurAvecJournalPourException(execptionAStocker));
        }
    }// fin de la methode AnnulerETL

    public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
    {
        try
        {
            return InnerEtl.IsOperationEnCours();
        }
        catch (Exception e)
        {
            return ErreurAvecJournalPourException<OperationsEnCours>(e);
        }
    }// fin de la methode IsOperationEnCours

    /// <summary>
    /// Shared error path for methods returning RetourAvecErreur: logs the exception, then wraps it
    /// in a new result.
    /// </summary>
    private static RetourAvecErreur ErreurAvecJournalPourException(Exception e)
    {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e, true, null);
    }

    /// <summary>
    /// Same path for typed results, such as the int from InitialiserETL or the running-ETL list
    /// from PreparerETL.
    /// </summary>
    private static RetourAvecErreur<T> ErreurAvecJournalPourException<T>(Exception e)
    {
        Journal.EcrireException(e);
        return new RetourAvecErreur<T>(e, true, null);
    }
}
