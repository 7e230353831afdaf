using Grpc.Core;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyETL.Engine.Processus;
using MyETL.Service.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Server.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using MyServer.Service;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyETL.Service.RPC.Client;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client;

namespace MyServer.RPC.ServiceETL
{
	/// <summary>
	/// Gère les ETL en cours et les callback des sessions clientes.
	/// </summary>
	public static class ControleurETL
	{
		///<summary>Nombre de threads constitués par ETL.</summary>
		public static int NbThreadsPourETL = 0;

		/// <summary>
		/// Les ETL en cours, par identifiant.
		/// </summary>
		private static readonly Dictionary<int, EtlRunContext> listeETL = new Dictionary<int, EtlRunContext>();

		/// <summary>
		/// Verrou de l'enregistrement des streams de callback.
		/// </summary>
		private static readonly object mutexControleurETL = new object();

		/// <summary>
		/// Verrou de la liste des ETL.
		/// </summary>
		private static readonly object mutexListeETL = new object();

		/// <summary>
		/// Verrou de la liste des callback.
		/// </summary>
		private static readonly object mutexListeConnexionCallBack = new object();

		/// <summary>
		/// Les callback clientes, par session.
		/// </summary>
		private static readonly ConcurrentDictionary<CleSession, EtlCallBackWriter> listeCallBack = new ConcurrentDictionary<CleSession, EtlCallBackWriter>();

		/// <summary>
		/// Ajoute la call back client dans la liste
		/// </summary>
		/// <param name="session">Le jeton de la session (vue avec un autre produit)</param>
		/// <param name="jetonDestinataire">Le jeton qui correspond au produit destinataire du message</param>
		/// <param name="serverStreamWriter">le stream d'écriture</param>
		/// <param name="callBack">La call back</param>
		/// <returns>La call back client.</returns>
		internal static EtlCallBackWriter RegisterSession(CleSession session,
												Jeton jetonDestinataire,
												IServerStreamWriter<CallBackResponseETL> serverStreamWriter,
												IServiceETLCallBack callBack)
		{
			var serveurSecondaire = SecondaryServerPool.ObtenirServeur();
			// Activity is logged only when the target jeton names a project.
			if (jetonDestinataire != null
				&& !string.IsNullOrEmpty(jetonDestinataire.NomProjet))
			{
				ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ETL, jetonDestinataire, string.Empty, serveurSecondaire.Item3);
			}

			// With no callback supplied, a forwarder is used so the ETL always has a callback
			// object.
			IServiceETLCallBack callBackEtl = callBack ?? new EtlCallBackForwarder();

			IETLSimple etl;
			// Item1 true builds a local ETL with NbThreadsPourETL threads. Otherwise the ETL is a
			// gRPC client to the secondary server configured from Item3.
			if (serveurSecondaire.Item1)
				etl = new ETL(callBackEtl, NbThreadsPourETL);
			else
				etl = new ServiceETLGRPC(new ConfigurationServeur(serveurSecondaire.Item3), callBackEtl);

			// The ETL is initialised before the writer is built and stored, so a registered
			// session never holds an uninitialised ETL.
			etl.Initialiser(jetonDestinataire);

			var retour = new EtlCallBackWriter(etl, jetonDestinataire, serverStreamWriter, serveurSecondaire);

			lock (mutexListeConnexionCallBack)
			{
				// If the session is already registered, the stored writer object is kept and only
				// the non-null parts of the new one are copied into it. Code holding the earlier
				// instance therefore sees the new ETL, callback and distribution.
				listeCallBack.AddOrUpdate(session, retour, (cle, valeurStocker) => MettreAjourCallBack(valeurStocker, retour));
			}

			return retour;
		}

		/// <summary>
		/// Methode utilisée pour mettre à jour une callback déjà stocker dans la collection.
		/// </summary>
		/// <param name="valeurStocker">La connection actuellement stocker</param>
		/// <param name="valeurNouvelle">La connection avec laquelle on veut mettre à jour le callback</param>
		/// <returns>Une connection avec le callback correct.</returns>
		private static EtlCallBackWriter MettreAjourCallBack(EtlCallBackWriter valeurStocker, EtlCallBackWriter valeurNouvelle)
		{
			// A null field in the new writer never overwrites the stored value.
			if (valeurNouvelle.Etl != null)
				valeurStocker.Etl = valeurNouvelle.Etl;

			if (valeurNouvelle.CallBackEtl != null)
				valeurStocker.CallBackEtl = valeurNouvelle.CallBackEtl;

			// The distribution tuple is replaced only when both its second and third items are
			// set.
			if (valeurNouvelle.Repartition.Item2 != null &&
								valeurNouvelle.Repartition.Item3 != null)
				valeurStocker.Repartition = valeurNouvelle.Repartition;

			return valeurStocker;
		}

		/// <summary>
		/// Retourne la clientCallBack associé au jeton en paramètre
		/// </summary>
		/// <param name="session">La session à vérifier</param>
		/// <returns>La clientCallBack associé au token.</returns>
		internal static EtlCallBackWriter GetSession(CleSession session)
		{
			// The dictionary is concurrent, but this lock serialises lookups with register and
			// unregister so that a read never interleaves with a compound update.
			lock (mutexListeConnexionCallBack)
			{
				listeCallBack.TryGetValue(session, out EtlCallBackWriter retour);
				// Returns null when the session is not registered.
				return retour;
			}
		}

