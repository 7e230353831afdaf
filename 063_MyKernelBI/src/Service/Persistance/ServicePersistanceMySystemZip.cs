/*
 * Stores and reads the persisted data of this system as entries of one zip archive through
 * DotNetZip: models and their rights, published diffusions and their folders, dashboards, ETL,
 * programmations, attributes, correspondence tables, users and the export configuration.
 * InitialiserFichier opens or creates the archive into _fichierSource, every other member works on
 * that shared instance, and FinaliserFichier saves it (in write mode) and disposes it, so calls
 * must fall between those two. Entry names are built from configuration folder names plus per-kind
 * extensions and then normalised with SupprimerFinalDoubleSlachSlash, so the name written and the
 * name later tested with ContainsEntry agree. Writes register a WriteDelegate with AddEntry or
 * UpdateEntry, and the content is produced when the archive is saved. Reads extract an entry into
 * a MemoryStream, fill a GroupePersistantDico from XML or binary, and most methods turn exceptions
 * into a logged, failed RetourAvecErreur rather than throwing.
 */
#region Using Directives

using Ionic.Zip;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using System.Globalization;
using System.Text;
using System.Xml;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.ETL;
using MyKernel.BI.BI.Classe.Securite;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

#endregion

namespace MyKernel.BI.Service.Persistance;

public sealed partial class ServicePersistanceMySystemZip : ServicePersistanceMySystemFichierBase
{
    /// <summary>
    /// Archive shared by every member. It is null until InitialiserFichier runs and again after
    /// FinaliserFichier, so no other member may be called outside that window.
    /// </summary>
    private ZipFile _fichierSource;
    /// <summary>
    /// Mode chosen at InitialiserFichier. FinaliserFichier reads it to decide whether pending
    /// entries are saved (write mode) or the archive is only released (read mode).
    /// </summary>
    private bool _isLocture;

    /// <summary>
    /// Only hands the configuration to the base class. No archive is opened here; that waits for
    /// InitialiserFichier.
    /// </summary>
    internal ServicePersistanceMySystemZip(ConfigurationMySystemLocal configuration) : base(configuration)
    {
    }

