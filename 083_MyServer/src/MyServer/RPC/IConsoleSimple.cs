/*
 * Declares the operations a console client can invoke on the server: version and disconnect,
 * checks for running work and connected users, project registration, server and network settings,
 * diagnostic counters, secondary servers, remote connection tests and activity logs. Settings and
 * server management return RetourAvecErreur, with a typed payload where data comes back.
 * Diagnostic toggles and counters use plain bool, string or void instead. Each counter group pairs
 * its readers with its own reset method.
 */
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.Service;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW.MyEnum;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyServer.RPC
{
	public interface IConsoleSimple
	{
		void Initialiser();
		string GetVersion();
		void Deconnecter();

		/// <summary>
		/// Both status queries share the OperationsEnCours payload, so one result type describes
		/// running operations and connected users alike.
		/// </summary>
		RetourAvecErreur<OperationsEnCours> IsOperationsEnCours();
		RetourAvecErreur ArreterOperations();
		RetourAvecErreur<OperationsEnCours> IsUtilisateurConnected();
		RetourAvecErreur DemanderUtilisateurDeconnecter();

		/// <summary>
		/// A project is added by path with an optional account id, but later removed or moved by
		/// name, which callers can learn from the add-project callback.
		/// </summary>
		RetourAvecErreur AjouterProjet(string chemin, int? idCompte);
		RetourAvecErreur SupprimerProjet(string nomProjet);
		RetourAvecErreur ModifierProjet(string nomProjet, string nouveauchemin);
		RetourAvecErreur SetNbThreadsPourETL(int value);
		RetourAvecErreur SetMaxAllowedMemory(int value);
		RetourAvecErreur SetCheminReferenceMySystem(string value);
		RetourAvecErreur SetIsJournalActiviteActif(bool value);
		RetourAvecErreur SetCheminJournalActivite(string value);
		RetourAvecErreur SetAdresseServeurCenter(string value);
		RetourAvecErreur SetAdresseServeurAPI(string value);
		RetourAvecErreur SetAdresseServeurAuthentification(string value);
		RetourAvecErreur SetServeurPourCenter(string value);
		RetourAvecErreur SetPortPourCenter(int value);
		RetourAvecErreur SetIsSSLPourCenter(bool value);
		RetourAvecErreur ChangerLangue(EnumLangue langue);
		RetourAvecErreur SetPort(int port);
		/// <summary>
		/// The certificate is described by a nullable subject together with a StoreName from the
		/// platform's certificate store enumeration.
		/// </summary>
		RetourAvecErreur SetSSL(bool isActif, string? sujet, System.Security.Cryptography.X509Certificates.StoreName storeName);
		RetourAvecErreur SetIsNFR(bool isActif);

		bool GetIsDiagnosticsActif();
		void SetIsDiagnosticsActif(bool isActif);

		bool GetIsInsererValeurDansETL();
		void SetIsInsererValeurDansETL(bool isActif);

		string GetObjetConstruitGC();
		string GetObjetLibereGC();
		string GetObjetNonLibereGC();
		void ReinitialiserInstanceCompteurGC();

		string GetElementConstruitDisposable();
		string GetElementLibereDisposable();
		string GetElementNonSupprimableDisposable();
		void ReinitialiserInstanceCompteurDisposable();

		string GetDuree();
		string GetNombreAppel();
		void ReinitialiserChronometreManager();

		void GC();

		string VoirMessages();
		void ViderConsole();

		bool GetIsMoteurCascade();
		void SetIsMoteurCascade(bool isMoteurCascade);

		/// <summary>
		/// Servers are added and tested as GroupePersistantBinaire objects but removed by a plain
		/// string.
		/// </summary>
		RetourAvecErreur AjouterServeur(GroupePersistantBinaire serveur);
		RetourAvecErreur RetirerServeur(string serveur);
		RetourAvecErreur<GroupePersistantBinaire> GetServeurConnected();
		RetourAvecErreur<GroupePersistantBinaire> GetServeurSecondaires();
		RetourAvecErreur TesterServeurSecondaire(GroupePersistantBinaire serveur);

		/// <summary>
		/// These three tests are asynchronous and return a Task, unlike TesterServeurSecondaire,
		/// which answers synchronously.
		/// </summary>
		Task<RetourAvecErreur> TesterServeurCenter();
		Task<RetourAvecErreur> TesterServeurAPI();
		Task<RetourAvecErreur> TesterServeurAuthentification();
		RetourAvecErreur<List<LogActivable>> GetListeDeLogActivable();
		RetourAvecErreur EnregistrerLogActivable(LogActivable logActivables);
	}
}