		/// <summary>
		/// Retourne la clientCallBack associé au jeton en paramètre
		/// </summary>
		/// <param name="jetonOld">Le jeton à vérifier</param>
		/// <returns>La clientCallBack associé au token.</returns>
		internal static EtlCallBackWriter FindSessionByToken(Jeton jetonOld)
		{
			lock (mutexListeConnexionCallBack)
			{
				// When no session matches, FirstOrDefault returns a default pair whose Value is
				// null, so the method returns null rather than throwing. jetonOld must not be
				// null.
				return listeCallBack.Where(t => t.Value != null).Where(t => t.Value.Jeton != null && t.Value.Jeton.NomUtilisateur == jetonOld.NomUtilisateur && t.Value.Jeton.Produit == jetonOld.Produit).FirstOrDefault().Value;
			}
		}

		/// <summary>
		/// Fonction permettant d'enregistrer le stream ecrivain lors de la connection d'un client 
		/// </summary>
		/// <param name="session">La session</param>
		/// <param name="writer">IServerStreamWriter de gRPC</param>
		internal static void SetCallBack(CleSession session, IServerStreamWriter<CallBackResponseETL> writer)
		{
			// This lock is separate from the list lock, which keeps attaching and detaching a
			// stream atomic with the subscribe and unsubscribe calls.
			lock (mutexControleurETL)
			{
				var client = GetSession(session);
				if (writer != null && client != null)
				{
					client.CallBack = writer;

					// The listener is subscribed only when Repartition.Item1 is false, which
					// mirrors the condition in ClearCallBack and UnregisterSession.
					if (client != null && !client.Repartition.Item1)
						client.Etl.AbonnerEcouteur();
				}
			}
		}

		/// <summary>
		/// Déconnecte le stream de callback de la session.
		/// </summary>
		/// <param name="session">La session</param>
		internal static void ClearCallBack(CleSession session)
		{
			lock (mutexControleurETL)
			{
				var client = GetSession(session);
				if (client != null)
				{
					// The unsubscribe happens before the writer is cleared, under the same
					// condition used when subscribing.
					if (client != null && !client.Repartition.Item1)
						client.Etl.Desabonner();
					// Keeping the entry with a null writer makes every Notify method skip this
					// session until SetCallBack is called again.
					client.CallBack = null;
				}
			}
		}

		/// <summary>
		/// Supprime la session de la liste des callback.
		/// </summary>
		/// <param name="session">La session</param>
		internal static void UnregisterSession(CleSession session)
		{
			lock (mutexListeConnexionCallBack)
			{
				var client = GetSession(session);
				// The ETL session is released before the entry is removed, so the removal is done
				// even when the session has no ETL to release.
				if (client != null && !client.Repartition.Item1)
					client.Etl.SupprimerSession();
				listeCallBack.Remove(session, out _);
			}
		}

		/// <summary>
		/// Ajoute un message aux messages transmis au callback.
		/// </summary>
		/// <param name="idETL">L'id de l'ETL</param>
		/// <param name="meta">Le message à ajouter aux message transmis au callback</param>
		internal static void AppendLog(int idETL, string meta)
		{
			lock (mutexListeETL)
			{
				// The indexer throws KeyNotFoundException when idETL is not registered.
				listeETL[idETL].ListeMessageMiseAJourCallBack.Add(meta);
			}
		}


		/// <summary>
		/// Crée l'ETL et l'ajoute à la liste des ETL.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="jeton">Le jeton</param>
		/// <param name="idProgramId">L'id du programme gRPC</param>
		/// <param name="keyProgramId">L'identifiant de la programmation gRPC</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="nomETL">Le nom de l'ETL</param>
		/// <param name="nomProjet">Le nom du projet</param>
		/// <param name="grp">Le groupe persistant dans lequel on enregistre les modification</param>
		/// <param name="add">Indique si on essaie d'ajouté l'ETL.</param>
		/// <param name="etl">L'ETL.</param>
		/// <returns>Le id de l'ETL.</returns>
		internal static (int, GroupePersistantBinaire) CreateEtl(int idEtl,
										Jeton jeton,
										string idProgramId,
										string keyProgramId,
										string idGRP,
										string nomETL,
										string nomProjet, GroupePersistantBinaire grp, bool add,
										IETLSimple etl)
		{
			// -1 asks for a new id from NextEtlId.
			if (idEtl == -1)
				idEtl = NextEtlId();

			ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ETLDebut, jeton, new System.Text.StringBuilder("idETL:")
															.Append(idEtl).Append(",idModele:")
															.Append(idProgramId).Append(",idProgrammation:")
															.Append(idGRP).Append(",nomETL:")
															.Append(nomETL).ToString());

			// The returned group is default unless grp is empty, in which case the project
			// configuration is saved in full and its group is returned.
			GroupePersistantBinaire groupe = default;
			if (grp.IsEmpty())
				groupe = EnregistrableHelper.Enregistrer(ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(nomProjet), EnumEnregistrerArgs.Complet);

