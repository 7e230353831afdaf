/*
 * Tracks the server's SQL query runners with a lock-guarded map from session key to runner and a
 * list of runners currently executing. Runners register and unregister through the internal
 * methods. GetOperationsEnCours reports the active count and each runner's current task.
 * ArreterOperations logs each active runner's task and closes its connection, while
 * GetSessionService returns a session's runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Extension;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Authentification.Classe;
using MyKernel.BI.Service.Authentification.Interface;
using MyKernel.BI.Service.Requeteur;


namespace MyServer.RPC.Requeteurs
{
	public static class ControleurRequeteurSQL
	{
		#region Implémentation

		private static readonly object verrou = new object();

		/// <summary>
		/// Indexer assignment in RegisterSessionService means a second registration for a session
		/// replaces the first.
		/// </summary>
		private static readonly Dictionary<CleSession, RequeteurSQL> dicRequeteurSQLParSessions
			= new Dictionary<CleSession, RequeteurSQL>();

		/// <summary>
		/// Kept free of duplicates by the Contains check before Add.
		/// </summary>
		private static readonly List<RequeteurSQL> enCourssServices = new List<RequeteurSQL>();

		internal static void RegisterSessionService(CleSession cleSession, RequeteurSQL requeteur)
		{
			lock (verrou)
			{
				dicRequeteurSQLParSessions[cleSession] = requeteur;
			}
		}

		internal static void UnregisterSessionService(CleSession cleSession)
		{
			lock (verrou)
			{
				// Null keys are ignored because Dictionary.Remove would throw on them.
				if (cleSession != null)
				{
					dicRequeteurSQLParSessions.Remove(cleSession);
				}
			}
		}

		internal static void RegisterActiveRequeteur(RequeteurSQL requeteurSQL)
		{
			lock (verrou)
			{
				if (!enCourssServices.Contains(requeteurSQL))
				{
					enCourssServices.Add(requeteurSQL);
				}
			}
		}

		internal static void UnregisterActiveRequeteur(RequeteurSQL requeteurSQL)
		{
			lock (verrou)
			{
				enCourssServices.Remove(requeteurSQL);
			}
		}

		internal static OperationsEnCours GetOperationsEnCours()
		{
			lock (verrou)
			{
				// With no active runner the shared AucuneOperations value is returned; otherwise
				// the translated label plus the count, for example the label followed by "3", and
				// the three current tasks.
				if (!enCourssServices.Any())
				{
					return OperationsEnCours.AucuneOperations;
				}
				else
				{
					return new OperationsEnCours(
						MyTranslation.FW.Traduction.rs_NombreRequeteurEnCoursExecution + enCourssServices.Count,
						enCourssServices.Select(s => s.GetTacheEnCours()).ToList());
				}
			}
		}
		#endregion

		#region Interface Publique

		public static MyException.FW.Classe.RetourAvecErreur ArreterOperations()
		{
			try
			{
				lock (verrou)
				{
					// Each runner gets a diagnostic entry describing its current task, then its
					// connection is closed. An exception from one runner leaves later runners
					// open, and the error is journaled and returned.
					foreach (var requeteurSQL in enCourssServices)
					{
						EnumLogHelper.Ecrire(GalroVik.FW.Helper.EnumJournalDiagnostic.ArretTraitementsLongOperation, () => requeteurSQL.GetTacheEnCours().ToString());
						requeteurSQL.FermerConnexion();
					}
				}
				return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex, null);
				return new MyException.FW.Classe.RetourAvecErreur(ex);
			}
		}

		public static RequeteurSQL GetSessionService(CleSession cleSession)
		{
			lock (verrou)
			{
				RequeteurSQL service;
				// service stays null when the key is absent; a null key throws
				// ArgumentNullException.
				dicRequeteurSQLParSessions.TryGetValue(cleSession, out service);
				return service;
			}
		}
		#endregion
	}
}
