/*
 * Loads and saves file-based metadata: connection and folder descriptions, dictionaries, and
 * project translations. The connection, folder and dictionary loaders normalise the type path and
 * check the configured root folder. They then build candidate file paths and read the first one
 * that exists under a read lock, either with ChargerXML into a group or with GetStreamCharger plus
 * ChargerBinaire. Results are wrapped in RetourAvecErreur, and caught exceptions are logged to
 * Journal and returned as failed results instead of being rethrown. Save methods create missing
 * folders, take a write lock, delete the old file and write XML or binary through
 * GetStreamEnregistrer, and translation saving also deletes files of cultures that are no longer
 * present.
 */
namespace MyKernel.BI.Service.Persistance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MyKernel.BI.Persistance.Classe;
    using MyKernel.BI.Persistance.Helper;
    using GalroVik.FW.Helper;
    using MyTranslation.FW;
    using MyPersistance.FW.Persistance.Classe;
    using MyKernel.BI.Persistance.MyEnum;
    using MyFile.Data.Helper;
    using System.Xml;
    using System.Linq.Expressions;
    using System.IO;
    using MyException.FW.Classe;

    internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
    {

        /// <summary>
        /// Builds one outer group whose name depends on gestionDesAcces. It first adds a local
        /// group, taken from the local binary file, else the local XML file, else left empty. It
        /// then records the connection name and merges the first of three other files that exists.
        /// Because the binary path is checked first, only the binary file is read when both local
        /// files exist.
        /// </summary>
        public override RetourAvecErreur<GroupePersistantBinaire> ChargerConnexion(string type, string nomConnexion, bool chargerTraduction, bool gestionDesAcces)
        {
            GroupePersistantDico groupePersistantDico;
            if (gestionDesAcces)
            {
                groupePersistantDico = new GroupePersistantDico(StringResources.arw(-2049157796));
            }
            else
            {
                groupePersistantDico = new GroupePersistantDico(StringResources.arw(-2049168363));
            }
            try
            {
                type = PathHelper.ChangerSeparateurs(type);
                // An empty or missing root path gives a failed result without reading anything or
                // throwing.
                if (string.IsNullOrEmpty(base._Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(default, false, Traduction.rs_CheminMySystemInvalide, null, false);
                }

                // All five paths share the layout folder, type, nomConnexion, then nomConnexion
                // plus a suffix; for a connection named C each path ends in C followed by C and
                // its suffix. The first four are under the metadata folder, and the last one is
                // under the shared metadata folder.
                string cheminMetaDataLocal = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomConnexion, nomConnexion + StringResources.arw(-2049170074));
                string cheminMetaDataLocalBin = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomConnexion, nomConnexion + StringResources.arw(-2049120111));
                string cheminMetaDataMySystem = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomConnexion, nomConnexion + _EXTENSION_GENERIQUE_BIN);
                string cheminMetaDataMySystemBin = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomConnexion, nomConnexion + _EXTENSION_GENERIQUE_GRAY);
                string cheminMetaDataMySocietaire = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonneesPartagees(), type, nomConnexion, nomConnexion + StringResources.arw(-2049118315));
                GroupePersistantDico donneePersistanteDico = new GroupePersistantDico(StringResources.arw(-2049168976));

                // Every read in this file passes true to LockerFichier and every write passes
                // false; the lock is held until the using block ends.
                if (FileHelper.IsFichierExiste(cheminMetaDataLocalBin))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataLocalBin, true))
                    {
                        using (Stream sr = GetStreamCharger(cheminMetaDataLocalBin))
                        {
                            donneePersistanteDico.Add(ChargerBinaire(sr));
                        }
                    }
                }
                else if (FileHelper.IsFichierExiste(cheminMetaDataLocal))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataLocal, true))
                    {
                        // A failed XML read aborts the whole load and returns that error; nothing
                        // loaded so far is returned.
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataLocal, donneePersistanteDico);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                        }
                    }
                }

                // The local group is added even when neither local file exists, so it is always
                // part of the result, possibly empty.
                groupePersistantDico.Add(donneePersistanteDico);
                groupePersistantDico.AjouterValeur(nomConnexion, StringResources.arw(-2049175298));

                // The next three files are tried in a fixed order and only the first that exists
                // is read: the _EXTENSION_GENERIQUE_GRAY path through ChargerXML, then the
                // _EXTENSION_GENERIQUE_BIN path through ChargerBinaire, then the shared file
                // through ChargerXML. Only the first two mark the connection with Str.DETACHE.
                if (FileHelper.IsFichierExiste(cheminMetaDataMySystemBin))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataMySystemBin, true))
                    {
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataMySystemBin, groupePersistantDico);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                        }
                        // The Str.DETACHE mark is written only after a successful read, so a
                        // failed read returns before the connection is marked.
                        groupePersistantDico.AjouterValeur(nomConnexion, Str.DETACHE, string.Empty);
                    }
                }
                else if (FileHelper.IsFichierExiste(cheminMetaDataMySystem))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataMySystem, true))
                    {
                        using (Stream sr = GetStreamCharger(cheminMetaDataMySystem))
                        {
                            groupePersistantDico.Add(ChargerBinaire(sr));
                            groupePersistantDico.AjouterValeur(nomConnexion, Str.DETACHE, string.Empty);
                        }
                    }
                }
                else if (FileHelper.IsFichierExiste(cheminMetaDataMySocietaire))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataMySocietaire, true))
                    {
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataMySocietaire, groupePersistantDico);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                        }
                        // After a successful shared read, the name is written again under the same
                        // key used before the reads, this time with an extra empty argument.
                        groupePersistantDico.AjouterValeur(nomConnexion, StringResources.arw(-2049175298), string.Empty);
                    }
                }
                else
                {
                    // When none of the three files exists, this is only logged and the method
                    // still succeeds, returning the local part and the name.
                    Journal.EcrireJournal(Traduction.rs_LaConnexionAPasPuEtreChargeeCcorrectement);
                }
                // When translations are not requested, one entry two levels down is removed. The
                // as casts and null-conditional operators make this a no-op if either level is
                // missing or is not a GroupePersistantDico.
                if (!chargerTraduction)
                {
                    //Supprimer cette information inutile
                    ((groupePersistantDico.GetDonnee(StringResources.arw(-2049170692)) as GroupePersistantDico)
                        ?.GetDonnee(StringResources.arw(-2049170708)) as GroupePersistantDico)
                        ?.Remove(StringResources.arw(-2049175405));
                }
                // The dictionary tree is converted to the binary group type that callers receive.
                return RetourAvecErreurHelper.Create(groupePersistantDico.ToGroupePersistantBinaire());
            }
            catch (Exception exception)
            {
                // Any exception, including IO errors raised while locking or reading, is logged
                // and turned into a failed result.
                Journal.EcrireException(exception);
                return new RetourAvecErreur<GroupePersistantBinaire>(exception, true);
            }
        }

        /// <summary>
        /// Reads only the shared metadata file laid out as folder, type, nomDossier, then
        /// nomDossier plus a suffix. The name is stored before the read, so it is present even when
        /// the file is missing.
        /// </summary>
        public override RetourAvecErreur<GroupePersistantBinaire> ChargerDossierGray(string type, string nomDossier)
        {
            try
            {
                type = PathHelper.ChangerSeparateurs(type);
                if (string.IsNullOrEmpty(base._Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(default, false, Traduction.rs_CheminMySystemInvalide, null, false);
                }
                GroupePersistantDico donneePersistanteDicoInterne = new GroupePersistantDico(StringResources.arw(-2049157812));
                donneePersistanteDicoInterne.AjouterValeur(nomDossier, StringResources.arw(-2049175298));

                // No local candidate is built here, unlike ChargerConnexion; the shared file is
                // the only source.
                string cheminMetaDataMySocietaire = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonneesPartagees(), type, nomDossier, nomDossier + StringResources.arw(-2049118315));

                if (FileHelper.IsFichierExiste(cheminMetaDataMySocietaire))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataMySocietaire, true))
                    {
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataMySocietaire, donneePersistanteDicoInterne);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                        }
                        // The name is stored again with an extra empty argument only after a
                        // successful XML read.
                        donneePersistanteDicoInterne.AjouterValeur(nomDossier, StringResources.arw(-2049175298), string.Empty);
                    }
                }
                else
                {
                    // A missing file is only logged, and the returned group then holds just the
                    // name.
                    Journal.EcrireJournal(Traduction.rs_LaConnexionAPasPuEtreChargeeCcorrectement);
                }

                return RetourAvecErreurHelper.Create(donneePersistanteDicoInterne.ToGroupePersistantBinaire());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<GroupePersistantBinaire>(exception, true);
            }
        }


        /// <summary>
        /// Tries three files in order and returns as soon as one exists: a local file with the
        /// first suffix read as XML, a local file with the second suffix read as binary, then a
        /// shared file read as XML. The result holds one GroupePersistantBinaire for each item of
        /// the loaded list.
        /// </summary>
        public override RetourAvecErreur<List<GroupePersistantBinaire>> ChargerDictionnaire(string type, string nomDico)
        {

            try
            {
                type = PathHelper.ChangerSeparateurs(type);
                if (string.IsNullOrEmpty(base._Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
                {
                    // Unlike the other failure paths, this one carries an empty list rather than a
                    // default value.
                    return new RetourAvecErreur<List<GroupePersistantBinaire>>(new List<GroupePersistantBinaire>(), false, Traduction.rs_CheminMySystemInvalide, null, false);
                }
                GroupePersistantList donneePersistanteDico = new GroupePersistantList(StringResources.arw(-2049120079));

                #region Gestion du format binaire

                string cheminMetaDataLocal = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomDico, nomDico + StringResources.arw(-2049169721));
                if (FileHelper.IsFichierExiste(cheminMetaDataLocal))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataLocal, true))
                    {
                        // Items read from the XML file are appended to the GroupePersistantList
                        // named at its creation.
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataLocal, donneePersistanteDico);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<List<GroupePersistantBinaire>>(retour);
                        }
                    }
                    // Each top-level item is converted on its own, so the caller gets a flat list
                    // and not a single wrapping group.
                    List<GroupePersistantBinaire> result = new List<GroupePersistantBinaire>();
                    result.AddRange(donneePersistanteDico.Select(item => item.ToGroupePersistantBinaire()));
                    return RetourAvecErreurHelper.Create(result);
                }

                cheminMetaDataLocal = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonnees(), type, nomDico, nomDico + StringResources.arw(-2049169701));
                if (FileHelper.IsFichierExiste(cheminMetaDataLocal))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataLocal, true))
                    {
                        using (Stream sr = GetStreamCharger(cheminMetaDataLocal))
                        {
                            // The whole binary content becomes one item of the list, so this
                            // branch yields a one-element result.
                            donneePersistanteDico.Add(ChargerBinaire(sr));
                        }
                    }
                    List<GroupePersistantBinaire> result = new List<GroupePersistantBinaire>();
                    result.AddRange(donneePersistanteDico.Select(item => item.ToGroupePersistantBinaire()));
                    return RetourAvecErreurHelper.Create(result);
                }
                #endregion

                string cheminMetaDataMySystem = PathHelper.Combiner(base._Configuration.GetCheminDossierMetaDonneesPartagees(), type, nomDico, nomDico + StringResources.arw(-2049120065));
                if (FileHelper.IsFichierExiste(cheminMetaDataMySystem))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataMySystem, true))
                    {
                        RetourAvecErreur retour = ChargerXML(cheminMetaDataMySystem, donneePersistanteDico);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<List<GroupePersistantBinaire>>(retour);
                        }
                    }
                    List<GroupePersistantBinaire> result = new List<GroupePersistantBinaire>();
                    result.AddRange(donneePersistanteDico.Select(item => item.ToGroupePersistantBinaire()));
                    return RetourAvecErreurHelper.Create(result);
                }
                // Reached only when no candidate file exists; the list is still empty, so an empty
                // list is returned as a success, not as an error.
                List<GroupePersistantBinaire> results = new List<GroupePersistantBinaire>();
                results.AddRange(donneePersistanteDico.Select(item => item.ToGroupePersistantBinaire()));
                return RetourAvecErreurHelper.Create(results);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<GroupePersistantBinaire>>(exception, true);
            }
        }

        /// <summary>
        /// Saves the given group, converted to a list, to the single path that the configuration
        /// gives for typeChargement. The old file is removed first and the new content is written
        /// in the chosen format.
        /// </summary>
        public override RetourAvecErreur EnregistrerProjectDictionnaire(GroupePersistantBinaire donneePersistanteDico, EnumTypeStockageFichier typeChargement)
        {
            //Enregistrer le dico

            try
            {
                //Vérifier si le dossier mySystem en Local existe sinon on le créé pour pouvoir enregistrer le contenu
                if (!DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
                {
                    // Only the root folder is created here; the dictionary file path itself comes
                    // from GetCheminFichierDictionnaire.
                    DirectoryHelper.CreerDossier(base._Configuration.CheminMySystem);
                }
                string cheminMetaData;
                cheminMetaData = base._Configuration.GetCheminFichierDictionnaire(typeChargement);

                // One write lock spans both the delete and the write that follows.
                using (LockerFichier locker = new LockerFichier(cheminMetaData, false))
                {
                    //Supprimer le fichier s'il existe
                    if (FileHelper.IsFichierExiste(cheminMetaData))
                    {
                        // A failed delete is only logged, and the method goes on to open the write
                        // stream on the same path.
                        try
                        {
                            FileHelper.SupprimerFichier(cheminMetaData);
                        }
                        catch (Exception exception)
                        {
                            Journal.EcrireException(exception);
                        }
                    }

                    // The two checks test the same value independently, so at most one of them
                    // writes the file.
                    if (typeChargement == EnumTypeStockageFichier.XML)
                    {
                        using (Stream sr = GetStreamEnregistrer(cheminMetaData))
                        {
                            ServicePersistanceMySystemFichierBase.EnregistrerXML(sr, donneePersistanteDico.ToGroupePersistantList());
                        }
                    }

                    if (typeChargement == EnumTypeStockageFichier.Binaire)
                    {
                        using (Stream sr = GetStreamEnregistrer(cheminMetaData))
                        {
                            ServicePersistanceMySystemFichierBase.EnregistrerBinaire(sr, donneePersistanteDico.ToGroupePersistantList());
                        }
                    }
                }

                return RetourAvecErreur.OperationReussie;

            }
            catch (System.Exception exception)
            {
                Journal.EcrireException(exception);
                // Errors from locking, writing or folder creation are logged and returned as a
                // failure.
                return new RetourAvecErreur(exception, true);
            }
        }

        //Fonction qui retourne les langues disponibles pour la traduction du projet
        public override RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation()
        {
            // This call sits outside the try block, so an exception from it reaches the caller
            // instead of being turned into a failed result.
            string chemin = base._Configuration.GetCheminDossierTraductions();

            try
            {
                var retour = new Dictionary<string, string>();
                if (!DirectoryHelper.IsDossierExiste(chemin))
                {
                    // A missing folder yields an empty dictionary as a success, which relies on
                    // the implicit conversion from the dictionary to the result type.
                    return retour;
                }
                // For each enumerated file, the key is the file name without extension, taken as
                // the culture, and the value is an attribute read on the first node reached by
                // Read.
                foreach (string s in DirectoryHelper.EnumererFichiers(chemin, true, StringResources.arw(-2049120092)))
                {
                    using (LockerFichier locker = new LockerFichier(s, true))
                    {
                        //Lecture du fichier en local
                        using (XmlReader reader = XmlReader.Create(s))
                        {
                            reader.Read();
                            string id = reader.GetAttribute(StringResources.arw(-2049158441));
                            string culture = PathHelper.GetNomFichier(s, false);
                            // Dictionary.Add throws on a duplicate culture name, and the general
                            // catch below turns that into a failed result.
                            retour.Add(culture, id);
                        }
                    }
                }
                return retour;
            }
            catch (XmlException xmlException)
            {
                // A parse error is reported as a corrupted file in the translations folder: the
                // formatted message names the folder, and the XML error text is carried as detail.
                Journal.EcrireException(xmlException, string.Format(Traduction.rs_FichierDuDossier0Corrompu, chemin));
                return new RetourAvecErreur<Dictionary<string, string>>(new RetourAvecErreur(false, string.Format(Traduction.rs_FichierDuDossier0Corrompu, chemin), xmlException.Message, false));
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<Dictionary<string, string>>(exception, true);
            }
        }
        /// <summary>
        /// Reads the XML file named after the culture in the translations folder. A missing file
        /// gives an empty group and still succeeds, and the culture value is stored only when the
        /// file was read.
        /// </summary>
        public override RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionProjet(string culture)
        {
            try
            {
                string cheminMetaData = PathHelper.Combiner(base._Configuration.GetCheminDossierTraductions(), culture + StringResources.arw(-2049170074));
                GroupePersistantDico result = new GroupePersistantDico(StringResources.arw(-2049155245));
                if (FileHelper.IsFichierExiste(cheminMetaData))
                {
                    using (LockerFichier locker = new LockerFichier(cheminMetaData, true))
                    {
                        //Lecture du fichier en local
                        var retour = ChargerXML(cheminMetaData, result);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                        }
                    }
                    // The key used here is the one EnregistrerProjectInternationalisation reads
                    // back and removes before writing, so the culture is kept in memory but not
                    // written into the file.
                    result.AjouterValeur(culture, StringResources.arw(-2049175324));
                }
                return result.ToGroupePersistantBinaire();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<GroupePersistantBinaire>(exception, true);
            }
        }

        /// <summary>
        /// Fills a group under a fixed name through AjouterDansGroupePersistantLesTraductions and
        /// converts any failure to the typed result. This method has no try block, so exceptions
        /// from these calls are not caught here.
        /// </summary>
        public override RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionsProjet()
        {
            GroupePersistantDico donneePersistanteDico = new GroupePersistantDico(StringResources.arw(-2049164052));

            var retour = AjouterDansGroupePersistantLesTraductions(donneePersistanteDico);
            if (!retour.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetour<GroupePersistantBinaire>(retour);
            }
            return donneePersistanteDico.ToGroupePersistantBinaire();
        }

        /// <summary>
        /// Writes one XML file for each culture group, then deletes files of cultures that were not
        /// saved in this call. Folders are created first so that the writes have a target.
        /// </summary>
        public override RetourAvecErreur EnregistrerProjectInternationalisation(GroupePersistantBinaire donneePersistanteBinaire)
        {
            try
            {
                //Vérifier si le dossier mySystem en Local existe sinon on le créé pour pouvoir enregistrer le contenu
                if (!DirectoryHelper.IsDossierExiste(base._Configuration.CheminMySystem))
                {
                    DirectoryHelper.CreerDossier(base._Configuration.CheminMySystem);
                }

                string cheminMetaData = base._Configuration.GetCheminDossierTraductions();
                if (!DirectoryHelper.IsDossierExiste(cheminMetaData))
                {
                    DirectoryHelper.CreerDossier(cheminMetaData);
                }

                // The list is looked up under the same key that ChargerTraductionsProjet uses as
                // its group name. It is removed from the converted dictionary while being
                // retrieved.
                GroupePersistantList liste = donneePersistanteBinaire.ToGroupePersistantDico().GetGroupeListAndRemove(StringResources.arw(-2049164052));
                if (liste == null)
                {
                    // When no list is present, saving means having no translations, so the
                    // translations folder is deleted and success is returned.
                    DirectoryHelper.SupprimerDossier(cheminMetaData, true);
                    return RetourAvecErreur.OperationReussie;
                }

                var liste2 = new List<string>();
                // OfType skips any item that is not a GroupePersistantDico, so such items are
                // neither written nor kept in the cleanup.
                foreach (GroupePersistantDico item in liste.OfType<GroupePersistantDico>())
                {
                    // The culture name is read and removed from the item before writing, so the
                    // file carries the name only through its file name. It is also collected in
                    // liste2 for the cleanup pass.
                    string nom = item.GetProprieteAndRemove(StringResources.arw(-2049175324), null);
                    liste2.Add(nom);
                    string cheminMetaDataLocal = PathHelper.Combiner(cheminMetaData, nom + StringResources.arw(-2049170074));
                    using (LockerFichier locker = new LockerFichier(cheminMetaDataLocal, false))
                    {
                        //Supprimer le fichier s'il existe
                        if (FileHelper.IsFichierExiste(cheminMetaDataLocal))
                        {
                            try
                            {
                                // As in EnregistrerProjectDictionnaire, a failed delete is only
                                // logged and the write is still attempted.
                                FileHelper.SupprimerFichier(cheminMetaDataLocal);
                            }
                            catch (Exception exception)
                            {
                                Journal.EcrireException(exception);
                            }
                        }

                        using (Stream sr = GetStreamEnregistrer(cheminMetaDataLocal))
                        {
                            // Each culture group is always written as XML here, whatever format
                            // the dictionary save uses.
                            ServicePersistanceMySystemFichierBase.EnregistrerXML(sr, item);
                        }
                    }
                }

                // The cleanup runs only after every culture has been written, so any file of a
                // culture saved in this call is kept.
                foreach (string s in DirectoryHelper.EnumererFichiers(cheminMetaData, true, StringResources.arw(-2049120092)))
                {
                    using (LockerFichier locker = new LockerFichier(s, false))
                    {
                        string nomFichier = PathHelper.GetNomFichier(s, false);
                        // Names are compared ignoring case, so a saved culture fr-FR keeps a file
                        // named FR-fr with the same suffix. Files whose name is empty are never
                        // deleted.
                        if (!string.IsNullOrEmpty(nomFichier) && !liste2.Contains(nomFichier, StringComparer.OrdinalIgnoreCase))
                        {
                            //Supprimer le fichier d'une langue qui n'existe plus
                            try
                            {
                                FileHelper.SupprimerFichier(s);
                            }
                            catch (Exception exception)
                            {
                                // A file that cannot be deleted is logged and left in place, and
                                // the loop goes on to the next file.
                                Journal.EcrireException(exception);
                            }
                        }
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                // Any exception not handled inside the loops ends the save and is returned as a
                // failure; files already written stay on disk.
                return new RetourAvecErreur(exception, true);
            }
        }
    }
}
