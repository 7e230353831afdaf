/*
 * Implements IExpeditionSimple for one session by forwarding each call either to an inner
 * IExpeditionSimple or to static ExpeditionRegistry operations. Initialiser must run first. It
 * asks ExpeditionRegistry for the server instance tied to the session key and stores that
 * instance's Os as InnerExpedition, which the instance-forwarding methods then dereference. Most
 * methods catch any exception, log it through Journal.EcrireException and return a result built
 * from it instead of throwing, so callers see failures in the returned value. GetVersion and
 * GetNomsDiffusions have no such wrapper, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;

internal sealed partial class ExpeditionServiceProxy : IExpeditionSimple
{
    /// <summary>
    /// Null until Initialiser succeeds. It is public and writable, so it can also be set from
    /// outside the class.
    /// </summary>
    public IExpeditionSimple InnerExpedition;
    /// <summary>
    /// Used to pick this session's server instance, and passed on by LancerAsync and Reprendre.
    /// </summary>
    private readonly CleSession _cleSession;
    /// <summary>
    /// Only handed to ExpeditionRegistry.ServeurExpedition when the inner instance is obtained.
    /// </summary>
    private readonly IServiceExpeditionCallBack _serviceCallBack;

    public ExpeditionServiceProxy(CleSession cleSession, IServiceExpeditionCallBack serviceCallBack)
    {
        _cleSession = cleSession;
        _serviceCallBack = serviceCallBack;
    }

    public void Initialiser(Jeton jeton, bool loguer)
    {
        try
        {
            // The fourth argument is null. The session key and callback service come from the
            // constructor.
            var instanceServeur = ExpeditionRegistry.ServeurExpedition(_cleSession, jeton, loguer, null, _serviceCallBack);
            // ici on a besoin de l'os car on va avoir besoin de la méthode Initialiser
            InnerExpedition = instanceServeur.Os;

            // Initialisation is forwarded with the same token and flag. Failures are logged and
            // swallowed, so the caller gets no signal. If the registry lookup throws,
            // InnerExpedition keeps its previous value; if this call throws, InnerExpedition is
            // already set but not initialised.
            InnerExpedition.Initialiser(jeton, loguer);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
        }
    }

    public string GetVersion()
    {
        // With no try/catch, a null InnerExpedition or a failing inner call surfaces as an
        // exception to the caller.
        return InnerExpedition.GetVersion();
    }

    public RetourAvecErreur AbonnerEcouteur()
    {
        try
        {
            // Before a successful Initialiser, InnerExpedition is null. This and the other
            // forwarding calls then throw NullReferenceException, which is logged and returned as
            // an error result.
            return InnerExpedition.AbonnerEcouteur();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            // The result wraps the exception itself; the second argument is true in every catch
            // block of this class.
            return new RetourAvecErreur(e, true);
        }
    }

    public void Desabonner()
    {
        try
        {
            // Desabonner returns nothing, so a failure is only logged.
            InnerExpedition.Desabonner();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
        }
    }

    public RetourAvecErreur<int> InitialiserExpedition(int idEchangeGestionExpeditionAChargerOuAInserer,
        EnumParallelisation parallelisationModele,
        GroupePersistantBinaire parametresClient,
        GroupePersistantBinaire proprietesClient,
        GroupePersistantBinaire reporterProprietes,
        GroupePersistantBinaire reporterParametres,
        string destinataires,
        string cc,
        string cci,
        string objetDuMail,
        DateTime? dateFinRequete,
        string credential,
        bool pause,
        Jeton jeton,
        Guid identifiant)
    {
        try
        {
            // All fifteen arguments are forwarded unchanged and in the same order.
            return InnerExpedition.InitialiserExpedition(idEchangeGestionExpeditionAChargerOuAInserer,
                parallelisationModele,
                parametresClient,
                proprietesClient,
                reporterProprietes,
                reporterParametres, destinataires, cc, cci,
                objetDuMail, dateFinRequete, credential, pause, jeton, identifiant);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<int>(e, true);
        }
    }

    public RetourAvecErreur AjouterServeurFTP(GroupePersistantBinaire groupePersistantBinaire)
    {
        try
        {
            return InnerExpedition.AjouterServeurFTP(groupePersistantBinaire);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire groupePersistantBinaire)
    {
        try
        {
            return InnerExpedition.AjouterOneDrive(groupePersistantBinaire);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public RetourAvecErreur AjouterDiffusion(string nomDuDiffuseur, GroupePersistantBinaire parametreDiffusion, List<string> diffusions, bool diffuseurDiffusable)
    {
        try
        {
            return InnerExpedition.AjouterDiffusion(nomDuDiffuseur, parametreDiffusion, diffusions, diffuseurDiffusable);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public async Task<RetourAvecErreur> LancerAsync(int idPlanification)
    {
        try
        {
            // Launching goes through the static registry with this proxy's session key and does
            // not dereference InnerExpedition.
            return await ExpeditionRegistry.LancerAsync(idPlanification, _cleSession);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public async Task<RetourAvecErreur> Pause(int idPlanification, string cleExpedition)
    {
        try
        {
            // Pause and Annuler pass null as the third argument, whereas Reprendre passes the
            // session key.
            return await ExpeditionRegistry.Pause(idPlanification, cleExpedition, null);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public async Task<RetourAvecErreur> Reprendre(int idPlanification, string cleExpedition)
    {
        try
        {
            return await ExpeditionRegistry.Reprendre(idPlanification, cleExpedition, _cleSession);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public async Task<RetourAvecErreur> Annuler(int idPlanification, string cleExpedition)
    {
        try
        {
            return await ExpeditionRegistry.Annuler(idPlanification, cleExpedition, null);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public RetourAvecErreur<List<int>> ExpeditionIdPrecedentes()
    {
        try
        {
            // Previous expedition ids come from the registry rather than from the inner instance.
            return ExpeditionRegistry.IdExpeditionsPrecedentes();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<List<int>>(e, true);
        }
    }

    public RetourWelcomeFTP TesterConnexionFTP(GroupePersistantBinaire groupePersistantBinaire)
    {
        try
        {
            return InnerExpedition.TesterConnexionFTP(groupePersistantBinaire);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            // TesterConnexionFTP has its own result type, RetourWelcomeFTP, which is also built
            // from the exception on failure.
            return new RetourWelcomeFTP(e, true);
        }
    }

    public RetourAvecErreur<List<string>> ListDirectoryFTP(GroupePersistantBinaire groupePersistantBinaire,
        string nomDuDossier)
    {
        try
        {
            return InnerExpedition.ListDirectoryFTP(groupePersistantBinaire, nomDuDossier);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<List<string>>(e, true);
        }
    }

    public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
    {
        try
        {
            return InnerExpedition.IsOperationEnCours();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<OperationsEnCours>(e, true);
        }
    }
    public RetourAvecErreur Fermer()
    {
        try
        {
            return InnerExpedition.Fermer();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }

    public IEnumerable<string> GetNomsDiffusions()
    {
        return InnerExpedition.GetNomsDiffusions();
    }

    public async Task<RetourAvecListErreur<MyKernel.BI.BI.Classe.ScanInfoClasseur>> LancerAnalyseContenuFichier(string dossierDiffusion, GroupePersistantBinaire fichier, string identifiantLangue, bool isExport, GroupePersistantBinaire configuration, Jeton jeton, GroupePersistantBinaire identifiantConnexionDico, bool isCalculedModelesEtChampsUtilised, System.Threading.CancellationToken token)
    {
        try
        {
            // The cancellation token is passed through. An OperationCanceledException raised by
            // the awaited call is caught like any other exception and returned as an error result
            // rather than rethrown.
            return await InnerExpedition.LancerAnalyseContenuFichier(dossierDiffusion, fichier, identifiantLangue, isExport, configuration, jeton, identifiantConnexionDico, isCalculedModelesEtChampsUtilised, token);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecListErreur<MyKernel.BI.BI.Classe.ScanInfoClasseur>(e, true);
        }
    }

    public RetourAvecListErreur<int> CompterNombreGrapheAvecProblemeDiffusion(string dossierDiffusion, string fichier, string identifiantLangue, GroupePersistantBinaire configuration, Jeton jeton)
    {
        try
        {
            // Unlike the analysis above, fichier is a plain string here and the call is
            // synchronous.
            return InnerExpedition.CompterNombreGrapheAvecProblemeDiffusion(dossierDiffusion, fichier, identifiantLangue, configuration, jeton);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecListErreur<int>(e, true);
        }
    }
}
