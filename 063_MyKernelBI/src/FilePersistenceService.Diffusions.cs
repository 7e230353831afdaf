using MyPersistance.FW.Persistance.Classe;
using MyCore.FW.Classe;
using MyException.FW.Interface;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using GalroVik.FW.Helper;
using MyKernel.BI.Persistance.Helper;
using MyTableur.FW;
using MyFile.Data.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Service.Persistance;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance;

/// <summary>
/// Cette gestion de la persistance vérifie
/// les types de stockage pour savoir quels fichiers charger.
/// En cas d'echec, cette gestion retourne une exception.
/// </summary>
internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    /// <summary>
    /// Loads a distribution by name from the distribution folder. A missing file is not an error
    /// and returns an empty group.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusionGray(string nom)
    {
        RetourAvecErreur<GroupePersistantBinaire> objRetour;

        try
        {
            // Separators are normalised before the name is joined into a path.
            nom = PathHelper.ChangerSeparateurs(nom);

            // Every load first requires the system folder to be configured and present, returning
            // a translated error otherwise.
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(null, false, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
            }

            GroupePersistantDico groupe = new GroupePersistantDico(HelperNomTableConstante.cst_GroupeDico_Nom);
            string fichier = PathHelper.Combiner(_Configuration.CheminDossierDiffusionEssential(), nom + ".json");
            if (FileHelper.IsFichierExiste(fichier))
            {
                using (LockerFichier objLock = new LockerFichier(fichier, true))
                {
                    var objCharger = ChargerXML(fichier, groupe);
                    if (!objCharger.IsOperationReussie)
                    {
                        return new RetourAvecErreur<GroupePersistantBinaire>(objCharger);
                    }
                }
            }

            objRetour = RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            objRetour = new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }

        return objRetour;
    }

    /// <summary>
    /// Loads all distributions found under the distribution folder. An absent folder yields an
    /// empty group; a load failure still returns what was read, with the error message.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerNomsDiffusions()
    {
        if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
        {
            return new RetourAvecErreur<GroupePersistantBinaire>(null, false, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
        }

        GroupePersistantDico groupe = new GroupePersistantDico(HelperNomTableConstante.cst_GroupeDico_Nom);
        string sousChemin = _Configuration.MyGoDossierDiffusion();
        if (DirectoryHelper.IsDossierExiste(sousChemin))
        {
            var objCharger = ServicePersistanceMySystemFichierBase.ChargerStandardAvecLock(groupe, sousChemin);
            if (!objCharger.IsOperationReussie)
            {
                return RetourAvecErreurHelper.CreateAvecErreur(groupe.ToGroupePersistantBinaire(), objCharger.MessageErreur, objCharger.DetailErreur);
            }
        }

        return RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Saves one distribution. The dispatch-settings subgroup is taken out of the data before
    /// writing, so the main file never holds it and it goes to its own file at the end.
    /// </summary>
    public override RetourAvecErreur EnregistrerDiffusion(string pasDiffusionNom, string nom, string extension, GroupePersistantBinaire groupeAEnregistrer, Jeton jeton, int indiceDiffusion = 0, EnumTypeStockageFichier extensionStockage = EnumTypeStockageFichier.XML)
    {
        try
        {
            nom = PathHelper.ChangerSeparateurs(nom);

            GroupePersistantDico toutesDonnees = groupeAEnregistrer.ToGroupePersistantDico();
            // GetGroupeDicoAndRemove detaches the parameters group from toutesDonnees; later
            // writes of toutesDonnees therefore exclude it, and diffusionExpedition is null when
            // no such group exists.
            GroupePersistantDico diffusionExpedition = toutesDonnees.GetGroupeDicoAndRemove(HelperNomTableConstante.cst_ParametresDiffusion);

            // Index 0 gives the plain name and any other index a suffix, e.g. indiceDiffusion 3
            // turns "Rapport" into "Rapport_3.json".
            string indice = indiceDiffusion == 0 ? ".json" : string.Format("_{0}.json", indiceDiffusion);

            string nomFichierMyDiffJSON = PathGo(pasDiffusionNom, nom) + indice;
            // Both the JSON and the binary file of this name and index are removed before writing,
            // so that after the save only the format chosen by extensionStockage remains on disk.
            if (FileHelper.IsFichierExiste(nomFichierMyDiffJSON))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierMyDiffJSON, false))
                {
                    // A failed delete is only logged; the save goes on and the later write
                    // replaces or sits beside the old file.
                    try
                    {
                        FileHelper.SupprimerFichier(nomFichierMyDiffJSON); //Supprimer l'ancien
                    }
                    catch (Exception exDelete)
                    {
                        Journal.EcrireException(exDelete);
                        //tant pis
                    }
                }
            }

            // Same suffix rule as the JSON name, with ".bin".
            string indice2 = indiceDiffusion == 0 ? ".bin" : string.Format("_{0}.bin", indiceDiffusion);

            string nomFichierMyDiffBIN = PathGo(pasDiffusionNom, nom) + indice2;
            if (FileHelper.IsFichierExiste(nomFichierMyDiffBIN))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierMyDiffBIN, false))
                {
                    try
                    {
                        FileHelper.SupprimerFichier(nomFichierMyDiffBIN); //Supprimer l'ancien
                    }
                    catch (Exception exDelete)
                    {
                        Journal.EcrireException(exDelete);
                        //tant pis
                    }
                }
            }

            // Only XML and Binaire write anything; with any other value the old files have already
            // been deleted and no main file is written.
            if (extensionStockage == EnumTypeStockageFichier.XML)
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierMyDiffJSON, false))
                {
                    using (Stream sreamToWrite = ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(nomFichierMyDiffJSON))
                    {
                        ServicePersistanceMySystemFichierBase.EnregistrerXML(sreamToWrite, toutesDonnees);
                    }
                }
            }
            else if (extensionStockage == EnumTypeStockageFichier.Binaire)
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierMyDiffBIN, false))
                {
                    using (Stream sreamToWrite = ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(nomFichierMyDiffBIN))
                    {
                        ServicePersistanceMySystemFichierBase.EnregistrerBinaire(sreamToWrite, toutesDonnees);
                    }
                }
            }

            // The dispatch file is written only when the parameters group was present in the saved
            // data, and a failure to write it is returned.
            if (diffusionExpedition != null)
            {
                return EnregistrerInfoExpeditionDiffusion(pasDiffusionNom, nom, diffusionExpedition.ToGroupePersistantBinaire());
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Writes the dispatch settings of a distribution next to its main file, under the same name
    /// followed by the information-dispatch suffix and ".json".
    /// </summary>
    public override RetourAvecErreur EnregistrerInfoExpeditionDiffusion(string pasDiffusionNom, string nom, GroupePersistantBinaire diffusionExpedition)
    {
        try
        {
            //Enregistrer dans Diffusion
            nom = PathHelper.ChangerSeparateurs(nom);
            string nomFichierInfoExpedition = PathGo(pasDiffusionNom, nom) + HelperNomTableConstante.cst_InformationExpedition + ".json";

            // The write lock is taken before the existence check, so delete and rewrite happen
            // under one lock.
            using (LockerFichier objLock = new LockerFichier(nomFichierInfoExpedition, false))
            {
                if (FileHelper.IsFichierExiste(nomFichierInfoExpedition))
                {
                    FileHelper.SupprimerFichier(nomFichierInfoExpedition); //Supprimer l'ancien
                }

                using (Stream sreamToWrite = ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(nomFichierInfoExpedition))
                {
                    ServicePersistanceMySystemFichierBase.EnregistrerXML(sreamToWrite, diffusionExpedition);
                }

                return RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Saves a distribution folder: the system folder, the distribution folder and the
    /// pasDiffusionNom/nom subfolder are created in that order when missing, since each is inside
    /// the previous one.
    /// </summary>
    public override RetourAvecErreur EnregistrerDossierDiffusion(string nom, string pasDiffusionNom, GroupePersistantBinaire groupeAEnregistrer, EnumTypeStockageFichier extensionStockage = EnumTypeStockageFichier.XML)
    {
        try
        {
            nom = PathHelper.ChangerSeparateurs(nom);
            pasDiffusionNom = PathHelper.ChangerSeparateurs(pasDiffusionNom);

            // Créer le dossier s'il n'existe pas déjà
            if (!DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                DirectoryHelper.CreerDossier(_Configuration.CheminMySystem);
            }

            if (!DirectoryHelper.IsDossierExiste(_Configuration.MyGoDossierDiffusion()))
            {
                DirectoryHelper.CreerDossier(_Configuration.MyGoDossierDiffusion());
            }

            string nomSousDossierPath = PathHelper.Combiner(_Configuration.MyGoDossierDiffusion(), pasDiffusionNom, nom);

            if (!DirectoryHelper.IsDossierExiste(nomSousDossierPath))
            {
                DirectoryHelper.CreerDossier(nomSousDossierPath);
            }

            // The file carries the folder's own name, e.g. nom "Ventes" gives
            // ".../pasDiffusionNom/Ventes/Ventes.json".
            string nomFichierMyDiffJSON = PathHelper.Combiner(nomSousDossierPath, nom + ".json");

            using (LockerFichier objLock = new LockerFichier(nomFichierMyDiffJSON, false))
            {
                if (FileHelper.IsFichierExiste(nomFichierMyDiffJSON)) //Supprimer l'ancien
                {
                    FileHelper.SupprimerFichier(nomFichierMyDiffJSON);
                }

                using (Stream sreamToWrite = ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(nomFichierMyDiffJSON))
                {
                    ServicePersistanceMySystemFichierBase.EnregistrerXML(sreamToWrite, groupeAEnregistrer);
                }

                return RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// A folder and a file are renamed by different base methods, chosen by estDossier.
    /// </summary>
    public override RetourAvecErreur RenommerDiffusion(string pasDiffusionNom, string ancienNom, string nouveauNom, bool estDossier, string extension, Jeton jeton)
    {
        if (estDossier)
        {
            return base.RenommerDossierDiffusion(pasDiffusionNom, ancienNom, nouveauNom);
        }

        return base.RenommerFichierDiffusion(pasDiffusionNom, ancienNom, nouveauNom);
    }

    /// <summary>
    /// For a folder only nom and extension are passed on; the other arguments are used only for a
    /// file.
    /// </summary>
    public override RetourAvecErreur SupprimerDiffusion(string pasDiffusionNom, string nom, string extension, bool estDossier, string extensionDossier, bool supprimerDossierLibreSeulement, Jeton jeton, int indice)
    {
        if (estDossier)
        {
            return SupprimerDossierDiffusion(nom, extension);
        }

        return base.SupprimerFichierDiffusion(nom, extension, extensionDossier, supprimerDossierLibreSeulement, indice);
    }

    /// <summary>
    /// Adds one program entry holding cheminGlobal to the programming loaded for pasDiffusionNom,
    /// then saves it all; a load failure is returned unchanged and nothing is saved.
    /// </summary>
    public override RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string pasDiffusionNom, string cheminGlobal, string nomDiffusion, EnumTypeProgramme typeProg, Jeton jeton)
    {
        //Charger la programmation existante
        var responseCharger = ChargerProgrammation(pasDiffusionNom, 0);
        if (!responseCharger.IsOperationReussie)
        {
            return new RetourAvecErreur<bool>(responseCharger);
        }

        //Obtenir le groupe
        var toutesDonnees = responseCharger.Retour.ToGroupePersistantDico();
        // The list is detached from the data and added back after the change, so the saved data
        // holds the updated list.
        var groupeProgramme = toutesDonnees.GetGroupeListAndRemove(HelperNomTableConstante.cst_Programme);

        //Créer une nouvelle programmation
        GroupePersistantDico groupeNouvelleProgrammation = new GroupePersistantDico(HelperNomTableConstante.cst_Programme);
        // The entry stores cheminGlobal under the name key; nomDiffusion and typeProg are not
        // stored.
        groupeNouvelleProgrammation.AjouterValeur(cheminGlobal, HelperNomTableConstante.cst_NomDiff);

        if (groupeProgramme == null)
        {
            groupeProgramme = new GroupePersistantList(HelperNomTableConstante.cst_Programme);
        }

        groupeProgramme.Add(groupeNouvelleProgrammation);
        toutesDonnees.Add(groupeProgramme);

        ////Enregistrer la nouvelle programmation
        return EnregistrerProgrammation(pasDiffusionNom, null, toutesDonnees.ToGroupePersistantBinaire()).IsOperationReussie;
    }

    /// <summary>
    /// Removes every program entry whose name key equals cheminGlobal; all others are kept in their
    /// order.
    /// </summary>
    public override RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string pasDiffusionNom, string cheminGlobal, string nomDiffusion, Jeton jeton)
    {
        //Charger la programmation existante
        var responseCharger = ChargerProgrammation(pasDiffusionNom, 0);
        if (!responseCharger.IsOperationReussie)
        {
            return new RetourAvecErreur<bool>(responseCharger);
        }

        //Obtenir le groupe
        var toutesDonnees = responseCharger.Retour.ToGroupePersistantDico();
        var groupeProgramme = toutesDonnees.GetGroupeListAndRemove(HelperNomTableConstante.cst_Programme);

        //On va supprimer l'enregistrement
        GroupePersistantList groupeNouvelleProgrammation = new GroupePersistantList(HelperNomTableConstante.cst_Programme);

        // With no program list in the loaded data, nothing is added back and the data is saved as
        // loaded.
        if (groupeProgramme != null) //Programmation contient existe et on va supprimer le programmation courante.
        {
            // Only dictionary entries are inspected and kept; other entry kinds in the list are
            // dropped from the new list.
            foreach (var element in groupeProgramme.OfType<GroupePersistantDico>())
            {
                if (element.GetPropriete(HelperNomTableConstante.cst_NomDiff) != cheminGlobal)
                {
                    groupeNouvelleProgrammation.Add(element);
                }
            }

            toutesDonnees.Add(groupeNouvelleProgrammation);
        }

        ////Enregistrer la nouvelle programmation
        return EnregistrerProgrammation(pasDiffusionNom, null, toutesDonnees.ToGroupePersistantBinaire()).IsOperationReussie;
    }
    /// <summary>
    /// Deletes one mapping table, trying ".json", then ".bin", then ".xlsx"; only the first one
    /// found is deleted. No file found still counts as success.
    /// </summary>
    public override RetourAvecErreur SupprimerTableCorrespondance(string nom, Jeton jeton)
    {
        try
        {
            string nomFichierBase = PathHelper.Combiner(_Configuration.MyMatchDossierSelection(), nom);

            if (FileHelper.IsFichierExiste(nomFichierBase + ".json"))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierBase + ".json", false))
                {
                    FileHelper.SupprimerFichier(nomFichierBase + ".json"); //Supprimer l'ancien   
                }
            }
            else if (FileHelper.IsFichierExiste(nomFichierBase + ".bin"))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierBase + ".bin", false))
                {
                    FileHelper.SupprimerFichier(nomFichierBase + ".bin"); //Supprimer l'ancien
                }
            }
            else if (FileHelper.IsFichierExiste(nomFichierBase + ".xlsx"))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierBase + ".xlsx", false))
                {
                    FileHelper.SupprimerFichier(nomFichierBase + ".xlsx"); //Supprimer l'ancien
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// nomFichier is taken relative to the configuration data folder; a missing file counts as
    /// success.
    /// </summary>
    public override RetourAvecErreur SupprimerFichierSource(string nomFichier)
    {
        try
        {
            //Charger le fichier
            string nomFichierBase = PathHelper.Combiner(_Configuration.CheminDossierDonneeConfigurationFichier(), nomFichier);

            if (FileHelper.IsFichierExiste(nomFichierBase))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierBase, false))
                {
                    FileHelper.SupprimerFichier(nomFichierBase); //Supprimer l'ancien   
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Loads the FTP server list. A missing file is not an error: an empty list is returned.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerServeursFTP()
    {
        RetourAvecErreur<GroupePersistantBinaire> objRetour;

        try
        {
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(null, false, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
            }

            GroupePersistantList groupe = new GroupePersistantList(HelperNomTableConstante.cst_GroupeList_Nom);

            string nomFichierMySerCony = PathHelper.Combiner(_Configuration.MyComDossierConfiguration(), "ServeurCony.xml");
            if (FileHelper.IsFichierExiste(nomFichierMySerCony))
            {
                // Loads open the lock with true, saves with false.
                using (LockerFichier objLock = new LockerFichier(nomFichierMySerCony, true))
                {
                    var objCharger = ChargerXML(nomFichierMySerCony, groupe);
                    if (!objCharger.IsOperationReussie)
                    {
                        return new RetourAvecErreur<GroupePersistantBinaire>(objCharger);
                    }
                }
            }

            objRetour = RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            objRetour = new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }

        return objRetour;
    }

    /// <summary>
    /// Creates the configuration folder when missing, then replaces ServeurCony.xml under one write
    /// lock.
    /// </summary>
    public override RetourAvecErreur EnregistrerServeursFTP(GroupePersistantBinaire donneesSerCon)
    {
        string nomFichierMySerCony, repertoire;

        try
        {
            repertoire = _Configuration.MyComDossierConfiguration();

            // Créer le dossier s'il n'existe pas déjà
            if (!DirectoryHelper.IsDossierExiste(repertoire))
            {
                DirectoryHelper.CreerDossier(repertoire);
            }

            nomFichierMySerCony = PathHelper.Combiner(repertoire, "ServeurCony" + ".xml");

            using (LockerFichier objLock = new LockerFichier(nomFichierMySerCony, false))
            {
                if (FileHelper.IsFichierExiste(nomFichierMySerCony))
                {
                    FileHelper.SupprimerFichier(nomFichierMySerCony); //Supprimer l'ancien
                }

                using (Stream sreamToWrite = ServicePersistanceMySystemFichierBase.GetStreamEnregistrer(nomFichierMySerCony))
                {
                    // The data is written as a list group, the shape ChargerServeursFTP reads
                    // back.
                    ServicePersistanceMySystemFichierBase.EnregistrerXML(sreamToWrite, donneesSerCon.ToGroupePersistantList());
                }

                return RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Loads the email configuration from the distribution folder; a missing file gives an empty
    /// group.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerServeurSMTPGray()
    {
        RetourAvecErreur<GroupePersistantBinaire> objRetour;

        try
        {
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(null, false, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
            }

            GroupePersistantDico groupe = new GroupePersistantDico(HelperNomTableConstante.cst_GroupeDico_Nom);

            string nomFichierMyEmailJSON = PathHelper.Combiner(_Configuration.CheminDossierDiffusionEssential(), HelperNomTableConstante.cst_ConfigurationEmailGrayJSON);
            if (FileHelper.IsFichierExiste(nomFichierMyEmailJSON))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichierMyEmailJSON, true))
                {
                    var objCharger = ChargerXML(nomFichierMyEmailJSON, groupe);
                    if (!objCharger.IsOperationReussie)
                    {
                        return new RetourAvecErreur<GroupePersistantBinaire>(objCharger);
                    }
                }
            }

            objRetour = RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            objRetour = new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }

        return objRetour;
    }

    /// <summary>
    /// Loads the default error-mail settings of a product. Each pair of products shares one folder;
    /// any other product throws, which the catch turns into an error result.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerEmailErreurParDefaut(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit)
    {
        RetourAvecErreur<GroupePersistantBinaire> objRetour;

        try
        {
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(null, false, MyTranslation.FW.Traduction.rs_CheminMySystemInvalide);
            }

            GroupePersistantDico groupe = new GroupePersistantDico(HelperNomTableConstante.cst_GroupeDico_Nom);

            string nomFichier;
            bool estJson = true;
            string sousChemin;
            switch (produit)
            {
#if PRODUITS_OBSOLETES
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MySuiteDeControle:
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyMesureWeb:
                    sousChemin = _Configuration.MyMesDossierEssential();
                    break;
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MySampleReport:
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MySalaryReport:
                    sousChemin = _Configuration.MySamDossierEssential();
                    break;
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyCopieDeSauvegarde:
                case MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyReaction:
                    sousChemin = _Configuration.MyComDossierConfiguration();
                    break;
#endif
                default:
                    throw new InterneException("Produit obsolète/supprimé.");
            }

            // The JSON file is preferred; the binary one is read only when no JSON file exists.
            nomFichier = PathHelper.Combiner(sousChemin, "MyEmailErreur.json");

            if (!FileHelper.IsFichierExiste(nomFichier))
            {
                nomFichier = PathHelper.Combiner(sousChemin, "MyEmailErreur.bin");
                estJson = false;
            }

            // When neither file exists an empty group is returned as success.
            if (FileHelper.IsFichierExiste(nomFichier))
            {
                using (LockerFichier objLock = new LockerFichier(nomFichier, true))
                {
                    //Charger le groupe email erreur

                    if (estJson)
                    {
                        var objCharger = ChargerXML(nomFichier, groupe);
                        if (!objCharger.IsOperationReussie)
                        {
                            return new RetourAvecErreur<GroupePersistantBinaire>(objCharger);
                        }
                    }
                    else
                    {
                        // The binary content is added as a child of the returned group, while
                        // ChargerXML fills the group itself.
                        using (Stream sreamToRead = ServicePersistanceMySystemFichierBase.GetStreamCharger(nomFichier))
                        {
                            groupe.Add(ServicePersistanceMySystemFichierBase.ChargerBinaire(sreamToRead));
                        };
                    }
                }
            }

            objRetour = RetourAvecErreurHelper.Create(groupe.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            objRetour = new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }

        return objRetour;
    }
}
