using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Requeteur;

/// <summary>
/// Les membres du cache des requêteurs web service que leurs appelants demandent (ServiceRequeteurWebServiceServeur,
/// ConsoleSimpleService).
/// </summary>
internal static partial class SessionServiceCache
{
    /// <summary>
    /// Le requêteur de la session, null s'il n'y en a pas.
    /// </summary>
    internal static RequeteurWebService GetSessionAppApi(CleSession cleSession)
    {
        lock (objLock)
        {
            m_oServicelesRequests.TryGetValue(cleSession, out RequeteurWebService requeteur);
            return requeteur;
        }
    }

    /// <summary>
    /// Lie la session à ce requêteur ; celui qu'elle avait est fermé.
    /// </summary>
    internal static void SetSessionAppApi(CleSession cleSession, RequeteurWebService requeteur)
    {
        lock (objLock)
        {
            if (m_oServicelesRequests.TryGetValue(cleSession, out RequeteurWebService ancien) && !ReferenceEquals(ancien, requeteur))
                ancien.FermerConnexion();
            m_oServicelesRequests[cleSession] = requeteur;
        }
    }

    internal static void SupprimerSessionAppApi(CleSession cleSession)
    {
        lock (objLock)
        {
            m_oServicelesRequests.Remove(cleSession);
        }
    }

    /// <summary>
    /// Les requêteurs web service ouverts ; ils ne tiennent pas de tâche en cours.
    /// </summary>
    internal static OperationsEnCours GetOperationsEnCours()
    {
        lock (objLock)
        {
            if (m_oServicelesRequests.Count == 0)
                return OperationsEnCours.AucuneOperations;
            return new OperationsEnCours(MyTranslation.FW.Traduction.rs_NombreRequeteurEnCoursExecution + m_oServicelesRequests.Count, new List<TacheEnCours>());
        }
    }

    /// <summary>
    /// Ferme les requêteurs ouverts.
    /// </summary>
    internal static MyException.FW.Classe.RetourAvecErreur ArreterOperations()
    {
        try
        {
            lock (objLock)
            {
                foreach (RequeteurWebService requeteur in m_oServicelesRequests.Values)
                    requeteur.FermerConnexion();
            }
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }
    }
}
