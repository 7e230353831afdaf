/*
 * Loads and saves a project's programmations, ETL programs, broadcasts, project information,
 * default error email, drive and OAuth settings and users through the persistence service held by
 * the base class. Loading starts by asking the service for the item names. Each named item is then
 * filled through HeritageHelper.ChargerAvecHeritage, which calls back into the service once per
 * inheritance level. Saving writes an object into GroupePersistantDico or GroupePersistantList
 * groups, converts the root to binary and hands it to the service. The log, journal and user
 * methods pass their arguments straight to the service, adding the base Jeton where the service
 * needs it.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyKernel.BI.Persistance.Classe;

public class PersistanceMySystemClientProgramation : PersistanceMySystemClientLecture
{
    #region CONSTRUCTEURS

    public PersistanceMySystemClientProgramation(Service.Persistance.Interface.IServicePersistanceMySystemCallBack callBack, BI.Classe.ConfigurationMySystemBase configuration, MyKernel.BI.Classe.Jeton jeton, bool isInitialiser)
        : base(callBack, configuration, jeton, isInitialiser)
    {
    }

    #endregion CONSTRUCTEURS

    #region METHODES PUBLIQUES

    #region RELATIVE A LectureProgramation

    private RetourAvecErreur<List<string>> RecupererNomsProgrammations()
    {
        return _ServicePersistanceMySystem.RecupererNomsProgrammations();
    }

    /// <summary>
    /// Returns success at once when the programmation is already loaded. Otherwise the helper
    /// invokes the lambda for each inheritance level it needs, and the lambda asks the service for
    /// that level of the given name rather than programmation.Nom.
    /// </summary>
    public IRetourAvecErreur ChargerProgrammation(BI.Classe.Programmation programmation, string nom)
    {
        if (programmation.IsCharge)
        {
            return RetourAvecErreur.OperationReussie;
        }
        return HeritageHelper.ChargerAvecHeritage<BI.Classe.Programmation>(programmation, niveauH => _ServicePersistanceMySystem.ChargerProgrammation(nom, niveauH));
    }

    /// <summary>
    /// A failure to list names is returned as is. A load that reports failure ends the whole method
    /// immediately, so the maintenance programmation is not added and IsProgrammationsCharged stays
    /// unset. A load that throws is only logged and turned into a warning, and the loop goes on
    /// with the next name.
    /// </summary>
    public RetourAvecErreur<List<BI.Classe.Programmation>> ChargerProgrammations(Projet projet, IProjetProgrammation projetProgrammation, bool isAjouterProjet = true)
    {
        RetourAvecErreur<List<string>> retour = RecupererNomsProgrammations();
        if (!retour.IsOperationReussie)
        {
            return retour.ToRetour<List<BI.Classe.Programmation>>();
        }

        List<BI.Classe.Programmation> programmations = new List<BI.Classe.Programmation>();
        // Collects one warning for each name whose construction or loading threw.
        RetourAvecListErreurEtWarnings retourAEmettre = new(false);
        foreach (string nom in retour.Retour)
        {
            try
            {
                BI.Classe.Programmation programmation = new(nom, projetProgrammation);
                IRetourAvecErreur retourP = ChargerProgrammation(programmation, nom);
                if (!retourP.IsOperationReussie)
                {
                    return retourP.ToRetour<List<BI.Classe.Programmation>>();
                }
                programmations.Add(programmation);
                // With isAjouterProjet false the programmations are only returned and the project
                // list is left as it was.
                if (isAjouterProjet)
                {
                    projet.Programmations.Add(programmation);
                }
            }
            catch (Exception e)
            {
                string erreur = string.Format(Traduction.rs_ProgrammationInvalide, nom);
                Journal.EcrireException(e, erreur);
                retourAEmettre.Warnings.Add(new RetourAvecErreur(false, erreur));
            }
        }

        // Checks the project's list rather than the local one, so a maintenance programmation
        // already in the project, loaded now or earlier, prevents a second one. The generated one
        // goes only into the project and never into the returned list.
        if (!projet.Programmations.Any(p => p.NomCacheCompatibility == KeyHelper.ProgrammationMaintenanceNomCache))
        {
            BI.Classe.Programmation programmationMaintenance = new(string.Empty, projetProgrammation);
            programmationMaintenance.GenererProgrammationMaintenance();
            projet.Programmations.Add(programmationMaintenance);
        }

        // Set even when warnings were recorded, since the loop ran over every name.
        projet.IsProgrammationsCharged = true;

        // When the accumulated warnings make the result a failure, it is converted and returned
        // without the loaded list.
        if (!retourAEmettre.IsOperationReussie)
        {
            return retourAEmettre.ToRetour<List<BI.Classe.Programmation>>();
        }

        // Converted implicitly to the successful result type.
        return programmations;
    }

    /// <summary>
    /// The broadcast names come back as one binary group. The provider's old project persistence is
    /// passed when there is a provider, and null otherwise.
    /// </summary>
    public IRetourAvecErreur ChargerDiffusions(IProjetMessenger projet, BI.Classe.SourceProjetBase? provider)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = _ServicePersistanceMySystem.ChargerNomsDiffusions();
        if (!retour.IsOperationReussie)
        {
            return retour;
        }
        projet.ChargerMessenger(retour.Retour, provider?.PersistanceProjetOld);
        return RetourAvecErreur.OperationReussie;
    }

    #endregion RELATIVE A LectureProgramation

    #region RELATIVE A ModificationProgrammation

    /// <summary>
    /// Same pattern as ChargerProgrammation: skips an already loaded program and otherwise loads it
    /// level by level. The optional path is passed to the service unchanged.
    /// </summary>
    private IRetourAvecErreur ChargerETL(BI.Classe.ProgrammeEtl aCharger, string nom, string? chemin)
    {
        if (aCharger.IsCharged)
        {
            return RetourAvecErreur.OperationReussie;
        }
        return HeritageHelper.ChargerAvecHeritage<BI.Classe.ProgrammeEtl>(aCharger, niveauH => _ServicePersistanceMySystem.ChargerETL(chemin, nom, niveauH));
    }

    /// <summary>
    /// All or nothing: programs are gathered in a local list and appended to etlsARemplir only
    /// after every name has loaded. The first failed load returns and leaves the caller's list
    /// untouched. Unlike ChargerProgrammations, exceptions are not caught here.
    /// </summary>
    public IRetourAvecErreur ChargerETLs(List<BI.Classe.ProgrammeEtl> etlsARemplir)
    {
        RetourAvecErreur<List<string>> retour = RecupererNomsETLs();
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        List<BI.Classe.ProgrammeEtl> aRendre = new List<BI.Classe.ProgrammeEtl>();

        foreach (string nom in retour.Retour)
        {
            BI.Classe.ProgrammeEtl programmeEtl = new();
            // No path is given, so the service decides where each named ETL is found.
            IRetourAvecErreur retourCharger = ChargerETL(programmeEtl, nom, null);
            if (!retourCharger.IsOperationReussie)
            {
                return retourCharger;
            }
            aRendre.Add(programmeEtl);
        }

        etlsARemplir.AddRange(aRendre);
        return RetourAvecErreur.OperationReussie;
    }

    private RetourAvecErreur<List<string>> RecupererNomsETLs()
    {
        return _ServicePersistanceMySystem.RecupererNomsETLs();
    }

    public RetourAvecErreur RenommerProgrammation(string ancienNom, string nouveauNom, string identifiant)
    {
        return _ServicePersistanceMySystem.RenommerProgrammation(ancienNom, nouveauNom, identifiant);
    }

    /// <summary>
    /// Rejects a name that contains any character from PathHelper's invalid file-name set before
    /// the service is called. The service receives the serialized programmation, the chosen storage
    /// format, which is XML by default, the add flag, the Jeton and the inheritance level.
    /// </summary>
    public RetourAvecErreur EnregistrerProgrammation(BI.Classe.Programmation programmation, bool isAjout, EnumTypeStockageFichier typeStockageFichier = EnumTypeStockageFichier.XML)
    {
        if (programmation.Nom.IndexOfAny(PathHelper.GetInvalidFileNameChars()) >= 0)
        {
            return new(false, string.Format(Traduction.rs_Programmation0EstInvalideNeDoitPasContenirDeCaracteresSpeciaux, programmation.Nom));
        }

        return _ServicePersistanceMySystem.EnregistrerProgrammation(programmation.Nom, programmation.Identifiant, programmation.Enregistrer(), typeStockageFichier, isAjout, Jeton, programmation.InfoExtension.Heritage.GetNiveauHeritage());
    }

    public RetourAvecErreur EnregistrerProgrammationExecution(BI.Classe.Programmation programmation)
    {
        return _ServicePersistanceMySystem.EnregistrerProgrammationExecution(programmation.Nom, programmation.CreateDerniereExecutionGroupe());
    }

    /// <summary>
    /// Deletes every inheritance level from 0 up to and including the current one. For example,
    /// level 2 gives three calls with 0, 1 and 2. The loop stops at the first failure, and levels
    /// already deleted stay deleted.
    /// </summary>
    public RetourAvecErreur SupprimerProgrammation(BI.Classe.Programmation programmation)
    {
        for (int i = 0; i <= programmation.InfoExtension.Heritage.GetNiveauHeritage(); i++)
        {
            RetourAvecErreur ret = _ServicePersistanceMySystem.SupprimerProgrammation(programmation.Nom, programmation.Identifiant, Jeton, i);
            if (ret.IsOperationReussie == false)
            {
                return ret;
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Serializes the whole project under its key. Then it drops the client cache and storage cache
    /// groups, so they are never written with the project information, which is always stored as
    /// XML.
    /// </summary>
    public RetourAvecErreur EnregistrerProjectInf(BI.Classe.Projet projet)
    {
        GroupePersistantDico groupePersistantDico = new(projet.Cle);
        projet.Enregistrer(groupePersistantDico);

        groupePersistantDico.GetGroupeListAndRemove(BI.Classe.Projet.CacheClientCle);
        groupePersistantDico.GetGroupeListAndRemove(BI.Classe.Projet.StockageCacheCle);

        return _ServicePersistanceMySystem.EnregistrerProjectInf(groupePersistantDico.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML);
    }

    /// <summary>
    /// Whatever binary group the service returns is loaded into aCharger, and the helper's outcome
    /// is converted into the returned result.
    /// </summary>
    public RetourAvecErreur ChargerEmailErreurParDefaut(EmailInformation aCharger, EnumProduit produit)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = _ServicePersistanceMySystem.ChargerEmailErreurParDefaut(produit);
        return EnregistrableHelper.Charger(aCharger, retour.Retour).ToRetourAvecErreur();
    }

    /// <summary>
    /// Written under the KeyHelper.EmailInformation key, which the loader above expects to find in
    /// the group the service returns.
    /// </summary>
    public RetourAvecErreur EnregistrerEmailErreurParDefaut(EmailInformation aEnregistrer, EnumProduit produit)
    {
        GroupePersistantDico groupePersistantDico = new(KeyHelper.EmailInformation);
        aEnregistrer.Enregistrer(groupePersistantDico);
        return _ServicePersistanceMySystem.EnregistrerEmailErreurParDefaut(groupePersistantDico.ToGroupePersistantBinaire(), produit);
    }

    public RetourAvecErreur ViderJournal(EnumTypeLog typeLog, bool isErreur, bool isAvecBOM)
    {
        return _ServicePersistanceMySystem.ViderJournal(typeLog, isErreur, isAvecBOM);
    }

    /// <summary>
    /// This and the following log queries go straight to the service. Some await its task and
    /// others return it directly, with no filtering or change in this class.
    /// </summary>
    public async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string? idFilter)
    {
        return await _ServicePersistanceMySystem.GetHistoriqueLancementsFromLogAsync(typeLog, idFilter);
    }

    public Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string? idFilter)
    {
        return _ServicePersistanceMySystem.GethistoriqueLancementProgrammationFromLogAsync(idFilter);
    }

    public async Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation)
    {
        return await _ServicePersistanceMySystem.GetDetailsFromLogAsync(typeLog, date, idFilter, isProgrammation);
    }

    public RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string startDateTime, string launcherIdFilter, string nomObjet)
    {
        return _ServicePersistanceMySystem.GetDetailErreursOfObjetFromLog(typeLog, startDateTime, launcherIdFilter, nomObjet);
    }

    /// <summary>
    /// Builds one root group holding the two personal-drive authorisation flags and a list group
    /// sized to the number of drives. Each drive writes itself into its own entry keyed by
    /// Drive.KeyDrivePersistante.
    /// </summary>
    public RetourAvecErreur EnregistrerProprietesOneDrives(Projet projet)
    {
        GroupePersistantDico pPrincipal = new(BI.Classe.Projet.KeyProjetOneDrivesCle);
        pPrincipal.AjouterValeur(projet.IsAutorisedOneDrivePerso, Projet.KeyIsAutorisedOneDrivePersoCle);
        pPrincipal.AjouterValeur(projet.IsAutorisedGoogleDrivePerso, Projet.KeyIsAutorisedGoogleDrivePersoCle);

        GroupePersistantList gpDrives = new(Projet.KeysDrivesKey, projet.Drives.Count);
        foreach (Drive drive in projet.Drives)
        {
            GroupePersistantDico pDrive = gpDrives.AjouterGroupe(Drive.KeyDrivePersistante);
            drive.Enregistrer(pDrive);
        }

        // The list is attached only after every drive has been written into it.
        pPrincipal.Add(gpDrives);

        return _ServicePersistanceMySystem.EnregistrerProprietesOneDrives(pPrincipal.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Each token writes itself into a list entry keyed by its own Cle. The list is then wrapped in
    /// a root dictionary that uses the same KeysTokensConfig key, and that root is sent as binary.
    /// </summary>
    public RetourAvecErreur EnregistrerConfigsOAuth(BI.Classe.Projet projet)
    {
        GroupePersistantList tokensPersistants = new GroupePersistantList(Projet.KeysTokensConfig, projet.Tokens.Count);
        foreach (TokenBase config in projet.Tokens)
        {
            GroupePersistantDico gConnection = tokensPersistants.AjouterGroupe(config.Cle);
            config.Enregistrer(gConnection);
        }
        GroupePersistantDico principal = new(Projet.KeysTokensConfig) { tokensPersistants };
        return _ServicePersistanceMySystem.EnregistrerTokensOAuth(principal.ToGroupePersistantBinaire());
    }

    public RetourAvecErreur EcrireLogETLCSV(LogETLCSV log, bool isAvecBOM)
    {
        return _ServicePersistanceMySystem.EcrireLogETLCSV(log, isAvecBOM);
    }

    public RetourAvecErreur EcrireLogETLErrorCSV(LogDetailErreur log, bool isAvecBOM, string? pathSpecial)
    {
        return _ServicePersistanceMySystem.EcrireLogETLErrorCSV(log, isAvecBOM, pathSpecial);
    }

    public RetourAvecErreur BackUpGestionUtilisateurs()
    {
        return _ServicePersistanceMySystem.BackUpGestionUtilisateurs();
    }

    /// <summary>
    /// Forwards the users together with the base Jeton. By default inherited data is not saved
    /// unless isEnregistrerHeritage is set.
    /// </summary>
    public RetourAvecErreur EnregistrerUtilisateurs(GestionUtilisateurs gestionUtilisateurs, bool isOcculterErreurCenterNonRenseigned, bool isEnregistrerHeritage = false)
    {
        return _ServicePersistanceMySystem.EnregistrerUtilisateurs(gestionUtilisateurs, Jeton, isOcculterErreurCenterNonRenseigned, isEnregistrerHeritage);
    }

    #endregion RELATIVE A ModificationProgrammation

    #endregion METHODES PUBLIQUES
}
