/*
 * Implements the log-file and file-storage operations of a persistence service that keeps
 * everything as files under the configured system root. Log writes and reads are forwarded to
 * LogProjet with the root path, while ETL and programming definitions are saved, loaded, renamed
 * and deleted through base-class helpers in the execution and cache folders. Each definition is a
 * pair of files, the definition itself and an execution-info file, and the rename and delete
 * methods keep both in step. File checks and listings may run under a connection identity loaded
 * from a persisted group, and a LockerFichier is held around every rename or rewrite of an
 * existing file.
 */
using KellermanSoftware.CompareNetObjects;
using FileHelper = MyFile.Data.Helper.FileHelper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Persistance.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Streaming;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System.Collections.Concurrent;


namespace MyKernel.BI.Service.Persistance;

internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    #region Log


    /// <summary>
    /// Picks the first log file that exists among .xlsx, then .csv, then .tbc for the source table
    /// name, and moves it to the same extension under the destination name. If the logs folder or
    /// every candidate file is missing, nothing moves and success is still returned. Any exception
    /// is journalled and returned as an error instead of being thrown.
    /// </summary>
    public override RetourAvecErreur RenommerTableCorrespondance(string nomTableSource, string nomTableDestination, Jeton jeton)
    {
        try
        {
            string path = _Configuration.GetCheminDossierLogs();
            if (DirectoryHelper.IsDossierExiste(path))
            {
                string pathFichierSource = PathHelper.Combiner(path, $"{nomTableSource}.xlsx");
                string pathFichierDestination = PathHelper.Combiner(path, $"{nomTableDestination}.xlsx");
                // The destination path is reset together with the source, so a renamed file always
                // keeps the extension it was found with.
                if (!FileHelper.IsFichierExiste(pathFichierSource))
                {
                    pathFichierSource = PathHelper.Combiner(path, $"{nomTableSource}.csv");
                    pathFichierDestination = PathHelper.Combiner(path, $"{nomTableDestination}.csv");
                }
                if (!FileHelper.IsFichierExiste(pathFichierSource))
                {
                    pathFichierSource = PathHelper.Combiner(path, $"{nomTableSource}.tbc");
                    pathFichierDestination = PathHelper.Combiner(path, $"{nomTableDestination}.tbc");
                }
                using LockerFichier fichierSourceLocker = new LockerFichier(pathFichierSource);
                if (FileHelper.IsFichierExiste(pathFichierSource))
                {
                    FileHelper.DeplacerFichier(pathFichierSource, pathFichierDestination);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }
    }


    public override RetourAvecErreur EcrireLogExpeditionCSV(LogExpeditionCSV log, bool succes)
    {
        // Writes are delegated with the system root as the base folder, and success is returned
        // without checking what LogProjet did.
        LogProjet.WriteExpeditionLogCsv(_Configuration.CheminMySystem, log, succes);
        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur EcrireLogExpeditionErrorCSV(LogDetailErreur log, bool succes, string? chemin)
    {
        string chemintemp;
        // Only null or empty falls back to the root, so a path made only of spaces is passed to
        // ChangerSeparateurs as given.
        if (string.IsNullOrEmpty(chemin))
        {
            chemintemp = _Configuration.CheminMySystem;
        }
        else
        {
            // Normalising the separators lets callers pass either kind of slash before the path
            // reaches LogProjet.
            chemintemp = PathHelper.ChangerSeparateurs(chemin);
        }
        LogProjet.EcrireLogExpeditionErrorCSV(chemintemp, log, succes);

        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur EcrireLogETLCSV(LogETLCSV log, bool succes)
    {
        LogProjet.WriteEtlLogCsv(_Configuration.CheminMySystem, log, succes);
        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur EcrireLogETLErrorCSV(LogDetailErreur log, bool succes, string? chemin)
    {
        string chemintemp;
        // Unlike the expedition error log, a whitespace-only path also falls back to the system
        // root here.
        if (string.IsNullOrWhiteSpace(chemin))
        {
            chemintemp = _Configuration.CheminMySystem;
        }
        else
        {
            chemintemp = PathHelper.ChangerSeparateurs(chemin);
        }
        // The argument order differs from the expedition variant: here the log comes before the
        // folder.
        LogProjet.WriteEtlErrorLog(log, chemintemp, succes);

        return RetourAvecErreur.OperationReussie;
    }


    /// <summary>
    /// Resets one of four CSV logs to its header row, chosen from the log type and whether the
    /// error log is wanted. Any other EnumTypeLog value throws ArgumentOutOfRangeException rather
    /// than returning an error.
    /// </summary>
    public override RetourAvecErreur ViderJournal(EnumTypeLog typeLog, bool isLogErreur, bool isPink)
    {
        string cheminDossier = _Configuration.CheminMySystem;
        string chemin;
        string enteteCSV;
        switch (typeLog)
        {
            // The guarded case must stay before the unguarded ETL case, or the error log would
            // never be chosen, since switch cases are tested from top to bottom.
            case EnumTypeLog.ETL when isLogErreur:
                chemin = PathHelper.Combiner(cheminDossier, GlobalPersistanceConstante.CST_NomLogRapportErreurCSV_Gray);
                enteteCSV = LogProjet.GetEnteteLogETLErreur("");
                break;
            case EnumTypeLog.ETL:
                chemin = PathHelper.Combiner(cheminDossier, GlobalPersistanceConstante.CST_NomDernierLogDeversementCSV_Gray);
                enteteCSV = LogProjet.GetEnteteLogETL("");
                break;
            case EnumTypeLog.Expedition when isLogErreur:
                chemin = PathHelper.Combiner(cheminDossier, GlobalPersistanceConstante.CST_NomLogRapportErreurExpeditionCSV_Gray);
                enteteCSV = LogProjet.GetEnteteLogExpeditionErreur("");
                break;
            case EnumTypeLog.Expedition:
                chemin = PathHelper.Combiner(cheminDossier, GlobalPersistanceConstante.CST_NomLogRapportExpeditionCSV_Gray);
                enteteCSV = LogProjet.GetEnteteLogExpedition("");
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(typeLog));
        }
        // A missing log is not created, so clearing a log that was never written leaves the folder
        // unchanged.
        if (FileHelper.IsFichierExiste(chemin))
        {
            using LockerFichier fichier = new LockerFichier(chemin);
            using StreamWriter writer = new StreamWriter(chemin,false,EncodingHelper.GetUTF8(isPink));
            writer.WriteLine(enteteCSV);
        }

        return RetourAvecErreur.OperationReussie;
    }

    public override async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string nomProgrammation)
    {
        // All history and detail reads below pass through to LogProjet with the system root, and
        // its result or error is returned unchanged.
        return await LogProjet.GetFilteredLaunchHistoryAsync(_Configuration.CheminMySystem, typeLog, nomProgrammation);
    }




    public override RetourAvecErreur<List<LogHistoriqueLancement>> GethistoriqueLancementProgrammationFromLog(string nomProgrammation)
    {
        return LogProjet.GetLaunchHistory(_Configuration.CheminMySystem, nomProgrammation);
    }

    /// <summary>
    /// Returns LogProjet's task directly without awaiting, so any exception surfaces only when the
    /// caller awaits it.
    /// </summary>
    public override Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string nomProgrammation)
    {
        return LogProjet.GetHistoryInBackgroundAsync(_Configuration.CheminMySystem, nomProgrammation);
    }

    public override async Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string nomItem, string idHistorique, bool includeErreurs)
    {
        return await LogProjet.GetLogDetailsAsync(_Configuration.CheminMySystem, typeLog, nomItem, idHistorique, includeErreurs);
    }

    public override RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string nomProgrammation, string idHistorique, string tagObjet)
    {
        return LogProjet.GetErrorDetails(_Configuration.CheminMySystem, typeLog, nomProgrammation, idHistorique, tagObjet);
    }




    #endregion
    #region Fichiers


    /// <summary>
    /// Copies a source file into the destination folder and returns the file name it was given
    /// there, which differs from the input when the name is already taken. The destination folder
    /// is created first, even if the source file turns out to be missing. A missing source is not
    /// an error: the input name is returned unchanged with success.
    /// </summary>
    public override RetourAvecErreur<string> DeplacerFichierSource(string fichierSource, string cheminSource, string cheminDestination)
    {
        // Starts as the input name so the return value is correct when no rename is needed or the
        // source does not exist.
        string cheminsource = fichierSource;
        
        try
        {
            cheminDestination = PathHelper.ChangerSeparateurs(cheminDestination);
            cheminSource = PathHelper.ChangerSeparateurs(cheminSource);
            if (!DirectoryHelper.IsDossierExiste(cheminDestination)) { DirectoryHelper.CreerDossier(cheminDestination); }
            // The file name is joined to the source folder only after both folders have had their
            // separators normalised.
            string cheminComplet = PathHelper.Combiner(cheminSource, fichierSource);
            if (FileHelper.IsFichierExiste(cheminComplet))
            {
                using LockerFichier fichierSourceLocker = new LockerFichier(cheminComplet);

                string cheminFichierDestination = cheminDestination;

                string CheminFichierCible = PathHelper.Combiner(cheminFichierDestination, fichierSource);
                //File existe en destination donc on le renomme pour un fichier avec le même nom suivi d'un nombre
                int i = 1;

                string fichierSansExtension = PathHelper.GetNomFichier(fichierSource);
                string extension = PathHelper.GetExtension(fichierSource);

                // Tries numbered names until one is free. For example, if GetNomFichier gives data
                // and GetExtension gives csv, and data.csv and data_1.csv already exist in the
                // destination, the loop tries data_1.csv, then data_2.csv, and stops there with i
                // at 3.
                while(FileHelper.IsFichierExiste(CheminFichierCible))
                {
                    // The "." is added here, so the value from GetExtension is used as if it had
                    // no leading dot.
                    cheminsource = fichierSansExtension + "_" + i.ToString() + "." + extension;
                    CheminFichierCible = PathHelper.Combiner(cheminFichierDestination, cheminsource);
                    i++;
                }
                // The source lock is still held during the copy, because the using declaration
                // lasts until the end of this block.
                FileHelper.CopierFichier(cheminComplet, CheminFichierCible, false);
            }

            return RetourAvecErreurHelper.Create<string>(cheminsource);
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur<string>(e, true);
        }
       
    }

    public override RetourAvecErreur RenomerDossierConfigurationSourceModel(string modeleSourceAncien, string modeleSourceNouveau)
    {
        try
        {
            // Builds the path with Path.Combine directly as root, configuration-data subfolder,
            // then a fixed Source folder, holding one subfolder per source model.
            string cheminSource = Path.Combine(_Configuration.CheminMySystem, ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(), "Source");

            string cheminModeleAncien = Path.Combine(cheminSource, modeleSourceAncien);
            string cheminModeleNouveau = Path.Combine(cheminSource, modeleSourceNouveau);

            // No existence check is made first, so a missing old folder or an existing new one
            // surfaces only as the error returned from the catch.
            DirectoryHelper.DeplacerDossier(cheminModeleAncien, cheminModeleNouveau);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }

    }

    /// <summary>
    /// Saves an ETL definition in the execution folder as nomModele plus an extension chosen by
    /// storage type and version. With idVersion 0 the plain XML or binary extension is used; any
    /// other value is formatted into the versioned extension pattern, so each version gets its own
    /// file name.
    /// </summary>
    public override RetourAvecErreur EnregistrerETL(string nomModele, 
                                                    string codeModele, 
                                                    GroupePersistantBinaire defModele, 
                                                    EnumTypeStockageFichier typeFichier = EnumTypeStockageFichier.XML,
                                                    int idVersion = 0)
    {
        string chemin = _Configuration.GetCheminDossierExecution();
        string extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionXML : string.Format(GlobalPersistanceConstante.CST_ExtensionXMLAvecIdPourServeur, idVersion);
        // Binary storage overrides the XML extension picked on the line above, keeping the same
        // versioned or unversioned form.
        if (typeFichier == EnumTypeStockageFichier.Binaire)
        {
            extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionBinaire : string.Format(GlobalPersistanceConstante.CST_ExtensionBinaireAvecIdPourServeur, idVersion);
        }
        string nomPourEcritureFichier = nomModele + extension;

        return EnregistrerDefinitionMySystem(nomPourEcritureFichier, chemin, defModele, typeFichier);

    }

    /// <summary>
    /// The execution-info file sits next to the definition and is always XML, whatever format the
    /// definition uses.
    /// </summary>
    public override RetourAvecErreur EnregistrerETLExecution(string nomModele, GroupePersistantBinaire defModele)
    {
        string chemin = _Configuration.GetCheminDossierExecution();
        string nomPourEcritureFichier = nomModele + GlobalPersistanceConstante.CST_ExtensionInformationExecutionFichier;

        return EnregistrerDefinitionMySystem(nomPourEcritureFichier, chemin, defModele, EnumTypeStockageFichier.XML);
    }

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerETL(string nomModele, string nomETL, int idVersion)
    {
        string nomCompletModelePourNomFichier = GlobalPersistanceConstante.CST_NomFichierModele;
        // The fixed model file name constant is passed here, while the ETL name and version select
        // which definition the base helper loads.
        return ChargerDefinitionMySystem(nomCompletModelePourNomFichier, _Configuration.GetCheminDossierExecution(), nomETL, idVersion);
    }

    public override RetourAvecErreur<List<string>> RecupererNomsETLs()
    {
        string chemin = _Configuration.GetCheminDossierExecution();
        // Lists definitions by either the XML or binary extension in the execution folder;
        // execution-info files use a different extension.
        return LireDefinitionMySystem(chemin, GlobalPersistanceConstante.CST_ExtensionXML,GlobalPersistanceConstante.CST_ExtensionBinaire);
    }

    /// <summary>
    /// Deletes the execution-info file first and the definition only if that works, so a failed
    /// first delete leaves the definition in place. For the definition, the XML file for the given
    /// version is tried first and the binary one is used only when no XML file exists. The result
    /// of the last delete tried is returned.
    /// </summary>
    public override RetourAvecErreur SupprimerETL(string nomModele, string codeModele, int idVersion = 0)
    {
        string chemin = PathHelper.Combiner(_Configuration.GetCheminDossierExecution() , nomModele + GlobalPersistanceConstante.CST_ExtensionInformationExecutionFichier);

        RetourAvecErreur ret = SupprimerDefinitionMySystem(chemin);
        if (ret.IsOperationReussie)
        {
            string extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionXML : string.Format(GlobalPersistanceConstante.CST_ExtensionXMLAvecIdPourServeur, idVersion);
            chemin = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), nomModele + extension);
            if (!FileHelper.IsFichierExiste(chemin))
            {
                extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionBinaire : string.Format(GlobalPersistanceConstante.CST_ExtensionBinaireAvecIdPourServeur, idVersion);
                chemin = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), nomModele + extension);
            }
            ret = SupprimerDefinitionMySystem(chemin);
        }
        return ret;
    }

    /// <summary>
    /// Renames the unversioned XML definition and the execution-info file independently, each only
    /// if it exists, so a missing file is skipped without error. Each old file is locked while it
    /// is moved, and any exception is journalled and returned as an error.
    /// </summary>
    public override RetourAvecErreur RenommerETL(string ancienNomETL, string nouveauNomETL, string codeModele)
    {
        try
        {
            string cheminFichierModele = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), ancienNomETL + GlobalPersistanceConstante.CST_ExtensionXML);
            if (FileHelper.IsFichierExiste(cheminFichierModele))
            {
                using LockerFichier fichierSourceLocker = new LockerFichier(cheminFichierModele);
                string nouveauCheminFichierModele = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), nouveauNomETL + GlobalPersistanceConstante.CST_ExtensionXML);
                FileHelper.DeplacerFichier(cheminFichierModele, nouveauCheminFichierModele);
            }

            string cheminFichierParametre = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), ancienNomETL + GlobalPersistanceConstante.CST_ExtensionInformationExecutionFichier);
            if (FileHelper.IsFichierExiste(cheminFichierParametre))
            {
                using LockerFichier fichierSourceLocker = new LockerFichier(cheminFichierParametre);
                string nouveauCheminFichierParametre = PathHelper.Combiner(_Configuration.GetCheminDossierExecution(), nouveauNomETL + GlobalPersistanceConstante.CST_ExtensionInformationExecutionFichier);
                FileHelper.DeplacerFichier(cheminFichierParametre, nouveauCheminFichierParametre);
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }

    }

    /// <summary>
    /// Same naming scheme as EnregistrerETL, but in the cache folder with the simulation
    /// extensions; versioned files embed idVersion through the formatted extension constants.
    /// </summary>
    public override RetourAvecErreur EnregistrerProgrammation(string nomProgrammation,
                                                    string codeModele,
                                                    GroupePersistantBinaire defSimulationEtl,
                                                    EnumTypeStockageFichier typeFichier,
                                                    bool isExtraction,
                                                    Jeton jeton,
                                                    int idVersion)
    {
        string chemin = _Configuration.GetCheminDossierCache();
        string extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionSimulationXml : string.Format(GlobalPersistanceConstante.CST_ExtensionSimulationXmlAvecIdPourServeur, idVersion);
        if (typeFichier == EnumTypeStockageFichier.Binaire)
        {
            extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionSimulationBinaire : string.Format(GlobalPersistanceConstante.CST_ExtensionSimulationBinaireAvecIdPourServeur, idVersion);
        }
        string nomPourEcritureFichier = nomProgrammation + extension;

        return EnregistrerDefinitionMySystem(nomPourEcritureFichier, chemin, defSimulationEtl, typeFichier);

    }

    public override RetourAvecErreur EnregistrerProgrammationExecution(string nomProgrammation, GroupePersistantBinaire defSimulationEtl)
    {
        string chemin = _Configuration.GetCheminDossierCache();
        // Like the ETL variant, this execution-info file is always XML and sits next to the
        // definition in the cache folder.
        string nomPourEcritureFichier = nomProgrammation + GlobalPersistanceConstante.CST_ExtensionInformationExecutionXml;

        return EnregistrerDefinitionMySystem(nomPourEcritureFichier, chemin, defSimulationEtl, EnumTypeStockageFichier.XML);
    }


    /// <summary>
    /// Mirrors RenommerETL for the cache folder: the unversioned simulation XML file and the
    /// execution-info file are renamed one by one, each only if present.
    /// </summary>
    public override RetourAvecErreur RenommerProgrammation(string ancienNomProgrammation, string nouveauNomProgrammation, string codeModele)
    {
        try
        {
            string cheminFichierModele = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), ancienNomProgrammation + GlobalPersistanceConstante.CST_ExtensionSimulationXml);
            if (FileHelper.IsFichierExiste(cheminFichierModele))
            {
                using LockerFichier fichierSourceLocker = new LockerFichier(cheminFichierModele);
                string nouveauCheminFichierModele = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), nouveauNomProgrammation + GlobalPersistanceConstante.CST_ExtensionSimulationXml);
                FileHelper.DeplacerFichier(cheminFichierModele, nouveauCheminFichierModele);
            }

            string cheminFichierParametre = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), ancienNomProgrammation + GlobalPersistanceConstante.CST_ExtensionInformationExecutionXml);
            if (FileHelper.IsFichierExiste(cheminFichierParametre))
            {
                using LockerFichier fichierSourceLocker = new LockerFichier(cheminFichierParametre);
                string nouveauCheminFichierParametre = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), nouveauNomProgrammation + GlobalPersistanceConstante.CST_ExtensionInformationExecutionXml);
                FileHelper.DeplacerFichier(cheminFichierParametre, nouveauCheminFichierParametre);
            }
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourAvecErreur(e, true);
        }

    }

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerProgrammation(string nomProgrammation, int idVersion)
    {
        // Unlike ChargerETL, no fixed file name is passed; the programming name and version alone
        // select what is loaded from the cache folder.
        return ChargerDefinitionMySystem("", _Configuration.GetCheminDossierCache(), nomProgrammation, idVersion);
    }

    /// <summary>
    /// Récupère les noms des simulations du dossier Simulation dans le dossier du modèle
    /// </summary>
    public override RetourAvecErreur<List<string>> RecupererNomsProgrammations()
    {
        string chemin = _Configuration.GetCheminDossierCache();
        // Only files with the simulation XML or binary extension count, so execution-info files in
        // the same folder are not listed as programmings.
        return LireDefinitionMySystem(chemin, GlobalPersistanceConstante.CST_ExtensionSimulationXml, GlobalPersistanceConstante.CST_ExtensionSimulationBinaire);
    }

    /// <summary>
    /// Same order as SupprimerETL: the execution-info file is deleted first, and the simulation
    /// definition, XML first or else binary, only if that delete succeeded.
    /// </summary>
    public override RetourAvecErreur SupprimerProgrammation(string nomSimulationEtl, string codeModele, Jeton jeton, int idVersion = 0)
    {
        string chemin = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), nomSimulationEtl + GlobalPersistanceConstante.CST_ExtensionInformationExecutionXml);

        RetourAvecErreur ret = SupprimerDefinitionMySystem(chemin);
        if (ret.IsOperationReussie)
        {
            string extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionSimulationXml : string.Format(GlobalPersistanceConstante.CST_ExtensionSimulationXmlAvecIdPourServeur, idVersion);
            chemin = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), nomSimulationEtl + extension);
            if (!FileHelper.IsFichierExiste(chemin))
            {
                extension = idVersion == 0 ? GlobalPersistanceConstante.CST_ExtensionSimulationBinaire : string.Format(GlobalPersistanceConstante.CST_ExtensionSimulationBinaireAvecIdPourServeur, idVersion);
                chemin = PathHelper.Combiner(_Configuration.GetCheminDossierCache(), nomSimulationEtl + extension);
            }
            ret = SupprimerDefinitionMySystem(chemin);
        }
        return ret;
    }

    /// <summary>
    /// Both inputs have their separators normalised before any path is built. Connection
    /// credentials are loaded only from a non-empty group; otherwise a default IdentifiantConnexion
    /// is used.
    /// </summary>
    public override RetourAvecErreur IsFichierExiste(string cheminFichier, string nomFichier, EnumEmplacementFichier emplacementFichier, GroupePersistantBinaire groupeIdentifiantConnexion)
    {
        cheminFichier = PathHelper.ChangerSeparateurs(cheminFichier);
        nomFichier = PathHelper.ChangerSeparateurs(nomFichier);
        string cheminComplet;
        IdentifiantConnexion identifiantConnexion = new IdentifiantConnexion();
        if (!groupeIdentifiantConnexion.IsEmpty())
        {
            identifiantConnexion.Charger(groupeIdentifiantConnexion, EnumEnregistrerArgs.Tout, false);
        }
        if (PathHelper.IsCheminAbsolu(nomFichier))
        {
            // Impersonner returns a delegate, and the trailing () runs it at once under the loaded
            // identity.
            return Impersonator.Impersonner(() =>
            {
                return RetourAvecErreur.OperationReussie;

            }, identifiantConnexion)();
        }
        else
        {
            // A relative name is searched in four places in this order: Messenger or
            // configuration-data folder plus subfolder and name, the same folder plus name alone,
            // then the general data folder with and without the subfolder. The first hit returns
            // success; if none exists, a translated not-found error naming the file is returned.
            cheminComplet = (emplacementFichier == EnumEmplacementFichier.Messenger) ? _Configuration.CheminDossierDonneeMessenger() : _Configuration.CheminDossierDonneeConfigurationFichier();
            cheminComplet = PathHelper.Combiner(cheminComplet, cheminFichier, nomFichier);
            if (FileHelper.IsFichierExiste(cheminComplet))
            {
                return RetourAvecErreur.OperationReussie;
            }
            else
            {
                cheminComplet = (emplacementFichier == EnumEmplacementFichier.Messenger) ? _Configuration.CheminDossierDonneeMessenger() : _Configuration.CheminDossierDonneeConfigurationFichier();
                cheminComplet = PathHelper.Combiner(cheminComplet, nomFichier);
                if (FileHelper.IsFichierExiste(cheminComplet))
                {
                    return RetourAvecErreur.OperationReussie;
                }
                else
                {
                    cheminComplet = PathHelper.Combiner(_Configuration.CheminDossierDonnee(), cheminFichier, nomFichier);
                    if (FileHelper.IsFichierExiste(cheminComplet))
                    {
                        return RetourAvecErreur.OperationReussie;
                    }
                    else
                    {
                        cheminComplet = PathHelper.Combiner(_Configuration.CheminDossierDonnee(), nomFichier);
                        if (FileHelper.IsFichierExiste(cheminComplet))
                        {
                            return RetourAvecErreur.OperationReussie;
                        }
                    }
                }
            }

            return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_FichierIntrouvableServeur, nomFichier));
        }
    }

    /// <summary>
    /// Separators are normalised and the connection identity is loaded the same way as in
    /// IsFichierExiste, then the result of the delegate run under that identity is returned.
    /// </summary>
    public override RetourAvecErreur IsCheminValide(string chemin, GroupePersistantBinaire groupeIdentifiantConnexion)
    {
        chemin = PathHelper.ChangerSeparateurs(chemin);
        IdentifiantConnexion identifiantConnexion = new IdentifiantConnexion();
        if (!groupeIdentifiantConnexion.IsEmpty())
        {
            identifiantConnexion.Charger(groupeIdentifiantConnexion, EnumEnregistrerArgs.Tout, false);
        }
        return Impersonator.Impersonner(() =>
        {
            return RetourAvecErreur.OperationReussie;

        }, identifiantConnexion)();
    }

    /// <summary>
    /// Only cheminFichier is normalised here; nomFichier goes into no path, and the delegate's
    /// result run under the loaded identity is returned.
    /// </summary>
    public override RetourAvecErreur IsConsoFichierExiste(string cheminFichier, string nomFichier, GroupePersistantBinaire groupeIdentifiantConnexion)
    {
        cheminFichier = PathHelper.ChangerSeparateurs(cheminFichier);
        IdentifiantConnexion identifiantConnexion = new IdentifiantConnexion();
        if (!groupeIdentifiantConnexion.IsEmpty())
        {
            identifiantConnexion.Charger(groupeIdentifiantConnexion, EnumEnregistrerArgs.Tout, false);
        }
        return Impersonator.Impersonner(() =>
        {
            return RetourAvecErreur.OperationReussie;

        }, identifiantConnexion)();
    }

    /// <summary>
    /// Gets the raw listing from ListerFichiersServer and passes its error on unchanged if it
    /// fails. Each (bool, string) entry becomes a FichierExplorateur, is saved into a dictionary
    /// group keyed by its Cle, and is converted to a binary group, keeping the listing order.
    /// </summary>
    public override RetourAvecErreur<List<GroupePersistantBinaire>> ListerFichiersServeur(string chemin, GroupePersistantBinaire groupeIdentifiantConnexion, string nomFichier)
    {
        nomFichier = PathHelper.ChangerSeparateurs(nomFichier);
        RetourAvecErreur<List<Tuple<bool, string>>> retourFichiers = ListerFichiersServer(chemin, groupeIdentifiantConnexion, nomFichier);
        if (!retourFichiers.IsOperationReussie)
        {
            return new RetourAvecErreur<List<GroupePersistantBinaire>>(retourFichiers);
        }
        List<GroupePersistantBinaire> retourFichiersExplorateur = new List<GroupePersistantBinaire>();
        foreach (FichierExplorateur fichierExplorateur in retourFichiers.Retour.Select(x => new FichierExplorateur(x.Item1, x.Item2)))
        {
            GroupePersistantDico groupeFichierExplorateur = new GroupePersistantDico(fichierExplorateur.Cle);
            fichierExplorateur.Enregistrer(groupeFichierExplorateur, EnumEnregistrerArgs.Tout);
            retourFichiersExplorateur.Add(groupeFichierExplorateur.ToGroupePersistantBinaire());
        }
        return new RetourAvecErreur<List<GroupePersistantBinaire>>(retourFichiersExplorateur);
    }


    public override RetourAvecErreur<List<GroupePersistantBinaire>> ListerDossiersDashboards(GroupePersistantBinaire groupeIdentifiantConnexion, string nomFichier)
    {
        nomFichier = PathHelper.ChangerSeparateurs(nomFichier);
        // Lists entries of the dashboard folder with the same conversion, so callers get the same
        // group format as ListerFichiersServeur.
        return ListerFichiersServeur(_Configuration.GetCheminDossierDashboard(), groupeIdentifiantConnexion, nomFichier);
    }

    /// <summary>
    /// For file storage there is nothing to prepare, so this and the two methods below just report
    /// success.
    /// </summary>
    public override RetourAvecErreur InitialiserFichier(string pCheminSystemFichier, bool supprimerFichierPresent)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur FinaliserFichier()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur EnregistrerInformationsExtension(GroupePersistantBinaire groupeIdentifiantConnexion)
    {
        return RetourAvecErreur.OperationReussie;
    }

    public override RetourAvecErreur<bool> IsGestionUtilisateurPink()
    {
        // True when a file exists at either the XML or the binary path from
        // GetCheminDossierStockageType, and false when neither exists.
        return RetourAvecErreurHelper.Create(FileHelper.IsFichierExiste(_Configuration.GetCheminDossierStockageType(EnumTypeStockageFichier.XML)) || FileHelper.IsFichierExiste(_Configuration.GetCheminDossierStockageType(EnumTypeStockageFichier.Binaire)));

    }

    public override RetourAvecErreur<EnumVersionProjet> GetVersionProjet()
    {
        // A project file in either format marks a Pink project; the Gray check runs only when no
        // such file exists.
        if (FileHelper.IsFichierExiste(_Configuration.GetCheminFichierProject(EnumTypeStockageFichier.XML)) || FileHelper.IsFichierExiste(_Configuration.GetCheminFichierProject(EnumTypeStockageFichier.Binaire)))
        {
            return RetourAvecErreurHelper.Create(EnumVersionProjet.Pink);
        }
        else if (FileHelper.IsFichierExiste(_Configuration.GetCheminFichierCyritiaIni()))
        {
            return RetourAvecErreurHelper.Create(EnumVersionProjet.Gray);
        }
        else
        {
            // When no marker file exists, the error result still carries Pink as its value, so
            // callers must check IsOperationReussie before using it.
            return RetourAvecErreurHelper.CreateAvecErreur(EnumVersionProjet.Pink, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
        }

    }

    /// <summary>
    /// Copies the data folder of the old model code to a folder named with the new code under the
    /// configuration-data folder. A missing old folder is treated as nothing to copy and still
    /// reports success.
    /// </summary>
    public override RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string ancienNomCodeModele, string nomCodeModele)
    {
        string pathSourceAncien = PathHelper.Combiner(_Configuration.CheminDossierDonneeConfigurationFichier(), ancienNomCodeModele);
        string pathSourceNouveau = PathHelper.Combiner(_Configuration.CheminDossierDonneeConfigurationFichier(), nomCodeModele);
        if (DirectoryHelper.IsDossierExiste(pathSourceAncien))
        {

            DirectoryHelper.CopieDossierRecursif(pathSourceAncien, pathSourceNouveau);

        }
        return RetourAvecErreur.OperationReussie;
    }

    #endregion
}
