/*
 * Tracks the server's Excel query runners in two process-wide collections that share one lock: a
 * map from session key to that session's runner, and a list of runners currently executing.
 * Runners add and remove themselves through the internal methods. GetOperationsEnCours reports how
 * many runners are active and what each is doing. ArreterOperations asks every active runner to
 * cancel its Excel-driven record generation, and GetSessionService looks up a session's runner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Extension;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Authentification.Classe;
using MyKernel.BI.Service.Authentification.Interface;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;


namespace MyServer.RPC.Requeteurs
{
	public static class ControleurRequeteurExcel
	{
		#region Implémentation

		/// <summary>
		/// One lock guards both collections, so reports and cancellation see a consistent state.
		/// </summary>
		private static readonly object verrou = new object();

		/// <summary>
		/// One runner per session; registering again under the same key replaces the earlier
		/// runner.
		/// </summary>
		private static readonly Dictionary<CleSession, RequeteurExcel> dicRequeteurExcelParSessions
			= new Dictionary<CleSession, RequeteurExcel>();

		/// <summary>
		/// RegisterActiveRequeteur skips runners already present, so a single Remove fully
		/// unregisters one.
		/// </summary>
		private static readonly List<RequeteurExcel> enCourssServices = new List<RequeteurExcel>();

		internal static void RegisterSessionService(CleSession cleSession, RequeteurExcel requeteur)
		{
			lock (verrou)
			{
				dicRequeteurExcelParSessions[cleSession] = requeteur;
			}
		}

		internal static void UnregisterSessionService(CleSession cleSession)
		{
			lock (verrou)
			{
				// A null key is skipped, because Dictionary.Remove throws ArgumentNullException on
				// null.
				if (cleSession != null)
				{
					dicRequeteurExcelParSessions.Remove(cleSession);
				}
			}
		}

		internal static void RegisterActiveRequeteur(RequeteurExcel requeteurExcel)
		{
			lock (verrou)
			{
				if (!enCourssServices.Contains(requeteurExcel))
				{
					enCourssServices.Add(requeteurExcel);
				}
			}
		}

		internal static void UnregisterActiveRequeteur(RequeteurExcel requeteurExcel)
		{
			lock (verrou)
			{
				enCourssServices.Remove(requeteurExcel);
			}
		}

		internal static OperationsEnCours GetOperationsEnCours()
		{
			lock (verrou)
			{
				// An empty list yields the shared AucuneOperations value. Otherwise the count is
				// appended to the translated label, so two runners give the label followed by "2",
				// together with each runner's current task.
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

		/// <summary>
		/// Cancellation only sets each runner's state to Annuler and returns without waiting. Any
		/// exception is journaled and returned inside RetourAvecErreur instead of being thrown.
		/// </summary>
		public static MyException.FW.Classe.RetourAvecErreur ArreterOperations()
		{
			try
			{
				lock (verrou)
				{
					foreach (var requeteurExcel in enCourssServices)
					{
						requeteurExcel.SetEtatExecutionGenerationEnregistrementDepuisExcel(EnumEtatExecution.Annuler);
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

		public static RequeteurExcel GetSessionService(CleSession cleSession)
		{
			lock (verrou)
			{
				RequeteurExcel service;
				// Returns null when the session has no runner; a null key makes TryGetValue throw.
				dicRequeteurExcelParSessions.TryGetValue(cleSession, out service);
				return service;
			}
		}
		#endregion
	}
}
