using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Requeteur;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;

namespace MyServer.RPC.Requeteurs
{
    public static class ControleurRequeteurTexte
    {
        /// <summary>
        /// One lock guards both the session dictionary and the running list, so the two are never
        /// read or changed concurrently.
        /// </summary>
        private static readonly object Verrou = new();

        // Un requeteur texte par session connectée.
        private static readonly Dictionary<CleSession, RequeteurTexte> Dictionary = new();

        // Liste des requeteurs en cours de construction de requête (mode construction)
        private static readonly List<RequeteurTexte> _listRequeteurEnCoursExecutionPourGenerationJdc = new();

        /// <summary>
        /// Ajoute un requeteur pour une session connectée
        /// </summary>
        internal static void RegisterSessionRequeteur(CleSession session, RequeteurTexte requeteurTexte)
        {
            lock (Verrou)
            {
                // The indexer replaces any runner already registered for the session instead of
                // throwing on a duplicate key.
                Dictionary[session] = requeteurTexte;
            }
        }

        /// <summary>
        /// Supprime un requeteur pour une session déconnectée
        /// </summary>
        internal static void UnregisterSessionRequeteur(CleSession session)
        {
            lock (Verrou)
            {
                // Dictionary.Remove throws on a null key, so a null session is ignored.
                if (session != null)
                    Dictionary.Remove(session);
            }
        }

        /// <summary>
        /// Ajoute un requeteur en cours de construction (mode construction)
        /// </summary>
        internal static void RegisterRequeteur(RequeteurTexte requeteurEnCoursExecution)
        {
            lock (Verrou)
            {
                // The Contains check keeps each runner in the list at most once, so a single
                // Remove in UnregisterRequeteur is enough to take it out.
                if (!_listRequeteurEnCoursExecutionPourGenerationJdc.Contains(requeteurEnCoursExecution))
                {
                    _listRequeteurEnCoursExecutionPourGenerationJdc.Add(requeteurEnCoursExecution);
                }
            }
        }

        /// <summary>
        /// Supprime un requeteur terminé (posé en cours de construction)
        /// </summary>
        internal static void UnregisterRequeteur(RequeteurTexte requeteurEnCoursExecution)
        {
            lock (Verrou)
            {
                _listRequeteurEnCoursExecutionPourGenerationJdc.Remove(requeteurEnCoursExecution);
            }
        }

        /// <summary>
        /// Obtient la liste des Requeteurs en cours de construction (mode construction)
        /// </summary>
        internal static OperationsEnCours GetOperationsEnCours()
        {
            lock (Verrou)
            {
                if (!_listRequeteurEnCoursExecutionPourGenerationJdc.Any())
                    return OperationsEnCours.AucuneOperations;

                // The count is appended to the translated text, so three runners give that text
                // followed by "3". The list is converted inside the lock, so the result is a
                // consistent copy.
                return new OperationsEnCours(Traduction.rs_NombreRequeteurEnCoursExecution + _listRequeteurEnCoursExecutionPourGenerationJdc.Count,
                    _listRequeteurEnCoursExecutionPourGenerationJdc.ConvertAll(requeteur => requeteur.ToTacheEnCoursDeConstruction()));
            }
        }

        /// <summary>
        /// Stopper les Requeteurs en cours de construction (mode construction)
        /// </summary>
        public static RetourAvecErreur ArreterOperations()
        {
            try
            {
                lock (Verrou)
                {
                    // Cancelling only sets each runner's state to Annule and leaves it in the
                    // list. If one runner throws, the runners after it are not cancelled.
                    foreach (var requeteur in _listRequeteurEnCoursExecutionPourGenerationJdc)
                    {
                        requeteur.SetEtatExecutionGenerationEnregistrementDepuisTexte(EnumEtatExecution.Annule);
                    }
                }
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The exception is logged and returned as the result rather than rethrown.
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Obtient le Requeteur associé à une session
        /// </summary>
        public static RequeteurTexte GetSessionService(CleSession cleSession)
        {
            lock (Verrou)
            {
                // When the session is unknown, SessionService stays null and null is returned.
                Dictionary.TryGetValue(cleSession, out RequeteurTexte SessionService);
                return SessionService;
            }
        }
    }
}
