using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Streaming;
using MyFile.Data;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyKernel.BI.Service.Persistance.Interface
{
    public partial interface IPersistanceMySystemSimple
    {
        /// <summary>
        /// Ouvre une connection à la base de données.
        /// </summary>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur Initialiser(MyKernel.BI.Classe.Jeton jeton);

        /// <summary>
        /// Retourne la version actuelle, ainsi que les numéros de compilations.
        /// </summary>
        /// <returns></returns>
        string GetVersion();

        /// <summary>
        /// Ouvre une connexion vers un fichier binaire ou un fichier XML.
        /// </summary>
        /// <param name="fichier">chemin vers ke fichier</param>
        /// <param name="isLecture">indique si le système doit ouvrir le fichier en écriture ou en lecture</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur InitialiserFichier(string fichier, bool isLecture);

        /// <summary>
        /// Ferme la connexion avec le fichier ouvert précédemment.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur FinaliserFichier();

        /// <summary>
        /// Retourne l'arbre d'information sur le projet MySystem.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerProjet(EnumProduit produit, bool isChargerModele);

        /// <summary>
        /// Retourne l'arbre d'information sur Dossiers Publied.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDossiersPublied();
        
        /// <summary>
        /// Retourne l'arbre d'information sur la connexion chargée
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <param name="nom"></param>
        /// <param name="isLoadTable">si faux, ne charge pas les colonnes de la table</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerConnexion(string pathDossier, string nom, bool isConnexionDatabase, bool isLoadTable);

        /// <summary>
        /// Retourne l'arbre d'information sur le dossier.
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDossierGray(string pathDossier, string nom);

        /// <summary>
        /// Charge le dictionnaire de connexions pour migration
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <param name="nom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>> ChargerDictionnaire(string pathDossier, string nom);

        /// <summary>
        /// Retourne l'arbre d'information sur le modèle.
        /// </summary>
        /// <param name="pathModele"></param>
        /// <param name="nom"></param>
        /// <param name="numeroHeritageFichier">définit le nombre d'héritage pour rechercher le fichier de données PM</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerModele(string pathModele, string nom, int numeroHeritageFichier);

        /// <summary>
        /// Retourne l'arbre d'information sur la table de correspondance
        /// </summary>
        /// <param name="nomTable"></param>
        /// <param name="dernierecleACharger">En mode chargement partiel désigne la dernière clé à charger</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerTableCorrespondance(string nomTable, string dernierecleACharger);

        /// <summary>
        /// Charge entièrement une diffusion
        /// </summary>
        /// <param name="nomDiffusion">nom de la diffusion</param>
        /// <param name="nomDossier">nom du dossier parent de la diffusion</param>
        /// <param name="niveauHeritage">définit le nombre d'héritage pour rechercher le fichier</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDiffusion(string nomDiffusion, string nomDossier, int niveauHeritage = 0);
                
        /// <summary>
        /// Retourne l'arbre d'information sur la diffusion
        /// </summary>
        /// <param name="cheminDiffusion"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDiffusionGray(string cheminDiffusion);

        /// <summary>
        /// Retourne les noms des diffusions. Utilisé pour l'importation de diffusions uniquement.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerNomsDiffusions();

        /// <summary>
        /// Retourne les informations sur la gestion utilisateur.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string loginOuId, bool isFusionnerFiltre, bool isGray, bool isRetrouverViaLogin, bool isChargerQueUtilisateur);

        /// <summary>
        /// Charger les informations sur les groupes
        /// </summary>
        /// <param name="idUtilisateurs">Liste des identifiants des utilisateurs pour lesquels on souhaite charger les groupes. Sauf s'il s'agit d'une connexion à un projet de test, dans ce cas la liste doit être vide.</param>
        /// <param name="idgroupes">liste des identifiants des groupes à filtrer ce sont aussi les groupes collectifs</param>
        /// <param name="isXML">Vrai si c'est une transaction XML</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>> ChargerGroupes(List<string> idUtilisateurs, List<string> idgroupes, bool isXML);

        /// <summary>
        /// Retourne les informations sur la gestion utilisateur.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerUtilisateurs(bool fichierXml);

        /// <summary>
        /// Retourne la liste des langues d'internationalisation du projet.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation();

        /// <summary>
        /// Retourne la traduction des éléments du projet.
        /// </summary>
        /// <param name="identifiantLangue">Identifiant de la langue à charger.</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerTraductionProjet(string identifiantLangue);

        /// <summary>
        /// Retourne les traductions des éléments du projet.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerTraductionsProjet();

        /// <summary>
        /// Enregistre à la fois les connexions, les droits, les groupes, les utilisateurs
        /// </summary>       
        /// <param name="groupe"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerModelManagement(List<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur);

        /// <summary>
        /// Enregistrer les méta-données de l'extension
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerInformationsExtension(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Enregistre le fichier qui référence quels sont les items du dictionnaire
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProjectDictionnaire(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem);

        /// <summary>
        /// Enregistre le fichier d'internationalisation du projet
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProjectInternationalisation(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// enregistre le fichier .inf qui référence quels sont les items du projet
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProjectInf(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem);

        /// <summary>
        /// Enregistrer la connexion.
        /// </summary>
        /// <param name="connexion"></param>
        /// <param name="nouveauxDroits">Si non null, définit de nouvelles bases pour les droits de connexion. Utilisé pour certaines migrations</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerConnexion(MyKernel.BI.BI.Classe.ItemPersistantBinaire connexion, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire nouveauxDroits, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur);

        /// <summary>
        /// Enregistrer le modèle.
        /// </summary>
        /// <param name="modele"></param>
        /// <param name="droitsPourCallBackEnregistrerItem">La méthode enregistrer l'item utilise un callback lorsque cet item est un parent. Ce callback conserve les droits pour les enfants 
        /// afin d'éviter de les charger. un paramètre désigne ces droits enfants si ce paramètre est vide alors les droits seront chargé auquel cas ils sont fournis par ce paramètre.
        /// Les droits enfants pour le callback est utile pour préserver les droits dans certaines migrations.</param>
        /// <param name="numeroHeritageFichier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerModele(MyKernel.BI.BI.Classe.ItemPersistantBinaire modele, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire droitsPourCallBackEnregistrerItem, int numeroHeritageFichier, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur, bool isEnregistrerAncetre);

        /// <summary>
        /// Enregistrer les informations d'ETL du modele
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerInfoETLModele(MyKernel.BI.BI.Classe.ItemPersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur);

        /// <summary>
        /// Enregistrer le dossier.
        /// </summary>
        /// <param name="dossier"></param>
        /// <param name="nouveauxDroits">Si non null, définit de nouvelles bases pour les droits de modèle. Utilisé pour certaines migrations</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDossier(MyKernel.BI.BI.Classe.ItemPersistantBinaire dossier, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire nouveauxDroits, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur);

        /// <summary>
        /// Enregistrer la table de correspondance.
        /// </summary>
        /// <param name="nomTable"></param>
        /// <param name="isPrevenirAutreUsers"></param>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerTableCorrespondance(bool isPrevenirAutreUsers, string nomTable, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur);

        /// <summary>
        /// Enregistre la diffusion
        /// </summary>
        /// <param name="nomDiffusion"></param>
        /// <param name="nomDossier"></param>
        /// <param name="idDiffusion"></param>
        /// <param name="groupe"></param>
        /// <param name="niveauHeritage"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDiffusion(string nomDiffusion, string nomDossier, string idDiffusion, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, MyKernel.BI.Classe.Jeton jetonModificateur, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);
               
        /// <summary>
        /// Enregistre le fichier qui référence quels sont les items de la diffusion
        /// </summary>
        /// <param name="nomDiffusion"></param>
        /// <param name="nomDossier"></param>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerInfoExpeditionDiffusion(string nomDiffusion, string nomDossier, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Enregistre un dossier de diffusion
        /// </summary>
        /// <param name="nomDossier"></param>
        /// <param name="nomParent"></param>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDossierDiffusion(string nomDossier, string nomParent, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);
        
        /// <summary>
        /// Renommer la diffusion
        /// </summary>
        /// <param name="nouveauNomDiffusion"></param>
        /// <param name="ancienNomDiffusion"></param>
        /// <param name="nomDossier"></param>
        /// <param name="isDossier">ATTENTION, gère le fait qu'au moins une des diffusions enfant exploite aussi le même nom de fichier</param>
        /// <param name="identifiant">identifiant de l'item à renommer</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerDiffusion(string nouveauNomDiffusion, string ancienNomDiffusion, string nomDossier, bool isDossier, string identifiant, Jeton jeton);

        /// <summary>
        /// Supprime le modèle suivant ses identifiants
        /// </summary>
        /// <param name="identifiant"></param>
        /// <param name="idParent">désigne l'identifiant du parent. En le renseignant, cela évite une recherche dans l'arborescence</param>
        /// <param name="isSupprimerDonnees">désigne s'il faut supprimer les fichiers de données PM</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerModele(string identifiant, string idParent, string nomDossier, string nomModele, int niveauHeritage, Jeton jetonModificateur, bool isSupprimerDonnees);

        /// <summary>
        /// Supprime le dossier suivant son identifiant
        /// </summary>
        /// <param name="identifiant"></param>
        /// <param name="idParent">désigne l'identifiant du parent. En le renseignant, cela évite une recherche dans l'arborescence</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerDossier(string identifiant, string idParent, string nomDossierParent, string nomDossier, Jeton jetonModificateur);

        /// <summary>
        /// Supprime la connexion suivant son identifiant
        /// </summary>
        /// <param name="identifiant"></param>
        /// <param name="idParent">désigne l'identifiant du parent. En le renseignant, cela évite une recherche dans l'arborescence</param>
        /// <param name="nomConnexion">désigne le nom de la connexion à supprimer (il peut être absent, mais cela réclame de rechercher la connexion dans l'arboressence)</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerConnexion(string identifiant, string idParent, string nomDossierParent, string nomConnexion, Jeton jetonModificateur);

        /// <summary>
        /// Supprime la diffusion suivant son nom
        /// </summary>
        /// <param name="nomDiffusion"></param>
        /// <param name="nomDossier"></param>
        /// <param name="isDossier"></param>
        /// <param name="isSupprimerDonnees">Si vrai, les fichiers data seront détruits</param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerDiffusion(string identifiant, string nomDiffusion, string nomDossier, bool isDossier, string nomDossierDonnees, bool isSupprimerDonnees, Jeton jetonModificateur, int numeroHeritageFichier);

        /// <summary>
        /// Supprimer la table correspondance
        /// </summary>
        /// <param name="tableNom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerTableCorrespondance(string tableNom, Jeton jetonModificateur);

        /// <summary>
        /// Ajouter une nouvelle table de correspondance au projet
        /// </summary>
        /// <param name="tableNom"></param>
        /// <param name="groupe"></param>
        /// <param name="typeStockageFichier"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur AjouterTableCorrespondance(string tableNom, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageFichier, Jeton jetonModificateur);

        /// <summary>
        /// Supprimer un fichier source dans le répertoire source (fonction spécifique pour les clients en mode simplifié ETL)
        /// </summary>
        /// <param name="nomFichier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerFichierSource(string nomFichier);

        /// <summary>
        /// Charger les informations sur les serveurs FTPs
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerServeursFTP();

        /// <summary>
        /// Enregistrer les informations sur les serveurs FTP
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerServeursFTP(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Charger les informations sur le serveur SMTP pour la gestion des alertes du moniteur de projet
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerServeurSMTPGray();

        /// <summary>
        /// Charger les informations sur l'email pour l'envoi des notifications d'erreurs
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerEmailErreurParDefaut(EnumProduit produit);

        /// <summary>
        /// Enregistrer les informations sur l'email pour l'envoi des notifications d'erreurs
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerEmailErreurParDefaut(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumProduit produit);

        /// <summary>
        /// Charger les informations sur les Identifiant de connexion
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerIdentifiantConnexion();

        /// <summary>
        /// Enregistrer les informations sur l'Identifiant de connexion
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerIdentifiantConnexion(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Charger les propriétés d'interrogation de One drive.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerProprietesOneDrives();

        /// <summary>
        /// Enregistrer les propriétés d'interrogation de One drive.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProprietesOneDrives(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Charger les propriétés d'interrogation des états TokensOAuth / OAuth Process.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerTokensOAuth();

        /// <summary>
        /// Enregistrer les propriétés d'interrogation des états TokensOAuth / OAuth Process.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerTokensOAuth(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Charger les propriétés de VelmeRex.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<string> ChargerProprietesCenter();

        /// <summary>
        /// Enregistrer les propriétés de VelmeRex.
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProprietesCenter(string cheminCenter);

        /// <summary>
        /// Fermer la connexion avec la base de données
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur Deconnecter();

        /// <summary>
        /// Renommer un modèle
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerModele(string pathDossier, string ancienNom, string nouveauNom, int niveauHeritage);

        /// <summary>
        /// Renommer une connexion
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerConnexion(string pathDossier, string ancienNom, string nouveauNom);

        /// <summary>
        /// Renommer un dossier
        /// </summary>
        /// <param name="pathDossier"></param>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerDossier(string pathDossier, string ancienNom, string nouveauNom);

        /// <summary>
        /// Renomme la table de correspondance
        /// </summary>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerTableCorrespondance(string ancienNom, string nouveauNom, Jeton jeton);

        /// <summary>
        /// Déverrouilles les tables de correspondances
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerTablesCorrespondances(Jeton jeton);

        /// <summary>
        /// Verrouilles les tables de correspondances
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerTablesCorrespondances(Jeton jeton);

        /// <summary>
        /// Tester si les tables de correspondances sont déjà verrouillées
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Tuple<bool, Jeton>> IsTablesCorrespondancesVerrouilled();

        /// <summary>
        /// Déverrouilles les tables d'ETL
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerGestionETL(Jeton jeton);

        /// <summary>
        /// Verrouilles les tables d'ETL
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerGestionETL(Jeton jeton);

        /// <summary>
        /// Tester si les tables d'ETL sont déjà verrouillées
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Tuple<bool, Jeton>> IsGestionETLVerrouilled();

        /// <summary>
        /// Exporter les informations d'enregistrement de sortie pour des logs CSV
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EcrireLogExpeditionCSV(MyKernel.BI.BI.Classe.LogExpeditionCSV log, bool isAvecBOM);


        /// <summary>
        /// Exporter les informations d'erreurs d'expéditions pour des logs CSV
        /// </summary>
        /// <param name="log"></param>
        /// <param name="pathSpecial">Si non vide ce chemin sera utilisé à la place du projet</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EcrireLogExpeditionErrorCSV(MyKernel.BI.BI.Classe.LogDetailErreur log, bool isAvecBOM, string pathSpecial);

        /// <summary>
        /// Exporter les informations d'enregistrement de sortie pour des logs CSV
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EcrireLogETLCSV(MyKernel.BI.BI.Classe.LogETLCSV log, bool isAvecBOM);


        /// <summary>
        /// Exporter les informations d'erreurs d'ETL pour des logs CSV
        /// </summary>
        /// <param name="log"></param>
        /// <param name="pathSpecial">Si non vide ce chemin sera utilisé à la place du projet</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EcrireLogETLErrorCSV(MyKernel.BI.BI.Classe.LogDetailErreur log, bool isAvecBOM, string pathSpecial);
        
        /// <summary>
        /// Supprimer les entrées du journal concerné
        /// </summary>
        /// <param name="typeLog"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur ViderJournal(MyKernel.BI.BI.Classe.EnumTypeLog typeLog, bool isErreur, bool isAvecBOM);

        /// <summary>
        /// Retourne la liste des lancements des programmations ou diffusions pour le filtre fourni (mode asynchrone)
        /// </summary>
        /// <param name="typeLog"></param>
        /// <param name="idFilter"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string idFilter);

        /// <summary>
        /// Retourne l'historique des lancements des programmations
        /// </summary>
        /// <param name="idFilter"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string idFilter);

        /// <summary>
        /// Retourne l'historique des lancements des programmations (mode synchrone)
        /// </summary>
        /// <param name="idFilter"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<LogHistoriqueLancement>> GethistoriqueLancementProgrammationFromLog(string idFilter);

        /// <summary>
        /// Retourne les information sur les erreurs rencontrées
        /// </summary>
        /// <param name="typeLog"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation);

        /// <summary>
        /// Retourne les information sur les erreurs rencontrées
        /// </summary>
        /// <param name="typeLog"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string startDateTime, string idFilter, string nomObjet);

        /// <summary>
        /// Copier le fichier source d'un répertoire vers un autre et ne laisser rien derrière (fonction spécifique pour les clients en mode simplifié ETL)
        /// </summary>
        /// <param name="nomFichier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<string> DeplacerFichierSource(string nomFichier, string cheminFichierSource, string cheminDestinationMigration);

        /// <summary>
        /// Déplacer les éléments de configuration vers les nouveaux identifiants (fonction spécifique pour les clients en mode simplifié ETL)
        /// </summary>
        /// <param name="oldIdModele"></param>
        /// <param name="newIdModele"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenomerDossierConfigurationSourceModel(string oldIdModele, string newIdModele);

        /// <summary>
        /// Exporter un fichier source depuis le dossier Source du MDP
        /// </summary>
        /// <param name="fichierSource"></param>
        /// <param name="cheminRel"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur ExporterFichierSource(string fichierSource, string cheminRel);

        /// <summary>
        /// Importer un fichier source depuis le dossier Source du MDP
        /// </summary>
        /// <param name="cheminDossierDonnee"></param>
        /// <param name="cheminRel"></param>
        /// <param name="nomFichier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur ImporterFichierSource(string cheminDossierDonnee, string cheminRel, string nomFichier);

        /// <summary>
        /// Enregistre l'ETL
        /// </summary>
        /// <param name="nomETL"></param>
        /// <param name="identifiantETL"></param>
        /// <param name="groupe"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <param name="niveauHeritage"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerETL(string nomETL, string identifiantETL, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0);

        /// <summary>
        /// Enregistre l'ETLExécution
        /// </summary>
        /// <param name="nomETL"></param>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerETLExecution(string nomETL, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Charge en mode lecture un fichier d'ETL
        /// </summary>
        /// <param name="cheminETL"></param>
        /// <param name="nomETL"></param>
        /// <param name="niveauHeritage">définit le nombre d'héritage pour rechercher le fichier</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerETL(string cheminETL, string nomETL, int niveauHeritage);

        /// <summary>
        /// Récupère tous les ETLs stockées sous forme de GrayBoxe
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<string>> RecupererNomsETLs();

        /// <summary>
        /// Supprime l'ETL et l'exécution par son nom
        /// </summary>
        /// <param name="nomETL"></param>
        /// <param name="identifiant"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerETL(string nomETL, string identifiant, int niveauHeritage);

        /// <summary>
        /// Renommer l'ETL suivant son nom
        /// </summary>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <param name="identifiant">identifiant de l'item à renommer</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerETL(string ancienNom, string nouveauNom, string identifiant);

        /// <summary>
        /// Enregistre l'ETLProgrammation
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="identifiant"></param>
        /// <param name="groupe"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <param name="isAjout">annonce s'il s'agit d'un ajout et non d'une enregistrement depus une édition de programmation</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProgrammation(string nom, string identifiant, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, bool isAjout, Jeton jeton, int niveauHeritage);

        /// <summary>
        /// Enregistre l'ETLProgrammationExécution
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerProgrammationExecution(string nom, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Renommer la programmation suivant son nom
        /// </summary>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <param name="identifiant">identifiant de l'item à renommer</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerProgrammation(string ancienNom, string nouveauNom, string identifiant);

        /// <summary>
        /// Charge en mode lecture un fichier d'ETLProgrammation
        /// </summary>
        /// <param name="nomProgrammation"></param>
        /// <param name="niveauHeritage">définit le nombre d'héritage pour rechercher le fichier</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerProgrammation(string nomProgrammation, int niveauHeritage);

        /// <summary>
        /// Récupère tous les ETLProgrammations stockées sous forme de GrayBoxe
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<string>> RecupererNomsProgrammations();

        /// <summary>
        /// Supprime l'ETLProgrammation et l'ETLOProgrammationExécution par son nom
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="identifiant"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerProgrammation(string nom, string identifiant, Jeton jeton, int niveauHeritage);

        /// <summary>
        /// Ajouter un item vers le Projet
        /// </summary>
        /// <param name="itemProjetType"></param>
        /// <param name="id"></param>
        /// <param name="idParent"></param>
        /// <param name="jetonModificateur"></param>
        /// <param name="groupe"></param>
        /// <param name="droit"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur AjouterItemProjet(EnumItemProjetType itemProjetType, string id, string idParent, Jeton jetonModificateur, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire droit);

        /// <summary>
        /// Vérrouiller un item précis à sa vérification de non concurrence
        /// </summary>
        /// <param name="idItem"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerItem(string idItem, Jeton jetonModificateur);

        /// <summary>
        /// Vérrouiller un item précis à sa vérification de non concurrence
        /// </summary>
        /// <param name="idItem"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> VerrouillerItemAsync(string idItem, Jeton jetonModificateur);

        /// <summary>
        /// Dévérrouiller un item précis à sa vérification de non concurrence
        /// </summary>
        /// <param name="idItem"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerItem(string idItem, Jeton jetonModificateur);

        /// <summary>
        /// Dévérrouiller un item précis à sa vérification de non concurrence
        /// </summary>
        /// <param name="idItem"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> DeverrouillerItemAsync(string idItem, Jeton jetonModificateur);

        /// <summary>
        /// Changer le nom d'un item précis à sa vérification de non concurrence
        /// </summary>
        /// <param name="idItem"></param>
        /// <param name="nom"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerItem(string idItem, string nom, Jeton jetonModificateur);

        /// <summary>
        /// Retrouve les items vérouillés
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<string, Jeton>> GetItemsProjetVerrouilledCollaboratif();

        /// <summary>
        /// Retourne les jetons des utilisateurs qui verrouillent des items du projet
        /// </summary>
        /// <param name="nomProjet"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<Jeton>> GetVerrouilleursCollaboratif(string nomProjet);

        /// <summary>
        /// Vérouille les dashboards de publication
        /// </summary>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerModelesPublied(Jeton jeton);

        /// <summary>
        /// Dévérouille les dashboards de publication
        /// </summary>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerModelesPublied(Jeton jeton);

        /// <summary>
        /// Tester si les dashboards de publication sont déjà verrouillés
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Tuple<bool, Jeton>> IsModelesPubliedVerrouilled();

        /// <summary>
        /// Vérifier si le fichier spécifié existe
        /// </summary>
        /// <param name="dossier"></param>
        /// <param name="cheminFichier"></param>
        /// <param name="emplacement"></param>
        /// <param name="gpIdentifiantConnexion"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur IsFichierExiste(string dossier, string cheminFichier, EnumEmplacementFichier emplacement, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion);

        /// <summary>
        /// Est-ce que le chemin est valide.
        /// </summary>
        /// <param name="chemin"></param>
        /// <param name="gpIdentifiantConnexion"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur IsCheminValide(string chemin, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion);

        /// <summary>
        /// Vérifier si un fichier de consolidation existe en fonction d'un masque
        /// </summary>
        /// <param name="dossier"></param>
        /// <param name="masque"></param>
        /// <param name="gpIdentifiantConnexion"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur IsConsoFichierExiste(string dossier, string masque, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion);

        /// <summary>
        /// Retourne la liste des fichiers sur un serveur
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>> ListerFichiersServeur(string dossierServeur, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif);

        /// <summary>
        /// Retourne la liste des dossiers de dashboards
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>> ListerDossiersDashboards(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif);

        /// <summary>
        /// test si le projet est en mode gestion utilisateurs Pink : en mode oui uniquement restore backup autorisé
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<bool> IsGestionUtilisateurPink();

        /// <summary>
        /// Retrouver les alertes liées aux dashboards encore non disponibles
        /// </summary>
        /// <param name="nomDiffusion"></param>
        /// <param name="fichiersExcel"></param>
        /// <param name="gpIdentifiantConnexion"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur<List<ClasseurDTO>>> RetrouverAlertesAsync(string nomDiffusion, List<string> fichiersExcel, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion);

        /// <summary>
        /// Tester une alerte liée aux dashboards encore non disponibles
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="classeur"></param>
        /// <param name="feuille"></param>
        /// <param name="cellule"></param>
        /// <param name="gpIdentifiantConnexion"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> TesterAlerteAsync(string nom, string classeur, string feuille, string cellule, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire gpIdentifiantConnexion);

        /// <summary>
        /// Obtenir la version du projet
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.BI.MyEnum.EnumVersionProjet> GetVersionProjet();

        /// <summary>
        /// Copier les fichiers de données d'un dossier de données vers un autre pour un modèle fichier
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string nomDossierDataUniqueSource, string nomDossierDataUniqueDest);

        /// <summary>
        /// Ajouter un dossier ou diffusion Csv ou Email au projet
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur AjouterDiffusion(EnumTypeDiffusion typeDiffusion, bool isDossier, string id, string idParent, Jeton jetonModificateur, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Verrouiller la diffusion en vérifiant la concurrence
        /// </summary>
        /// <param name="idDiffusion"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);

        /// <summary>
        /// Verrouiller la diffusion en vérifiant la concurrence
        /// </summary>
        /// <param name="idDiffusion"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> VerrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur);


        /// <summary>
        /// Déverrouiller la diffusion en vérifiant la concurrence
        /// </summary>
        /// <param name="idDiffusion"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerDiffusion(string idDiffusion, Jeton jetonModificateur);

        /// <summary>
        /// Déverrouiller la diffusion en vérifiant la concurrence
        /// </summary>
        /// <param name="idDiffusion"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> DeverrouillerDiffusionAsync(string idDiffusion, Jeton jetonModificateur);

        /// <summary>
        /// Verrouiller le dashboard en vérifiant la concurrence
        /// </summary>
        /// <param name="idDashboard"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerDashboard(string idDashboard, Jeton jetonModificateur);

        /// <summary>
        /// Verrouiller le dashboard en vérifiant la concurrence
        /// </summary>
        /// <param name="idDashboard"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> VerrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur);

        /// <summary>
        /// Déverrouiller le dashboard en vérifiant la concurrence
        /// </summary>
        /// <param name="idDashboard"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerDashboard(string idDashboard, Jeton jetonModificateur);

        /// <summary>
        /// Déverrouiller le dashboard en vérifiant la concurrence
        /// </summary>
        /// <param name="idDashboard"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> DeverrouillerDashboardAsync(string idDashboard, Jeton jetonModificateur);
   

        /// <summary>
        /// Retourne la liste des diffusions vérouillées
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<string, Jeton>> GetDiffusionsVerrouilled();

        /// <summary>
        /// Retourne la liste des dashboards vérouillés
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<string, Jeton>> GetDashboardsVerrouilled();


        /// <summary>
        /// Retourner les dashboards ayant changé.
        /// </summary>
        /// <param name="dashboards">liste d'identifiants des modèles dashboard et leur version associées</param>
        /// <returns>identifiants des dashboards ayant changé de version</returns>
        Task<MyException.FW.Classe.RetourAvecErreur<IReadOnlyList<string>>> GetDashboardsModifiedAsync(IEnumerable<(string Identifiant, IdVersion Version)> dashboards);

        /// <summary>
        /// Permet annoncer au serveur les données utilisateur pour envoyer les alertes d'erreurs sur le serveur SMTP désigné.
        /// </summary>
        /// <param name="groupe"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur NotifierServeurSMTP(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe);

        /// <summary>
        /// Verrouiller l'enregistrement d'EmailSiErreurMessenger.
        /// </summary>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerrouillerEmailSiErreurMessenger(Jeton jeton);

        /// <summary>
        /// Déverrouiller l'enregistrement d'EmailSiErreurMessenger.
        /// </summary>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeverrouillerEmailSiErreurMessenger(Jeton jeton);

        /// <summary>
        /// Tester si l'enregistrement d'EmailSiErreurMessenger est déjà verrouillé
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Tuple<bool, Jeton>> IsEmailSiErreurMessengerVerrouilled();

        /// <summary>
        /// Logger une annulation ou refaire la dernière action
        /// </summary>
        /// <param name="libelle"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> LogUndoRedo(string libelle, Jeton jeton);

        /// <summary>
        /// Ajouter un programme à une programmation
        /// </summary>
        /// <param name="nomProgrammation"></param>
        /// <param name="idProgramme"></param>
        /// <param name="nomProgramme"></param>
        /// <param name="type"></param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme, EnumTypeProgramme type, Jeton jeton);

        /// <summary>
        /// Supprimer un programme à du contenu d'une programmation
        /// </summary>
        /// <param name="nomProgrammation">Nom de la programmation concernée</param>
        /// <param name="idProgramme">Identifiant du programme à supprimer de la programmation</param>
        /// <param name="nomProgramme">Nom du programme à supprimer de la programmation</param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme, Jeton jeton);

        /// <summary>
        /// Charger les informations de l'index des dashboards
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDashboardIndex();

        /// <summary>
        /// Retourne l'arbre d'information sur le dashboard chargé
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> ChargerDashboard(string nom, string cheminRelatifDossier, int niveauHeritage, string identifiant);

        /// <summary>
        /// Enregistre le dashboard distant (souvent le projet)
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="isRegenererCacheProjet"></param>
        /// <param name="jetonModificateur"></param>
        /// <param name="isEnregistrerAncetre"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDashboardDistant(ItemPersistantBinaire groupe, bool isRegenererCacheProjet, Jeton jetonModificateur, bool isEnregistrerAncetre = false);

        /// <summary>
        /// Enregistre le dashboard local (dossier UserDashboards du projet)
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="niveauHeritage"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantBinaire groupe, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML);

        /// <summary>
        /// Enregistre dossier dashboard
        /// </summary>
        /// <param name="dossier"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <param name="niveauHeritage"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerDashboardDossier(ItemPersistantBinaire dossier, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0);

        /// <summary>
        /// Supprimer un dashboard
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="parent"></param>
        /// <param name="identifiant"></param>
        /// <param name="jeton"></param>
        /// <param name="niveauHeritage"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerDashboard(string nom, string parent, string identifiant, Jeton jeton, int niveauHeritage = 0);

        /// <summary>
        /// Mettre à jour l'identifiant d'un dashboard
        /// </summary>
        /// <param name="ancienIdentifiant"></param>
        /// <param name="nouvelIdentifiant"></param>
        /// <param name="nomDashboard"></param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard, Jeton jeton);

        /// <summary>
        /// Supprimer un dossier de dashboard
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="parent"></param>
        /// <param name="listIdentifiants"></param>
        /// <param name="jeton"></param>
        /// <param name="identifiantDashboardDossier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SupprimerDashboardDossier(string nom, string parent, List<String> listIdentifiants, Jeton jeton, string identifiantDashboardDossier);

        /// <summary>
        /// Renommer le dashboard
        /// </summary>
        /// <param name="nomDossier"></param>
        /// <param name="ancienNom"></param>
        /// <param name="nouveauNom"></param>
        /// <param name="isDossier"></param>
        /// <param name="identifiant">identifiant de l'item dashboard ou dossier dashboard à renommer</param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur RenommerDashboard(string nomDossier, string ancienNom, string nouveauNom, bool isDossier, string identifiant, Jeton jeton);

        /// <summary>
        /// Déplacer le dashboard
        /// </summary>
        /// <param name="nomDossier"></param>
        /// <param name="nouveauPath"></param>
        /// <param name="identifiant">identifiant de l'item dashboard à déplacer</param>
        /// <param name="identifiantNouveauParent"></param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeplacerDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton);

        /// <summary>
        /// Déplacer le dossierdashboard
        /// </summary>
        /// <param name="nomDossier"></param>
        /// <param name="nouveauPath"></param>
        /// <param name="identifiant"></param>
        /// <param name="identifiantNouveauParent"></param>
        /// <param name="jeton"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeplacerDossierDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton);

        /// <summary>
        /// Faire un backup de la gestion utilisateur
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur BackUpGestionUtilisateurs();

        /// <summary>
        /// Vider le cache d'un projet
        /// </summary>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> ViderCacheProjetAsync();

        /// <summary>
        /// Récupérer la valeur Actived de l'item Audit
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<bool> GetIsAuditActived();

        /// <summary>
        /// Changer la valeur Actived de l'item Audit
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SetIsAuditActived(bool isActived);

        /// <summary>
        /// Récupérer la valeur DureeConservation de l'item Audit
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<int> GetAuditDureeConservationEnJours();

        /// <summary>
        /// Changer la valeur DureeConservation de l'item Audit
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur SetAuditDureeConservationEnJours(int auditDureeConservationEnJours);

        /// <summary>
        /// Créer les enregistrements d'audit associé aux champs
        /// </summary>
        /// <param name="detailedFieldLogsDtos"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailedFieldLogsDtos);

        /// <summary>
        /// Créer les enregistrements d'audit associé aux diffusions et programmations
        /// </summary>
        /// <param name="detailedDistributionLogsDtos"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerAuditDiffusionProgrammation(List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos);


        /// <summary>
        /// Créer les enregistrements d'audit associé aux dashboards
        /// </summary>
        /// <param name="detailedDashboardLogsDtos"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerAuditDashboard(List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos);

        /// <summary>
        /// Récupérer l'ensemble des items dépendants (et leur module source) pour une liste d'identifiants de champs
        /// </summary>
        /// <param name="idChamps"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string, string)> idChamps);

        /// <summary>
        /// Récupère les items impactés d'une liste de modèles
        /// </summary>
        /// <param name="identifiantModeles">Les identifiants des modèles concernés</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles);

        /// <summary>
        /// Récupère tous les items impactés et dépendants des paramètres passés en paramètres
        /// </summary>
        /// <param name="parametres"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres);

        /// <summary>
        /// Actualiser les tokens des connexions
        /// </summary>
        /// <returns></returns>
        Task<List<MyException.FW.Classe.RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet);

        /// <summary>
        /// Vérifier les données d'une diffusion/programmation référençant un item qui n'existe plus ou qui n'a pas changé d'identifiant (après migration)
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur VerifierObsolescenceElements(string nomProjet);

        /// <summary>
        /// Récupérer les informations du fichier MyProjectAdmin.CACHE.workspace.json
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport();

        /// <summary>
        /// Enregistrer un attribut
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="groupe"></param>
        /// <param name="typeStockageMySystem"></param>
        /// <param name="niveauHeritage"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur EnregistrerAttribut(string nom, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage);

        /// <summary>
        /// Exporter un fichier source depuis le dossier Source du MDP
        /// </summary>
        /// <param name="fichierSource"></param>
        /// <param name="cheminRel"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur ExporterFichierDiffused(string fichierSource, string cheminRel);

        /// <summary>
        /// Importer un fichier source depuis le dossier Source du MDP
        /// </summary>
        /// <param name="cheminDossierMessenger"></param>
        /// <param name="cheminRel"></param>
        /// <param name="nomFichier"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur ImporterFichierDiffused(string cheminDossierMessenger, string cheminRel, string nomFichier);

        /// <summary>
        /// Récupère tous les attributs des connnexions CData stockées sous forme de GrayBoxe
        /// </summary>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<List<string>> RecupererNomsAttributs();

        /// <summary>
        /// Charge en mode lecture un fichier d'attribut
        /// </summary>
        /// <param name="nomAttribut"></param>
        /// <param name="niveauHeritage">définit le nombre d'héritage pour rechercher le fichier</param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<GroupePersistantBinaire> ChargerAttribut(string nomAttribut, int niveauHeritage);

        /// <summary>
        /// Mettre à jour les identifiants des modèles
        /// </summary>
        /// <param name="nomProjet"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet);

        /// <summary>
        /// Interroger sur les modèles a changer pour mettre à jour les identifiants des modèles
        /// </summary>
        /// <param name="nomProjet"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet);

        /// <summary>
        /// Déclarer la fin d'importation d'une extension (destinée aux extensions)
        /// </summary>
        /// <param name="nomNomProjet"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeclarerFinImportExtension(string nomNomProjet, Jeton jetonModificateur);

        /// <summary>
        /// Déclarer la fin de suppression d'une extension (destinée aux extensions)
        /// </summary>
        /// <param name="nomNomProjet"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        MyException.FW.Classe.RetourAvecErreur DeclarerFinSuppressionExtension(string nomNomProjet, Jeton jetonModificateur);

        /// <summary>
        /// Purger le journal des logs
        /// </summary>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> PurgeLog();

        /// <summary>
        /// Enregistre les palettes du projet
        /// </summary>
        /// <param name="palettesManager"></param>
        /// <param name="themeProjet"></param>
        /// <param name="jetonModificateur"></param>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur> EnregistrerPalettesProjet(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire palettesManager, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire themeProjet, Jeton jetonModificateur);

        /// <summary>
        /// Charge le fichier des palettes 
        /// </summary>
        /// <returns></returns>
        Task<MyException.FW.Classe.RetourAvecErreur<(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire?, MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire?)>> ChargerPalettesProjet();
    }
}
