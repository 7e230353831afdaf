using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Service
{
	/// <summary>
	/// Interface de creation de tableau simple
	/// </summary>
	public interface ICreationTableauSimple
	{
		/// <summary>
		/// Initialise le service
		/// </summary>
		/// <param name="jeton">Jeton</param>
		/// <param name="audit">Audit</param>
		void Initialiser(Jeton jeton, Audit audit);

		/// <summary>
		/// Retourne la version
		/// </summary>
		/// <returns>Version</returns>
		string GetVersion();

		/// <summary>
		/// Test de communication
		/// </summary>
		/// <param name="message">Message</param>
		/// <returns>Reponse</returns>
		string Hello(string message);

		/// <summary>
		/// Test de communication asynchrone
		/// </summary>
		/// <param name="message">Message</param>
		/// <returns>Reponse</returns>
		Task<string> HelloAsync(string message);

		/// <summary>
		/// Ajoute un utilisateur et ses groupes
		/// </summary>
		/// <param name="gUtilisateur">Utilisateur</param>
		/// <param name="gGroupes">Groupes</param>
		/// <returns>Retour avec erreur</returns>
		Task<RetourAvecErreur> AjouterUtilisateurAsync(GroupePersistantBinaire gUtilisateur, List<GroupePersistantBinaire> gGroupes);

		/// <summary>
		/// Ajoute une connexion
		/// </summary>
		/// <param name="gConnexion">Connexion</param>
		/// <returns>Retour avec erreur</returns>
		Task<RetourAvecErreur> AjouterConnexionAsync(GroupePersistantBinaire gConnexion);

		/// <summary>
		/// Ajoute une connexion web service
		/// </summary>
		/// <param name="gConnexionWebService">Connexion web service</param>
		/// <returns>Retour avec erreur</returns>
		Task<RetourAvecErreur> AjouterConnexionWebServiceAsync(GroupePersistantBinaire gConnexionWebService);

		/// <summary>
		/// Ajoute un modele
		/// </summary>
		/// <param name="idConnexion">Id de la connexion</param>
		/// <param name="gModele">Modele</param>
		/// <returns>Retour avec erreur</returns>
		Task<RetourAvecErreur> AjouterModeleAsync(string idConnexion, GroupePersistantBinaire gModele);

		/// <summary>
		/// Ajoute un identifiant de connexion
		/// </summary>
		/// <param name="gIdentifiantConnexion">Identifiant de connexion</param>
		/// <returns>Retour avec erreur</returns>
		Task<RetourAvecErreur> AjouterIdentifiantConnexionAsync(GroupePersistantBinaire gIdentifiantConnexion);

		/// <summary>
		/// Cree le tableau
		/// </summary>
		/// <param name="tableur">Tableur</param>
		/// <param name="gReport">Rapport</param>
		/// <param name="isViderReport">Indique si on vide le rapport</param>
		/// <param name="dateHorodate">Date d'horodatage</param>
		/// <param name="recuperateur">Recuperateur de valeurs</param>
		/// <param name="parametresComplementairesAudit">Parametres complementaires d'audit</param>
		/// <returns>Retour des tableaux avec erreurs et avertissements</returns>
		Task<RetourAvecListErreurEtWarnings<RetourTableauTableur>> CreerTableauAsync(EnumTableur tableur, GroupePersistantBinaire gReport, bool isViderReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur, AuditParametres parametresComplementairesAudit);

		/// <summary>
		/// Cree le sous tableau
		/// </summary>
		/// <param name="gReport">Rapport</param>
		/// <param name="isViderReport">Indique si on vide le rapport</param>
		/// <param name="recuperateur">Recuperateur de valeurs</param>
		/// <param name="isZoneVideDonneAll">Indique si une zone vide donne tout</param>
		/// <param name="parametresComplementairesAudit">Parametres complementaires d'audit</param>
		/// <returns>Enregistrements avec erreur</returns>
		Task<RetourAvecErreur<List<Enregistrement>>> CreerSousTableauAsync(GroupePersistantBinaire gReport, bool isViderReport, RecuperateurValeurs recuperateur, bool isZoneVideDonneAll, AuditParametres parametresComplementairesAudit);

		/// <summary>
		/// Cree les enregistrements du zoom
		/// </summary>
		/// <param name="tableur">Tableur</param>
		/// <param name="gReport">Rapport</param>
		/// <param name="dateHorodate">Date d'horodatage</param>
		/// <param name="recuperateur">Recuperateur de valeurs</param>
		/// <param name="coordonneeSelection">Coordonnees de la selection</param>
		/// <param name="ruptures">Ruptures</param>
		/// <param name="parametresComplementairesAudit">Parametres complementaires d'audit</param>
		/// <returns>Enregistrements avec erreurs et avertissements</returns>
		Task<RetourAvecListErreurEtWarnings<IEnumerable<object[]>>> CreerEnregistrementZoomAsync(EnumTableur tableur, GroupePersistantBinaire gReport, DateTime? dateHorodate, RecuperateurValeurs recuperateur, List<Tuple<int, int>> coordonneeSelection, List<string> ruptures, AuditParametres parametresComplementairesAudit);

		/// <summary>
		/// Annule la creation du tableau
		/// </summary>
		/// <param name="etatExecution">Etat de l'execution</param>
		/// <param name="jetonAnnulation">Jeton d'annulation</param>
		void AnnulerCreerTableau(EnumEtatExecution etatExecution, Jeton jetonAnnulation);

		/// <summary>
		/// Ferme le service
		/// </summary>
		/// <returns>Retour avec erreur</returns>
		RetourAvecErreur Fermer();
	}
}