    /// <summary>
    /// Writes one data object as the entry named by fichier, in binary or XML form, and can first
    /// register the entry's parent folder as a directory entry. Nothing is caught here, so archive
    /// exceptions reach the caller.
    /// </summary>
    protected override RetourAvecErreur EnregistrerFichier(
        string fichier,
        EnumTypeStockageFichier typeStockageFichier,
        DonneePersistanteBase donnee,
        bool addDirectoryByName
    )
    {
        // Normalising before use makes this name match the form used by the readers, which
        // normalise their own lookup names the same way.
        fichier = SupprimerFinalDoubleSlachSlash(fichier);

        // Only a callback is stored. DotNetZip invokes it with the output stream when the archive
        // is saved, so donnee must still hold the content to write when FinaliserFichier runs.
        WriteDelegate write = typeStockageFichier == EnumTypeStockageFichier.Binaire
            ? donnee.EnregistrerFichierBinaire
            : donnee.EnregistrerFichierXML;

        // The folder name comes from the already normalised entry name. CreerDossier skips it when
        // a directory entry of exactly that name exists.
        if (addDirectoryByName)
        {
            CreerDossier(PathHelper.GetNomDossier(fichier));
        }

        // Goes through the add-or-replace helper, so a second write of the same name in one
        // session keeps a single entry.
        AjouterOuRemplacerEntree(fichier, write);

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// UpdateEntry replaces an entry that already exists; otherwise the entry is added.
    /// </summary>
    private void AjouterOuRemplacerEntree(string nomEntree, WriteDelegate write)
    {
        // Testing membership first is what keeps one entry per name. AddEntry is reached only for
        // names not yet in the archive.
        if (_fichierSource.ContainsEntry(nomEntree))
        {
            _fichierSource.UpdateEntry(nomEntree, write);
        }
        else
        {
            _fichierSource.AddEntry(nomEntree, write);
        }
    }

    /// <summary>
    /// Adds a directory entry unless one with the same final name is already present, which keeps
    /// repeated calls for the same folder from adding it twice.
    /// </summary>
    protected override void CreerDossier(string dossier)
    {
        // Directory entry names carry a trailing separator, so it is added before the comparison
        // below. Without it the test would never match an existing directory entry.
        dossier = dossier.InsureSeparatorFinal();
        // Applies the same separator mapping as for file entries, so the folder name lines up with
        // the names of the files written beneath it.
        dossier = SupprimerFinalDoubleSlachSlash(dossier);
        // Only directory entries are compared, and the comparison is exact and case-sensitive. A
        // name that differs only in case or separator counts as a new folder.
        if(_fichierSource.Entries.Where(f=>f.IsDirectory).All(f=> f.FileName!=dossier))
            _fichierSource.AddDirectoryByName(dossier);
    }

    /// <summary>
    /// Opens the archive for reading, or creates an instance bound to fichier for writing, and
    /// remembers the mode for FinaliserFichier. It has to run before any other member.
    /// </summary>
    public override RetourAvecErreur InitialiserFichier(string fichier, bool isLecture)
    {
        // The encoding given here is the one used to decode entry names. UTF-8 is tried first in
        // both modes.
        _fichierSource = isLecture
            ? ZipFile.Read(fichier, new ReadOptions { Encoding = Encoding.UTF8 })
            : new ZipFile(fichier, Encoding.UTF8);

        //Si le fichier de configuration d'export est absent ou sans légende, on suppose que le fichier est encodé en Latin1.
        //Dans ce cas on doit ré-ouvrir le fichier avec cet encodage.
        if (isLecture && !IsContainsModelesBinOuXML())
        {
            // IsContainsModelesBinOuXML has just run against the UTF-8 instance. It also returns
            // false when the configuration entry exists but loads as empty or fails to load, so
            // those cases reopen in Latin1 as well.
            _fichierSource = ZipFile.Read(fichier, new ReadOptions { Encoding = Encoding.Latin1 });
        }

        // Set only after the possible reopen, so the stored mode describes the instance actually
        // kept.
        _isLocture = isLecture;
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Ends the session opened by InitialiserFichier. A second call finds the field null and just
    /// reports success.
    /// </summary>
    public override RetourAvecErreur FinaliserFichier()
    {
        if (_fichierSource != null)
        {
            // Save is the point where the WriteDelegate callbacks registered by the Enregistrer*
            // members run. A read session writes nothing back.
            if (!_isLocture)
            {
                _fichierSource.Save();
            }

            _fichierSource.Dispose();
            // Clearing the field means any later use needs a new InitialiserFichier.
            _fichierSource = null;
        }

        return RetourAvecErreur.OperationReussie;
    }

    #region Implementation of IServicePersistanceMySystem

    /// <summary>
    /// Permet de savoir s'il y a un fichier .conf
    /// </summary>
    public bool IsFichierConfigPresent =>
        _fichierSource.ContainsEntry(
            ConfigurationMySystemLocal.GetNomFichierDossierTemp(EnumTypeStockageFichier.XML)
        ) ||
        _fichierSource.ContainsEntry(
            ConfigurationMySystemLocal.GetNomFichierDossierTemp(EnumTypeStockageFichier.Binaire)
        );

    /// <summary>
    /// Returns true only when an export configuration entry exists, loads successfully, is
    /// non-empty, and holds a non-empty legend property. InitialiserFichier uses the answer to keep
    /// UTF-8 or reopen in Latin1.
    /// </summary>
    private bool IsContainsModelesBinOuXML()
    {
        if (!IsFichierConfigPresent)
            return false;

        // GetFichierConfigExport prefers the XML variant of the configuration entry and falls back
        // to the binary one.
        RetourAvecErreur<GroupePersistantBinaire> retum = GetFichierConfigExport();

        if (!retum.IsOperationReussie || retum.Retour.IsEmpty())
            return false;

        // The binary group is turned into a dictionary only so the legend property can be looked
        // up by key.
        GroupePersistantDico gpProprietes = retum.Retour.ToGroupePersistantDico();

        return !string.IsNullOrEmpty(gpProprietes.GetPropriete(DataPrivateConst.ID_DATA_LEGENDE));
    }

    /// <summary>
    /// Normalises separators in an archive path in two passes, driven only by the PathHelper
    /// constants. First every BackSlash is replaced by SlashCorrespondanceModelFile until none is
    /// left. Then every SlashCorrespondanceModelFile becomes BackSlashCorrespondanceModelFile.
    /// </summary>
    private static string SupprimerFinalDoubleSlachSlash(string chemin)
    {
        // Null, empty or whitespace input gives an empty string, so callers always get a non-null
        // name back.
        if (string.IsNullOrWhiteSpace(chemin))
        {
            return string.Empty;
        }

        string retum = chemin;
        // The loop repeats until the string has no BackSlash left, which also covers an occurrence
        // that a single replacement pass would leave behind.
        while (retum.Contains(PathHelper.BackSlash, StringComparison.OrdinalIgnoreCase))
        {
            retum = StringHelper.Remplacer(retum, PathHelper.BackSlash, PathHelper.SlashCorrespondanceModelFile,
                StringComparison.OrdinalIgnoreCase);
        }

        // Runs once after the loop, so the result's separators all use the
        // BackSlashCorrespondanceModelFile form.
        return StringHelper.Remplacer(retum, PathHelper.SlashCorrespondanceModelFile,
            PathHelper.BackSlashCorrespondanceModelFile, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Turns a stored folder path into the form used for folder labels in the diffusion and
    /// dashboard trees. Repeated DoubleSlashCorrespondanceModelFile runs collapse into
    /// BackSlashCorrespondanceModelFile, which is then mapped to SlashCorrespondanceModelFile.
    /// </summary>
    private static string ConvertBackSlashToSlashCorrespondanceModelFile(string chemin)
    {
        // Blank input gives an empty label rather than null.
        if (string.IsNullOrWhiteSpace(chemin))
        {
            return string.Empty;
        }

        string retum = chemin;
        // Repeats until no DoubleSlashCorrespondanceModelFile remains, so a run of several
        // collapses completely before the final mapping.
        while (retum.Contains(PathHelper.DoubleSlashCorrespondanceModelFile, StringComparison.OrdinalIgnoreCase))
        {
            retum = StringHelper.Remplacer(retum, PathHelper.DoubleSlashCorrespondanceModelFile,
                PathHelper.BackSlashCorrespondanceModelFile, StringComparison.OrdinalIgnoreCase);
        }

        return StringHelper.Remplacer(retum, PathHelper.BackSlashCorrespondanceModelFile,
            PathHelper.SlashCorrespondanceModelFile, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Entry point for the model tree. It starts at the import folder, and isClasseur is false at
    /// the top level.
    /// </summary>
    public override RetourAvecErreur ChargerDossierModele(GroupePersistantDico racine)
    {
        return ChargerDossierModele(racine, ConfigurationMySystemLocal.GetNomDossierImport(), false);
    }

    /// <summary>
    /// Builds the model tree below chemin recursively. Each child folder gets a group (a connection
    /// or model header when it holds a properties file named after itself, otherwise a folder
    /// header), its own subtree, its properties and a master flag. The folder groups then go into
    /// one list on racine, and the model files under chemin are appended to that same list.
    /// </summary>
    private RetourAvecErreur ChargerDossierModele(GroupePersistantDico racine, string chemin, bool isClasseur)
    {
        try
        {
            // Folder groups are gathered here before being attached, so the user-parameter folder
            // can be moved to the front.
            List<GroupePersistantDico> listeFichiersToutVu = new List<GroupePersistantDico>();

            // The filter below keeps directory entries strictly under chemin whose remainder
            // splits into exactly one non-empty segment, that is, direct children. With chemin P,
            // an entry P + x + separator is kept, while P + x + separator + y + separator has two
            // segments and is reached by recursion instead.
            chemin = SupprimerFinalDoubleSlachSlash(chemin);
            // Parcourir chaque ZipEntry dans le ZipFile
            foreach (ZipEntry zipEntry in _fichierSource.Entries.Where(z =>
                         z.IsDirectory && z.FileName != chemin && z.FileName.StartsWith(chemin) &&
                         z.FileName.Substring(chemin.Length).Split(new[]
                                 { PathHelper.BackSlashCorrespondanceModelFile, PathHelper.SlashCorrespondanceModelFile },
                             StringSplitOptions.RemoveEmptyEntries).Length == 1))
            {
                // The last non-empty segment is the folder's own name, used both as its label and
                // as the base name of its property files.
                string nomDossier = zipEntry.FileName.Split(new[]
                        { PathHelper.BackSlashCorrespondanceModelFile, PathHelper.SlashCorrespondanceModelFile },
                    StringSplitOptions.RemoveEmptyEntries).Last();

                // A folder is special when it contains a properties file named after itself, such
                // as x/x plus the property extension. The XML variant counts only outside a
                // classeur; the binary variant counts in both cases.
                bool isDossierSpecial = (!isClasseur && _fichierSource.ContainsEntry(PathHelper.Combiner(
                    zipEntry.FileName,
                    nomDossier) + ConfigurationMySystemLocal.ExtensionFichierProprieteXML)) ||
                                        _fichierSource.ContainsEntry(PathHelper.Combiner(
                                            zipEntry.FileName,
                                            nomDossier) + ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire);

                // The model header is the default. It switches to the connection header only when
                // the XML properties file contains the connection key.
                string entete = VoStructure.EnteteModelSimpleXml;
                string nomFichierProprietesXML = PathHelper.Combiner(zipEntry.FileName, nomDossier) +
                                                 ConfigurationMySystemLocal.ExtensionFichierProprieteXML;
                if (_fichierSource.ContainsEntry(nomFichierProprietesXML))
                {
                    // Each extraction goes through a fresh MemoryStream. Extract leaves the
                    // position at the end of the stream, so the Seek that follows is needed before
                    // anything reads from it.
                    MemoryStream ms = new MemoryStream();
                    _fichierSource.Entries.First(e => e.FileName == nomFichierProprietesXML).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    if (ConvertisseurFromXML.IsContainsKey(ms, VoStructure.EnteteConnexionSimpleXml))
                    {
                        entete = VoStructure.EnteteConnexionSimpleXml;
                    }
                }

                // Only special folders get the model or connection header; ordinary folders get
                // the plain folder header.
                GroupePersistantDico gpDossier = new GroupePersistantDico(isDossierSpecial
                    ? entete
                    : VoStructure.EnteteDossierSimpleXml);
                gpDossier.AjouterValeur(nomDossier, DataPrivateConst.ID_DATA_NOM);
                // The subtree is loaded before the folder's own properties. isClasseur becomes
                // true only for the children of the user-parameter folder, so inside it only
                // binary property files make a folder special.
                RetourAvecErreur retValeurChargerDossierModele =
                    ChargerDossierModele(gpDossier, zipEntry.FileName,
                        nomDossier == DonneePersistanteAvecFichierXml.DOSSIER_USER_PARAM);
                // The first failure anywhere in the subtree stops the whole load and is returned
                // unchanged.
                if (!retValeurChargerDossierModele.IsOperationReussie)
                {
                    return retValeurChargerDossierModele;
                }

                // An ordinary folder reads its folder-properties file, preferring XML. The binary
                // file is read only when no XML one exists, and its content is added as a child
                // group.
                if (!isDossierSpecial)
                {
                    // le nom du fichier de propriétés du dossier est le même que le dossier
                    string nomFichierConfXML = PathHelper.Combiner(zipEntry.FileName, nomDossier)
                                               + ConfigurationMySystemLocal.ExtensionFichierProprieteDossierXML;
                    if (_fichierSource.ContainsEntry(nomFichierConfXML))
                    {
                        MemoryStream ms = new MemoryStream();
                        _fichierSource.Entries.First(e => e.FileName == nomFichierConfXML).Extract(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        ConvertisseurFromXML.RemplirFromXML(gpDossier, ms);
                    }
                    else
                    {
                        string nomFichierConfBinaire = PathHelper.Combiner(zipEntry.FileName, nomDossier)
                                                       + ConfigurationMySystemLocal.ExtensionFichierProprieteDossierBinaire;
                        if (_fichierSource.ContainsEntry(nomFichierConfBinaire))
                        {
                            MemoryStream ms = new MemoryStream();
                            _fichierSource.Entries.First(e => e.FileName == nomFichierConfBinaire).Extract(ms);
                            ms.Seek(0, SeekOrigin.Begin);
                            gpDossier.Add(ChargerBinaire(ms));
                        }
                    }
                }
                else
                {
                    // A special folder loads its properties file into a scratch group. Only the
                    // properties child is copied onto the folder; the rest of the file is dropped.
                    string nomFichierData = PathHelper.Combiner(zipEntry.FileName, nomDossier) +
                                            ConfigurationMySystemLocal.ExtensionFichierProprieteXML;
                    if (_fichierSource.ContainsEntry(nomFichierData))
                    {
                        GroupePersistantDico gpData = new GroupePersistantDico(entete);
                        RetourAvecErreur ret = ChargerXML(nomFichierData, _fichierSource, gpData);
                        if (!ret.IsOperationReussie)
                        {
                            return ret;
                        }

                        if (gpData.Contains(ConstantSerialization.BALISE_PROPRIETES))
                        {
                            gpDossier.Add(gpData[ConstantSerialization.BALISE_PROPRIETES]);
                        }
                    }
                    else
                    {
                        // The binary fallback uses the model header whatever entete was chosen
                        // above, and again copies only the properties child.
                        string nomFichierConfBinaire = PathHelper.Combiner(zipEntry.FileName, nomDossier)
                                                       + ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire;
                        if (_fichierSource.ContainsEntry(nomFichierConfBinaire))
                        {
                            GroupePersistantDico gpData = new GroupePersistantDico(VoStructure.EnteteModelSimpleXml);
                            MemoryStream ms = new MemoryStream();
                            _fichierSource.Entries.First(e => e.FileName == nomFichierConfBinaire).Extract(ms);
                            ms.Seek(0, SeekOrigin.Begin);
                            gpData.Add(ChargerBinaire(ms));
                            if (gpData.Contains(ConstantSerialization.BALISE_PROPRIETES))
                            {
                                gpDossier.Add(gpData[ConstantSerialization.BALISE_PROPRIETES]);
                            }
                        }
                    }
                }

                // The master flag goes in at index 0, so it comes first among the folder's values.
                gpDossier.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);

                // The user-parameter folder is put first in the list. For example, folders B, the
                // user-parameter folder and C in archive order end up with the user-parameter
                // folder, then B, then C.
                if (nomDossier == DonneePersistanteAvecFichierXml.DOSSIER_USER_PARAM)
                {
                    listeFichiersToutVu.Insert(0, gpDossier);
                }
                else
                {
                    listeFichiersToutVu.Add(gpDossier);
                }
            }

            // The folder list is sized to the folders found and attached to racine.
            // ChargerModelesDossier then appends the models to the same list, so folders come
            // before models.
            GroupePersistantList gpListFichiers = racine.AjouterGroupeList(VoStructure.FichierSimpleXml,
                listeFichiersToutVu.Count);
            gpListFichiers.AddRange(listeFichiersToutVu);
            return ChargerModelesDossier(chemin, gpListFichiers);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and returned as a failed result, so callers only need to check
            // IsOperationReussie.
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Loads every model file whose entry name starts with cheminDossier and ends with the XML or
    /// binary model extension (case-insensitive). Files sharing a base name form one model, and one
    /// group per base name is added to gpListModeles.
    /// </summary>
    private RetourAvecErreur ChargerModelesDossier(string cheminDossier, GroupePersistantList gpListModeles)
    {
        try
        {
            foreach (IGrouping<string, string> groupeFichiers in _fichierSource.EntryFileNames
                         .Where(nom => nom.StartsWith(cheminDossier) &&
                                       (nom.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleXML,
                                            StringComparison.OrdinalIgnoreCase) ||
                                        nom.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleBinaire,
                                            StringComparison.OrdinalIgnoreCase)))
                         .ToList()
                         .GroupBy(nom => PathHelper.GetNomFichier(nom, false))
                         .ToList())
            {
                // Grouping by name without extension puts the XML and binary variants of one model
                // together. Each file in the group is still loaded, in the order set by
                // PrefixOrderComparer on the extension.
                GroupePersistantDico gpModele = null;
                foreach (string nomFichier in groupeFichiers.OrderBy(nom => PathHelper.GetExtension(nom),
                             new PrefixOrderComparer()))
                {
                    RetourAvecErreur<GroupePersistantDico> retourModele = ChargerFichierModele(nomFichier);
                    if (!retourModele.IsOperationReussie)
                    {
                        // A failed file aborts the whole listing, even when another variant of the
                        // same model already loaded.
                        return RetourAvecErreurHelper.ToRetourAvecErreur(retourModele);
                    }

                    if (gpModele == null)
                    {
                        // Only the first successfully loaded variant is kept. For example, with m
                        // plus the XML extension and m plus the binary extension, both are read
                        // and the one the comparer puts first is the one added.
                        gpModele = retourModele.Retour;
                    }
                }

                gpListModeles.Add(gpModele);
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
    /// Picks the loader from the last character of the extension. One ending in 'b' is read as
    /// binary; anything else, including a null extension, goes to the XML loader with isSimple
    /// false.
    /// </summary>
    private RetourAvecErreur<GroupePersistantDico> ChargerFichierModele(string cheminFichier)
    {
        string extension = PathHelper.GetExtension(cheminFichier);
        if (extension != null && extension.Last() == 'b')
        {
            return ChargerFichierModeleBinaire(cheminFichier);
        }

        return ChargerFichierModeleXML(cheminFichier, false);
    }

    /// <summary>
    /// Loads a binary model under the configuration tag, then adds its name without extension, a
    /// master flag at index 0, and the highest inheritance level found for it.
    /// </summary>
    private RetourAvecErreur<GroupePersistantDico> ChargerFichierModeleBinaire(string cheminFichier)
    {
        try
        {
            MemoryStream ms = new MemoryStream();
            _fichierSource.Entries.First(e => e.FileName == cheminFichier).Extract(ms);
            ms.Seek(0, SeekOrigin.Begin);
            // The cast assumes the binary content deserialises to a dictionary group. Anything
            // else throws and is turned into a failed result by the catch.
            GroupePersistantDico gpModele =
                (GroupePersistantDico) ChargerBinaire(ms, ConstantSerialization.BALISE_CONFIGURATION);
            gpModele.AjouterValeur(PathHelper.GetNomFichier(cheminFichier, false), DataPrivateConst.ID_DATA_NOM);
            gpModele.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);
            if (cheminFichier.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleXML,
                    StringComparison.OrdinalIgnoreCase) ||
                cheminFichier.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleBinaire,
                    StringComparison.OrdinalIgnoreCase))
            {
                // The level is added only when the lookup reports success.
                RetourAvecErreur<int> retourNiveauHeritage = GetNiveauHeritageMax(cheminFichier);
                if (retourNiveauHeritage.IsOperationReussie)
                {
                    // Invariant culture keeps the number free of culture-specific formatting, so
                    // it reads back the same on any machine.
                    string numeroHeritage = retourNiveauHeritage.Retour.ToString(CultureInfo.InvariantCulture);
                    gpModele.AjouterValeur(numeroHeritage, DataPrivateConst.ID_DATA_NUMERO_HERITAGE);
                }
            }

            return RetourAvecErreurHelper.Create(gpModele);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantDico>(ex);
        }
    }

    /// <summary>
    /// Reads an XML model into a scratch group, then builds a separate summary group with the
    /// model-file header. The summary holds the name (or label when isSimple), type, optional
    /// identifier, folder nodes, authorisations, template flag, language probabilities, inheritance
    /// level, master flag and obsolescence. Rights and ETL groups are added only when isSimple is
    /// false.
    /// </summary>
    private RetourAvecErreur<GroupePersistantDico> ChargerFichierModeleXML(string cheminFichier, bool isSimple)
    {
        try
        {
            string niveauHeritage = string.Empty;
            MemoryStream ms = new MemoryStream();
            _fichierSource.Entries.First(e => e.FileName == cheminFichier).Extract(ms);
            ms.Seek(0, SeekOrigin.Begin);
            GroupePersistantDico gpFichier = new GroupePersistantDico(string.Empty);
            // Only the part under the configuration tag is loaded into gpFichier, which is used
            // just to pull the values read below.
            using (XmlReader xmlReader = XmlReader.Create(ms))
            {
                ConvertisseurFromXML.RemplirFromXML(gpFichier, xmlReader, ConstantSerialization.BALISE_CONFIGURATION);
            }

            // Both lists are removed from the scratch group as they are read. They may be null,
            // which the checks further down handle.
            List<string> noeudsDossiers = gpFichier.GetListAndRemove(DataPrivateConst.ID_DATA_NOEUDS_DOSSIERS);
            List<string> listeAutorisations = gpFichier.GetListAndRemove(DataPrivateConst.ID_DATA_AUTORISATIONS);
            string isTemplate = gpFichier.GetPropriete(DataPrivateConst.ID_DATA_IS_TEMPLATE);
            string type = gpFichier.GetPropriete(DataPrivateConst.ID_DATA_TYPE);
            string identifiant = gpFichier.GetPropriete(DataPrivateConst.ID_DATA_IDENTIFIANT);
            string probaLangue1 = gpFichier.GetPropriete(DataPrivateConst.ID_DATA_PROBA_LANGUE_1);
            string probaLangue2 = gpFichier.GetPropriete(DataPrivateConst.ID_DATA_PROBA_LANGUE_2);

            if (cheminFichier.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleXML,
                    StringComparison.OrdinalIgnoreCase) ||
                cheminFichier.EndsWith(ConfigurationMySystemLocal.ExtensionFichierModeleBinaire,
                    StringComparison.OrdinalIgnoreCase))
            {
                // Only a successful lookup fills niveauHeritage; otherwise it stays empty and is
                // left out of the summary.
                RetourAvecErreur<int> retourNiveauHeritage = GetNiveauHeritageMax(cheminFichier);
                if (retourNiveauHeritage.IsOperationReussie)
                {
                    niveauHeritage = retourNiveauHeritage.Retour.ToString(CultureInfo.InvariantCulture);
                }
            }

            string fichierDroits = cheminFichier + ConfigurationMySystemLocal.ExtensionFichierModeleDroit;
            GroupePersistantDico gpDroits = null;
            if (!isSimple && FileHelper.IsFichierExiste(fichierDroits))
            {
                using (XmlReader xmlReaderDroits = XmlReader.Create(fichierDroits))
                {
                    gpDroits = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                    ConvertisseurFromXML.RemplirFromXML(gpDroits, xmlReaderDroits);
                }
            }

            string fichierEtl = cheminFichier + ConfigurationMySystemLocal.ExtensionFichierInfoEtl;
            GroupePersistantDico gpEtl = null;
            if (!isSimple && FileHelper.IsFichierExiste(fichierEtl))
            {
                using (XmlReader xmlReaderEtl = XmlReader.Create(fichierEtl))
                {
                    gpEtl = new GroupePersistantDico(VoStructure.EnteteEtlSimpleXml);
                    ConvertisseurFromXML.RemplirFromXML(gpEtl, xmlReaderEtl);
                }
            }

            // A new group is built rather than reusing gpFichier, so only the values picked above
            // reach the result. Rights and ETL groups are added first.
            GroupePersistantDico gpModele = new GroupePersistantDico(VoStructure.EnteteModelFichierSimpleXml);
            if (gpDroits != null)
            {
                gpModele.Add(gpDroits);
            }

            if (gpEtl != null)
            {
                gpModele.Add(gpEtl);
            }

            // isSimple decides whether the base file name is stored under the label key or the
            // name key.
            gpModele.AjouterValeur(PathHelper.GetNomFichier(cheminFichier, false),
                isSimple ? DataPrivateConst.ID_DATA_LIBELLE : DataPrivateConst.ID_DATA_NOM);
            // Type and template flag are added whether or not they have a value. The identifier,
            // the language probabilities and the inheritance level are added only when non-empty.
            gpModele.AjouterValeur(type, DataPrivateConst.ID_DATA_TYPE);
            if (!string.IsNullOrEmpty(identifiant))
            {
                gpModele.AjouterValeur(identifiant, DataPrivateConst.ID_DATA_IDENTIFIANT);
            }

            // Each folder node name becomes its own small group with a name value, gathered under
            // the folder-nodes list header.
            if (noeudsDossiers != null && noeudsDossiers.Any())
            {
                GroupePersistantList gpNoeuds =
                    new GroupePersistantList(VoStructure.EnteteNoeudsDossiersSimpleXml, noeudsDossiers.Count);
                foreach (string noeud in noeudsDossiers)
                {
                    GroupePersistantDico gpNoeud = new GroupePersistantDico(VoStructure.EnteteNoeudDossierSimpleXml);
                    gpNoeud.AjouterValeur(noeud, DataPrivateConst.ID_DATA_NOM);
                    gpNoeuds.Add(gpNoeud);
                }

                gpModele.Add(gpNoeuds);
            }

            if (listeAutorisations != null && listeAutorisations.Count > 0)
            {
                // Each authorisation becomes a string property in a list named after the
                // authorisations key, which keeps the original order.
                GroupePersistantList gpAutorisations =
                    new GroupePersistantList(DataPrivateConst.ID_DATA_AUTORISATIONS, listeAutorisations.Count);
                foreach (string autorisation in listeAutorisations)
                {
                    gpAutorisations.Add(new ProprieteString(DataPrivateConst.ID_DATA_AUTORISATION, autorisation));
                }

                gpModele.Add(gpAutorisations);
            }

            gpModele.AjouterValeur(isTemplate, DataPrivateConst.ID_DATA_IS_TEMPLATE);
            if (!string.IsNullOrEmpty(probaLangue1))
            {
                gpModele.AjouterValeur(probaLangue1, DataPrivateConst.ID_DATA_PROBA_LANGUE_1);
            }

            if (!string.IsNullOrEmpty(probaLangue2))
            {
                gpModele.AjouterValeur(probaLangue2, DataPrivateConst.ID_DATA_PROBA_LANGUE_2);
            }

            if (!string.IsNullOrEmpty(niveauHeritage))
            {
                gpModele.AjouterValeur(niveauHeritage, DataPrivateConst.ID_DATA_NIVEAU_HERITAGE);
            }

            // Inserted at index 0 after the other values, so the master flag ends up first.
            gpModele.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);

            // The obsolescence group is taken out of the scratch group and loaded into an
            // Obsolescence object. It is then written back in full form onto the summary, rather
            // than being copied raw.
            GroupePersistantDico gpObsolescence =
                gpFichier.GetGroupeDicoAndRemove(DataPrivateConst.ID_DATA_OBSOLESCENCE);
            if (gpObsolescence != null)
            {
                Obsolescence obsolescence = new Obsolescence();
                obsolescence.Charger(gpObsolescence, EnumEnregistrerArgs.Complet, false);
                gpModele.AjouterIEnregistrable(EnumEnregistrerArgs.Complet, obsolescence, true,
                    DataPrivateConst.ID_DATA_OBSOLESCENCE);
            }

            return RetourAvecErreurHelper.Create(gpModele);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantDico>(ex);
        }
    }

    /// <summary>
    /// Finds the highest inheritance level stored for a model by probing suffixed entry names.
    /// Level 0 uses the plain configuration suffix; level n uses the temp format filled with n, in
    /// its XML or binary variant. It stops at the first level with neither.
    /// </summary>
    private RetourAvecErreur<int> GetNiveauHeritageMax(string cheminFichier)
    {
        int numeroHeritage = 0;
        bool isFichierTrouve = true;
        while (isFichierTrouve)
        {
            string nomFichierXml = numeroHeritage == 0
                ? VoStructure.ModelConfigurationFileNameExtension
                : string.Format(VoStructure.ModelTempExtensionConfigurationNameExtension, numeroHeritage);
            string nomFichierBinaire = numeroHeritage == 0
                ? VoStructure.ModelConfigurationFileNameExtension_Bin
                : string.Format(VoStructure.ModelTempExtensionConfigurationNameExtension_Bin, numeroHeritage);

            // Each probe scans all entries, so the cost grows with levels times entries.
            isFichierTrouve = _fichierSource.Entries.FirstOrDefault(e =>
                e.FileName == cheminFichier + nomFichierXml ||
                e.FileName == cheminFichier + nomFichierBinaire) != null;

            if (isFichierTrouve)
            {
                numeroHeritage++;
            }
            else if (numeroHeritage == 0)
            {
                // A model with no level-0 entry returns 0 at once, the same answer as a model
                // having only level 0.
                return RetourAvecErreurHelper.Create(0);
            }
        }

        // The loop ends one past the last level found. For example, with levels 0, 1 and 2
        // present, numeroHeritage reaches 3, misses, and 2 is returned. With levels 0 and 2 only,
        // it stops at 1 and returns 0.
        return RetourAvecErreurHelper.Create(numeroHeritage - 1);
    }

    /// <summary>
    /// Loads every correspondence table in the archive into one list on projet. Any entry ending
    /// with the table XML or binary extension (case-sensitive) counts.
    /// </summary>
    public override RetourAvecErreur ChargerTablesDeCorrespondance(GroupePersistantDico projet,
        string dernierecleACharger)
    {
        try
        {
            // The list is attached to projet before the loop. On a failure the tables already
            // loaded stay in projet.
            GroupePersistantList gpListTables =
                projet.AjouterGroupeList(VoStructure.EnteteTablesCorrespondanceSimpleXml);
            foreach (string nomFichier in _fichierSource.EntryFileNames.Where(nom =>
                         nom.EndsWith(ConfigurationMySystemLocal.ExtencionFichierTableXML) ||
                         nom.EndsWith(ConfigurationMySystemLocal.ExtencionFichierTableBinaire)))
            {
                RetourAvecErreur<GroupePersistantBinaire> retourTable =
                    ChargerTableCorrespondance(PathHelper.GetNomFichier(nomFichier, false), null);
                if (!retourTable.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetourAvecErreur(retourTable);
                }

                gpListTables.Add(retourTable.Retour.ToGroupePersistantDico());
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
    /// Loads one connection or database model from import/pathDossier/nom/nom plus the property
    /// extension. The XML file is preferred over the binary one. When neither exists the result
    /// still succeeds, holding only the label and name.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerConnexion(
        string pathDossier, string nom, bool isConnexionDatabase, bool isLoadTable)
    {
        try
        {
            // isConnexionDatabase selects the model header; otherwise the connection header is
            // used.
            GroupePersistantDico gpItem = new GroupePersistantDico(
                isConnexionDatabase ? VoStructure.EnteteModelSimpleXml : VoStructure.EnteteConnexionSimpleXml);

            gpItem.AjouterValeur(nom, DataPrivateConst.ID_DATA_LIBELLE);
            // Both candidate names are normalised so they match entries written through the
            // normalising writers.
            string filexml = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(),
                pathDossier,
                nom, nom) + ConfigurationMySystemLocal.ExtensionFichierProprieteXML);

            string filebin = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(),
                pathDossier,
                nom, nom) + ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire);

            if (_fichierSource.ContainsEntry(filexml))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filexml).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                // XML content is merged into gpItem, keeping its header and the label set just
                // before.
                ConvertisseurFromXML.RemplirFromXML(gpItem, ms);
            }
            else if (_fichierSource.ContainsEntry(filebin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                // Binary content is added as a child group instead of being merged.
                gpItem.Add(ChargerBinaire(ms));
            }

            gpItem.AjouterValeur(nom, DataPrivateConst.ID_DATA_NOM, string.Empty);
            return RetourAvecErreurHelper.Create(gpItem.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Loads a model at one inheritance level from import/pathModele/nom plus the level's
    /// configuration suffix. Context values are added to it, then its rights file is attached. When
    /// no configuration entry exists, an empty binary group is returned as a success.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerModele(string pathModele,
        string nom, int numeroHeritageFichier)
    {
        GroupePersistantDico gpDico;
        try
        {
            string fichier = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(),
                pathModele, nom));
            // Level 0 uses the plain suffix; any other level uses the temp format filled with the
            // level. For example, level 2 gives the temp format with 2.
            string configxmlName = numeroHeritageFichier == 0
                ? VoStructure.ModelConfigurationFileNameExtension
                : string.Format(VoStructure.ModelTempExtensionConfigurationNameExtension, numeroHeritageFichier);

            string configbinName = numeroHeritageFichier == 0
                ? VoStructure.ModelConfigurationFileNameExtension_Bin
                : string.Format(VoStructure.ModelTempExtensionConfigurationNameExtension_Bin, numeroHeritageFichier);

            string infosFichierModelVariableNameXml = fichier + configxmlName;
            string confbinName = fichier + configbinName;
            // Stays null when neither the XML nor the binary configuration exists, which decides
            // the empty result at the end.
            gpDico = null;
            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == infosFichierModelVariableNameXml).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                gpDico = new GroupePersistantDico(VoStructure.EnteteModelXml);
                ConvertisseurFromXML.RemplirFromXML(gpDico, ms);
                gpDico.AjouterValeur(nom, DataPrivateConst.ID_DATA_NOM);
            }

            // Checked after the XML one and without an else. When both exist, the binary content
            // replaces the group loaded from XML.
            if (_fichierSource.ContainsEntry(confbinName))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == confbinName).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                gpDico = (GroupePersistantDico) ChargerBinaire(ms);
                gpDico.AjouterValeur(nom, DataPrivateConst.ID_DATA_NOM);
            }

            // The name is set again along with the configuration data folder and data folder paths
            // from _Configuration, so callers get these context values with the model.
            if (gpDico != null)
            {
                gpDico.AjouterValeur(nom, DataPrivateConst.ID_DATA_NOM);
                gpDico.AjouterValeur(_Configuration.CheminDossierDonneeConfigurationFichier(),
                    DataPrivateConst.VALUE_LIB_CHEMIN_DOSSIER_DONNEE);
                gpDico.AjouterValeur(_Configuration.CheminDossierDonnee(),
                    DataPrivateConst.DataDirectoryBaseName);
            }

            // The same variables are reused for the rights file names at the same level, with the
            // rights suffixes.
            configxmlName = numeroHeritageFichier == 0
                ? VoStructure.ModelDroitConfigurationFileNameExtension
                : string.Format(VoStructure.ModelDroitTempExtensionConfigurationNameExtension, numeroHeritageFichier);

            configbinName = numeroHeritageFichier == 0
                ? VoStructure.ModelDroitConfigurationFileNameExtension_Bin
                : string.Format(VoStructure.ModelDroitTempExtensionConfigurationNameExtension_Bin,
                    numeroHeritageFichier);

            infosFichierModelVariableNameXml = fichier + configxmlName;
            confbinName = fichier + configbinName;
            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
            {
                GroupePersistantDico gpDroits = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == infosFichierModelVariableNameXml).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                ConvertisseurFromXML.RemplirFromXML(gpDroits, ms);
                // Rights are attached only when a model was loaded. With no model they are read
                // and then discarded.
                gpDico?.Add(gpDroits);
            }
            else if (_fichierSource.ContainsEntry(confbinName))
            {
                GroupePersistantDico gpDicoTemp = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == confbinName).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                GroupePersistantDico gpTemp = (GroupePersistantDico) ChargerBinaire(ms);
                // The binary rights are written out as an XML string and read back, so they land
                // in a group carrying the rights header.
                ConvertisseurFromXML.RemplirFromXML(gpDicoTemp, ConvertisseurToXML.ToStringXML(gpTemp));
                gpDico?.Add(gpDicoTemp);
            }

            return RetourAvecErreurHelper.Create(gpDico == null
                ? GroupePersistantBinaire.Empty
                : gpDico.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Charge les attributs de la table de correspondance.
    /// </summary>
    /// <param name="nomTable">Le nom de la table.</param>
    /// <returns>Retourne le résultat.</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTableCorrespondance(string nomTable,
        string dernierecleACharger)
    {
        // Reads one correspondence table from the logs folder, preferring XML. When neither file
        // exists it fails with a message naming the table.
        try
        {
            string filexml = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierLogs(),
                nomTable + ConfigurationMySystemLocal.ExtencionFichierTableXML));
            string filebin = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierLogs(),
                nomTable + ConfigurationMySystemLocal.ExtencionFichierTableBinaire));

            if (_fichierSource.ContainsEntry(filexml))
            {
                // The group header is the file's base name, which is nomTable.
                GroupePersistantDico gp =
                    new GroupePersistantDico(PathHelper.GetNomFichier(filexml, false));
                RetourAvecErreur ret = ChargerXML(filexml, _fichierSource, gp);

                return !ret.IsOperationReussie
                    ? new RetourAvecErreur<GroupePersistantBinaire>(ret)
                    : RetourAvecErreurHelper.Create(gp.ToGroupePersistantBinaire());
            }

            if (_fichierSource.ContainsEntry(filebin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                // The binary content becomes the result directly, after a cast to a dictionary
                // group.
                return RetourAvecErreurHelper.Create(((GroupePersistantDico) ChargerBinaire(ms)).ToGroupePersistantBinaire());
            }

            return new RetourAvecErreur<GroupePersistantBinaire>(
                string.Format(Traduction.rs_TableIntrouvable, nomTable));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <inheritdoc />
    public override RetourAvecErreur EnregistrerModele(
        ItemPersistantBinaire modele, GroupePersistantBinaire droitsPourCallBackEnregistrerItem,
        int numeroHeritageFichier, EnumTypeStockageFichier typeStockageMySystem,
        Jeton jetonModificateur, bool isEnregistrerAncetre)
    {
        // DecoupeGroupeItem splits the model into parts, each tagged with its extension type. The
        // first two are written in turn, so at least two parts are expected, and the second is
        // skipped when the first fails. Entries are only registered here; their content is written
        // at save.
        var items = DecoupeGroupeItem(modele, false);
        RetourAvecErreur retourAvecErreur =
            TraiterModele(items[0].Item1, items[0].Item2, numeroHeritageFichier, typeStockageMySystem);

        if (!retourAvecErreur.IsOperationReussie)
        {
            return retourAvecErreur;
        }

        retourAvecErreur = TraiterModele(items[1].Item1, items[1].Item2, numeroHeritageFichier,
            typeStockageMySystem);

        if (!retourAvecErreur.IsOperationReussie)
        {
            return retourAvecErreur;
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Writes the users through the base EnregistrerAvecHeritage, starting at level 0, with
    /// ModeleDroitXmlModeleDroitSimpleXml as the per-level writer. The storage type and level
    /// passed to that writer come from the base method.
    /// </summary>
    public override RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs gestionUtilisateurs,
        Jeton jetonModificateur, bool isOcculterErreurCenterNonRenseigned, bool isEnregistrerHeritage)
    {
        try
        {
            return EnregistrerAvecHeritage(gestionUtilisateurs, isEnregistrerHeritage,
                ModeleDroitXmlModeleDroitSimpleXml, 0);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Writes one level of the users' rights under the root folder name plus a property extension.
    /// The extension is picked by storage type and by level (plain at 0, temp format filled with
    /// the level otherwise).
    /// </summary>
    private RetourAvecErreur ModeleDroitXmlModeleDroitSimpleXml(GroupePersistantDico dico,
        EnumTypeStockageFichier typeFichier, int niveauHeritage)
    {
        try
        {
            string extension;

            if (typeFichier == EnumTypeStockageFichier.Binaire)
            {
                extension = niveauHeritage == 0
                    ? ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire
                    : string.Format(ConfigurationMySystemLocal.ExtensionFichierPropieteBinaireTemp, niveauHeritage);
            }
            else
            {
                extension = niveauHeritage == 0
                    ? ConfigurationMySystemLocal.ExtensionFichierProprieteXML
                    : string.Format(ConfigurationMySystemLocal.ExtensionFichierPropieteXMLTemp, niveauHeritage);
            }

            // The extension is appended directly to the root folder name, giving a single entry,
            // so no directory entry is requested below.
            string configName = ConfigurationMySystemLocal.GetNomDossierRacine() + extension;

            // EnregistrerFichier replaces an existing entry, so writing the same level twice in
            // one session keeps a single entry.
            return EnregistrerFichier(configName, typeFichier, dico, false);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Writes one part of a model to import/ItemName/ItemId plus a suffix chosen by storage type,
    /// by rights-or-model, and by level. A part with no group writes nothing and still succeeds.
    /// </summary>
    private RetourAvecErreur TraiterModele(ItemPersistantDico gpDico, EnumTypeExtentionFichier typeExtensionfichier,
        int numeroHeritage, EnumTypeStockageFichier typeFichier)
    {
        try
        {
            if (gpDico.Group != null)
            {
                string nomFichier = PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(),
                    gpDico.ItemName);
                string nomExtensionModel;

                // For example, a rights part stored as XML at level 2 gets the rights temp format
                // filled with 2, while a model part stored as binary at level 0 gets the plain
                // binary configuration suffix.
                if (typeFichier == EnumTypeStockageFichier.XML)
                {
                    nomExtensionModel = typeExtensionfichier == EnumTypeExtentionFichier.Droit
                        ? numeroHeritage == 0
                            ? VoStructure.ModelDroitConfigurationFileNameExtension
                            : string.Format(
                                VoStructure.ModelDroitTempExtensionConfigurationNameExtension, numeroHeritage)
                        : numeroHeritage == 0
                            ? VoStructure.ModelConfigurationFileNameExtension
                            : string.Format(
                                VoStructure.ModelTempExtensionConfigurationNameExtension,
                                numeroHeritage);
                }
                else
                {
                    nomExtensionModel = typeExtensionfichier == EnumTypeExtentionFichier.Droit
                        ? numeroHeritage == 0
                            ? VoStructure.ModelDroitConfigurationFileNameExtension_Bin
                            : string.Format(
                                VoStructure.ModelDroitTempExtensionConfigurationNameExtension_Bin,
                                numeroHeritage)
                        : numeroHeritage == 0
                            ? VoStructure.ModelConfigurationFileNameExtension_Bin
                            : string.Format(VoStructure.ModelTempExtensionConfigurationNameExtension_Bin,
                                numeroHeritage);
                }

                string confDataFile = PathHelper.Combiner(nomFichier, gpDico.ItemId) + nomExtensionModel;
                // Normalised so ChargerModele, which builds and normalises the same kind of name,
                // finds this entry.
                confDataFile = SupprimerFinalDoubleSlachSlash(confDataFile);

                WriteDelegate write = typeFichier == EnumTypeStockageFichier.Binaire
                    ? gpDico.EnregistrerFichierBinaire
                    : gpDico.EnregistrerFichierXML;
                // A directory entry is added only when no entry at all starts with the folder
                // name. An existing file under the folder is enough to skip it.
                if (_fichierSource.EntryFileNames.All(nomEntree =>
                        !nomEntree.StartsWith(PathHelper.GetNomDossier(confDataFile))))
                {
                    _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(confDataFile));
                }

                AjouterOuRemplacerEntree(confDataFile, write);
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
    /// Copies a file from disk into the archive under the configuration data folder plus cheminRel,
    /// keeping its file name and extension. A missing source file gives a failure naming it.
    /// </summary>
    public override RetourAvecErreur ExporterFichierSource(string fichierSource, string cheminRel)
    {
        if (!FileHelper.IsFichierExiste(fichierSource))
            return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, fichierSource));
        // Renaming the entry returned by AddFile is how the stored path is chosen, instead of the
        // file's disk path.
        _fichierSource.AddFile(fichierSource).FileName = PathHelper.Combiner(ConfigurationMySystemLocal
            .CheminDonneeConfigurationFichier(),cheminRel,PathHelper.GetNomFichier(fichierSource,true));
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Copies one archived file from the configuration data folder plus cheminRel into
    /// cheminDossierDonnee. A missing entry is not an error: nothing is written and success is
    /// returned.
    /// </summary>
    public override RetourAvecErreur ImporterFichierSource(string cheminDossierDonnee, string cheminRel,
        string nomFichier)
    {
        string cheminFichierEntry = PathHelper.Combiner(ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(),
            cheminRel, nomFichier);
        cheminFichierEntry = SupprimerFinalDoubleSlachSlash(cheminFichierEntry);
        if (_fichierSource.ContainsEntry(cheminFichierEntry))
        {
            string fichierDestination = PathHelper.Combiner(cheminDossierDonnee, nomFichier);
            // The destination must resolve inside cheminDossierDonnee. A nomFichier with parent
            // segments that leads outside it is refused with a cannot-open message.
            if (!IsCheminDansDossier(cheminDossierDonnee, fichierDestination))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichier));
            }

            using MemoryStream fileStream = new();
            // The entry is buffered in memory and rewound before the destination file is created
            // and filled.
            _fichierSource.First(entry => entry.FileName == cheminFichierEntry).Extract(fileStream);
            fileStream.Seek(0, SeekOrigin.Begin);
            // The target folder is created on demand, so importing into a fresh folder works.
            if (!DirectoryHelper.IsDossierExiste(cheminDossierDonnee))
            {
                DirectoryHelper.CreerDossier(cheminDossierDonnee);
            }
            using Stream fileToCreate = FileHelper.CreerFichier(fichierDestination);
            fileStream.CopyTo(fileToCreate);
        }


        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Returns the export configuration, preferring the XML entry over the binary one. When neither
    /// exists, the result wraps GroupePersistantBinaire.Empty, which IsContainsModelesBinOuXML
    /// detects through IsEmpty.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport()
    {
        string nomFichier = ConfigurationMySystemLocal.GetNomFichierDossierTemp(EnumTypeStockageFichier.XML);
        bool isXml = _fichierSource.ContainsEntry(nomFichier);
        if (!isXml)
        {
            // The binary name is tried only when the XML name is absent, so isXml records which
            // format is read below.
            nomFichier = ConfigurationMySystemLocal.GetNomFichierDossierTemp(EnumTypeStockageFichier.Binaire);
        }

        if (!_fichierSource.ContainsEntry(nomFichier))
        {
            return new RetourAvecErreur<GroupePersistantBinaire>(GroupePersistantBinaire.Empty);
        }

        MemoryStream ms = new MemoryStream();
        _fichierSource.Entries.First(e => e.FileName == nomFichier).Extract(ms);
        ms.Seek(0, SeekOrigin.Begin);

        if (isXml)
        {
            // The XML is read into a header-less dictionary and returned through the implicit
            // conversion to a result.
            GroupePersistantDico gpLocal = new GroupePersistantDico(string.Empty);
            XmlReader xmlRedBinFile = XmlReader.Create(ms);
            ConvertisseurFromXML.RemplirFromXML(gpLocal, xmlRedBinFile);
            return gpLocal.ToGroupePersistantBinaire();
        }

        return ChargerBinaire(ms).ToGroupePersistantBinaire();
    }

    /// <summary>
    /// These three overrides give the base class the folder names used here: models in the import
    /// folder, correspondence tables in the logs folder, and the management file as a normalised
    /// storage file name.
    /// </summary>
    protected override string GetPathDossierModel() => ConfigurationMySystemLocal.GetNomDossierImport();

    protected override string GetPathTableCorrespondance() => ConfigurationMySystemLocal.GetNomDossierLogs();

    protected override string GetPathModelManagement(EnumTypeStockageFichier typeStockageMySystem) =>
        SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomFichierStockage(typeStockageMySystem));

    #region Implementation of IPersistanceMySystem

    /// <summary>
    /// Loads the published-folders list. XML is read first; if the binary entry also exists, its
    /// content replaces the list wholesale. With neither, an empty list with the published header
    /// is returned as a success.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDossiersPublied()
    {
        try
        {
            string filexml = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomFichierStockage(
                EnumTypeStockageFichier.XML));
            string filebin = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomFichierStockage(
                EnumTypeStockageFichier.Binaire));

            GroupePersistantList gp = new GroupePersistantList(VoStructure.EnteteFichierPublieSimpleXml);
            if (_fichierSource.ContainsEntry(filexml))
            {
                RetourAvecErreur ret = ChargerXML(filexml, _fichierSource, gp);
                if (!ret.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(ret);
                }
            }

            if (_fichierSource.ContainsEntry(filebin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                // No else here: the binary variant wins when both exist, and the cast assumes the
                // binary content is a list group.
                gp = (GroupePersistantList) ChargerBinaire(ms);
            }

            return RetourAvecErreurHelper.Create(gp.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Loads one diffusion at a given inheritance level from the temp data
    /// folder/nomDossier/nomDiffusion plus the level's property extension. XML is preferred over
    /// binary. When neither exists the call fails with the publication-not-found message.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusion(string nomDiffusion, string nomDossier, int niveauHeritage = 0)
    {
        try
        {
            GroupePersistantDico gp = new GroupePersistantDico(VoStructure.EnteteFichierPublieXml);
            gp.AjouterValeur(nomDiffusion, DataPrivateConst.ID_DATA_LIBELLE);
            // One helper builds and normalises both candidate names, so they differ only by
            // extension.
            Func<string, string> getCheminFichier = extension => SupprimerFinalDoubleSlachSlash(
                PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomDossier,
                    nomDiffusion) + extension);
            // Level 0 uses the plain extensions; level n uses the temp formats filled with n. For
            // example, level 1 gives the temp property extension formatted with 1.
            string extensionXml = niveauHeritage == 0
                ? ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension
                : string.Format(ConfigurationMySystemLocal.ModelTempPropertyConfigurationFileNameExtension, niveauHeritage);
            string extensionBinaire = niveauHeritage == 0
                ? ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension_Bin
                : string.Format(ConfigurationMySystemLocal.ModelTempPropertyConfigurationFileNameExtension_Bin, niveauHeritage);
            string filexml = getCheminFichier(extensionXml);
            string filebin = getCheminFichier(extensionBinaire);

            if (_fichierSource.ContainsEntry(filexml))
            {
                RetourAvecErreur ret = ChargerXML(filexml, _fichierSource, gp);
                if (!ret.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(ret);
                }
            }
            else if (_fichierSource.ContainsEntry(filebin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                GroupePersistantDico gpLocal = (GroupePersistantDico) ChargerBinaire(ms);
                // The binary content is merged through an XML string, so gp keeps its header and
                // the label set earlier.
                ConvertisseurFromXML.RemplirFromXML(gp,
                    ConvertisseurToXML.ToStringXML(gpLocal));
            }

            // Checked after loading, so a missing diffusion still returns the failure message
            // rather than a group holding only its label.
            if (!_fichierSource.ContainsEntry(filexml) && !_fichierSource.ContainsEntry(filebin))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(Traduction.rs_PublicationIntrouvable);
            }

            return RetourAvecErreurHelper.Create(gp.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Builds the tree of diffusion folders and diffusions under the temp data folder. The walk
    /// runs only when some directory entry lies under that folder.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerNomsDiffusions()
    {
        GroupePersistantDico gpDico = new GroupePersistantDico(VoStructure.EnteteFichierPubliesSimpleXml);
        string chemin = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire());

        if (_fichierSource.Entries.Any(zipEntry => zipEntry.IsDirectory && zipEntry.FileName.StartsWith(chemin)))
        {
            RetourAvecErreur retDiffusions = ChargerDossiersDiffusion(gpDico, chemin);

            if (!retDiffusions.IsOperationReussie)
            {
                // On failure the partially filled tree is still returned, together with the error
                // message and detail.
                return RetourAvecErreurHelper.CreateAvecErreur(gpDico.ToGroupePersistantBinaire(),
                    retDiffusions.MessageErreur,
                    retDiffusions.DetailErreur);
            }
        }

        return RetourAvecErreurHelper.Create(gpDico.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Fills gpDico with a list of folder groups and then a list of diffusions for dossier. Each
    /// folder group gets a label, its folder properties and, through recursion, its own folders and
    /// diffusions.
    /// </summary>
    private RetourAvecErreur ChargerDossiersDiffusion(GroupePersistantDico gpDico, string dossier)
    {
        GroupePersistantList gpListDossiers = gpDico.AjouterGroupeList(VoStructure.EnteteDossiersSimpleXml);
        dossier = SupprimerFinalDoubleSlachSlash(dossier);

        // The filter keeps every directory entry under dossier (excluding dossier itself) by
        // prefix alone.
        foreach (ZipEntry zipEntry in _fichierSource.Entries.Where(z =>
                     z.IsDirectory && z.FileName != dossier && z.FileName.StartsWith(dossier)))
        {
            GroupePersistantDico gpDossier = gpListDossiers.AjouterGroupe(VoStructure.EnteteDossierSimpleXml);

            // The label is the part after the last occurrence of dossier, trimmed of the trailing
            // separator and converted for display.
            string nomDossier = zipEntry.FileName.Substring(
                zipEntry.FileName.LastIndexOf(dossier, StringComparison.Ordinal) + dossier.Length);
            gpDossier.AjouterValeur(ConvertBackSlashToSlashCorrespondanceModelFile(
                    nomDossier.TrimEnd(PathHelper.GetSeparateurDossierAlt())),
                DataPrivateConst.ID_DATA_LIBELLE);

            // The short name is the last path segment. It is also the base name of the folder's
            // properties file inside it.
            string cheminDossier = zipEntry.FileName.TrimEnd(PathHelper.GetSeparateurDossierAlt());
            string nomDossierCourt =
                cheminDossier.Substring(cheminDossier.LastIndexOf(PathHelper.GetSeparateurDossierAlt()) + 1);

            // The properties file is the folder path, then a separator, the short name and the
            // folder-properties extension. EnregistrerDossierDiffusion writes to this shape.
            string nomFichierConfXML = cheminDossier + PathHelper.BackSlashCorrespondanceModelFile + nomDossierCourt +
                                       ConfigurationMySystemLocal.ExtensionFichierProprieteDossierXML;
            string nomFichierConfBin = cheminDossier + PathHelper.BackSlashCorrespondanceModelFile + nomDossierCourt +
                                       ConfigurationMySystemLocal.ExtensionFichierProprieteDossierBinaire;

            if (_fichierSource.ContainsEntry(nomFichierConfXML))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == nomFichierConfXML).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                ConvertisseurFromXML.RemplirFromXML(gpDossier, ms, DataPrivateConst.ID_DATA_IDENTIFIANT);
            }

            // Not an else: when both XML and binary properties exist, both are merged, the binary
            // one last.
            if (_fichierSource.ContainsEntry(nomFichierConfBin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == nomFichierConfBin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                DonneePersistanteBase donnee = ChargerBinaire(ms, DataPrivateConst.ID_DATA_IDENTIFIANT);
                // The binary properties go through an XML string so they merge into the folder
                // group like the XML case.
                ConvertisseurFromXML.RemplirFromXML(gpDossier, ConvertisseurToXML.ToStringXML(donnee));
            }

            // Recursion uses the full entry name as the new prefix, and its first failure is
            // returned unchanged.
            RetourAvecErreur retourSousDossiers = ChargerDossiersDiffusion(gpDossier, zipEntry.FileName);
            if (!retourSousDossiers.IsOperationReussie)
            {
                return retourSousDossiers;
            }
        }

        // The folder list goes in before the diffusion list, so folders come first in the group.
        gpDico.Add(gpListDossiers);
        RetourAvecErreur retourDiffusions = ChargerDiffusionsDossier(gpDico, dossier);
        if (!retourDiffusions.IsOperationReussie)
        {
            return retourDiffusions;
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Loads every level-0 diffusion file under dossier (case-sensitive extension match) into a
    /// list. Each item is labelled with its file name without extension, and the first failing file
    /// aborts the listing.
    /// </summary>
    private RetourAvecErreur ChargerDiffusionsDossier(GroupePersistantDico gpDico, string dossier)
    {
        try
        {
            List<string> listeFichiers = _fichierSource.EntryFileNames.Where(nom =>
                nom.StartsWith(dossier) &&
                (nom.EndsWith(ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension) ||
                 nom.EndsWith(ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension_Bin))).ToList();
            GroupePersistantList gpListDiffusions =
                gpDico.AjouterGroupeList(VoStructure.EnteteFichierPubliesSimpleXml, listeFichiers.Count);

            foreach (string nomFichier in listeFichiers)
            {
                RetourAvecErreur<GroupePersistantDico> retourDiffusion = ChargerFichierDiffusion(nomFichier);
                if (!retourDiffusion.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetourAvecErreur(retourDiffusion);
                }

                GroupePersistantDico gpDiffusion = retourDiffusion.Retour;
                gpDiffusion.AjouterValeur(PathHelper.GetNomFichier(nomFichier, false),
                    DataPrivateConst.ID_DATA_LIBELLE);
                gpListDiffusions.Add(gpDiffusion);
            }

            gpDico.Add(gpListDiffusions);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// Picks the loader from the last character of the extension: 'b' means binary, anything else
    /// (including null) means XML.
    /// </summary>
    private RetourAvecErreur<GroupePersistantDico> ChargerFichierDiffusion(string cheminFichier)
    {
        string extension = PathHelper.GetExtension(cheminFichier);
        if (extension != null && extension.Last() == 'b')
        {
            return ChargerFichierDiffusionBinaire(cheminFichier);
        }

        return ChargerFichierDiffusionXML(cheminFichier);
    }

    private RetourAvecErreur<GroupePersistantDico> ChargerFichierDiffusionBinaire(string cheminFichier)
    {
        try
        {
            MemoryStream ms = new MemoryStream();
            _fichierSource.Entries.First(e => e.FileName == cheminFichier).Extract(ms);
            ms.Seek(0, SeekOrigin.Begin);
            // The cast assumes the binary content is a dictionary group, and the master flag goes
            // in at index 0.
            GroupePersistantDico gpDiffusion = (GroupePersistantDico) ChargerBinaire(ms);
            gpDiffusion.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);
            return RetourAvecErreurHelper.Create(gpDiffusion);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantDico>(ex);
        }
    }

    private RetourAvecErreur<GroupePersistantDico> ChargerFichierDiffusionXML(string cheminFichier)
    {
        try
        {
            MemoryStream ms = new MemoryStream();
            _fichierSource.Entries.First(e => e.FileName == cheminFichier).Extract(ms);
            ms.Seek(0, SeekOrigin.Begin);
            // Starts header-less and takes its content from the whole XML document.
            GroupePersistantDico gpDiffusion = new GroupePersistantDico(string.Empty);
            using (XmlReader xmlReader = XmlReader.Create(ms))
            {
                ConvertisseurFromXML.RemplirFromXML(gpDiffusion, xmlReader);
            }

            return RetourAvecErreurHelper.Create(gpDiffusion);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantDico>(ex);
        }
    }

    #endregion

    #region Implementation of IGererDroitLecture

    /// <summary>
    /// Loads the users' rights from the root folder name plus the property extension, in the format
    /// fichierXml asks for. There is no fallback to the other format; with no matching entry an
    /// empty header-less group is returned as a success.
    /// </summary>
    public override
        RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurs(bool fichierXml)
    {
        try
        {
            string configXmlLocationName = ConfigurationMySystemLocal.GetNomDossierRacine() +
                                           ConfigurationMySystemLocal.ExtensionFichierProprieteXML;
            string configBinLocationName = ConfigurationMySystemLocal.GetNomDossierRacine() +
                                           ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire;
            if (fichierXml && _fichierSource.ContainsEntry(configXmlLocationName))
            {
                // Reuses the generic loader with an empty header and no second file, so the result
                // is the file content plus a name value.
                return ChargerEtlOuProgrammation(string.Empty, configXmlLocationName, null);
            }

            if (!fichierXml && _fichierSource.ContainsEntry(configBinLocationName))
            {
                return ChargerEtlOuProgrammationBin(string.Empty, configBinLocationName, null);
            }

            return (new GroupePersistantDico(string.Empty)).ToGroupePersistantBinaire();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    #endregion

    /// <summary>
    /// An existing entry is replaced rather than added again. The extension information is
    /// always written as the binary variant of the export configuration entry.
    /// </summary>
    public override RetourAvecErreur EnregistrerInformationsExtension(GroupePersistantBinaire groupe)
    {
        try
        {
            WriteDelegate write = groupe.EnregistrerFichierBinaire;
            string nomEntree = ConfigurationMySystemLocal.GetNomFichierDossierTemp(EnumTypeStockageFichier.Binaire);
            // The binary export-configuration entry is the one GetFichierConfigExport falls back
            // to when no XML variant exists.
            AjouterOuRemplacerEntree(nomEntree, write);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Writes one diffusion at an inheritance level under the temp data
    /// folder/nomDossier/nomDiffusion plus the level's property extension. This is the shape
    /// ChargerDiffusion reads back.
    /// </summary>
    public override RetourAvecErreur EnregistrerDiffusion(string nomDiffusion, 
        string nomDossier, string idDiffusion,
        GroupePersistantBinaire groupe, Jeton jetonModificateur, int niveauHeritage, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
    {
        string fichier = PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomDossier);
        string extensionConfig;
        if (typeStockageMySystem == EnumTypeStockageFichier.Binaire)
        {
            // Level 0 uses the plain extension; level n uses the temp format filled with n, in the
            // variant matching the storage type.
            extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension_Bin
              : string.Format(ConfigurationMySystemLocal.ModelTempPropertyConfigurationFileNameExtension_Bin, niveauHeritage) ;
        }
        else
        {
            extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ModelPropertyConfigurationFileNameExtension
                : string.Format(ConfigurationMySystemLocal.ModelTempPropertyConfigurationFileNameExtension, niveauHeritage) ;
        } 
        string infosFichierModelVariableNameXml = PathHelper.Combiner(fichier, nomDiffusion) + extensionConfig;

        infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
        WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
            ? groupe.EnregistrerFichierBinaire
            : groupe.EnregistrerFichierXML;
        // A directory entry is added only when nothing in the archive starts with the folder name
        // yet.
        if (_fichierSource.EntryFileNames.All(nomEntree =>
                !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
        {
            _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
        }

        // Replaces an existing entry of the same name, so saving the same diffusion and level
        // twice keeps one entry.
        if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
            _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
        else
            _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Enregistre les informations du dossier de la diffusion.
    /// </summary>
    /// <param name="nomDossier">Le nom du dossier.</param>
    /// <param name="groupe">Les informations du dossier.</param>
    /// <returns>Retourne le résultat.</returns>
    public override RetourAvecErreur EnregistrerDossierDiffusion(string nomDossier, string nomParent,
        GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
    {
        try
        {
            // Writes a diffusion folder's properties inside the folder, as
            // nomParent/nomDossier/nomDossier plus the folder-properties extension.
            // ChargerDossiersDiffusion reads this name through the folder's short name.
            string fichier =
                PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomParent, nomDossier);
            // The extension is chosen by storage type only; folder properties have no inheritance
            // levels.
            string extension = typeStockageMySystem == EnumTypeStockageFichier.XML
                ? ConfigurationMySystemLocal.ExtensionFichierProprieteDossierXML
                : ConfigurationMySystemLocal.ExtensionFichierProprieteDossierBinaire;

            string infosFichierModelVariableNameXml = PathHelper.Combiner(fichier, nomDossier) + extension;
            infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
            WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
                ? groupe.EnregistrerFichierBinaire
                : groupe.EnregistrerFichierXML;
            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
            }

            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
                _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
            else
                _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }

        return RetourAvecErreur.OperationReussie;
    }

    #endregion

    #region Implementation of IPersistanceMySystem

    /// <summary>
    /// Removing a model is a no-op in this archive: it reports success and leaves every entry in
    /// place.
    /// </summary>
    public override RetourAvecErreur SupprimerModele(string identifiant,
        string idParent,
        string nomDossier, string nomModele,
        int niveauHeritage,
        Jeton jetonModificateur, bool isSupprimerDonnees) => RetourAvecErreur.OperationReussie;

    #endregion

    #region Implementation of IPersistanceMySystem ETL

    /// <inheritdoc />
    public override RetourAvecErreur EnregistrerETL(string nomETL, string identifiantETL, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0)
    {
        try
        {
            // ETL definitions are stored under the execution folder as nomETL plus an extension
            // chosen by storage type and level.
            string fichier = ConfigurationMySystemLocal.GetNomDossierExecution();
            string extensionConfig;
            if (typeStockageMySystem == EnumTypeStockageFichier.Binaire)
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension_Bin
                  : string.Format(ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension_BinTemp, niveauHeritage);
            }
            else
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension
                    : string.Format(ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension_Temp, niveauHeritage);
            }
            // RecupererNomsETLs finds these entries by the level-0 extensions only, so files
            // written at other levels do not appear in that listing.
            string infosFichierModelVariableNameXml = PathHelper.Combiner(fichier, nomETL) + extensionConfig;

            infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
            WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
            ? groupe.EnregistrerFichierBinaire
            : groupe.EnregistrerFichierXML;

            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
            }

            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
                _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
            else
                _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <inheritdoc />
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerETL(string cheminProgrammation, string nomETL, int niveauHeritage)
    {
        // nomETL is a full entry name. An extension ending in 'b' selects the binary loaders;
        // otherwise the XML ones are used.
        string extension = PathHelper.GetExtension(nomETL);
        if (extension != null && extension.Last() == 'b')
        {
            // The second, optional file is the file name of nomETL with its extension, followed by
            // the ETL execution extension. When present, its configuration replaces the one read
            // from nomETL.
            string configbinName = PathHelper.GetNomFichier(nomETL, true) +
                                   ConfigurationMySystemLocal.ExtensionFichierExecutionEtlBinaire;
            return ChargerEtlOuProgrammationBin(VoStructure.EnteteEtlSimpleXml, nomETL, configbinName);
        }

        string configxmlName = PathHelper.GetNomFichier(nomETL, true) +
                               ConfigurationMySystemLocal.ExtensionFichierExecutionEtlXML;
        return ChargerEtlOuProgrammation(VoStructure.EnteteEtlSimpleXml, nomETL, configxmlName);
    }

    public override RetourAvecErreur<List<string>> RecupererNomsETLs()
    {
        // Returns full entry names under the execution folder that end with a level-0 ETL
        // extension. They can be passed back to ChargerETL as they are.
        string dossierModels = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomDossierExecution());
        return ChargerNomsEtlOuProgrammations(dossierModels, ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension,
            ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension_Bin);
    }

    #endregion

    #region Implementation of IPersistanceMySystem Programmation

    /// <inheritdoc />
    public override RetourAvecErreur EnregistrerProgrammation(string nom, string identifiant, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem,
        bool isAjout, Jeton jeton, int niveauHeritage)
    {
        try
        {
            // Programmations are stored under the cache folder, with the same naming scheme as
            // ETL: name plus an extension chosen by storage type and level.
            string fichier = ConfigurationMySystemLocal.GetNomDossierCache();
            string extensionConfig;
            if (typeStockageMySystem == EnumTypeStockageFichier.Binaire)
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension_Bin
                    : string.Format(ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension_BinTemp, niveauHeritage);
            }
            else
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension
                    : string.Format(ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension_Temp, niveauHeritage);
            }
            string infosFichierModelVariableNameXml = PathHelper.Combiner(fichier, nom) + extensionConfig;

            infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
            WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
                ? groupe.EnregistrerFichierBinaire
                : groupe.EnregistrerFichierXML;
            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
            }

            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
                _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
            else
                _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <inheritdoc />
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerProgrammation(string nomProgrammation, int niveauHeritage)
    {
        // Same dispatch on the extension's last character as ChargerETL, but with no second file
        // to merge.
        string extension = PathHelper.GetExtension(nomProgrammation);
        if (extension != null && extension.Last() == 'b')
        {
            return ChargerEtlOuProgrammationBin(VoStructure.EnteteProgrammationSimpleXml, nomProgrammation, null);
        }

        return ChargerEtlOuProgrammation(VoStructure.EnteteProgrammationSimpleXml, nomProgrammation, null);
    }

    public override RetourAvecErreur<List<string>> RecupererNomsProgrammations()
    {
        // Lists full entry names of level-0 programmation files under the cache folder.
        string dossierProgrammation =
            SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomDossierCache());
        return ChargerNomsEtlOuProgrammations(dossierProgrammation,
            ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension,
            ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension_Bin);
    }

    #endregion
    
    #region IPersistanceMySystemDashBoard

    /// <inheritdoc />
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDashboardIndex()
    {
        // Builds the dashboard index under the dashboard folder. A partial index is returned with
        // the error when loading fails.
        GroupePersistantDico gp = new GroupePersistantDico(VoStructure.EnteteDashboardIndexSimpleXml);

        string dossierDashboard = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.NomDossierDashboard());

        // The tree is walked only when some directory entry lies under the dashboard folder;
        // otherwise the index is returned empty.
        if (_fichierSource.Entries.Any(zipEntry => zipEntry.IsDirectory && zipEntry.FileName.StartsWith(dossierDashboard)))
        {
            RetourAvecErreur retourDashbord = ChargerDossierModeles(gp, dossierDashboard);

            if (!retourDashbord.IsOperationReussie)
            {
                return RetourAvecErreurHelper.CreateAvecErreur(gp.ToGroupePersistantBinaire(),
                    retourDashbord.MessageErreur,
                    retourDashbord.DetailErreur);
            }
        }

        return RetourAvecErreurHelper.Create<GroupePersistantBinaire>(gp.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Charge les dossiers de tableaux de bord et les tableaux de bord qu'ils contiennent.
    /// </summary>
    /// <param name="gpDico">Le groupe à remplir.</param>
    /// <param name="dossier">Le chemin du dossier.</param>
    /// <returns>Retourne le résultat.</returns>
    private RetourAvecErreur ChargerDossierModeles(GroupePersistantDico gpDico, string dossier)
    {
        GroupePersistantList gpListDossiers = gpDico.AjouterGroupeList(VoStructure.EnteteDossiersSimpleXml);

        // Keeps every directory entry strictly below dossier by prefix. Each one gets a labelled
        // folder group, its folder properties and, by recursion, its own folders and dashboards.
        foreach (ZipEntry zipItemEntry in _fichierSource.Entries.Where(z =>
                     z.IsDirectory && z.FileName != dossier && z.FileName.StartsWith(dossier)))
        {
            GroupePersistantDico gpDossier = gpListDossiers.AjouterGroupe(VoStructure.EnteteDossierSimpleXml);

            // The label is the text after the last occurrence of dossier, trimmed of the trailing
            // separator and converted for display.
            string nomDossier = zipItemEntry.FileName.Substring(
                zipItemEntry.FileName.LastIndexOf(dossier, StringComparison.Ordinal) + dossier.Length);

            gpDossier.AjouterValeur(ConvertBackSlashToSlashCorrespondanceModelFile(
                    nomDossier.TrimEnd(PathHelper.GetSeparateurDossierAlt())),
                DataPrivateConst.ID_DATA_LIBELLE);

            string ss = zipItemEntry.FileName.TrimEnd(PathHelper.GetSeparateurDossierAlt());
            // nomDossier is reused here for the last path segment, which is the base name of the
            // folder's properties file.
            nomDossier = ss.Substring(ss.LastIndexOf(PathHelper.GetSeparateurDossierAlt()) + 1);

            string nomFichierConfInFolder = PathHelper.Combiner(zipItemEntry.FileName, nomDossier) +
                                            ConfigurationMySystemLocal.ExtensionFichierProprieteDossierXML;
            string nomFichierConfBinInFolder = PathHelper.Combiner(zipItemEntry.FileName, nomDossier) +
                                               ConfigurationMySystemLocal.ExtensionFichierProprieteDossierBinaire;

            if (_fichierSource.ContainsEntry(nomFichierConfInFolder))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == nomFichierConfInFolder).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                ConvertisseurFromXML.RemplirFromXML(gpDossier, ms, DataPrivateConst.ID_DATA_IDENTIFIANT);
            }

            // Not an else: when both the XML and binary folder properties exist, both are merged,
            // the binary one last.
            if (_fichierSource.ContainsEntry(nomFichierConfBinInFolder))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == nomFichierConfBinInFolder).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                DonneePersistanteBase donnee = ChargerBinaire(ms, DataPrivateConst.ID_DATA_IDENTIFIANT);
                ConvertisseurFromXML.RemplirFromXML(gpDossier, ConvertisseurToXML.ToStringXML(donnee));
            }

            // Recursion uses the full entry name as the prefix, and its first failure stops the
            // walk.
            RetourAvecErreur retValeurChargerDossierModele = ChargerDossierModeles(gpDossier, zipItemEntry.FileName);

            if (!retValeurChargerDossierModele.IsOperationReussie)
            {
                return retValeurChargerDossierModele;
            }
        }

        // Folders are added before the dashboard list, so they come first in the index group.
        gpDico.Add(gpListDossiers);
        RetourAvecErreur retourDashboards = ChargerDashboardsDossier(gpDico, dossier);
        if (!retourDashboards.IsOperationReussie)
        {
            return retourDashboards;
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Lists every dashboard file under dossier (case-insensitive XML or binary dashboard
    /// extension). Each gets a group with a label, its configuration subtree, a master flag, its
    /// identifier and its rights when a matching rights file exists.
    /// </summary>
    private RetourAvecErreur ChargerDashboardsDossier(GroupePersistantDico gpDico, string dossier)
    {
        try
        {
            List<string> listeFichiers = _fichierSource.EntryFileNames.Where(nom =>
                nom.StartsWith(dossier) &&
                (nom.EndsWith(VoStructure.DashboardConfigurationFileNameExtension, StringComparison.OrdinalIgnoreCase) ||
                 nom.EndsWith(VoStructure.DashboardConfigurationFileNameExtension_Bin,
                     StringComparison.OrdinalIgnoreCase))).ToList();
            GroupePersistantList gpListDashboards =
                gpDico.AjouterGroupeList(VoStructure.EnteteDashboardIndexSimpleXml, listeFichiers.Count);

            foreach (string nomFichier in listeFichiers)
            {
                // The label is the base file name, set before any content so it sits with the
                // loaded values.
                GroupePersistantDico gpFile = new GroupePersistantDico(VoStructure.EnteteDashboardSimpleXml);
                gpFile.AjouterValeur(PathHelper.GetNomFichier(nomFichier, false), DataPrivateConst.ID_DATA_LIBELLE);
                string identifiant;

                if (nomFichier.EndsWith(VoStructure.DashboardConfigurationFileNameExtension,
                        StringComparison.OrdinalIgnoreCase))
                {
                    MemoryStream ms = new MemoryStream();
                    _fichierSource.Entries.First(e => e.FileName == nomFichier).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    using (XmlReader xmlReader = XmlReader.Create(ms))
                    {
                        // The identifier is read as an attribute of the first node the reader
                        // reaches. Then the reader moves down to the configuration element, and
                        // only that subtree is copied.
                        xmlReader.Read();
                        identifiant = xmlReader.GetAttribute(DataPrivateConst.ID_DATA_IDENTIFIANT);
                        if (xmlReader.ReadToDescendant(ConstantSerialization.BALISE_CONFIGURATION))
                        {
                            ConvertisseurFromXML.RemplirFromXML(gpFile, xmlReader.ReadSubtree());
                        }
                    }

                    gpFile.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);
                    if (!string.IsNullOrEmpty(identifiant))
                    {
                        gpFile.AjouterValeur(identifiant, DataPrivateConst.ID_DATA_IDENTIFIANT);
                    }

                    // The rights file sits next to the dashboard with the same base name and the
                    // rights extension for the same format.
                    string nomFichierDroits = PathHelper.ChangerExtension(nomFichier,
                        VoStructure.DashboardDroitConfigurationFileNameExtension);
                    if (_fichierSource.ContainsEntry(nomFichierDroits))
                    {
                        ms = new MemoryStream();
                        _fichierSource.Entries.First(e => e.FileName == nomFichierDroits).Extract(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        using (XmlReader xmlReaderDroits = XmlReader.Create(ms))
                        {
                            GroupePersistantDico gpDroits = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                            // The first Read positions the reader on a node, and ReadSubtree
                            // copies from there into the rights group.
                            xmlReaderDroits.Read();
                            ConvertisseurFromXML.RemplirFromXML(gpDroits, xmlReaderDroits.ReadSubtree());
                            gpFile.Add(gpDroits);
                        }
                    }
                }
                else
                {
                    MemoryStream ms = new MemoryStream();
                    _fichierSource.Entries.First(e => e.FileName == nomFichier).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    // The binary dashboard is turned into an XML string so the same reader steps
                    // as the XML branch can extract the identifier and the configuration subtree.
                    using (XmlReader xmlReader = XmlReader.Create(new StringReader(
                               ConvertisseurToXML.ToStringXML((GroupePersistantDico) ChargerBinaire(ms)))))
                    {
                        xmlReader.Read();
                        identifiant = xmlReader.GetAttribute(DataPrivateConst.ID_DATA_IDENTIFIANT);
                        if (xmlReader.ReadToDescendant(ConstantSerialization.BALISE_CONFIGURATION))
                        {
                            ConvertisseurFromXML.RemplirFromXML(gpFile, xmlReader.ReadSubtree());
                        }
                    }

                    gpFile.InsererValeur(true, ConstantSerialization.BALISE_VALEUR_IS_MASTER, 0);
                    if (!string.IsNullOrEmpty(identifiant))
                    {
                        gpFile.AjouterValeur(identifiant, DataPrivateConst.ID_DATA_IDENTIFIANT);
                    }

                    string nomFichierDroits = PathHelper.ChangerExtension(nomFichier,
                        VoStructure.DashboardDroitConfigurationFileNameExtension_Bin);
                    if (_fichierSource.ContainsEntry(nomFichierDroits))
                    {
                        ms = new MemoryStream();
                        _fichierSource.Entries.First(e => e.FileName == nomFichierDroits).Extract(ms);
                        ms.Seek(0, SeekOrigin.Begin);
                        // Binary rights also go through an XML string, then the same read steps as
                        // for XML rights.
                        using (XmlReader xmlReaderDroits = XmlReader.Create(new StringReader(
                                   ConvertisseurToXML.ToStringXML((GroupePersistantDico) ChargerBinaire(ms)))))
                        {
                            GroupePersistantDico gpDroits = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                            xmlReaderDroits.Read();
                            ConvertisseurFromXML.RemplirFromXML(gpDroits, xmlReaderDroits.ReadSubtree());
                            gpFile.Add(gpDroits);
                        }
                    }
                }

                gpListDashboards.Add(gpFile);
            }

            gpDico.Add(gpListDashboards);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }


    /// <inheritdoc />
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDashboard(string nom, string nomDossier,
        int niveauHeritage,
        string identifiant)
    {
        try
        {
            // Loads one dashboard from the dashboard folder/nomDossier/nom/nom plus the dashboard
            // extension, preferring XML. Its rights file is attached when present. It fails with
            // model-not-found when neither configuration file exists.
            GroupePersistantDico gp = new GroupePersistantDico(VoStructure.EnteteDashboardSimpleXml);
            gp.AjouterValeur(nom, DataPrivateConst.ID_DATA_LIBELLE);
            // nom appears twice because the dashboard's files sit in a folder of the same name.
            Func<string, string> getCheminFichier = extension => SupprimerFinalDoubleSlachSlash(
                PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nomDossier, nom,
                    nom + extension));
            string filexml = getCheminFichier(VoStructure.DashboardConfigurationFileNameExtension);
            string filebin = getCheminFichier(VoStructure.DashboardConfigurationFileNameExtension_Bin);

            if (_fichierSource.ContainsEntry(filexml))
            {
                RetourAvecErreur ret = ChargerXML(filexml, _fichierSource, gp);
                if (!ret.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(ret);
                }
            }
            else if (_fichierSource.ContainsEntry(filebin))
            {
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebin).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                GroupePersistantDico gpT = (GroupePersistantDico) ChargerBinaire(ms);
                // The binary content is merged through an XML string, so gp keeps its header and
                // the label set earlier.
                ConvertisseurFromXML.RemplirFromXML(gp,
                    ConvertisseurToXML.ToStringXML(gpT));
            }

            string filexmlConf = getCheminFichier(VoStructure.DashboardDroitConfigurationFileNameExtension);
            string filebinConf = getCheminFichier(VoStructure.DashboardDroitConfigurationFileNameExtension_Bin);

            // Rights prefer XML over binary. Either way they land in a group with the rights
            // header that is added to gp.
            if (_fichierSource.ContainsEntry(filexmlConf))
            {
                GroupePersistantDico gpModelT = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filexmlConf).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                ConvertisseurFromXML.RemplirFromXML(gpModelT, ms);
                gp.Add(gpModelT);
            }
            else if (_fichierSource.ContainsEntry(filebinConf))
            {
                GroupePersistantDico gpModelT = new GroupePersistantDico(VoStructure.EnteteDroitsSimpleXml);
                MemoryStream ms = new MemoryStream();
                _fichierSource.Entries.First(e => e.FileName == filebinConf).Extract(ms);
                ms.Seek(0, SeekOrigin.Begin);
                GroupePersistantDico gpTemp = (GroupePersistantDico) ChargerBinaire(ms);
                ConvertisseurFromXML.RemplirFromXML(gpModelT,
                    ConvertisseurToXML.ToStringXML(gpTemp));
                gp.Add(gpModelT);
            }

            // Checked after the rights were read, so rights alone do not make the load succeed.
            if (!_fichierSource.ContainsEntry(filexml) && !_fichierSource.ContainsEntry(filebin))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(Traduction.rs_ModeleIntrouvable);
            }

            return RetourAvecErreurHelper.Create<GroupePersistantBinaire>(gp.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    public override RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantBinaire groupe, int niveauHeritage = 0,
        EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
    {
        // The dashboard is split into parts, and the first two are written in turn; the second is
        // skipped when the first fails. At least two parts are expected.
        var items = DecoupeGroupeItem(groupe, true);
        var retourAvecErreur =
            TraiterDashboard(items[0].Item1, items[0].Item2, niveauHeritage, typeStockageMySystem);

        if (!retourAvecErreur.IsOperationReussie)
        {
            return retourAvecErreur;
        }

        retourAvecErreur = TraiterDashboard(items[1].Item1, items[1].Item2, niveauHeritage,
            typeStockageMySystem);

        if (!retourAvecErreur.IsOperationReussie)
        {
            return retourAvecErreur;
        }

        return RetourAvecErreur.OperationReussie;
    }

    private RetourAvecErreur TraiterDashboard(ItemPersistantDico gpDico, EnumTypeExtentionFichier typeExtensionfichier,
        int numeroHeritage, EnumTypeStockageFichier typeFichier)
    {
        // A part with no group is skipped as a success, so a dashboard without rights, for
        // example, still saves.
        if (gpDico.Group == null)
        {
            return RetourAvecErreur.OperationReussie;
        }

        try
        {
            string nomFichier = PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(),
                gpDico.ItemName);
            string nomConfigFile;

            // For example, a rights part stored as binary at level 1 gets the binary rights temp
            // format filled with 1, while a dashboard part stored as XML at level 0 gets the plain
            // dashboard extension.
            if (typeFichier == EnumTypeStockageFichier.XML)
            {
                nomConfigFile = typeExtensionfichier == EnumTypeExtentionFichier.Droit
                    ? numeroHeritage == 0
                        ? VoStructure.DashboardDroitConfigurationFileNameExtension
                        : string.Format(
                            VoStructure.DashboardDroitTempExtensionConfigurationNameExtension,
                            numeroHeritage)
                    : numeroHeritage == 0
                        ? VoStructure.DashboardConfigurationFileNameExtension
                        : string.Format(
                            VoStructure.DashBoardTempExtensionConfigurationNameExtension,
                            numeroHeritage);
            }
            else
            {
                nomConfigFile = typeExtensionfichier == EnumTypeExtentionFichier.Droit
                    ? numeroHeritage == 0
                        ? VoStructure.DashboardDroitConfigurationFileNameExtension_Bin
                        : string.Format(
                            VoStructure.DashboardDroitTempExtensionConfigurationNameExtension_Bin,
                            numeroHeritage)
                    : numeroHeritage == 0
                        ? VoStructure.DashboardConfigurationFileNameExtension_Bin
                        : string.Format(
                            VoStructure.DashBoardTempExtensionConfigurationNameExtension_Bin,
                            numeroHeritage);
            }

            // The entry is ItemName/ItemId plus the suffix under the dashboard folder, normalised
            // like every other name.
            string configFile = PathHelper.Combiner(nomFichier, gpDico.ItemId) + nomConfigFile;
            configFile = SupprimerFinalDoubleSlachSlash(configFile);
            WriteDelegate write = typeFichier == EnumTypeStockageFichier.Binaire
                ? gpDico.EnregistrerFichierBinaire
                : gpDico.EnregistrerFichierXML;
            // A directory entry is added only when no entry yet starts with the folder name.
            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(configFile))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(configFile));
            }

            if (_fichierSource.ContainsEntry(configFile))
                _fichierSource.UpdateEntry(configFile, write);
            else
                _fichierSource.AddEntry(configFile, write);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <inheritdoc />
    public override RetourAvecErreur EnregistrerDashboardDossier(ItemPersistantBinaire dossier,
        EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML, int niveauHeritage = 0)
    {
        try
        {
            // Writes a dashboard folder's properties inside it as NomDossier/NomItem/NomItem plus
            // the folder-properties extension. This is the shape ChargerDossierModeles looks for
            // through the folder's last segment.
            string fichier = PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), dossier.NomDossier, dossier.NomItem);
            string extension = typeStockageMySystem == EnumTypeStockageFichier.XML
                ? ConfigurationMySystemLocal.ExtensionFichierProprieteDossierXML
                : ConfigurationMySystemLocal.ExtensionFichierProprieteDossierBinaire;

            string infosFichierModelVariableNameXml =
                PathHelper.Combiner(fichier, dossier.NomItem) + extension;
            infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
            WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
                ? dossier.EnregistrerFichierBinaire
                : dossier.EnregistrerFichierXML;
            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
            }

            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
                _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
            else
                _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    #endregion

    #region Implementation of IPersistanceMySystem

    /// <inheritdoc />
    public override Task<
        RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>>
        ChargerPalettesProjet() => Task.FromResult<RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>>(
        new RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>(RetourAvecErreur.OperationReussie));

    #endregion

    #region Implementation of IPersistanceMySystem Attribut

    public override RetourAvecErreur EnregistrerAttribut(string nom, GroupePersistantBinaire groupe,
        EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage)
    {
        try
        {
            // Attributes are stored under the archive folder, named like ETL and programmations:
            // name plus an extension chosen by storage type and level.
            string fichier = ConfigurationMySystemLocal.GetNomDossierArchive();
            string extensionConfig;
            if (typeStockageMySystem == EnumTypeStockageFichier.Binaire)
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension_Bin
                    : string.Format(ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension_BinTemp, niveauHeritage);
            }
            else
            {
                extensionConfig = niveauHeritage == 0 ? ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension
                    : string.Format(ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension_Temp, niveauHeritage);
            }
            string infosFichierModelVariableNameXml = PathHelper.Combiner(fichier, nom) + extensionConfig;

            infosFichierModelVariableNameXml = SupprimerFinalDoubleSlachSlash(infosFichierModelVariableNameXml);
            WriteDelegate write = typeStockageMySystem == EnumTypeStockageFichier.Binaire
                ? groupe.EnregistrerFichierBinaire
                : groupe.EnregistrerFichierXML;
            if (_fichierSource.EntryFileNames.All(nomEntree =>
                    !nomEntree.StartsWith(PathHelper.GetNomDossier(infosFichierModelVariableNameXml))))
            {
                _fichierSource.AddDirectoryByName(PathHelper.GetNomDossier(infosFichierModelVariableNameXml));
            }

            if (_fichierSource.ContainsEntry(infosFichierModelVariableNameXml))
                _fichierSource.UpdateEntry(infosFichierModelVariableNameXml, write);
            else
                _fichierSource.AddEntry(infosFichierModelVariableNameXml, write);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <inheritdoc />
    public override RetourAvecErreur<System.Collections.Generic.List<string>> RecupererNomsAttributs()
    {
        // Lists full entry names of level-0 attribute files under the archive folder.
        string dossierModels = SupprimerFinalDoubleSlachSlash(ConfigurationMySystemLocal.GetNomDossierArchive());
        return ChargerNomsEtlOuProgrammations(dossierModels,
            ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension,
            ConfigurationMySystemLocal.AttributPropertyConfigurationFileNameExtension_Bin);
    }

    /// <inheritdoc />
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerAttribut(string nomAttribut, int niveauHeritage)
    {
        // An extension ending in 'b' selects the binary loader; otherwise the XML loader is used.
        // Neither has a second file here.
        string extension = PathHelper.GetExtension(nomAttribut);
        if (extension != null && extension.Last() == 'b')
        {
            return ChargerEtlOuProgrammationBin(VoStructure.EnteteAttributSimpleXml, nomAttribut, null);
        }
        return ChargerEtlOuProgrammation(VoStructure.EnteteAttributSimpleXml, nomAttribut, null);
    }

    /// <summary>
    /// Loads an XML definition into a group with the given header, named after the first file. It
    /// optionally merges a second XML file whose configuration replaces the first's. A missing
    /// first file is not an error: the group then holds only the name.
    /// </summary>
    private RetourAvecErreur<GroupePersistantBinaire> ChargerEtlOuProgrammation(string entete, string nomFichierConfInParent, string nomFichierConfXmlInFolder)
    {
        try
        {
            GroupePersistantDico gp = new(entete);
            // The name is added before loading, and the XML content is merged around it, so it
            // survives.
            gp.AjouterValeur(PathHelper.GetNomFichier(nomFichierConfInParent, false), DataPrivateConst.ID_DATA_NOM);
            if (_fichierSource.ContainsEntry(nomFichierConfInParent))
            {
                try
                {
                    MemoryStream ms = new();
                    _fichierSource.Entries.First(e => e.FileName == nomFichierConfInParent).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    ConvertisseurFromXML.RemplirFromXML(gp, ms);
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);
                    // A read failure on either file gives the same cannot-open message, which
                    // names the first file.
                    return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false,
                        string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichierConfInParent),
                        null, false);
                }
            }

            if (!string.IsNullOrEmpty(nomFichierConfXmlInFolder) &&
                _fichierSource.ContainsEntry(nomFichierConfXmlInFolder))
            {
                try
                {
                    // The configuration from the first file is removed before merging, so the
                    // second file's configuration replaces it instead of sitting next to it.
                    gp.Remove(DataPrivateConst.ID_DATA_CONFIGURATION);
                    MemoryStream ms = new();
                    _fichierSource.Entries.First(e => e.FileName == nomFichierConfXmlInFolder).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    ConvertisseurFromXML.RemplirFromXML(gp, ms);
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);
                    return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false,
                        string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichierConfInParent),
                        null, false);
                }
            }

            return RetourAvecErreurHelper.Create(gp.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Binary counterpart of the XML loader. The first file replaces the whole group, and an
    /// optional second file supplies the configuration.
    /// </summary>
    private RetourAvecErreur<GroupePersistantBinaire> ChargerEtlOuProgrammationBin(string entete, string nomFichierConfbinInParent, string nomFichierconfbinInFolder)
    {
        try
        {
            GroupePersistantDico gp = new(entete);
            if (_fichierSource.ContainsEntry(nomFichierConfbinInParent))
            {
                try
                {
                    MemoryStream ms = new();
                    _fichierSource.Entries.First(e => e.FileName == nomFichierConfbinInParent).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    // The deserialised group replaces gp entirely, which is why the name is only
                    // added at the end.
                    gp = (GroupePersistantDico) ChargerBinaire(ms, entete);
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);
                    return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false,
                        string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichierConfbinInParent),
                        null, false);
                }
            }

            if (!string.IsNullOrEmpty(nomFichierconfbinInFolder) &&
                _fichierSource.ContainsEntry(nomFichierconfbinInFolder))
            {
                try
                {
                    // The first file's configuration is removed, and the second file, read under
                    // the configuration tag, is merged in through an XML string.
                    gp.Remove(DataPrivateConst.ID_DATA_CONFIGURATION);
                    MemoryStream ms = new();
                    _fichierSource.Entries.First(e => e.FileName == nomFichierconfbinInFolder).Extract(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    GroupePersistantDico gpConfiguration =
                        (GroupePersistantDico) ChargerBinaire(ms, ConstantSerialization.BALISE_CONFIGURATION);
                    ConvertisseurFromXML.RemplirFromXML(gp, ConvertisseurToXML.ToStringXML(gpConfiguration));
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);
                    return new RetourAvecErreur<GroupePersistantBinaire>(default(GroupePersistantBinaire), false,
                        string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichierConfbinInParent),
                        null, false);
                }
            }

            // Added after all loading, since the replacement at the first file would have
            // discarded a value set earlier.
            gp.AjouterValeur(PathHelper.GetNomFichier(nomFichierConfbinInParent, false), DataPrivateConst.ID_DATA_NOM);
            return RetourAvecErreurHelper.Create(gp.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Returns the full names of entries under dossierChemin that end with either extension
    /// (case-sensitive). The listing needs an entry named exactly dossierChemin, normally the
    /// folder's directory entry; without one the result is empty even when files exist under it.
    /// </summary>
    private List<string> ChargerNomsEtlOuProgrammations(string dossierChemin, string extension, string extensionBin1)
    {
        var extensionModelXml = extension;
        var extensionModelbin = extensionBin1;

        List<string> retum = new();
        if (_fichierSource.ContainsEntry(dossierChemin))
        {
            Func<string, bool> filtreExtension =
                n => n.EndsWith(extensionModelXml) || n.EndsWith(extensionModelbin);
            Func<string, bool> filtre = n => n.StartsWith(dossierChemin) && filtreExtension(n);

            var listeNomsFichiers = _fichierSource.EntryFileNames.Where(filtre).ToList();
            retum.AddRange(listeNomsFichiers);
        }

        return retum;
    }

    #endregion

    #region interecanges fichier source et server

    /// <summary>
    /// Copies a disk file into the archive under the messenger data folder plus cheminRel, keeping
    /// its file name. A missing source file gives a failure.
    /// </summary>
    public override RetourAvecErreur ExporterFichierDiffused(string fichierSource, string cheminRel)
    {
        if (!FileHelper.IsFichierExiste(fichierSource))
            return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, fichierSource));
        _fichierSource.AddFile(fichierSource).FileName = PathHelper.Combiner(ConfigurationMySystemLocal
            .NomDossierDonneeMessenger(),cheminRel,PathHelper.GetNomFichier(fichierSource,true));
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Restores one archived messenger file to cheminDossierMessenger/cheminRel/nomFichier. A
    /// missing entry is not an error: nothing is written and success is returned.
    /// </summary>
    public override RetourAvecErreur ImporterFichierDiffused(string cheminDossierMessenger, string cheminRel,
        string nomFichier)
    {
        string cheminFichierEntry = PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDonneeMessenger(),
            cheminRel, nomFichier);
        cheminFichierEntry = SupprimerFinalDoubleSlachSlash(cheminFichierEntry);
        if (_fichierSource.ContainsEntry(cheminFichierEntry))
        {
            using MemoryStream fileStream = new();
            _fichierSource.First(entry => entry.FileName == cheminFichierEntry).Extract(fileStream);
            fileStream.Seek(0, SeekOrigin.Begin);
            string dossier = System.IO.Path.Join(cheminDossierMessenger, cheminRel);
            string fichier = System.IO.Path.Join(dossier, nomFichier);
            // The combined destination must resolve inside cheminDossierMessenger. A cheminRel or
            // nomFichier that leads outside it is refused before any folder or file is created.
            if (!IsCheminDansDossier(cheminDossierMessenger, fichier))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, nomFichier));
            }
            if (!DirectoryHelper.IsDossierExiste(dossier))
            {
                DirectoryHelper.CreerDossier(dossier);
            }
            using Stream fileToCreate = FileHelper.CreerFichier(fichier);
            fileStream.CopyTo(fileToCreate);
        }


        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Tells whether chemin, once made absolute, lies inside dossierBase. An empty base stands for
    /// the current directory, and the comparison ignores case.
    /// </summary>
    private static bool IsCheminDansDossier(string dossierBase, string chemin)
    {
        string baseComplet = System.IO.Path.GetFullPath(string.IsNullOrEmpty(dossierBase) ? "." : dossierBase);
        // The trailing separator stops a sibling with a longer name from passing. For example,
        // base /srv/d gives /srv/d/, so /srv/d2/x is rejected while /srv/d/x is accepted.
        if (!baseComplet.EndsWith(System.IO.Path.DirectorySeparatorChar))
        {
            baseComplet += System.IO.Path.DirectorySeparatorChar;
        }

        // GetFullPath resolves parent segments first. For example, /srv/d/../e/f becomes /srv/e/f,
        // which does not start with /srv/d/, so the result is false.
        string cheminComplet = System.IO.Path.GetFullPath(chemin);
        return cheminComplet.StartsWith(baseComplet, StringComparison.OrdinalIgnoreCase);
    }
    #endregion
}
