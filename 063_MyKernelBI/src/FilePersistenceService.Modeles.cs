/*
 * Stores, deletes and reloads models, users, correspondence tables and diffusions as files under
 * folders supplied by _Configuration. Saving a model splits it into model, users and linked
 * dataset groups and writes each through EnregistrerFichier, stopping at the first failure.
 * Deleting or loading a model tries several extensions for the requested version and uses the
 * first file found. Loads read each file under a LockerFichier and merge side files (metadata,
 * binary or XML parts) into one GroupePersistantDico before converting it to a
 * GroupePersistantBinaire. Errors are logged through Journal and returned as a failed
 * RetourAvecErreur.
 */
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Service;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Xml;

namespace MyKernel.BI.Service.Persistance;

/// <summary>
/// Service de persistance qui utilise les fichiers pour sauvegarder les données
/// </summary>
sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    #region =============METHODES PUBLIQUES=============
    /// <summary>
    /// Enregistrer un modèle de données
    /// </summary>
    /// <param name="modele">modèle</param>
    /// <param name="persistanceInfoModele">groupe de persistance</param>
    /// <param name="version">version du modèle</param>
    /// <param name="typeSauvegarde">type de sauvegarde signifie le réagencement des groupes pour chaque type</param>
    /// <param name="jeton">Jeton d'accès</param>
    /// <param name="sauvegarderUtilisateurs">Est-ce que l'on sauvegarde les utilisateurs</param>
    /// <returns>Booleen disant si l'enregistrement a réussi</returns>
    public override RetourAvecErreur EnregistrerModele(ItemPersistantBinaire modele, GroupePersistantBinaire persistanceInfoModele, int version, EnumTypeStockageFichier typeSauvegarde, Jeton jeton, bool sauvegarderUtilisateurs)
    {
        #region Découpe les utilisateurs et le modèle
        // DecoupeGroupeItem must return at least three entries: index 0 holds the model, 1 the
        // users and 2 the datasets linked to the model.
        var lesGroupes = DecoupeGroupeItem(modele, false);
        #endregion
        #region Sauvegarde le modèle
        // Each write returns at once on failure. A model already written stays on disk if the
        // users write that follows fails.
        var retour = EnregistrerFichier(lesGroupes[0].Item1, version, typeSauvegarde, false);
        if (!retour.IsOperationReussie)
            return retour;
        #endregion
        #region Sauvegarde les utilisateurs
        // The final true argument is the only thing that sets the users write apart from the model
        // write above.
        retour = EnregistrerFichier(lesGroupes[1].Item1, version, typeSauvegarde, true);
        if (!retour.IsOperationReussie)
            return retour;
        #endregion
        #region Sauvegarde les jeux de données liés au modèle
        // Linked datasets are written only for version 0, and only when the split produced a
        // non-null group for them.
        if (lesGroupes[2].Item1.Group != null && version == 0)
        {
            // This overload takes no version, and it forces XML storage whatever typeSauvegarde
            // was requested.
            retour = EnregistrerFichier(lesGroupes[2].Item1, EnumTypeStockageFichier.XML);
            if (!retour.IsOperationReussie)
                return retour;
        }
        #endregion
        // Reached only when every write above succeeded.
        return RetourAvecErreur.OperationReussie;
    }


    /// <summary>
    /// Enregistrer les informations d'un modèle ETL
    /// </summary>
    /// <param name="modele">modèle</param>
    /// <param name="typeSauvegarde">type de sauvegarde</param>
    /// <param name="jeton">Jeton d'accès</param>
    /// <returns>Booleen disant si l'enregistrement a réussi</returns>
    public override RetourAvecErreur EnregistrerInfoETLModele(ItemPersistantBinaire modele, EnumTypeStockageFichier typeSauvegarde, Jeton jeton)
    {
        // The ETL part is pulled out of the model, then written with the caller's storage type.
        // Success or failure of that write is passed straight back.
        return EnregistrerFichier(modele.GetInfosETLModele(), typeSauvegarde);
    }

    #region EnregistrerUtilisateurs
    /// <summary>
    /// Hands EnregistrerFichier to EnregistrerAvecHeritage as the write routine, along with 0. Any
    /// exception is logged and turned into a failed result instead of being thrown.
    /// </summary>
    public override RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs utilisateurs, Jeton jeton, bool passerLesValeursBase64, bool modifierMotDePasse)
    {
        try
        {
            return EnregistrerAvecHeritage(utilisateurs, modifierMotDePasse, EnregistrerFichier, 0);
            
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e);
        }
    }
    #endregion
    #endregion
    #region =============PROTECTED METHODS=============
    #region GetPathDossierModel
    /// <summary>
    /// Donnne le chemin vers le dossier du Modèle
    /// </summary>
    /// <returns></returns>
    protected override string GetPathDossierModel()
    {
        // Models are stored under the import folder. The delete and load methods below build their
        // paths from the same folder.
        return _Configuration.GetCheminDossierImport();
    }
    #endregion

    #region GetPathTableCorrespondance
    /// <summary>
    /// Donnne le chemin vers le dossier des tables de Correspondance
    /// </summary>
    /// <returns></returns>
    protected override string GetPathTableCorrespondance()
    {
        // Correspondence tables live in the logs folder, which is where ChargerTableCorrespondance
        // looks for its .mETbin and .mETxml files.
        return _Configuration.GetCheminDossierLogs();
    }
    #endregion

    /// <summary>
    /// Donne le chemin vers l'arbo pour model management
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    protected override string GetPathModelManagement(EnumTypeStockageFichier type)
    {
        // The storage path depends on the storage type and is resolved entirely by the
        // configuration.
        return _Configuration.GetCheminFichierStockage(type);
    }
    #endregion

    #region =============METHODES PUBLIQUES=============
    /// <summary>
    /// Supprimer un modèle ou un utilisateur
    /// </summary>
    /// <param name="typePersistanceNom">Type de persistance</param>
    /// <param name="identifiantConnexion">Identifiant du modèle à supprimer</param>
    /// <param name="typePersistanceMiseAJouruNom">Type du Modèle à supprimer</param>
    /// <param name="nomModele">Nom du modèle</param>
    /// <param name="version">Version du modèle à supprimer</param>
    /// <param name="jeton">Jeton d'accès</param>
    /// <param name="SupprimerLeModele">Si on supprime tout le modèle ou pas</param>
    /// <returns>Booleen disant si la suppression a réussi</returns>
    public override RetourAvecErreur SupprimerModele(string typePersistanceNom, string identifiantConnexion, string typePersistanceMiseAJouruNom, string nomModele, int version, Jeton jeton, bool SupprimerLeModele)
    {
        try
        {
            // Only the model type name gets its separators normalised. typePersistanceNom is used
            // unchanged further down to build the auto-save folder name.
            typePersistanceMiseAJouruNom = PathHelper.ChangerSeparateurs(typePersistanceMiseAJouruNom);
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur(false, Traduction.rs_CheminMySystemInvalide);
            // Extensionless base path shared by every variant probed below and by the .spfd side
            // file.
            string prefixeEtSuffixe = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), typePersistanceMiseAJouruNom, nomModele);
            // The version goes into the extension. Version 0 gives ".mosyn" and version 3 gives
            // ".mo3syn".
            string path = prefixeEtSuffixe + (version == 0 ? ".mosyn" : string.Format(".mo{0}syn", version));
            // [TFS 265730] Cas où on supprime un modèle dont la version 0 n'existe pas
            if (!FileHelper.IsFichierExiste(path))
            {
                // Fallback to the "sml" form of the same version, for example ".mo3sml" for
                // version 3.
                string modele0 = version == 0 ? ".mosml" : string.Format(".mo{0}sml",version);
                path = prefixeEtSuffixe + modele0;

            }
            // The JSON form has no version in its extension, so every version falls back to the
            // same ".mojs" file.
            if (!FileHelper.IsFichierExiste(path))
            {
                // Cas pour les fichiers en JSON
                path = prefixeEtSuffixe + ".mojs";
            }
            // None of the three variants exists, so the delete stops here and reports the model,
            // its type and the project.
            if (!FileHelper.IsFichierExiste(path))
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ModeleExistePasProjet, nomModele, typePersistanceMiseAJouruNom, _Configuration.NomProjet));
            // The model file stays locked while it, its ".bac" backup and the server data file are
            // removed. The ".spfd" file is locked separately, inside this lock.
            using (new LockerFichier(path, false))
            {
                FileHelper.SupprimerFichier(path);
                var pathBackup = path + ".bac";
                if (FileHelper.IsFichierExiste(pathBackup))
                    FileHelper.SupprimerFichier(pathBackup);
                // The ".spfd" file is tied to the model name, not the version, so the first pass
                // of a multi-version delete removes it.
                var pathServerData = prefixeEtSuffixe + ".spfd";
                using (new LockerFichier(pathServerData, false))
                {
                    if (FileHelper.IsFichierExiste(pathServerData))
                        FileHelper.SupprimerFichier(pathServerData);
                }
            }

            // Deleting version n walks down through n-1 to 0. Version 2 deletes version 2, then 1,
            // then 0. If a lower version has no file, the walk stops with the not-found error, and
            // the higher versions are already gone.
            if (version>0)
                return SupprimerModele(typePersistanceNom, identifiantConnexion, typePersistanceMiseAJouruNom, nomModele, version - 1, jeton, SupprimerLeModele);
            // Only the version 0 pass reaches this point. Without SupprimerLeModele, only the
            // files are removed.
            if (!SupprimerLeModele)
                return RetourAvecErreur.OperationReussie;

            // An error while removing the auto-save folder is only logged. The file deletion is
            // still reported as a success.
            try
            {
                // The auto-save folder name is the MODE_SAUVEGARDE_AUTOMATIQUE prefix followed by
                // the raw persistence type name, under the configuration data folder of
                // CheminMySystem.
                var dossierModeleEncours = PathHelper.Combiner(_Configuration.CheminMySystem, ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(),
                  DossierDonneeConfigurationFichier.MODE_SAUVEGARDE_AUTOMATIQUE + typePersistanceNom);
                if (DirectoryHelper.IsDossierExiste(dossierModeleEncours))
                    DirectoryHelper.SupprimerDossier(dossierModeleEncours, true);
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
            }


            return RetourAvecErreur.OperationReussie;


        }
        catch (Exception e)
        {
            // Any failure during probing or deletion, including one from a recursive pass, is
            // logged and returned as a failed result.
            Journal.EcrireException(e);
            return new RetourAvecErreur(e);
        }
    }

    /// <summary>
    /// Supprimer un dossier
    /// </summary>
    /// <param name="typePersistance">Type de persistance</param>
    /// <param name="typeDossier">Type de dossier</param>
    /// <param name="identifiantConnexion">Identifiant du Dossier à supprimer</param>
    /// <param name="nomDossier">Nom de la Dossier</param>
    /// <param name="jeton">Jeton d'accès</param>
    /// <returns>Booleen disant si la suppressjon a réussi</returns>
    public override RetourAvecErreur SupprimerDossier(string typePersistance, string typeDossier, string identifiantConnexion, string nomDossier, Jeton jeton)
    {
        try
        {
            // Separators are normalised before the identifier is used as a path segment below the
            // import folder.
            identifiantConnexion = PathHelper.ChangerSeparateurs(identifiantConnexion);
            string path = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), identifiantConnexion, nomDossier);
            // A folder that does not exist is not an error, so deleting twice still succeeds.
            if (DirectoryHelper.IsDossierExiste(path))
                DirectoryHelper.SupprimerDossier(path, true);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e);
        }
    }

    /// <summary>
    /// Supprimer une Connexion
    /// </summary>
    /// <param name="typePersistance">Type de persistance</param>
    /// <param name="typeDossier">Type de dossier</param>
    /// <param name="identifiantConnexion">Identifiant du Dossier à supprimer</param>
    /// <param name="nomFichier">Nom du fichier de la Dossier</param>
    /// <param name="jeton">Jeton d'accès</param>
    /// <returns>Booleen disant si la suppressjon a réussi</returns>
    public override RetourAvecErreur SupprimerConnexion(string typePersistance, string typeDossier, string identifiantConnexion, string nomFichier, Jeton jeton)
    {
        try
        {
            // Récupérer le chemin de la Dossier
            identifiantConnexion = PathHelper.ChangerSeparateurs(identifiantConnexion);
            // Same steps as SupprimerDossier: the connection is a folder named nomFichier below
            // the identifier, and it is removed with its contents.
            string path = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), identifiantConnexion, nomFichier);
            // A missing connection folder counts as success, the same as in SupprimerDossier.
            if (DirectoryHelper.IsDossierExiste(path))
                DirectoryHelper.SupprimerDossier(path, true);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e);
        }
    }

    #region ChargerModele

    /// <summary>
    /// Charger un modèle
    /// </summary>
    /// <param name="typePersistanceNom">Type de persistance</param>
    /// <param name="nomModele">nom du modèle</param>
    /// <param name="version">version du modèle</param>
    /// <returns>Le groupe contenant le modèle</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerModele(string typePersistanceNom, string nomModele, int version)
    {
        try
        {
            // Separators are normalised because the type name becomes a subfolder path of the
            // import folder.
            typePersistanceNom = PathHelper.ChangerSeparateurs(typePersistanceNom);
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false, Traduction.rs_CheminMySystemInvalide);
            // =========================== BIG BRAIN CALCUL DE CHEMIN DE FIHCIER ===========================
            var suffixe = version == 0 ? ".mosyn" : string.Format(".mo{0}syn", version);
            // The first candidate is the "syn" form for the version, for example "<nom>.mo2syn"
            // for version 2.
            var modelePath = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), typePersistanceNom, nomModele + suffixe);
            // The metadata path is taken from this first candidate before any fallback, so it is
            // always "<nom>.mosyn.json" or "<nom>.mo{n}syn.json".
            var metadataPath = modelePath + ".json";
            // isChargementXml stays true for ".mosyn" and for the JSON fallback. It becomes false
            // only when the ".mosml"/".mo{n}sml" file is found, and that file then goes through
            // ChargerBinaire.
            var isChargementXml = true;
            var isJsonFile = false;
            // [TFS 265730] Cas où on charge un modèle dont la version 0 n'existe pas
            if (!FileHelper.IsFichierExiste(modelePath))
            {
                suffixe= version == 0 ? ".mosml" : string.Format(".mo{0}sml",version);
                modelePath = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), typePersistanceNom, nomModele + suffixe);
                // If the "sml" file is missing too, the flag goes back to true so that the JSON
                // branch below is reachable.
                isChargementXml = !FileHelper.IsFichierExiste(modelePath);
            }

            if (!FileHelper.IsFichierExiste(modelePath))
            {
                // Cas pour les fichiers en JSON
                suffixe=".mojs";
                // Last resort, taken without an existence check. The ".mojs" name carries no
                // version.
                modelePath = PathHelper.Combiner(_Configuration.GetCheminDossierImport(), typePersistanceNom, nomModele + suffixe);
                isJsonFile = true;
            }
            // =========================== END BIG BRAIN CALCUL DE CHEMIN DE FIHCIER ===========================
            
            var personnalisable = new GroupePersistantDico("root");
            // The lock on the model file covers only the read. The write back further down happens
            // after it has been released.
            using (new LockerFichier(modelePath, true))
            {
                if (isChargementXml)
                {
                    if (isJsonFile)
                    {
                        // JSON files replace the empty root group entirely with the group parsed
                        // from the stream.
                        using (var stream = GetStreamCharger(modelePath))
                            personnalisable = ConvertisseurFromXML.GroupeFromXML(stream, null, false);
                    }
                    else
                    {
                        // Chargement d'un fichier XML
                        var retour = ChargerXML(modelePath, personnalisable);
                        // A failed XML read ends the load and returns the reader's error as it is.
                        if (!retour.IsOperationReussie)
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                    }
                }
                else
                {
                    // The result is cast to GroupePersistantDico, so the stored root must be of
                    // that type.
                    using (var stream = GetStreamCharger(modelePath))
                        personnalisable = (GroupePersistantDico)ChargerBinaire(stream);
                }
            }
            // The metadata file is locked even when it does not exist or is skipped for JSON
            // models.
            using (new LockerFichier(metadataPath, true))
            {
                if (!isJsonFile && FileHelper.IsFichierExiste(metadataPath))
                {
                    // XmlReader.Create opens the file itself, without GetStreamCharger.
                    using (var reader = XmlReader.Create(metadataPath))
                    {
                        var meta = new GroupePersistantDico("MetaDonnees");
                        // Parsed into its own "MetaDonnees" group, which is then added as a child
                        // of the model group.
                        var retour = ChargerXML(reader, meta);
                        if (!retour.IsOperationReussie)
                        {
                            // The reader is closed before the delete so that its handle does not
                            // block removing the unreadable metadata file. The group that was
                            // being filled is still added below.
                            reader.Close();
                            FileHelper.SupprimerFichier(metadataPath);
                        }
                        personnalisable.Add(meta);
                    }
                }
            }
            // The storage key records whether the model came from JSON, and the version saved is
            // the one that was requested.
            personnalisable.AjouterValeur(nomModele, isJsonFile ? MetadataNorravoHelper.CLE_STOCKAGE_MODELE_JSON_VALEUR : CLE_STOCKAGE_MODELE );
            personnalisable.AjouterValeur(_Configuration.CheminDossierDonneeConfigurationFichier(), CLE_CHEMIN_DOSSIERCONFIG);
            personnalisable.AjouterValeur(_Configuration.CheminDossierDonnee(), CLE_CHEMIN_DOSSIER_MODELE);
            personnalisable.AjouterValeur(version, CLE_VERSION);
            // The model, enriched with its name, the configuration paths and the version, is
            // written back to the path it was read from. A failed write makes the whole load fail.
            var retourage = EnregistrerFichier(modelePath, personnalisable);
            if (!retourage.IsOperationReussie)
                return new RetourAvecErreur<GroupePersistantBinaire>(retourage);
            // The dictionary form is converted to a GroupePersistantBinaire only at the end, after
            // all merging and the write back.
            return RetourAvecErreurHelper.Create(((DonneePersistanteBase)personnalisable).ToGroupePersistantBinaire());
        }
        catch (XmlException ex)
        {
            // A malformed model or metadata file is reported as corruption of the type folder,
            // with the parser message attached.
            Journal.EcrireException(ex, string.Format(Traduction.rs_FichierDuDossier0Corrompu, typePersistanceNom));
            return new RetourAvecErreur<GroupePersistantBinaire>(new RetourAvecErreur(false,string.Format(Traduction.rs_FichierDuDossier0Corrompu,typePersistanceNom),ex.Message));
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<GroupePersistantBinaire>(e);
        }
    }
    #endregion

    #region ChargerTableCorrespondance
    /// <summary>
    /// Charger une table de correspondance
    /// </summary>
    /// <param name="nomTableCorrespondance">Nom de la table de correspondance à charger</param>
    /// <param name="extensionTable">Extension de la table</param>
    /// <returns>Le groupe contenant le modèle</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTableCorrespondance(string nomTableCorrespondance, string extensionTable)
    {
        try
        {
            // Tables are checked in a fixed order: ".mETbin" in the logs folder, then ".mETxml" in
            // the logs folder, then the ".mETnov18" text file in the reports folder.
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false, Traduction.rs_CheminMySystemInvalide);
            string cheminFichierNov18 = PathHelper.Combiner(_Configuration.GetCheminDossierRapports(), nomTableCorrespondance + ".mETnov18");
            string cheminFichierBinaire = PathHelper.Combiner(_Configuration.GetCheminDossierLogs(), nomTableCorrespondance + ".mETbin");
            string cheminFichierXml = PathHelper.Combiner(_Configuration.GetCheminDossierLogs(), nomTableCorrespondance + ".mETxml");
            var lstnode = new GroupePersistantDico("root");
            // The ".mETbin" file is read with ConvertisseurFromXML.RemplirFromXML, which fills the
            // root group directly and uses the extension.
            if (FileHelper.IsFichierExiste(cheminFichierBinaire))
            {
                try
                {
                    using (new LockerFichier(cheminFichierBinaire, true))
                    {
                        // The name is added before parsing, so it comes first in the group.
                        lstnode.Add(new ProprieteString(CLE_STOCKAGE_MODELE, nomTableCorrespondance));
                        using (var stream = FileHelper.OuvrirFichierLecture(cheminFichierBinaire))
                            ConvertisseurFromXML.RemplirFromXML(lstnode, stream, extensionTable);
                    }
                }
                catch (XmlException e)
                {
                    // Each branch turns its own XmlException into an error naming the file it was
                    // reading. Other exceptions go to the outer catch.
                    Journal.EcrireException(e, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierBinaire));
                    return new RetourAvecErreur<GroupePersistantBinaire>(new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierBinaire), e.Message));
                }
            }
            else if (FileHelper.IsFichierExiste(cheminFichierXml))
            {
                try
                {
                    using (new LockerFichier(cheminFichierXml, true))
                    {
                        lstnode.Add(new ProprieteString(CLE_STOCKAGE_MODELE, nomTableCorrespondance));
                        // The ".mETxml" file goes through ChargerBinaire, and the resulting group
                        // is added as a child of the root instead of being merged into it.
                        using (var stream = GetStreamCharger(cheminFichierXml))
                            lstnode.Add(ChargerBinaire(stream, extensionTable));
                    }
                }
                catch (XmlException e)
                {
                    Journal.EcrireException(e, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierXml));
                    return new RetourAvecErreur<GroupePersistantBinaire>(new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierXml), e.Message));
                }
            }
            else
            {
                try
                {
                    // In this branch the name goes in as a value under CLE_STOCKAGE_MODELE instead
                    // of as a ProprieteString. If extensionTable is set, that name is all the
                    // result holds.
                    lstnode.AjouterValeur(nomTableCorrespondance, CLE_STOCKAGE_MODELE);
                    if (string.IsNullOrEmpty(extensionTable))
                    {
                        using (new LockerFichier(cheminFichierNov18, true))
                        {
                            // Reads with the system default encoding. The true argument lets a
                            // byte order mark override it.
                            using (var sr = new System.IO.StreamReader(cheminFichierNov18, System.Text.Encoding.Default, true))
                            {
                                var groupeChaine = new GroupePersistantList("root");

                                string line;
                                // Reading stops at the end of the file or at the first empty line.
                                // Lines after a blank line are never read.
                                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                                {
                                    string[] splitString = line.Split('\t');
                                    // A line is kept only if it has exactly one tab and a
                                    // non-empty first field. "A\tB" gives valeur1 "A" and valeur2
                                    // "B". "A\tB\tC" and "\tB" are skipped.
                                    if (splitString.Length == 2 && splitString[0] != string.Empty)
                                    {
                                        var sousGroupeChaineComplet = new GroupePersistantDico(string.Empty)
                                        {
                                            new ProprieteString("valeur1", splitString[0]),
                                            new ProprieteString("valeur2", splitString[1])
                                        };
                                        groupeChaine.Add(sousGroupeChaineComplet);
                                    }
                                }
                                // The pairs are added in file order as one list child of the root.
                                lstnode.Add(groupeChaine);
                            }
                        }
                    }
                }
                catch (XmlException e)
                {
                    Journal.EcrireException(e, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierNov18));
                    return new RetourAvecErreur<GroupePersistantBinaire>(new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, cheminFichierNov18), e.Message));
                }
            }

            // A non-empty extension marks the table as new format, whichever branch loaded it.
            if (!string.IsNullOrEmpty(extensionTable))
            {
                lstnode.Add(new ProprieteBool(CLE_IS_NEW_FORMAT_TABLE_CORRESPONDANCE , true));
            }

            // If neither file exists in the new-format case, the result holds only the name and
            // this flag.
            return RetourAvecErreurHelper.Create(lstnode.ToGroupePersistantBinaire());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<GroupePersistantBinaire>(e);
        }
    }
    #endregion

    #region ChargerDiffusion
    /// <summary>
    /// Charger une diffusion
    /// </summary>
    /// <param name="nomDiffusion">Nom de la diffusion</param>
    /// <param name="identifiantConnexion">Identifiant de la connexion</param>
    /// <param name="version">Version à charger</param>
    /// <returns></returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusion(string nomDiffusion, string identifiantConnexion, int version = 0)
    {
        try
        {
            // Separators are normalised because the identifier is a subfolder of the temporary
            // data folder.
            identifiantConnexion = PathHelper.ChangerSeparateurs(identifiantConnexion);
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false, Traduction.rs_CheminMySystemInvalide);
            var lstnode = new GroupePersistantDico("root");
            // The name is stored first, so even a diffusion with no files on disk loads as a group
            // holding only its name.
            lstnode.AjouterValeur(nomDiffusion, CLE_STOCKAGE_MODELE);
            var path = _Configuration.GetCheminDossierDonneeTemporaire();
            // Version 0 gives ".msdfsyn" and ".msml". Version 2 gives ".msdf2syn" and ".ms2ml".
            var suffixe = version == 0 ? ".msdfsyn" : string.Format(".msdf{0}syn",version);
            var suffixe2 = version == 0 ? ".msml" : string.Format(".ms{0}ml", version);
            var fileNameBin = PathHelper.Combiner(path, identifiantConnexion, nomDiffusion + suffixe);
            var fileName = PathHelper.Combiner(path, identifiantConnexion,nomDiffusion + suffixe2);
            // The "syn" file is read with ChargerXML straight into the shared group. Each of the
            // three files is optional.
            if (FileHelper.IsFichierExiste(fileNameBin))
            {
                using (new LockerFichier(fileNameBin, true))
                {
                    var retourChargement = ChargerXML(fileNameBin, lstnode);
                    if (!retourChargement.IsOperationReussie)
                        return new RetourAvecErreur<GroupePersistantBinaire>(retourChargement);
                }
            }
            if (FileHelper.IsFichierExiste(fileName))
            {
                try
                {
                    using (new LockerFichier(fileName, true))
                    {
                        using (var stream = GetStreamCharger(fileName))
                        {
                            // The "ml" file is loaded as its own group, turned into an XML string
                            // and then merged into the shared group. This adds to the content of
                            // the "syn" file rather than nesting it.
                            var groneBin =  (GroupePersistantDico)ChargerBinaire(stream);
                            ConvertisseurFromXML.RemplirFromXML(lstnode, ConvertisseurToXML.ToStringXML(groneBin), null);
                        }
                    }
                }
                catch (XmlException e)
                {
                    // Only XML errors from this file get a message naming it. Other exceptions go
                    // to the outer catch.
                    Journal.EcrireException(e, string.Format(Traduction.rs_ImpossibleOuvrirFichier, fileName));
                    return new RetourAvecErreur<GroupePersistantBinaire>(new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, fileName), e.Message));
                }
            }
            // The metadata file name has no version, so every version of the diffusion shares it.
            // It is merged last.
            var fileNameTemp = PathHelper.Combiner(path, identifiantConnexion, nomDiffusion + "." + MetadataNorravoHelper.METADATA_EXTENSION);
            if (FileHelper.IsFichierExiste(fileNameTemp))
            {
                using (new LockerFichier(fileNameTemp, true))
                {
                    var retourChargement = ChargerXML(fileNameTemp, lstnode);
                    if (!retourChargement.IsOperationReussie)
                        return new RetourAvecErreur<GroupePersistantBinaire>(retourChargement);
                }
            }

            // The group is converted only after all three sources have been merged in order.
            return RetourAvecErreurHelper.Create(lstnode.ToGroupePersistantBinaire());
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<GroupePersistantBinaire>(e);
        }
    }
    #endregion
    #endregion
}