			LancerETL(idEtl, new ServiceETLServeur(), jeton, keyProgramId, idProgramId, nomETL, add, etl);
			return (idEtl, groupe);
		}


		/// <summary>
		/// Ajoute l'ETL à la liste des ETL.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="service">Le service</param>
		/// <param name="jeton">Le jeton contenant le numero de l'utilisateur</param>
		/// <param name="idProgarmmationSousLicence">L'id de programmation lié à la license.</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="nomSchema">Le nom du schéma</param>
		/// <param name="add">True si pour un ajouter un ETL</param>
		/// <param name="etl">L'ETL</param>
		private static void LancerETL(int idEtl, ServiceETLServeur service,
										Jeton jeton,
										string idProgarmmationSousLicence,
										string programId,
										string nomSchema,
										bool add,
										IETLSimple etl)
		{
			lock (mutexListeETL)
			{
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Ajouter ETL id=" + idEtl.ToString());
				// Dictionary.Add throws when the id is already registered.
				listeETL.Add(idEtl, new EtlRunContext(service, jeton, idProgarmmationSousLicence, programId, nomSchema, add, etl));
			}
		}

		/// <summary>
		/// Obtient la liste des ETL en cours.
		/// </summary>
		internal static List<EtlRunContext> GetRunningEtls()
		{
			lock (mutexListeETL)
			{
				// Null entries are filtered out; the list is a copy that callers can read after
				// the lock is released.
				return listeETL.Values.Where(x => x != null).ToList();
			}
		}

		/// <summary>
		/// Lance l'ETL une fois les autres ETL terminées.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="cs">Le jeton de sécurité</param>
		/// <returns>La tâche de l'ETL.</returns>
		internal static Task<RetourAvecErreur> StartEtl(int idEtl, CleSession cs)
		{
			lock (mutexListeETL)
			{
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Lancer ETL id=" + idEtl.ToString());
				// The indexer throws when idEtl is unknown; the caller must have created the ETL
				// first.
				var etlParametresExecution = listeETL[idEtl];
				if (SecondaryServerPool.EstPartitionnementActif())
				{
					// In partitioned mode the clients are told that the ETL is ready for
					// partitioning before it waits or starts.
					NotifyEtlState(idEtl, etlParametresExecution.ProgramId, string.Empty, EnumEtatProgression.EnAttente, 0, 0, 0, etlParametresExecution.JetonIdentification, etlParametresExecution.IdProgrammation, null);
				}

				// Sauf removes the current entry, so the ETL never waits on its own completion
				// task. GetRunningEtls takes mutexListeETL again, which is allowed because Monitor
				// locks are re-entrant on the same thread.
				var taskATerminer = EnumerableHelper.Sauf(GetRunningEtls(), etlParametresExecution).Select(task => task.TaskETLTerminee).ToArray();

				Task<RetourAvecErreur> tache;
				if (taskATerminer.Length > 0)
				{
					etlParametresExecution.EtatTraitement = EnumEtatTraitement.EnAttente;
					EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "LancerETL Id = " + idEtl.ToString() + " en attente");
					// The new ETL waits on the completion task of every other registered ETL, so
					// ETLs run one after another. The continuation blocks on .Result, which is why
					// it is marked LongRunning.
					tache = Task<RetourAvecErreur>.Factory.ContinueWhenAll(taskATerminer, t => LancerETL(idEtl, etlParametresExecution, cs).Result, TaskContinuationOptions.LongRunning); // On lance la tache une fois toutes les autres terminées
				}

				else
				{
					tache = LancerETL(idEtl, etlParametresExecution, cs);
				}

				// TaskETLTerminee is replaced by a continuation of the launch task. ETLs started
				// later wait on this task through StartEtl or LaunchEtl, so it must be set before
				// the lock is released.
				etlParametresExecution.TaskETLTerminee = tache.ContinueWith(t => t.Result);
				return etlParametresExecution.TaskETLTerminee;
			}
		}

		/// <summary>
		/// Lance l'ETL et effectue toutes les opérations associés à un lancement.
		/// </summary>
		/// <param name="idEtl">L'id ETL à lancer</param>
		/// <param name="service">Les paramètres d'exécution de l'ETL</param>
		/// <param name="jetonDuClient">La session du client.</param>
		/// <returns>Le lancement de l'ETL avec toute ses opérations</returns>
		private static Task<RetourAvecErreur> LancerETL(int idEtl, EtlRunContext service, CleSession jetonDuClient)
		{
			// The state and start time are set just before the service launch, so a queued ETL
			// stays in Attente until its predecessors finish.
			service.EtatTraitement = EnumEtatTraitement.EnCours;

			service.DebutExecution = DateTime.Now;
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "LancerETL Id = " + idEtl.ToString() + " Launch et InitAsync");

			return service.Service.LancerEtlForSession(idEtl, jetonDuClient);
		}

		/// <summary>
		/// Lance l'ETL après les ETL en cours.
		/// </summary>
		/// <param name="idETL">L'id de l'ETL à lancer</param>
		/// <param name="cs">Le jeton de sécurité</param>
		/// <returns>Le résultat de l'opération.</returns>
		internal static RetourAvecErreur LaunchEtl(int idETL, CleSession cs)
		{
			lock (mutexListeETL)
			{
				var objETL = listeETL[idETL];
				// Unlike StartEtl, this list is built from every registered ETL, including the one
				// being launched.
				var aTerminer = GetRunningEtls().Select(task => task.TaskETLTerminee).ToArray();
				if (aTerminer.Length > 0)
				{
					objETL.EtatTraitement = EnumEtatTraitement.EnAttente;
					// Here TaskETLTerminee is the continuation itself, with no extra ContinueWith
					// as in StartEtl.
					objETL.TaskETLTerminee = Task<RetourAvecErreur>.Factory.ContinueWhenAll(aTerminer, t => LancerETL(idETL, objETL, cs).Result, TaskContinuationOptions.LongRunning);
				}
				else
				{
					objETL.EtatTraitement = EnumEtatTraitement.EnCours;
					// With nothing to wait for, the launch runs on the thread pool and the result
					// is blocked on inside Task.Run, not on the caller's thread.
					objETL.TaskETLTerminee = Task.Run(() => LancerETL(idETL, objETL, cs).Result);
				}

				return RetourAvecErreur.OperationReussie;
			}
		}

		/// <summary>
		/// Met sur pause l'etl concernée en fonction de l'id en paramètre.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL à mettre sur pause</param>
		/// <param name="jeton">Le jeton de l'utilisateur</param>
		/// <param name="jetonSecurite">Le jeton de sécurité</param>
		/// <returns>L'erreur survenue pendant cette action.</returns>
		internal static Task<RetourAvecErreur> PauseEtl(int idEtl, Jeton jeton, CleSession jetonSecurite)
		{
			lock (mutexListeETL)
			{
				// An unknown id is still logged as activity with the caller's jeton, and the
				// caller gets a failed result instead of an exception.
				if (!listeETL.ContainsKey(idEtl))
				{
					EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Le processus id:" + idEtl.ToString() + " soit déjà terminé.");
					JournaliserActivite(EnumTypeActivite.ETLMettreEnPause, idEtl, null, null, jeton);
					return Task.Run(() => new RetourAvecErreur(new NullReferenceException("L'id ETL (" + idEtl + ") soit pas trouvable"), true,null));
				}

				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "PauserETL Id = " + idEtl + ", objet trouvé pour id.");
				var objETL = listeETL[idEtl];
				JournaliserActivite(EnumTypeActivite.ETLMettreEnPause, idEtl, objETL, null, jeton);

				// The state is changed before the service call, so listings show Pause even if the
				// call later fails.
				objETL.EtatTraitement = EnumEtatTraitement.EnPause;

				EcrireMessageLogEtlLanceUtilisateur((objETL.EstSimulation() ? Traduction.rs_TagSimulation : String.Empty) + string.Format(Traduction.rs_ETLPausedParXSurProjetYProduitZ,
						objETL.JetonIdentification.NomUtilisateur, objETL.JetonIdentification.NomProjet, objETL.JetonIdentification.Produit.GetLibelle()));

				return objETL.Service.PauseEtlForSession(idEtl, jetonSecurite);
			}
		}

		/// <summary>
		/// Reprend l'ETL en question.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="jeton">Le jeton de l'utilisateur</param>
		/// <param name="jetonSecurite">Le jeton de sécurité</param>
		/// <returns>Les exceptions pouvant survenir </returns>
		internal static Task<RetourAvecErreur> ResumeEtl(int idEtl, Jeton jeton, CleSession jetonSecurite)
		{
			lock (mutexListeETL)
			{
				if (!listeETL.ContainsKey(idEtl))
				{
					EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Le processus id:" + idEtl.ToString() + " soit déjà terminé.");
					JournaliserActivite(EnumTypeActivite.ETLReprendre, idEtl, null, null, jeton);
					return Task.Run(() => new RetourAvecErreur(new NullReferenceException("L'id ETL (" + idEtl + ") soit pas trouvable"), true,null));
				}
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Reprendre ETL Id = " + idEtl + ", objet trouvé pour id.");
				EtlRunContext objETL = listeETL[idEtl];
				JournaliserActivite(EnumTypeActivite.ETLReprendre, idEtl, objETL, null, jeton);

				// The state goes back to EnExecution before the service resumes the ETL.
				objETL.EtatTraitement = EnumEtatTraitement.EnCours;

				EcrireMessageLogEtlLanceUtilisateur((objETL.EstSimulation() ? Traduction.rs_TagSimulation : string.Empty) + string.Format(Traduction.rs_ETLReprisParXSurProjetYProduitZ,
											objETL.JetonIdentification.NomUtilisateur,
											objETL.JetonIdentification.NomProjet,
											objETL.JetonIdentification.Produit.GetLibelle()));
				return objETL.Service.ReprendreEtlForSession(idEtl, jetonSecurite);
			}
		}

		/// <summary>
		/// Annule l'ETL en question.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="jeton">Le jeton de l'utilisateur</param>
		/// <returns>Les exceptions s'il y a lieu</returns>
		internal static Task<RetourAvecErreur> CancelEtl(int idEtl, Jeton jeton)
		{
			lock (mutexListeETL)
			{
				listeETL.TryGetValue(idEtl, out EtlRunContext objETL);
				// When jeton is null it falls back to the ETL's own jeton. If the id is unknown it
				// stays null and is passed on to the activity log.
				if (jeton == null)
					jeton = objETL?.JetonIdentification;

				if (!listeETL.ContainsKey(idEtl))
				{
					EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Le processus id:" + idEtl.ToString() + " soit déjà terminé.");
					JournaliserActivite(EnumTypeActivite.ETLAnnuler, idEtl, null, string.Empty, jeton);
					return Task.Run(() => new RetourAvecErreur(new NullReferenceException("L'id ETL (" + idEtl + ") soit pas trouvable"), true,null));
				}
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "AnnulerETL Id = " + idEtl + ", objet trouvé pour id.");
				JournaliserActivite(EnumTypeActivite.ETLAnnuler, idEtl, objETL, string.Empty, jeton);

				// The message uses the caller's jeton (or the stored one), not necessarily the
				// jeton of the user who launched the ETL.
				EcrireMessageLogEtlLanceUtilisateur((objETL.EstSimulation() ? Traduction.rs_TagSimulation : String.Empty)
						+ string.Format(Traduction.rs_ETLAnnuledParXSurProjetYProduitZ,
						jeton.NomUtilisateur,
						jeton.NomProjet,
						jeton.Produit.GetLibelle()));
				objETL.EtatTraitement = EnumEtatTraitement.PasLanced;
				// The entry is removed from listeETL only after the cancellation task completes.
				// If AnnulerEtlOnSimpleEtl returns null, the null propagates to the caller and
				// nothing is removed here.
				return objETL.Service.AnnulerEtlOnSimpleEtl(idEtl, objETL.Etl)?.ContinueWith(t =>RetirerETLTermine(idEtl, objETL));
			}
		}

		/// <summary>
		/// Retire l'ETL de la liste des ETL.
		/// </summary>
		/// <param name="idEtl">L'id ETL à retirer</param>
		/// <param name="serveurETL">Les paramètres d'exécution de l'ETL</param>
		private static RetourAvecErreur RetirerETLTermine(int idEtl, EtlRunContext serveurETL)
		{
			lock (mutexListeETL)
			{
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "RetirerETLTermine Id = " + idEtl.ToString());
				JournaliserActivite(EnumTypeActivite.ETLFin, idEtl, serveurETL, string.Empty, serveurETL.JetonIdentification);
				// The check makes a second removal of the same id a no-op; the activity is logged
				// either way.
				if (listeETL.ContainsKey(idEtl))
				{
					listeETL.Remove(idEtl);
				}
			}
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Journalise une activité sur l'ETL.
		/// </summary>
		/// <param name="typeActivite">Le type d'activité</param>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="objEtl">Les paramètres d'exécution de l'ETL</param>
		/// <param name="message">Le message</param>
		/// <param name="jeton">Le jeton utilisé si l'ETL est inconnue</param>
		private static void JournaliserActivite(EnumTypeActivite typeActivite, int idEtl, EtlRunContext objEtl, string message,Jeton jeton)
		{
			if (objEtl != null)
			{
				// The message is appended on a new line only when it is not empty.
				ServiceProjetsServeur.JournaliserActivite(typeActivite, objEtl.JetonIdentification,
					new System.Text.StringBuilder("idETL:").Append(idEtl).Append(",idModele:").Append(objEtl.IdSchema).Append(",idProgrammation:").Append(objEtl.IdProgrammation).Append(";").Append(MyCore.FW.Helper.StringHelper.IsStringNullOrEmpty(message)?string.Empty:System.Environment.NewLine+"requête:"+message).ToString());
			}
			else
				ServiceProjetsServeur.JournaliserActivite(typeActivite, jeton, new System.Text.StringBuilder("idETL:").Append(idEtl).Append(";").ToString());
		}

		/// <summary>
		/// Retire l'ETL des observateurs
		/// </summary>
		/// <param name="idEtl">L'identifiant de l'ETL à supprimer</param>
		private static void RetirerETLTermine(int idEtl)
		{
			lock (mutexListeETL)
			{
				EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "RetirerETLTermine Id = " + idEtl.ToString());

				// The user message is sent only when the id was still registered, so a second call
				// sends nothing.
				if (listeETL.TryGetValue(idEtl, out EtlRunContext objETL))
				{
					listeETL.Remove(idEtl);
					EcrireMessageLogEtlLanceUtilisateur(string.Format(Traduction.rs_MiseAJourIndexTerminedParXSurProjetYProduitZ,
					objETL.JetonIdentification.NomUtilisateur,
					objETL.JetonIdentification.NomProjet,
					objETL.JetonIdentification.Produit.GetLibelle()));
				}
			}
		}

		/// <summary>
		/// Evènement d'écriture de log
		/// </summary>
		public static event EventHandler<MessageEventArgs> EtatETLChanged;

		/// <summary>
		/// Méthode appelée pour afficher un message à l'utilisateur
		/// sur l'état d'une ETL de son produit.
		/// </summary>
		/// <param name="str">Le message</param>
		private static void EcrireMessageLogEtlLanceUtilisateur(string str)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Ecrire message MiseAJourIndexTerminer" + str);
			// The event is raised with a null sender because the class is static; a handler that
			// throws propagates to the notifier.
			EtatETLChanged?.Invoke(null, new MessageEventArgs(str));
		}

		/// <summary>
		/// Obtient les opérations en cours.
		/// </summary>
		/// <param name="idDemandeur">L'id ETL, ou -1 pour toutes les ETL</param>
		/// <returns>Les opérations en cours.</returns>
		internal static OperationsEnCours GetOperationsEnCours(int idDemandeur)
		{
			lock (mutexListeETL)
			{
				// Aggregate without a seed throws on an empty sequence; the Any check guarantees
				// at least one line.
				if (listeETL.Any())
				{
					string debug = Traduction.rs_EtlEnCoursPar + Environment.NewLine + listeETL.Select(t => "Etl=" + t.Key + " id=" + t.Value.IdSchema + " user=" + t.Value.JetonIdentification.NomUtilisateur + " proj=" + t.Value.JetonIdentification.NomProjet + " prod=" + t.Value.JetonIdentification.Produit.ToString() + " date=" + t.Value.Lancement.ToString() + " status=" + t.Value.EtatTraitement.ToString()).Aggregate((t1, t2) => t1 + Environment.NewLine + t2);

					List<TacheEnCours> listeTache = new List<TacheEnCours>();

					// -1 lists every ETL. Each ETL is followed by the tasks that the ETL service
					// reports for its jeton.
					if (idDemandeur == -1)
					{
						foreach (var etlParametreExecution in listeETL)
						{
							listeTache.Add(new TacheEnCours(etlParametreExecution.Value.JetonIdentification,
								etlParametreExecution.Value.IdProgrammation,
								etlParametreExecution.Value.IdSchema,
								etlParametreExecution.Value.Lancement,
								EnumTypeTache.ETL,
								etlParametreExecution.Value.EtatTraitement.ToEtatProgression(),
								etlParametreExecution.Key,
								string.Empty,
								etlParametreExecution.Value.ProgramId));
							// A null or failed result only leaves out the extra tasks and never
							// aborts the listing.
							var retour = ServiceETLServeur.GetOperationsEnCoursForToken(etlParametreExecution.Value.JetonIdentification);
							if (retour != null && retour.IsOperationReussie)
							{
								listeTache.AddRange(retour.Retour.TachesEnCours);
							}
						}
					}
					else if (listeETL.ContainsKey(idDemandeur))
					{
						var etlParametreExecution = listeETL[idDemandeur];
						listeTache.Add(new TacheEnCours(etlParametreExecution.JetonIdentification,
							etlParametreExecution.IdProgrammation,
							etlParametreExecution.IdSchema,
							etlParametreExecution.Lancement,
							EnumTypeTache.ETL,
							etlParametreExecution.EtatTraitement.ToEtatProgression(),
							idDemandeur,
							string.Empty,
							etlParametreExecution.ProgramId));
						var retour = ServiceETLServeur.GetOperationsEnCoursForToken(etlParametreExecution.JetonIdentification);
						if (retour != null && retour.IsOperationReussie)
						{
							listeTache.AddRange(retour.Retour.TachesEnCours);
						}
					}
					else
					{
						// An id that is not registered gives the same result as an empty list.
						return OperationsEnCours.AucuneOperations;
					}

					return new OperationsEnCours(debug, listeTache);
				}
			}

			return OperationsEnCours.AucuneOperations;
		}

		/// <summary>
		/// Annule toutes les ETL en cours.
		/// </summary>
		/// <returns>Le retour d'erreur d'arrêt d'ETL</returns>
		internal static RetourAvecErreur StopAllEtls()
		{
			try
			{
				lock (mutexListeETL)
				{
					// The keys are copied with ToList before the loop so that the loop does not
					// enumerate listeETL directly while CancelEtl runs. CancelEtl takes the same
					// lock again on this thread.
					foreach (var id in listeETL.Select(pair => pair.Key).ToList())
					{
						// A null jeton makes CancelEtl use the jeton stored with the ETL.
						CancelEtl(id, null);
					}
				}

				return RetourAvecErreur.OperationReussie;
			}
			catch (Exception ex)
			{
				// Only exceptions thrown synchronously by CancelEtl reach this catch; the
				// cancellation tasks themselves are not awaited.
				Journal.EcrireException(ex, null);
				return new RetourAvecErreur(ex, true, null);
			}
		}

		/// <summary>
		/// Obtient le prochain id ETL.
		/// </summary>
		/// <returns>Le prochain id ETL.</returns>
		internal static int NextEtlId()
		{
			lock (mutexListeETL)
			{
				int retour = 0;
				if (listeETL.Any())
				{
					// Ids are the highest current key plus one, so with keys {0, 3} the next id is
					// 4, and with no ETL it is 0. Once the highest id is removed, that id can be
					// handed out again.
					retour = listeETL.Keys.Max() + 1;
				}
				return retour;
			}
		}

		#region debug

		/// <summary>
		/// Debug du service master
		/// </summary>
		/// <param name="idEtl">ID de l'ETL</param>
		/// <param name="avecJeton">Indique si information du jeton dans chaine retour</param>
		/// <returns>Debug sur ETL</returns>
		public static string GetETLDebugString(int idEtl, bool avecJeton = false)
		{
			// This reads listeETL without taking mutexListeETL.
			if (!listeETL.ContainsKey(idEtl)) return "[" + idEtl + "] inconnu";

			return "[" + idEtl + "]" + listeETL[idEtl].GetMasterDebugString(avecJeton);
		}


		#endregion


		#region gestion CallBack

		/// <summary>
		/// Interface qui permet de faire la liaison pour appeler les callback de fin d'ETL sur les clients
		/// </summary>
		/// <param name="idEtl">ID ETL</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="jetonUtilisateur">Le jeton de l'utilisateur</param>
		/// <param name="idProgrammation">L'id de la programmation</param>
		/// <param name="etatProgression">Etat traitement de l'ETL</param>
		internal static void NotifyEtlTerminated(int idEtl, string programId, Jeton jetonUtilisateur, string idProgrammation, EnumEtatProgression etatProgression)
		{
			// The message is built lazily and reused for the error log below.
			Func<string> message = () => "Callback etat ETL id:" + idEtl + " " + etatProgression;
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, message);

			// A state that is not terminal is logged as an error, but the notification is still
			// sent.
			if (!EtatETLHelper.IsTermined(etatProgression))
			{
				Journal.EcrireErreur("ControleurETL.CallbackEtatProgressionEtl n'est pas terminé : " + Environment.NewLine + message() + Environment.NewLine + jetonUtilisateur.ToDebugString());
			}

			EcrireMessageLogEtlLanceUtilisateur(string.Format(Traduction.rs_ETLTerminedParXSurProjetYProduitZ,
													jetonUtilisateur.NomUtilisateur,
													jetonUtilisateur.NomProjet,
													jetonUtilisateur.Produit.GetLibelle()));

			// Enumerating ConcurrentDictionary.Values takes a snapshot, so sessions may register
			// or leave during the loop without throwing. Sessions with no stream are skipped.
			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL()
					{
						ETLTermined = new CallBackETLTerminedResponse()
						{
							IdETL = idEtl,
							ProgramId = programId,
							Jeton = jetonUtilisateur.ToProto(),
							IdProgrammation = idProgrammation,
							EtatProgressionEtl = etatProgression.ToProto()
						}
					});
				}
			}
		}

		/// <summary>
		/// Interface qui permet de faire la liaison pour appeler les callback debut ETL sur les clients
		/// </summary>
		/// <param name="idEtl">ID ETL</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="jetonUtilisateur">Le jeton de l'utilisateur</param>
		/// <param name="idProgrammation">L'id de la programmation</param>
		/// <param name="lancement">La date de lancement</param>
		/// <param name="nomETL">Le nom de l'ETL</param>
		internal static void NotifyEtlLaunched(int idEtl, string programId, Jeton jetonUtilisateur, string idProgrammation, DateTime lancement, string nomETL)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback lancer ETL id:" + idEtl + " ETLbame:" + nomETL);

			EcrireMessageLogEtlLanceUtilisateur(string.Format(Traduction.rs_ETLLancedParXSurProjetYProduitZ,
													jetonUtilisateur.NomUtilisateur,
													jetonUtilisateur.NomProjet,
													jetonUtilisateur.Produit.GetLibelle()));

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){ LancerETL = new CallBackLancerETLResponse()
						{
							IdETL = idEtl,
							ProgramId = programId,
							Jeton = jetonUtilisateur.ToProto(),
							IdProgrammation = idProgrammation,
							Lancement = Timestamp.FromDateTime(lancement.ToUniversalTime()),
							NomETL = nomETL,
						}});
				}
			}
		}

		/// <summary>
		/// Met à jour le nombre de ligne 
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL en cours</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle en cours</param>
		/// <param name="messageSql">Le message en cours</param>
		/// <param name="nbAjouted">La quantité d'ajouté</param>
		/// <param name="nbModified">La quantité de modifier</param>
		/// <param name="nbSupprimed">La quantité de supprimer.</param>
		/// <param name="nbtErreur">La quantité d'erreurs.</param>
		/// <param name="nbWarning">La quantité d'avertissements.</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="token">Le jeton</param>
		internal static void NotifyModelRowCount(int idEtl, string programId, string idModele, MessageRessource messageSql, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idGRP, Jeton token)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback mettre à jour nb ligne id:" + idModele + " nba:" + nbAjouted + " nbM:" + nbModified + " nbS:" + nbSupprimed);

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){ MettreAJourNombreLigne = new CallBackMettreAJourNombreLigneResponse()
					{
						IdETL = idEtl,
						ProgramId = programId,
						IdModele = idModele,
						Message = messageSql.ToProto(),
						NbAjouted = nbAjouted,
						NbModified = nbModified,
						NbSupprimed = nbSupprimed,
						NbtErreur = nbtErreur,
						NbWarning = nbWarning,
						IdProgrammation = idGRP,
						Jeton = token.ToProto()
					}});
				}
			}
		}

		/// <summary>
		/// Transmet l'état de l'ETL aux clients.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL en cours</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle en cours</param>
		/// <param name="etatProgression">L'état de l'ETL</param>
		/// <param name="nbModeleParEtlTotal">Le nombre total de modèles</param>
		/// <param name="nbModeleParEtlFini">Le nombre de modèles finis</param>
		/// <param name="nbModeleParEtlEnCours">Le nombre de modèles en cours</param>
		/// <param name="token">Le jeton</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="detail">Le détail de l'erreur</param>
		internal static void NotifyEtlState(int idEtl, string programId, string idModele, EnumEtatProgression etatProgression, int nbModeleParEtlTotal, int nbModeleParEtlFini, int nbModeleParEtlEnCours, Jeton token, string idGRP, LogDetailErreur? detail)
		{
			// The description is read only when detail has a value.
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback Etat etl id:" + idModele + " etat:" + etatProgression + " " + (detail.HasValue ? detail.Value.Erreur : string.Empty));

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					var callBackResponse = new CallBackResponseETL(){EtatETL = new CallBackEtatETLResponse()
						{
							IdETL = idEtl,
							ProgramId = programId,
							IdModele = idModele,
							Etat = etatProgression.ToProto(),
							NbModeleTotal = nbModeleParEtlTotal,
							NbModeleFini = nbModeleParEtlFini,
							NbModeleEnCours = nbModeleParEtlEnCours,
							Jeton = token.ToProto(),
							IdProgrammation = idGRP
						} };
					// The error detail is set only when present, leaving the protobuf field unset
					// otherwise.
					if (detail.HasValue)
						callBackResponse.EtatETL.LogDetailErreurProto = detail.ToProto();

					callBackClientStreamGrpc.WriteCallback(callBackResponse);
				}
			}
		}

		/// <summary>
		/// Transmet le lancement d'un modèle aux clients.
		/// </summary>
		/// <param name="idETL">L'id de l'ETL en cours</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle en cours</param>
		/// <param name="lancement">La date de lancement</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="nomSqlModeleSql">Le nom du modèle</param>
		/// <param name="token">Le jeton</param>
		internal static void NotifyModelLaunched(int idETL, string programId, string idModele, DateTime lancement, string idGRP, string nomSqlModeleSql, Jeton token)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback lancer ETL modele id:" + idModele + " message:" + nomSqlModeleSql);

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){LancerModele = new CallBackLancerModeleResponse()
						{
							IdETL = idETL,
							ProgramId = programId,
							IdModele = idModele,
							Lancement = Timestamp.FromDateTime(lancement.ToUniversalTime()),
							IdProgrammation = idGRP,
							NomModele = nomSqlModeleSql,
							Jeton = token.ToProto()
						}});
				}
			}
		}

		/// <summary>
		/// Transmet la fin d'un modèle aux clients.
		/// </summary>
		/// <param name="idETL">L'id de l'ETL en cours</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle en cours</param>
		/// <param name="etat">L'état du modèle</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="jeton">Le jeton de l'utilisateur qui a fait le lancement du modèle (si c'est une ETL qui le lance, le jeton n'est pas renseigné)</param>
		internal static void NotifyModelTerminated(int idETL, string programId, string idModele, EnumEtatProgression etat, string idGRP, Jeton jeton)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback lancer ETL modele id:" + idModele + " programId: " + programId  + " etat:" + etat);

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){ ModeleTermined = new CallBackModeleTerminedResponse()
						{
							IdETL = idETL,
							ProgramId = programId,
							IdModele = idModele,
							Etat = etat.ToProto(),
							IdProgrammation = idGRP,
							Jeton = jeton.ToProto()
						}});
				}
			}
		}

		/// <summary>
		/// Méthode callback pour le début de la mise à jour de l'index.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle</param>
		/// <param name="idGRP">L'id de la programmation</param>
		internal static void NotifyIndexUpdateStarted(int idEtl, string programId, string idModele, string idGRP)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback MiseAJourModele ETL modele id:" + idModele + " programId: " + programId);

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){LancerMiseAJourIndex = new CallBackLancerMiseAJourIndexResponse()
						{
							IdETL = idEtl,
							ProgramId = programId,
							IdModele = idModele,
							IdProgrammation = idGRP
						}});
				}
			}
		}

		/// <summary>
		/// Méthode de callback pour la fin de la mise à jour de l'index.
		/// </summary>
		/// <param name="idEtl">L'id de l'ETL</param>
		/// <param name="programId">L'id du programme</param>
		/// <param name="idModele">L'id du modèle</param>
		/// <param name="etat">L'état de la mise à jour</param>
		/// <param name="idGRP">L'id de la programmation</param>
		/// <param name="message">Le message</param>
		/// <param name="detail">Le détail</param>
		internal static void NotifyIndexUpdateEnded(int idEtl, string programId, string idModele, EnumEtatProgression etat, string idGRP, string message, string detail)
		{
			EnumLogHelper.Ecrire(EnumJournalDiagnostic.DiagnosticDeBase, () => "Callback MiseAJourIndex ETL modele id:" + idModele + " programId: " + programId + " etat:" + etat);

			foreach (var callBackClientStreamGrpc in listeCallBack.Values)
			{
				if (callBackClientStreamGrpc.CallBack != null)
				{
					callBackClientStreamGrpc.WriteCallback(new CallBackResponseETL(){MiseAJourIndexTermined = new CallBackMiseAJourIndexTerminedResponse()
						{
							IdETL = idEtl,
							ProgramId = programId,
							IdModele = idModele,
							Etat = etat.ToProto(),
							IdProgrammation = idGRP,
							Message = message,
							Detail = detail
						}});
				}
			}

			// When the index update ends, the ETL is removed from listeETL and the users are
			// notified. This is the removal path for a normal run; a cancellation is removed by
			// the other RetirerETLTermine overload.
			RetirerETLTermine(idEtl);
		}

		#endregion


	}
}
