/*
 * Stores configuration groups as files under per-product application data folders and reads them
 * back: project sources with their complement and token files, preference files, server lists, CLI
 * login data and two application files encrypted per user. The constructor works out every root
 * folder once, moves a legacy project folder for MyRecordWeb and creates any missing roots. Every
 * later method builds its paths from those readonly fields. Most files hold XML written by
 * ConvertisseurToXML and read back with ConvertisseurFromXML into a group whose name the caller or
 * the method supplies; CLI login data uses the binary converters instead. Exports are zip archives
 * that ImporterSource unpacks again, and many public methods log exceptions through Journal and
 * return them inside a RetourAvecErreur instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyKernel.BI.PersistanceConfiguration.Interface;
using MyKernel.BI.PersistanceConfiguration.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyTranslation.FW;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using GalroVik.FW.Helper.Interface;
using Ionic.Zip;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.PersistanceConfiguration.Classe
{
    /// <summary>
    /// Implements the project, preference and server persistence interfaces on the local file
    /// system. An instance is bound to one product, and the constructor fixes every path it uses,
    /// so instances built for different products read and write different folders.
    /// </summary>
    public sealed class PersistanceConfigurationFichier : IPersistanceConfigurationProjet, IPersistanceConfigurationPreference, IPersitanceConfigurationServer
    {
        #region Contructeurs

        /// <summary>
        /// Constructeur
        /// </summary>
        public PersistanceConfigurationFichier(EnumProduit produit)
        {
            // The application data root depends on whether the product counts as a server product,
            // while the preference folder comes from GetCheminProduit, so the two roots can differ
            // for the same product.
            var cheminAppData = AppDataHelper.GetCheminAppData(EnumProduitHelper.GetIsServeur(produit));

            _cheminPreferenceProjet = GetCheminProduit(produit);
            // For MyRecordWeb, projects used to live under MKD inside the application data root.
            // They are moved only when the old folder exists and the new one does not, so data
            // already at the new place is never overwritten. This block must run before
            // _cheminProjets is created below; otherwise the new folder would already exist and
            // the move would be skipped.
            if (produit == EnumProduit.MyRecordWeb)
            {
                var pathOld = PathHelper.Combiner(cheminAppData, _dossierMKD, _cheminMKD);

                var cheminProjet = PathHelper.Combiner(cheminAppData, _cheminMKD);

                // Both paths are built from the same root; only the extra _dossierMKD level tells
                // them apart.
                if (DirectoryHelper.IsDossierExiste(pathOld) && !DirectoryHelper.IsDossierExiste(cheminProjet))
                {
                    DirectoryHelper.DeplacerDossier(pathOld, cheminProjet);
                }

            }

            // Every remaining folder is derived from the same root, and the fields are readonly,
            // so later methods can rely on these values for the whole life of the instance.
            _cheminProjets = PathHelper.Combiner(cheminAppData, _cheminMKD);
            _cheminPreferenceApplication = PathHelper.Combiner(cheminAppData, Constantes.DossierPreferenceApplication);
            _cheminAuthentificationCLI = PathHelper.Combiner(cheminAppData, _cheminCompte);
            _cheminServeur = PathHelper.Combiner(cheminAppData, _dossierServeur);

            // Each root is created only when it is absent, so building an instance again over
            // existing data leaves that data untouched.
            if (!DirectoryHelper.IsDossierExiste(cheminAppData))
            {
                DirectoryHelper.CreerDossier(cheminAppData);
            }

            if (!DirectoryHelper.IsDossierExiste(_cheminPreferenceProjet))
            {
                DirectoryHelper.CreerDossier(_cheminPreferenceProjet);
            }

            if (!DirectoryHelper.IsDossierExiste(_cheminProjets))
            {
                DirectoryHelper.CreerDossier(_cheminProjets);
            }

            if (!DirectoryHelper.IsDossierExiste(_cheminServeur))
            {
                DirectoryHelper.CreerDossier(_cheminServeur);
            }

            // The application preference folder is the only root created through
            // CreerDossierMasqued instead of CreerDossier.
            if (!DirectoryHelper.IsDossierExiste(_cheminPreferenceApplication))
            {
                DirectoryHelper.CreerDossierMasqued(_cheminPreferenceApplication);
            }
        }
        #endregion

        #region Fonctions privées

        /// <summary>
        /// Name parts combined with the application data roots. _cheminMKD and _dossierMKD are also
        /// reused by the legacy move in the constructor and by GetCheminProduit.
        /// </summary>
        private const string _cheminMKD = "MyRecordProjets";
        private const string _dossierMKD = "MKD";
        private const string _cheminMyTable = "MKT";
        private const string _cheminMKO = "MKO";
        private const string _cheminCompte = "MyRecordComptes";
        private const string _dossierServeur = "MyRecordServeurs";
        private const string _cheminURLPerso = "URLPerso";

        /// <summary>
        /// Absolute roots fixed in the constructor: application preferences, project sources (one
        /// subfolder per source), product preferences, CLI account data and server lists.
        /// </summary>
        private readonly string _cheminPreferenceApplication;
        private readonly string _cheminProjets;
        private readonly string _cheminPreferenceProjet;
        private readonly string _cheminAuthentificationCLI;
        private readonly string _cheminServeur;


        /// <summary>
        /// Serializes a container into the stream with the binary converter. Disposing the
        /// BinaryWriter also closes the stream it wraps, so the caller cannot reuse that stream
        /// afterwards.
        /// </summary>
        private static void EnregistrerBinaire(Stream stream, DonneePersistanteBase conteneur)
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                ConvertisseurToBinaire.ToBinaire(conteneur, writer);
            }
        }

        /// <summary>
        /// Reverse of EnregistrerBinaire: rebuilds a container from the binary stream, passes
        /// dernierecleACharger through to the converter, and closes the stream when the reader is
        /// disposed.
        /// </summary>
        protected static DonneePersistanteBase ChargerBinaire(Stream stream, string? dernierecleACharger = null)
        {
            using (var reader = new BinaryReader(stream))
            {
                return ConvertisseurFromBinaire.CreerFromBinaire(reader, dernierecleACharger);
            }
        }
        #endregion
        
        /// <summary>
        /// Maps a product to its preference folder. Desktop products share
        /// Constantes.DossierMyRecord under the user root, and the MyTable family uses MKT.
        /// MyRecordWeb and the server products share MKD under the machine root. MyRecordService
        /// and MyTableBase get URLPerso and MKO under the user root. Any other product throws
        /// ArgumentOutOfRangeException, which also makes the constructor throw for it.
        /// </summary>
        public static string GetCheminProduit(EnumProduit produit)
        {
            switch (produit)
            {
                case EnumProduit.MyRecord:
                case EnumProduit.MyRecordAffichage:
                case EnumProduit.MyRecordCli:
                case EnumProduit.TelbeZa:
                case EnumProduit.ClientTelbeZa:
                case EnumProduit.Administrator:
                case EnumProduit.Builder:
                case EnumProduit.Cyritia:
                case EnumProduit.Data:
                case EnumProduit.Messenger:
                case EnumProduit.Page:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), Constantes.DossierMyRecord);
                case EnumProduit.MyTable:
                case EnumProduit.MyTableConception:
                case EnumProduit.MyTableAffichage:
                case EnumProduit.MyTableVisionneur:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), _cheminMyTable);
                case EnumProduit.MyRecordWeb:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataMachineRacine(), _dossierMKD);
                case EnumProduit.MyRecordServeur:
                case EnumProduit.Server:
                case EnumProduit.Center:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataMachineRacine(), _dossierMKD);
                case EnumProduit.MyRecordService:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), _cheminURLPerso);
                case EnumProduit.MyTableBase:
                    return PathHelper.Combiner(AppDataHelper.GetCheminAppDataUserRacine(), _cheminMKO);

                default:
                    throw new ArgumentOutOfRangeException(nameof(produit));
            }
        }

        /// <summary>
        /// Reloads every project source for migration. Each subfolder of the project root is
        /// scanned, and the first file accepted by IsFichierProjet is taken as its project file. A
        /// folder without such a file is skipped without any message.
        /// </summary>
        public RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourcesPourMigration()
        {
            try
            {
                string error = string.Empty;
                List<GroupePersistantDico> list = new List<GroupePersistantDico>();

                if (DirectoryHelper.IsDossierExiste(_cheminProjets))
                {
                    foreach (string item in DirectoryHelper.EnumererDossiers(_cheminProjets, false))
                    {
                        string? fichier = DirectoryHelper.EnumererFichiers(item, false).FirstOrDefault(p => IsFichierProjet(item, p));
                        if (!string.IsNullOrEmpty(fichier))
                        {
                            // Cuts the folder path plus one separator off the full file path, then
                            // removes the project extension. This gives the bare name to which the
                            // private ChargerProvider adds the extension again. For a folder
                            // ".../MyRecordProjets/Ventes" holding ".../Ventes/ventes" followed by
                            // ExtensionMKD, the result is "ventes".
                            string nomProjetFichier = fichier.Substring(item.Length + 1).Remplacer(Constantes.ExtensionMKD ?? "", string.Empty);

                            //on passe par un retour avec erreur pour savoir si le chargement a bien fonctionne ou pas.
                            //sur un projet ancien si une des entrees n'est pas la avec une version actuel l'enregistrement ne se recharge plus d'ou cette facon d'agir
                            RetourAvecErreur<GroupePersistantDico> retourChargerProjet = ChargerProvider(item, nomProjetFichier);
                            // A failed source does not stop the loop. Its name is appended to the
                            // error text, one line per source, and the other sources keep loading.
                            if (!retourChargerProjet.IsOperationReussie)
                            {
                                error += string.Format(Traduction.rs_ImpossibleDeChargerLaSourceX, nomProjetFichier) + Environment.NewLine;
                            }
                            else
                            {
                                list.Add(retourChargerProjet.Retour!);
                            }
                        }
                    }
                }

                // The result is flagged successful even when some sources failed, so callers must
                // read the error text to learn which ones were skipped. An absent project root
                // yields an empty list with no error.
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(list, true, error);
            }
            catch (Exception ex)
            {
                // Any exception raised during the walk is logged and returned as the failure
                // instead of propagating.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(ex);
            }
        }

        /// <summary>
        /// Same walk as ChargerSourcesPourMigration, but each source is returned as a group keyed
        /// ClePersistanceProjet. The group holds the project data and, when present, the complement
        /// stored under Constantes.FichierProjetLocal in the same folder.
        /// </summary>
        private RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourcesPourMigrationClient()
        {
            try
            {
                string error = string.Empty;
                List<GroupePersistantDico> list = new List<GroupePersistantDico>();

                if (DirectoryHelper.IsDossierExiste(_cheminProjets))
                {
                    foreach (string item in DirectoryHelper.EnumererDossiers(_cheminProjets, false))
                    {
                        string? fichier = DirectoryHelper.EnumererFichiers(item, false).FirstOrDefault(p => IsFichierProjet(item, p));
                        if (!string.IsNullOrEmpty(fichier))
                        {
                            string nomProjetFichier = fichier.Substring(item.Length + 1).Remplacer(Constantes.ExtensionMKD ?? "", string.Empty);


                            //on passe par un retour avec erreur pour savoir si le chargement a bien fonctionne ou pas.
                            //sur un projet ancien si une des entrees n'est pas la avec une version actuel l'enregistrement ne se recharge plus d'ou cette facon d'agir
                            RetourAvecErreur<GroupePersistantDico> retourChargerProjet = ChargerProvider(item, nomProjetFichier);
                            // The complement is looked up by folder name, not by full path,
                            // because ChargerComplementModele rebuilds the path from
                            // _cheminProjets itself.
                            RetourAvecErreur<GroupePersistantDico> retourChargerComplement = ChargerComplementModele(DirectoryHelper.GetNomDossier(item), Constantes.FichierProjetLocal);
                            
                            // If either load fails, the whole source is dropped and its name
                            // recorded. A complement that simply does not exist comes back
                            // successful with a null value and is not an error.
                            if (!retourChargerProjet.IsOperationReussie || !retourChargerComplement.IsOperationReussie)
                            {
                                error += string.Format(Traduction.rs_ImpossibleDeChargerLaSourceX, nomProjetFichier) + Environment.NewLine;
                            }
                            else
                            {
                                var groupe = new GroupePersistantDico(Constantes.ClePersistanceProjet)
                                {
                                    retourChargerProjet.Retour!,
                                };
                                // A null complement means no complement file was found, so the
                                // group then holds the project data alone.
                                if (retourChargerComplement.Retour != null)
                                {
                                    groupe.Add(retourChargerComplement.Retour);
                                }
                                list.Add(groupe);
                            }
                        }
                    }
                }

                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(list, true, error);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(ex);
            }
        }

        /// <summary>
        /// Imports an export archive. It returns the main source group, the path where the embedded
        /// source file was written (empty when none was written) and the complement groups found in
        /// the archive. On a local import, the complements are also saved under
        /// nomFichierPersistance and the user may choose where the source file goes; otherwise the
        /// source file is extracted into a new temporary folder.
        /// </summary>
        public RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>> ImporterSource(
            string nomFichierPersistance
            , string pathFichier
            , bool isImportDansSourceLocale
      )
        {
            try
            {
                // Existence is checked before the extension, so a missing file gets the "does not
                // exist" message rather than the "not an export" message.
                if (!FileHelper.IsFichierExiste(pathFichier))
                {
                    //Cas ou un path est entree mais que le fichier n'existe pas...
                    return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Format(Traduction.rs_FichierNexistePas, PathHelper.GetNomFichier(pathFichier)));
                }
                if (PathHelper.GetExtension(pathFichier) != Constantes.ExtensionMH)
                {
                    //Cas ou le fichier n'a pas l'extension d'un export
                    return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Format(Traduction.rs_LeFichierXEstPasUnFichierExportCorrect, PathHelper.GetNomFichier(pathFichier)));
                }

                using (var zip = new ZipHelper(pathFichier))
                {
                    // The main entry is searched first by Extensionmpk, the name ExporterSource
                    // gives it, and then by ExtensionMKD as a fallback. An archive with neither is
                    // rejected as not a correct export.
                    IElementZip? elementpak = zip.GetElementByExtension(Constantes.Extensionmpk);
                    if(elementpak == null)
                        elementpak = zip.GetElementByExtension(Constantes.ExtensionMKD);

                    if(elementpak == null)
                        return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Format(Traduction.rs_LeFichierXEstPasUnFichierExportCorrect, PathHelper.GetNomFichier(pathFichier)));

                    // The project root is recreated if it was removed after construction, because
                    // local imports save complements below it.
                    if (!DirectoryHelper.IsDossierExiste(_cheminProjets))
                    {
                        DirectoryHelper.CreerDossier(_cheminProjets);
                    }

                    // The main entry is parsed as XML into a group with an empty name. Its
                    // "Groupe" member must exist and be a GroupePersistantDico; if it is some
                    // other type, the cast throws and the catch block returns the failure.
                    GroupePersistantDico source = LireFichierMkdPourMigration(elementpak, "");
                    GroupePersistantDico? groupStructure = (GroupePersistantDico?)source.GetDonnee("Groupe");
                    if (groupStructure == null)
                        return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Format(Traduction.rs_LeFichierXEstPasUnFichierExportCorrect, PathHelper.GetNomFichier(pathFichier)));

                    // The structure kind comes from the "EnumStructure" configuration when that
                    // key exists, otherwise from the "Structure" property, so groups in either
                    // layout are accepted.
                    EnumStructure? structure = null;
                    if (groupStructure.Contains("EnumStructure"))
                    {
                        structure = ConfigurationHelper.GetConfiguration(groupStructure, "EnumStructure").Item1;
                    }
                    else
                    {
                        structure = groupStructure.GetPropriete<EnumStructure>("Structure");
                    }

                    // The save key is replaced with the import file name without its extension.
                    // For an Excel structure, the data stored under ClesDonnees is also removed
                    // from the imported group.
                    groupStructure.RemplacerValeur(PathHelper.GetNomFichier(pathFichier, false), Constantes.ClesSave);
                    if (structure == EnumStructure.Excel)
                    {
                        groupStructure.Remove(Constantes.ClesDonnees);
                    }

                    // Each complement entry is parsed into a group named GroupeComplementMKD and
                    // paired with its entry file name without extension. That name becomes the
                    // file name the complement is saved under on a local import.
                    List<Tuple<GroupePersistantDico, string>> listcomplement = new List<Tuple<GroupePersistantDico, string>>();
                    foreach (var entry in zip.GetElementsByExtension(Constantes.ExtensionComplementMKD))
                    {
                        var element = LireFichierMkdPourMigration(entry, Constantes.GroupeComplementMKD);
                        String nom = PathHelper.GetNomFichier(entry.FileName, false);
                        listcomplement.Add(new Tuple<GroupePersistantDico, string>(element, nom));
                    }

                    // Stays empty when no source file is written, and is returned as the second
                    // item of the tuple.
                    string file = string.Empty;

                    if (isImportDansSourceLocale)
                    {
                        // The user is asked only when the archive has a root file. Answering No
                        // leaves file empty and keeps the local path already stored in the group.
                        var fichierracine = zip.GetFichierRacine();
                        if (fichierracine != null && Prompt.ShowQuestion(Traduction.rs_LImportContientFichierSourceVoulezVousRecuperer, null) == EnumDialogResult.Yes)
                        {
                            // Cancelling the save dialog returns a result built from an empty
                            // message, with the same constructor the error returns use, and
                            // nothing is written to disk.
                            if (Prompt.ShowSaveFileDialog(Traduction.rs_FichierSource, PathHelper.GetNomFichier(fichierracine.FileName), PathHelper.GetExtension(fichierracine.FileName), Traduction.rs_FichierSource + " *." + PathHelper.GetExtension(fichierracine.FileName), false, out file) == EnumDialogResult.Cancel)
                            {
                                //abandon
                                return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Empty);
                            }

                            // Extract writes into the writer's underlying stream, and disposing
                            // the writer afterwards flushes and closes the chosen file.
                            using (StreamWriter writer = new StreamWriter(file))
                            {
                                fichierracine.Extract(writer.BaseStream);
                            }

                            // The old local path entry is removed before the new one is added, so
                            // the group points at the file just extracted.
                            groupStructure.Remove(Constantes.ClePersistanceMyRecordLocalePath);
                            groupStructure.AjouterIEnregistrable(EnumEnregistrerArgs.FichierEnPath, new MyPath(file), true, Constantes.ClePersistanceMyRecordLocalePath);
                        }

                        // Complements are saved one by one into the source folder named
                        // nomFichierPersistance. The first failure is returned at once, and
                        // complements saved before it stay on disk.
                        foreach (Tuple<GroupePersistantDico, string> item in listcomplement)
                        {
                            var retourEnregistrementComplementModele = this.EnregistrerComplementModele(item.Item1, nomFichierPersistance, item.Item2);
                            if (!retourEnregistrementComplementModele.IsOperationReussie)
                            {
                                return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(retourEnregistrementComplementModele);
                            }
                        }
                    }
                    else
                    {
                        // Non-local import: the root file goes to a fresh temporary folder, so a
                        // local source folder is never used for the temporary copy.
                        IElementZip? r = zip.GetFichierRacine();
                        if (r != null)
                        {
                            //on fait attention a ne jamais utiliser la source locale en temp
                            var path = PathHelper.GetDossierTemporaire();
                            var combiner = PathHelper.Combiner(path, Constantes.DossierTempMR);
                            // Probes DossierTempMR, then DossierTempMR1, DossierTempMR2 and so on
                            // until a name is free. If the first two exist, i goes from 1 to 2 and
                            // the folder used is DossierTempMR2.
                            var i = 1;
                            while (DirectoryHelper.IsDossierExiste(combiner))
                            {
                                combiner = PathHelper.Combiner(path, Constantes.DossierTempMR + i);
                                i++;
                            }

                            DirectoryHelper.CreerDossier(combiner);

                            file = PathHelper.Combiner(combiner, r.FileName);

                            // The entry name comes from the archive, so the combined path is
                            // resolved and must stay below the new temporary folder. A name such
                            // as "..\x" would resolve beside that folder, and the import is then
                            // rejected as not a correct export.
                            if (!IsCheminDansDossier(combiner, file))
                            {
                                return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(string.Format(Traduction.rs_LeFichierXEstPasUnFichierExportCorrect, PathHelper.GetNomFichier(pathFichier)));
                            }

                            using (var writer = new StreamWriter(file))
                            {
                                r.Extract(writer.BaseStream);
                            }
                        }
                    }
                    // Only the complement groups are returned; the names paired with them are
                    // dropped from the returned list.
                    return RetourAvecErreurHelper.Create(Tuple.Create(source, file, listcomplement.Select(p => p.Item1).ToList()));
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown above is logged and returned, and the zip helper is still
                // disposed by its using block.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>>(ex);
            }
        }

        /// <summary>
        /// Loads a source by its folder name under the project root. It picks the project file the
        /// same way as the migration walk and delegates to the private overload. A folder with no
        /// project file gives the rs_ProjetNImportePas error.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerProvider(string nomDossier)
        {
            //calcul du nom du chemin projet
            string path = PathHelper.Combiner(_cheminProjets, nomDossier);
            string? fichier = DirectoryHelper.EnumererFichiers(path, false).FirstOrDefault(p => IsFichierProjet(path, p));
            if (!string.IsNullOrEmpty(fichier))
            {
                string nomProjetFichier = fichier.Substring(path.Length + 1).Remplacer(Constantes.ExtensionMKD ?? "", string.Empty);
                return ChargerProvider(path, nomProjetFichier);
            }
            return new RetourAvecErreur<GroupePersistantDico>(Traduction.rs_ProjetNImportePas);
        }

        /// <summary>
        /// Reads the complement file named nomFichier plus ExtensionComplementMKD from the source
        /// folder. The folder is created when missing, even on this read path. When no matching
        /// file is found, the result is successful with a null value, which the migration walk
        /// treats as "no complement".
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerComplementModele(string nomDossierSource, string nomFichier)
        {
            try
            {
                string pathDossierProjet = PathHelper.Combiner(_cheminProjets, nomDossierSource);
                if (!DirectoryHelper.IsDossierExiste(pathDossierProjet))
                {
                    DirectoryHelper.CreerDossier(pathDossierProjet);
                }

                // The full file name with its extension is passed as the third argument of
                // EnumererFichiers, and only the first match is used.
                string? file = DirectoryHelper.EnumererFichiers(pathDossierProjet, false, nomFichier + Constantes.ExtensionComplementMKD).FirstOrDefault();
                if (file != null && FileHelper.IsFichierExiste(file))
                {
                    GroupePersistantDico groupe = new GroupePersistantDico(Constantes.GroupeComplementMKD);

                    using (var stream = FileHelper.OuvrirFichierLecture(file))
                    {
                        ConvertisseurFromXML.RemplirFromXML(groupe, stream);
                    }
   
                    return RetourAvecErreurHelper.Create(groupe);
                }
                return RetourAvecErreurHelper.Create<GroupePersistantDico>(null);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        /// <summary>
        /// The OAuth token sits in the source folder as FichierToken with the project extension.
        /// That is why IsFichierProjet has to exclude this exact path when it looks for the project
        /// file.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerTokenOAuth(string nomFichierSource)
        {
            try
            {
                string pathProjet = PathHelper.Combiner(_cheminProjets, nomFichierSource);
                
                string file = PathHelper.Combiner(pathProjet, Constantes.FichierToken)+ Constantes.ExtensionMKD;
                
                // A missing folder and a missing file give two different error messages. Only a
                // readable file yields a group keyed ClePersistanceToken.
                if (!DirectoryHelper.IsDossierExiste(pathProjet))
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<GroupePersistantDico>(null, string.Format(Traduction.rs_DossierNexistePas, pathProjet));
                }

                if (!FileHelper.IsFichierExiste(file))
                {
                    return new RetourAvecErreur<GroupePersistantDico>(string.Format(Traduction.rs_FichierNexistePas, file));
                }

                GroupePersistantDico groupe = new GroupePersistantDico(Constantes.ClePersistanceToken);

                using (var stream = FileHelper.OuvrirFichierLecture(file))
                {
                    ConvertisseurFromXML.RemplirFromXML(groupe, stream);
                }

                return RetourAvecErreurHelper.Create(groupe);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        /// <summary>
        /// Writes the token group as XML to the same path ChargerTokenOAuth reads. It creates the
        /// source folder first and removes any previous token file.
        /// </summary>
        public RetourAvecErreur EnregistrerTokenOAuth(GroupePersistantDico configuration, string nomFichierSource)
        {
            try
            {
                string pathProjet = PathHelper.Combiner(_cheminProjets, nomFichierSource);

                string file = PathHelper.Combiner(pathProjet, Constantes.FichierToken) + Constantes.ExtensionMKD;

                if (!DirectoryHelper.IsDossierExiste(pathProjet))
                {
                    DirectoryHelper.CreerDossier(pathProjet);
                }

                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(configuration));
                }
                
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Writes a complement as XML to nomFichier plus ExtensionComplementMKD in the source
        /// folder, the name ChargerComplementModele later searches for. The folder is created when
        /// needed, and an existing file is removed first.
        /// </summary>
        public RetourAvecErreur EnregistrerComplementModele(GroupePersistantDico complementModele, string nomDossierSource, string nomFichier)
        {
            try
            {
                string pathDossierProjet = PathHelper.Combiner(_cheminProjets, nomDossierSource);

                if(!DirectoryHelper.IsDossierExiste(pathDossierProjet))
                {
                    DirectoryHelper.CreerDossier(pathDossierProjet);
                }

                string file = PathHelper.Combiner(pathDossierProjet, nomFichier) + Constantes.ExtensionComplementMKD;
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(complementModele));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Deletes the whole source folder, with true as the second argument, so the project file,
        /// its complements and its token are removed with it. A folder that is already absent
        /// counts as success.
        /// </summary>
        public RetourAvecErreur SupprimerDossierComplementModele(string nomDossierSource)
        {
            try
            {
                string pathDossierProjet = PathHelper.Combiner(_cheminProjets, nomDossierSource);

                if (DirectoryHelper.IsDossierExiste(pathDossierProjet))
                {
                    DirectoryHelper.SupprimerDossier(pathDossierProjet, true);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Reads a preference file from the product preference folder into a group named
        /// clePersistance. A missing file is not an error and returns a successful result with a
        /// null value.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerPreference(string nomFichierPreference, string clePersistance)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceProjet, nomFichierPreference);
                if (!FileHelper.IsFichierExiste(file))
                {
                    return RetourAvecErreurHelper.Create<GroupePersistantDico>(null);
                }

                GroupePersistantDico groupe = new GroupePersistantDico(clePersistance);

                using (Stream stream = FileHelper.OuvrirFichierLecture(file))
                {
                    ConvertisseurFromXML.RemplirFromXML(groupe, stream);
                }

                return RetourAvecErreurHelper.Create(groupe);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        /// <summary>
        /// Counterpart of ChargerPreference: recreates the preference folder if it was removed
        /// after construction, replaces any existing file and writes the group as XML.
        /// </summary>
        public RetourAvecErreur EnregistrerPreference(GroupePersistantDico groupe, string nomFichierPreference)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceProjet, nomFichierPreference);
                if (!DirectoryHelper.IsDossierExiste(_cheminPreferenceProjet))
                {
                    DirectoryHelper.CreerDossier(_cheminPreferenceProjet);
                }

                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(groupe));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Builds an export archive that ImporterSource can read back. The whole source folder goes
        /// under an archive folder named nomFichierPersistance, and the main group is added inside
        /// it as an entry named after Extensionmpk. The source file can also be added at the
        /// archive root.
        /// </summary>
        public RetourAvecErreur ExporterSource(GroupePersistantDico source, string filePath, string nomFichierPersistance, bool isInclureFichierSource, string cheminFichierSource)
        {
            try
            {
                // The target is deleted first, so when the method returns early because the source
                // file is missing, no archive remains at filePath.
                if (FileHelper.IsFichierExiste(filePath))
                {
                    FileHelper.SupprimerFichier(filePath);
                }

                using (var zip = new ZipFile(filePath))
                {
                    // add the all the files into the root folder
                    string path = PathHelper.Combiner(_cheminProjets, nomFichierPersistance);
                    // AddDirectory copies the folder's project file, complements and token file,
                    // so they all travel with the export.
                    zip.AddDirectory(path, nomFichierPersistance);

                    //On enregistre le fichier principal

                    WriteDelegate writeDelegate = (s, stream) =>
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            writer.Write(ConvertisseurToXML.ToXML(source));
                        }
                    };

                    string refName = PathHelper.Combiner(nomFichierPersistance, Constantes.Extensionmpk);

                    zip.AddEntry(refName, writeDelegate);    //on copie le fichier principal. ( le cas echeant on calule les donnees via leur methode)

                    if (isInclureFichierSource)
                    {
                        if (!FileHelper.IsFichierExiste(cheminFichierSource))
                        {
                            return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, cheminFichierSource));
                        }
                        
                        // An empty archive folder name puts the source file at the root of the
                        // archive, outside the nomFichierPersistance folder. The import side reads
                        // it back through GetFichierRacine.
                        zip.AddFile(cheminFichierSource, string.Empty);
                    }

                    zip.Save(filePath);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Writes a container as XML into the given stream; disposing the StreamWriter also closes
        /// that stream.
        /// </summary>
        private static void EnregistrerObjet(Stream stream, DonneePersistanteBase conteneur)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(ConvertisseurToXML.ToXML(conteneur));
            }
        }

        /// <summary>
        /// Reads the server accounts list, and a missing file returns a successful empty group.
        /// There is no try block, so a read or parse error reaches the caller instead of being
        /// returned.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerServeursComptes()
        {
            string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursComptes);
            GroupePersistantDico donneesPersistantes = new GroupePersistantDico();
            if (!FileHelper.IsFichierExiste(file))
            {
                return RetourAvecErreurHelper.Create(donneesPersistantes);
            }

            using (var stream = FileHelper.OuvrirFichierLecture(file))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, reader.ReadToEnd());
                }
            }

            return RetourAvecErreurHelper.Create(donneesPersistantes);
        }

        /// <summary>
        /// Replaces the server accounts file with the group's XML. MigrationSourceCompteAEffectuer
        /// checks whether this same file exists.
        /// </summary>
        public RetourAvecErreur EnregistrerServeursComptes(GroupePersistantDico groupe)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursComptes);
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(groupe));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Same pattern as ChargerServeursComptes, for the server projects file: a missing file
        /// gives an empty group, and exceptions are not caught.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerServeursProjets()
        {
            string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursProjets);
            GroupePersistantDico donneesPersistantes = new GroupePersistantDico();
            if (!FileHelper.IsFichierExiste(file))
            {
                return RetourAvecErreurHelper.Create(donneesPersistantes);
            }

            using (var stream = FileHelper.OuvrirFichierLecture(file))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, reader.ReadToEnd());
                }
            }

            return RetourAvecErreurHelper.Create(donneesPersistantes);
        }

        /// <summary>
        /// Replaces the server projects file; once it exists, MigrationServeurProjetAEffectuer
        /// returns false.
        /// </summary>
        public RetourAvecErreur EnregistrerServeursProjets(GroupePersistantDico groupe)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursProjets);
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(groupe));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// The CLI login is stored in binary form, not as XML. The path joins the account folder,
        /// DossierCli and FichierAuthentificationCLI by plain concatenation, so any separator must
        /// come from those constants.
        /// </summary>
        public RetourAvecErreur EnregistrerAuthentificationPourCli(GroupePersistantDico groupe)
        {
            try
            {
                string file = _cheminAuthentificationCLI + Constantes.DossierCli + Constantes.FichierAuthentificationCLI;

                // A folder created just now cannot hold the file yet, so the old file is looked
                // for only when the folder already existed.
                if (!DirectoryHelper.IsDossierExiste(_cheminAuthentificationCLI))
                {
                    DirectoryHelper.CreerDossier(_cheminAuthentificationCLI);
                }
                else
                {
                    if (FileHelper.IsFichierExiste(file))
                    {
                        FileHelper.SupprimerFichier(file);
                    }
                }

                using (var stream = FileHelper.OuvrirFichierPourEnregistrer(file))
                {
                    EnregistrerBinaire(stream, groupe);
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Without the file, the result carries an empty group, the false flag and the
        /// not-logged-in message. Otherwise the binary content is cast to GroupePersistantDico; a
        /// read error or a different type propagates, because there is no try block.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerAuthentificationPourCLI()
        {
            string file = _cheminAuthentificationCLI + (Constantes.DossierCli + Constantes.FichierAuthentificationCLI);

            if (!FileHelper.IsFichierExiste(file))
            {
                return new RetourAvecErreur<GroupePersistantDico>(new GroupePersistantDico(), false, Traduction.rs_cli_UtilisateurNonLoggued);
            }

            using var stream = FileHelper.OuvrirFichierLecture(file);
            return RetourAvecErreurHelper.Create((GroupePersistantDico)ChargerBinaire(stream));
        }

        /// <summary>
        /// Logging out of the CLI only deletes the login file, and an absent file is treated as
        /// success.
        /// </summary>
        public RetourAvecErreur SupprimerLoginPourCli()
        {
            try
            {
                string file = _cheminAuthentificationCLI + Constantes.DossierCli + Constantes.FichierAuthentificationCLI;

                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }


        /// <summary>
        /// Same read pattern for the local servers file: a missing file gives a successful empty
        /// group, and exceptions are not caught.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerServeurLocal()
        {
            string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursLocaux);
            GroupePersistantDico donneesPersistantes = new GroupePersistantDico();
            if (!FileHelper.IsFichierExiste(file))
            {
                return RetourAvecErreurHelper.Create(donneesPersistantes);
            }

            using (var stream = FileHelper.OuvrirFichierLecture(file))
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, reader.ReadToEnd());
                }
            }

            return RetourAvecErreurHelper.Create(donneesPersistantes);
        }

        /// <summary>
        /// Replaces the local servers file. Once it exists, MigrationSourcesLocalesAEffectuer
        /// returns false.
        /// </summary>
        public RetourAvecErreur EnregistrerServeurLocal(GroupePersistantDico groupe)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursLocaux);
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(groupe));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        #region Migration

        /// <summary>
        /// Returns the same result as ChargerSourceV2CompteClient, since both delegate to
        /// ChargerSourcesPourMigration. The outer catch only sees exceptions that escape the inner
        /// one.
        /// </summary>
        public RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2ProjetClient()
        {
            try
            {
                return ChargerSourcesPourMigration();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(ex);
            }
        }

        public RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2CompteClient()
        {
            try
            {
                return ChargerSourcesPourMigration();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(ex);
            }
        }

        /// <summary>
        /// Uses the client walk, so each source comes back grouped with its local complement.
        /// </summary>
        public RetourAvecErreur<IEnumerable<GroupePersistantDico>> ChargerSourceV2LocalClient()
        {
            try
            {
                return ChargerSourcesPourMigrationClient();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<IEnumerable<GroupePersistantDico>>(ex);
            }
        }

        /// <summary>
        /// Migration is reported as needed exactly while the accounts file has not been written
        /// yet.
        /// </summary>
        public bool MigrationSourceCompteAEffectuer()
        {
            string path = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursComptes);
            if (FileHelper.IsFichierExiste(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True until EnregistrerServeursProjets has written the server projects file.
        /// </summary>
        public bool MigrationServeurProjetAEffectuer()
        {
            string path = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursProjets);
            if (FileHelper.IsFichierExiste(path))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True until EnregistrerServeurLocal has written the local servers file.
        /// </summary>
        public bool MigrationSourcesLocalesAEffectuer()
        {
            string path = PathHelper.Combiner(_cheminServeur, Constantes.FichierServeursLocaux);
            if (FileHelper.IsFichierExiste(path))
            {
                return false;
            }

            return true;
        }
        #endregion
         
        #region IPersistanceConfigurationPreference
         
        /// <summary>
        /// Reads the secondary servers list into a GroupePersistantList named clePersistance. A
        /// missing file gives a successful null value, and on success the error text is always
        /// empty.
        /// </summary>
        public RetourAvecErreur<GroupePersistantList> ChargerServeursSecondaires(string serveurSecondaireFichier, string clePersistance)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceProjet, serveurSecondaireFichier);
                if (!FileHelper.IsFichierExiste(file))
                {
                    return RetourAvecErreurHelper.Create<GroupePersistantList>(null);
                }

                string erreur = string.Empty;
                GroupePersistantList donneesPersistantes = new GroupePersistantList(clePersistance);

                using (var stream = FileHelper.OuvrirFichierLecture(file))
                {
                    ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, stream);
                }
                return new RetourAvecErreur<GroupePersistantList>(donneesPersistantes, true, erreur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantList>(ex);
            }
        }

        /// <summary>
        /// Writes the list as XML into the product preference folder. Like EnregistrerPreference,
        /// it recreates the folder and replaces the file.
        /// </summary>
        public RetourAvecErreur EnregistrerServeursSecondaires(GroupePersistantList groupe, string nomFichierServeursSecondaires)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceProjet, nomFichierServeursSecondaires);
                if (!DirectoryHelper.IsDossierExiste(_cheminPreferenceProjet))
                {
                    DirectoryHelper.CreerDossier(_cheminPreferenceProjet);
                }

                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(ConvertisseurToXML.ToXML(groupe));
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// The freemium file is encrypted with MyDES, with Environment.UserName as the second
        /// argument on both write and read. It can therefore be read back only under the user name
        /// that wrote it. A missing file returns a null value with the flag set to true.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerEnregistrementFreemium()
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceApplication, Constantes.FichierFreemium);
                GroupePersistantDico donneesPersistantes = new GroupePersistantDico();
                if (!FileHelper.IsFichierExiste(file))
                {
                    return new RetourAvecErreur<GroupePersistantDico>((GroupePersistantDico?)null, true, null);
                }

                using (var stream = FileHelper.OuvrirFichierLecture(file))
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                    {
                        string openFile = MyDES.DeCrypter(reader.ReadToEnd(), Environment.UserName);
                        ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, openFile);
                    }
                }

                return RetourAvecErreurHelper.Create(donneesPersistantes);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        public RetourAvecErreur EnregistrerEnregistrementFreemium(GroupePersistantDico groupe)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceApplication, Constantes.FichierFreemium);
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                // The XML is turned into a string before encryption, and the encrypted text
                // replaces any earlier file.
                string enregistrer = MyDES.Crypter(ConvertisseurToXML.ToXML(groupe).ToString(), Environment.UserName);

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(enregistrer);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }


        /// <summary>
        /// Same encrypted format as the freemium file, but a missing file returns a null value with
        /// the flag false, so callers see the absence as a failed load.
        /// </summary>
        public RetourAvecErreur<GroupePersistantDico> ChargerInfosWire()
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceApplication, Constantes.FichierWire);
                GroupePersistantDico donneesPersistantes = new GroupePersistantDico();
                if (!FileHelper.IsFichierExiste(file))
                {
                    return new RetourAvecErreur<GroupePersistantDico>((GroupePersistantDico?)null, false, null);
                }

                using (var stream = FileHelper.OuvrirFichierLecture(file))
                {
                    using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                    {
                        string openFile = MyDES.DeCrypter(reader.ReadToEnd(), Environment.UserName);
                        ConvertisseurFromXML.RemplirFromXML(donneesPersistantes, openFile);
                    }
                }

                return RetourAvecErreurHelper.Create(donneesPersistantes);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        /// <summary>
        /// Mirror of EnregistrerEnregistrementFreemium for the wire file, which ChargerInfosWire
        /// reads back; this method is internal rather than public.
        /// </summary>
        internal RetourAvecErreur SaveWireInfos(GroupePersistantDico groupe)
        {
            try
            {
                string file = PathHelper.Combiner(_cheminPreferenceApplication, Constantes.FichierWire);
                if (FileHelper.IsFichierExiste(file))
                {
                    FileHelper.SupprimerFichier(file);
                }

                string enregistrer = MyDES.Crypter(ConvertisseurToXML.ToXML(groupe).ToString(), Environment.UserName);

                using (StreamWriter streamWriter = new StreamWriter(file))
                {
                    streamWriter.Write(enregistrer);
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Accepts a file that ends with the project extension unless it is the OAuth token file of
        /// the same folder, compared without regard to case. For folder D, "D/projet" plus the
        /// extension is accepted, while "D/" plus FichierToken plus the extension is not.
        /// </summary>
        private static bool IsFichierProjet(string dossier, string fichier)
        {
            return fichier.EndsWith(Constantes.ExtensionMKD)
                && !string.Equals(fichier, PathHelper.Combiner(dossier, Constantes.FichierToken) + Constantes.ExtensionMKD, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both paths are resolved to full paths, and the folder gets exactly one trailing
        /// separator so that a sibling sharing its prefix does not match. For folder "C:\T\MR",
        /// "C:\T\MR\a.xlsx" passes, while "C:\T\MR2\a.xlsx" and "C:\T\MR\..\a.xlsx" fail. The
        /// folder itself fails the length test.
        /// </summary>
        private static bool IsCheminDansDossier(string dossier, string chemin)
        {
            string dossierComplet = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dossier)) + Path.DirectorySeparatorChar;
            string cheminComplet = Path.GetFullPath(chemin);
            return cheminComplet.StartsWith(dossierComplet, StringComparison.OrdinalIgnoreCase)
                && cheminComplet.Length > dossierComplet.Length;
        }

        /// <summary>
        /// Parses one archive entry as XML into a new group named nomDonnee, and disposes the entry
        /// stream once the group is filled.
        /// </summary>
        private static GroupePersistantDico LireFichierMkdPourMigration(IElementZip fichier, string nomDonnee)
        {
            using (var stream = fichier.ToStream())
            {
                var groupe = new GroupePersistantDico(nomDonnee);
                ConvertisseurFromXML.RemplirFromXML(groupe, stream);
                return groupe;
            }
        }

        /// <summary>
        /// Charge une source avec son mkd
        /// </summary>
        /// <param name="nomProjet"></param>
        /// <param name="nomFichier"></param>
        /// <returns></returns>
        private static RetourAvecErreur<GroupePersistantDico> ChargerProvider(string nomProjet, string nomFichier)
        {
            // nomProjet here is the full folder path, not a folder name. A missing folder and a
            // missing project file each return their own error message.
            try
            {
                if (!DirectoryHelper.IsDossierExiste(nomProjet))
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<GroupePersistantDico>(null, string.Format(Traduction.rs_DossierNexistePas, nomProjet));
                }

                // The group starts with an empty name and is filled from the project XML, with
                // nomFichier plus the extension giving the file read.
                GroupePersistantDico groupe = new GroupePersistantDico("");
                string file = PathHelper.Combiner(nomProjet, nomFichier) + Constantes.ExtensionMKD;
                if (!FileHelper.IsFichierExiste(file))
                {
                    return new RetourAvecErreur<GroupePersistantDico>(string.Format(Traduction.rs_FichierNexistePas, file));
                }


                using (Stream stream = FileHelper.OuvrirFichierLecture(file))
                {
                    ConvertisseurFromXML.RemplirFromXML(groupe, stream);
                }
                //on ajoute le nom du provider car il faut savoir a qui les enregistrements sont associe, ce n'est plus le fichier associe a cet enregistrement
                groupe.AjouterValeur(DirectoryHelper.GetNomDossier(nomProjet), Constantes.ClessourceNom);

                return RetourAvecErreurHelper.Create(groupe);
            }
            catch (Exception ex)
            {
                // Parse or read errors are logged and returned, so the migration walks can record
                // the source as failed and go on.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantDico>(ex);
            }
        }

        #endregion
    }
}
