using System;
using System.IO;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using MyCore.FW.Classe;
using MyFile.Data.Helper;

namespace MyKernel.BI.Service.Persistance;

/// <summary>
/// Service de persistance : le systeme de fichier
/// </summary>
internal sealed partial class FilePersistenceService : ServicePersistanceMySystemFichierBase
{
    #region ServicePersistanceBase

    /// <summary>
    /// Enregistrer un email d'erreur comme email par defaut
    /// </summary>
    /// <param name="value">email</param>
    /// <param name="produit">nom du produit</param>
    /// <returns>retour</returns>
    public override RetourAvecErreur EnregistrerEmailErreurParDefaut(GroupePersistantBinaire value, EnumProduit produit)
    {
        RetourAvecErreur ret;

        try
        {
            string cheminDossierMySystemProduit;

            switch (produit)
            {
#if PRODUITS_OBSOLETES
                case EnumProduit.MyAccess:
                case EnumProduit.MyAccessExcel:
                    cheminDossierMySystemProduit = _Configuration.GetCheminDossierMySystemAccess();
                    break;

                case EnumProduit.MyAccessAccess:
                case EnumProduit.MyAccessAccess32:
                    cheminDossierMySystemProduit = _Configuration.GetCheminDossierMySystemDefaut();
                    break;

                case EnumProduit.MyAccessCenter:
                    cheminDossierMySystemProduit = _Configuration.GetCheminDossierMySystemCenter();
                    break;
#endif

                default:
                    // An unknown product throws here. The catch below logs it and turns it into an
                    // error result, so callers never receive the exception.
                    throw new InterneException(StringResources.GetString(-2049119940));
            }
            
            // The product folder is created on demand, so the first save works on a machine where
            // the folder does not exist yet.
            if (!DirectoryHelper.IsDossierExiste(cheminDossierMySystemProduit))
            {
                DirectoryHelper.CreerDossier(cheminDossierMySystemProduit);
            }

            string cheminFichier = PathHelper.Combiner(cheminDossierMySystemProduit, StringResources.GetString(-2049119505));

            // on verrouille le fichier pendant l'enregistrement
            using (LockerFichier locker = new LockerFichier(cheminFichier, false))
            {
                // An existing file is deleted under the write lock before the new stream is
                // opened, so the XML is written into a fresh file rather than over older content.
                if (FileHelper.IsFichierExiste(cheminFichier))
                {
                    FileHelper.SupprimerFichier(cheminFichier);
                }

                // on enregistre le fichier dans un stream
                using (var s = GetStreamEnregistrer(cheminFichier))
                {
                    EnregistrerXML(s, value);
                }

                ret = RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }

    /// <summary>
    /// Charger l'identifiant de connexion
    /// </summary>
    /// <returns>retour</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerIdentifiantConnexion()
    {
        RetourAvecErreur<GroupePersistantBinaire> ret;
        string cheminDossierMySystem;

        try
        {
            // on verifie que le chemin du fichier de configuration soit valide
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                ret = new RetourAvecErreur<GroupePersistantBinaire>(null, false, Traduction.rs_CheminMySystemInvalide);
            }
            else
            {
                GroupePersistantDico donneePersistante = new GroupePersistantDico(StringResources.GetString(-2049166661));

                // chargement via le chemin IdentifiantConnexion personnalise
                cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();
                string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_IDENTIFIANT_CONNEXION);
                // The personalised folder takes priority. The default folder is read only when no
                // personalised file exists. When neither file exists, an empty group is returned
                // as a success.
                if (FileHelper.IsFichierExiste(cheminFichier))
                {
                    // on lock le fichier en lecture et on le charge
                    using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                    {
                        // The file is loaded under a read lock. A failed load returns that error
                        // at once, without falling back to the default file.
                        RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                        if (!retChargement.IsOperationReussie)
                        {
                            ret = new RetourAvecErreur<GroupePersistantBinaire>(retChargement);
                            return ret;
                        }
                    }
                }
                else
                {
                    // on charge l'identifiant de connexion par defaut
                    cheminDossierMySystem = _Configuration.GetCheminDossierMySystemDefaut();
                    cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_IDENTIFIANT_CONNEXION);
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        // on lock le fichier en lecture et on le charge
                        using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                        {
                            RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                            if (!retChargement.IsOperationReussie)
                            {
                                ret = new RetourAvecErreur<GroupePersistantBinaire>(retChargement);
                                return ret;
                            }
                        }
                    }
                }
                
                // This point is reached after a successful load, or when no file was found, in
                // which case the group is still empty.
                ret = RetourAvecErreurHelper.Create(donneePersistante.ToGroupePersistantBinaire());
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur<GroupePersistantBinaire>(e);
        }

        return ret;
    }

    /// <summary>
    /// Enregistrer l'identifiant de connexion
    /// </summary>
    /// <param name="value">valeur</param>
    /// <returns>retour</returns>
    public override RetourAvecErreur EnregistrerIdentifiantConnexion(GroupePersistantBinaire value)
    {
        RetourAvecErreur ret;

        try
        {
            string cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();

            if (!DirectoryHelper.IsDossierExiste(cheminDossierMySystem))
            {
                DirectoryHelper.CreerDossier(cheminDossierMySystem);
            }
            
            string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_IDENTIFIANT_CONNEXION);

            using (LockerFichier locker = new LockerFichier(cheminFichier, false))
            {
                if (FileHelper.IsFichierExiste(cheminFichier))
                {
                    FileHelper.SupprimerFichier(cheminFichier);
                }

                using (var s = GetStreamEnregistrer(cheminFichier))
                {
                    EnregistrerXML(s, value);
                }
            }

            // on verifie si le fichier ne viendrait pas de identifiant de connexion par defaut
            // si c'est le cas, on le supprime du dossier par defaut                
            string cheminFichierDossierMySystemDefaut = PathHelper.Combiner(_Configuration.GetCheminDossierMySystemDefaut(), _NOM_FICHIER_IDENTIFIANT_CONNEXION);
            if (FileHelper.IsFichierExiste(cheminFichierDossierMySystemDefaut))
            {
                // The default file is deleted under a write lock so it is not removed while
                // another reader holds it.
                using (LockerFichier locker = new LockerFichier(cheminFichierDossierMySystemDefaut, false))
                {
                    FileHelper.SupprimerFichier(cheminFichierDossierMySystemDefaut);
                }
            }

            ret = RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }

    /// <summary>
    /// Charger les proprietes onedrive
    /// </summary>
    /// <returns>retour</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerProprietesOneDrives()
    {
        RetourAvecErreur<GroupePersistantBinaire> ret;

        // The in-process lock serialises loading and saving of these properties, so a load cannot
        // interleave with a save made through this service.
        lock (LockOneDrive)
        {
            try
            {
                string cheminDossierMySystem;
                // on verifie que le chemin du fichier de configuration soit valide
                if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                {
                    ret = new RetourAvecErreur<GroupePersistantBinaire>(null, false, Traduction.rs_CheminMySystemInvalide);
                }
                else
                {
                    GroupePersistantDico donneePersistante = new GroupePersistantDico(StringResources.GetString(-2049168911));

                    // charchement valeur via le chemin configuration personnalise
                    cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();
                    string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_ONE_DRIVE);
                    // As with the login identifier, the personalised file is read first and the
                    // default file is read only when the personalised one does not exist.
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        // on lock le fichier en lecture et on le charge
                        using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                        {
                            RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                            if (!retChargement.IsOperationReussie)
                            {
                                ret = new RetourAvecErreur<GroupePersistantBinaire>(retChargement);
                                return ret;
                            }
                        }
                    }
                    else
                    {
                        // charger les valeurs depuis le dossier configuration par defaut
                        cheminDossierMySystem = _Configuration.GetCheminDossierMySystemDefaut();
                        cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_ONE_DRIVE);
                        if (FileHelper.IsFichierExiste(cheminFichier))
                        {
                            // on lock le fichier en lecture et on le charge
                            using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                            {
                                RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                                if (!retChargement.IsOperationReussie)
                                {
                                    ret = new RetourAvecErreur<GroupePersistantBinaire>(retChargement);
                                    return ret;
                                }
                            }
                        }
                    }

                    ret = RetourAvecErreurHelper.Create(donneePersistante.ToGroupePersistantBinaire());
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                ret = new RetourAvecErreur<GroupePersistantBinaire>(e);
            }
        }

        return ret;
    }

    /// <summary>
    /// Enregistrer les proprietes onedrive
    /// </summary>
    /// <param name="value">valeur</param>
    /// <returns>retour</returns>
    public override RetourAvecErreur EnregistrerProprietesOneDrives(GroupePersistantBinaire value)
    {
        RetourAvecErreur ret;
        // Saving takes the same lock object as ChargerProprietesOneDrives, so a concurrent load
        // waits for the write to finish.
        lock (LockOneDrive)
        {
            try
            {
                string cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();
                // on verifie que le dossier de configuration initial existe sinon on le cree
                if (!DirectoryHelper.IsDossierExiste(cheminDossierMySystem))
                {
                    DirectoryHelper.CreerDossier(cheminDossierMySystem);
                }
                // on enregistre la nouvelle valeur
                string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_ONE_DRIVE);
                using (LockerFichier locker = new LockerFichier(cheminFichier, false))
                {
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        FileHelper.SupprimerFichier(cheminFichier);
                    }

                    using (var s = GetStreamEnregistrer(cheminFichier))
                    {
                        EnregistrerXML(s, value);
                    }
                }

                ret = RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                ret = new RetourAvecErreur(e);
            }
        }

        return ret;
    }

    /// <summary>
    /// Charger les tokens OAuth
    /// </summary>
    /// <returns>retour</returns>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTokensOAuth()
    {
        RetourAvecErreur<GroupePersistantBinaire> ret;

        lock (LockConfigOAuth)
        {
            try
            {
                string cheminDossierMySystem;
                // on verifie que le chemin du fichier de configuration soit valide
                if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
                {
                    ret = new RetourAvecErreur<GroupePersistantBinaire>(null, false, Traduction.rs_CheminMySystemInvalide);
                }
                else
                {
                    GroupePersistantDico donneePersistante = new GroupePersistantDico(StringResources.GetString(-2049121193));

                    // charchement valeur via le chemin configuration personnalise
                    cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();
                    string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_OAUTH);
                    // Tokens are read only from the personalised folder, with no fallback to the
                    // default folder. A missing file gives an empty group as a success.
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        // on lock le fichier en lecture et on le charge
                        using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                        {
                            RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                            if (!retChargement.IsOperationReussie)
                            {
                                ret = new RetourAvecErreur<GroupePersistantBinaire>(retChargement);
                                return ret;
                            }
                        }
                    }
                    

                    ret = RetourAvecErreurHelper.Create(donneePersistante.ToGroupePersistantBinaire());
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                ret = new RetourAvecErreur<GroupePersistantBinaire>(e);
            }
        }

        return ret;
    }

    /// <summary>
    /// Enregistrer les tokens OAuth
    /// </summary>
    /// <param name="value">valeur</param>
    /// <returns>retour</returns>
    public override RetourAvecErreur EnregistrerTokensOAuth(GroupePersistantBinaire value)
    {
        RetourAvecErreur ret;
        // Saving takes the same lock object as ChargerTokensOAuth, so a concurrent load
        // waits for the write to finish.
        lock (LockConfigOAuth)
        {
            try
            {
                string cheminDossierMySystem = _Configuration.GetCheminDossierMySystemPersonnalise();
                // on verifie que le dossier de configuration initial existe sinon on le cree
                if (!DirectoryHelper.IsDossierExiste(cheminDossierMySystem))
                {
                    DirectoryHelper.CreerDossier(cheminDossierMySystem);
                }
                // on enregistre la nouvelle valeur
                string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_OAUTH);
                using (LockerFichier locker = new LockerFichier(cheminFichier, false))
                {
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        FileHelper.SupprimerFichier(cheminFichier);
                    }

                    using (var s = GetStreamEnregistrer(cheminFichier))
                    {
                        EnregistrerXML(s, value);
                    }
                }

                ret = RetourAvecErreur.OperationReussie;
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                ret = new RetourAvecErreur(e);
            }
        }

        return ret;
    }       

    /// <summary>
    /// Charger les proprietes center
    /// </summary>
    /// <returns>retour</returns>
    public override RetourAvecErreur<string> ChargerProprietesCenter()
    {
        RetourAvecErreur<string> ret;

        try
        {
            // on verifie que le chemin du fichier de configuration soit valide
            if (string.IsNullOrEmpty(_Configuration.CheminMySystem) || !DirectoryHelper.IsDossierExiste(_Configuration.CheminMySystem))
            {
                // The result is an empty string with a failure flag, not a null value.
                ret = new RetourAvecErreur<string>(string.Empty, false, Traduction.rs_CheminMySystemInvalide);
                return ret;
            }

            // The central-server properties are read from and written to the default folder only,
            // never the personalised one.
            string cheminDossierMySystem = _Configuration.GetCheminDossierMySystemDefaut();
            string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_CENTER);

            if (FileHelper.IsFichierExiste(cheminFichier))
            {
                // on lock le fichier en lecture et on le charge
                using (LockerFichier locker = new LockerFichier(cheminFichier, true))
                {
                    GroupePersistantDico donneePersistante = new GroupePersistantDico(StringResources.GetString(-2049120576));

                    RetourAvecErreur retChargement = ChargerXML(cheminFichier, donneePersistante);
                    if (!retChargement.IsOperationReussie)
                    {
                        ret = new RetourAvecErreur<string>(retChargement);
                    }
                    else
                    {
                        // The value is read under the same key that EnregistrerProprietesCenter
                        // writes.
                        ret = RetourAvecErreurHelper.Create(donneePersistante.GetProprieteAndRemove(StringResources.GetString(-2049119723)));
                    }
                }
            }
            else
            {
                // A missing file is not an error; it yields an empty string as a success.
                ret = RetourAvecErreurHelper.Create(string.Empty);
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur<string>(e);
        }

        return ret;
    }

    /// <summary>
    /// Enregistrer les proprietes center
    /// </summary>
    /// <param name="value">valeur</param>
    /// <returns>retour</returns>
    public override RetourAvecErreur EnregistrerProprietesCenter(string value)
    {
        RetourAvecErreur ret;

        try
        {
            string cheminDossierMySystem = _Configuration.GetCheminDossierMySystemDefaut();

            if (!DirectoryHelper.IsDossierExiste(cheminDossierMySystem))
            {
                DirectoryHelper.CreerDossier(cheminDossierMySystem);
            }

            string cheminFichier = PathHelper.Combiner(cheminDossierMySystem, _NOM_FICHIER_CENTER);

            using (LockerFichier locker = new LockerFichier(cheminFichier, false))
            {
                if (FileHelper.IsFichierExiste(cheminFichier))
                {
                    FileHelper.SupprimerFichier(cheminFichier);
                }

                using (var s = GetStreamEnregistrer(cheminFichier))
                {
                    // The value is wrapped in a group under a single key, matching what
                    // ChargerProprietesCenter reads back.
                    GroupePersistantDico donneePersistante = new GroupePersistantDico(StringResources.GetString(-2049120576));
                    donneePersistante.AjouterValeur(value, StringResources.GetString(-2049119723));
                    EnregistrerXML(s, donneePersistante);
                }

                ret = RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }
    #endregion

    #region MySystemFichier
    public override RetourAvecErreur RenommerModele(string chemin, string nomModeleInitiale, string nomModeleFinal, int depth)
    {
        RetourAvecErreur ret;

        try
        {
            // Separators are normalised before the path is combined with the project folder, so a
            // relative path written with either separator style resolves under that folder.
            chemin = PathHelper.ChangerSeparateurs(chemin);
            string cheminModele = PathHelper.Combiner(_Configuration.GetCheminDossierProjet(), chemin);

            if (DirectoryHelper.IsDossierExiste(cheminModele))
            {
                // Depth 0 uses a fixed suffix, and any other depth formats the depth into the
                // suffix. This lets each depth level have its own file next to the others.
                string suffix = depth == 0 ? StringResources.GetString(-2049120143) : string.Format(StringResources.GetString(-2049120064), depth);
                string cheminFichier = PathHelper.Combiner(cheminModele, nomModeleInitiale + suffix);
                string cheminNouveauFichier = PathHelper.Combiner(cheminModele, nomModeleFinal + suffix);

                // There are three candidate suffixes, tried in order. The last one is assigned
                // without checking, so the existence test inside the lock decides whether anything
                // is renamed.
                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    string baseSuffix = depth == 0 ? StringResources.GetString(-2049120147) : string.Format(StringResources.GetString(-2049120131), depth);
                    cheminFichier = PathHelper.Combiner(cheminModele, nomModeleInitiale + baseSuffix);
                    cheminNouveauFichier = PathHelper.Combiner(cheminModele, nomModeleFinal + baseSuffix);
                }

                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    cheminFichier = PathHelper.Combiner(cheminModele, nomModeleInitiale + StringResources.GetString(-2049118389));
                    cheminNouveauFichier = PathHelper.Combiner(cheminModele, nomModeleFinal + StringResources.GetString(-2049118389));
                }

                // The write lock stays held while the model file and its companion files are
                // moved, and it is released when the early return leaves the using block.
                using (LockerFichier l = new LockerFichier(cheminFichier, false))
                {
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        FileHelper.DeplacerFichier(cheminFichier, cheminNouveauFichier);

                        // The companion files are named after the full model file name plus a
                        // suffix, so they are moved only after the new model path is known.
                        string dynamicIdFichier = cheminFichier + StringResources.GetString(-2049118278);
                        string dynamicIdFichierNouveau = cheminNouveauFichier + StringResources.GetString(-2049118278);

                        if (FileHelper.IsFichierExiste(dynamicIdFichier))
                        {
                            FileHelper.DeplacerFichier(dynamicIdFichier, dynamicIdFichierNouveau);
                        }

                        string cheminFichierTouch = cheminFichier + StringResources.GetString(-2049120231);
                        string cheminNouveauFichierTouch = cheminNouveauFichier + StringResources.GetString(-2049120231);

                        // The touch file gets its own write lock, nested inside the lock on the
                        // model file.
                        using (LockerFichier l2 = new LockerFichier(cheminFichierTouch, false))
                        {
                            if (FileHelper.IsFichierExiste(cheminFichierTouch))
                            {
                                FileHelper.DeplacerFichier(cheminFichierTouch, cheminNouveauFichierTouch);
                            }
                        }

                        if (depth > 0)
                        {
                            // Each call renames the variant for the current depth, then recurses
                            // with depth - 1 until depth 0 is handled. For example, depth 2
                            // renames the depth-2, depth-1 and depth-0 variants in that order. If
                            // a lower variant is missing, that call returns the "model not found"
                            // error and the higher variants stay renamed.
                            ret = RenommerModele(chemin, nomModeleInitiale, nomModeleFinal, depth - 1);
                        }
                        else
                        {
                            ret = RetourAvecErreur.OperationReussie;
                        }

                        return ret;
                    }
                }
            }

            // This is reached when the project folder is missing or when none of the candidate
            // model files exists.
            ret = new RetourAvecErreur(false, string.Format(Traduction.rs_ModeleExistePasProjet, nomModeleInitiale, chemin, _Configuration.NomProjet));
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }

    public override RetourAvecErreur RenommerConnexion(string chemin, string nomConnexionInitiale, string nomConnexionFinal)
    {
        RetourAvecErreur ret;

        try
        {
            chemin = PathHelper.ChangerSeparateurs(chemin);
            string cheminConnexion = PathHelper.Combiner(_Configuration.GetCheminDossierProjet(), chemin);

            if (DirectoryHelper.IsDossierExiste(cheminConnexion))
            {
                // The companion file still lives inside the folder under its initial name, so both
                // paths use nomConnexionInitiale as the folder. Only the file name changes here,
                // and the folder itself is renamed afterwards.
                string cheminFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionInitiale + StringResources.GetString(-2049170074));
                string cheminNouveauFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionFinal + StringResources.GetString(-2049170074));

                // If the first connection file name is absent, the alternative suffixes are tried.
                // The last candidate is not checked here.
                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    cheminFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionInitiale + StringResources.GetString(-2049170054));
                    cheminNouveauFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionFinal + StringResources.GetString(-2049170054));
                }
                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    cheminFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionInitiale + StringResources.GetString(-2049118315));
                    cheminNouveauFichier = PathHelper.Combiner(cheminConnexion, nomConnexionInitiale, nomConnexionFinal + StringResources.GetString(-2049118315));
                }

                // Inside the lock, the file rename only happens if the chosen candidate exists.
                // The folder moves below run even when no file was found.
                using (LockerFichier l = new LockerFichier(cheminFichier, false))
                {
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        FileHelper.DeplacerFichier(cheminFichier, cheminNouveauFichier);

                        string dynamicIdFichier = cheminFichier + StringResources.GetString(-2049118278);
                        string dynamicIdFichierNouveau = cheminNouveauFichier + StringResources.GetString(-2049118278);

                        if (FileHelper.IsFichierExiste(dynamicIdFichier))
                        {
                            FileHelper.DeplacerFichier(dynamicIdFichier, dynamicIdFichierNouveau);
                        }
                    }

                    // The folder goes through an intermediate name (final name plus a suffix)
                    // before reaching its final name. A direct move could fail when the two names
                    // differ only in letter case on a case-insensitive file system, because the
                    // source and target would resolve to the same folder.
                    DirectoryHelper.DeplacerDossier(
                        PathHelper.Combiner(cheminConnexion, nomConnexionInitiale),
                        PathHelper.Combiner(cheminConnexion, nomConnexionFinal + StringResources.GetString(-2049119740)));

                    DirectoryHelper.DeplacerDossier(
                        PathHelper.Combiner(cheminConnexion, nomConnexionFinal + StringResources.GetString(-2049119740)), 
                        PathHelper.Combiner(cheminConnexion, nomConnexionFinal));
                }
            }

            ret = RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }

    public override RetourAvecErreur RenommerDossier(string chemin, string nomDossierInitiale, string nomDossierFinal)
    {
        RetourAvecErreur ret;

        try
        {
            chemin = PathHelper.ChangerSeparateurs(chemin);
            string cheminNomDossier = PathHelper.Combiner(_Configuration.GetCheminDossierProjet(), chemin);

            if (DirectoryHelper.IsDossierExiste(cheminNomDossier))
            {
                // As for connections, the file is renamed inside the folder that still has its
                // initial name, before that folder is moved.
                string cheminFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierInitiale + StringResources.GetString(-2049118334));
                string cheminNouveauFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierFinal + StringResources.GetString(-2049118334));

                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    cheminFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierInitiale + StringResources.GetString(-2049118322));
                    cheminNouveauFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierFinal + StringResources.GetString(-2049118322));
                }
                if (!FileHelper.IsFichierExiste(cheminFichier))
                {
                    cheminFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierInitiale + StringResources.GetString(-2049118315));
                    cheminNouveauFichier = PathHelper.Combiner(cheminNomDossier, nomDossierInitiale, nomDossierFinal + StringResources.GetString(-2049118315));
                }

                using (LockerFichier l = new LockerFichier(cheminFichier, false))
                {
                    if (FileHelper.IsFichierExiste(cheminFichier))
                    {
                        FileHelper.DeplacerFichier(cheminFichier, cheminNouveauFichier);
                    }

                    // The folder takes the same two-step route through an intermediate name as in
                    // RenommerConnexion, so a rename that only changes letter case can still
                    // complete.
                    DirectoryHelper.DeplacerDossier(
                        PathHelper.Combiner(cheminNomDossier, nomDossierInitiale),
                        PathHelper.Combiner(cheminNomDossier, nomDossierFinal + StringResources.GetString(-2049119740)));

                    DirectoryHelper.DeplacerDossier(
                        PathHelper.Combiner(cheminNomDossier, nomDossierFinal + StringResources.GetString(-2049119740)),
                        PathHelper.Combiner(cheminNomDossier, nomDossierFinal));
                }
            }

            ret = RetourAvecErreur.OperationReussie;
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            ret = new RetourAvecErreur(e);
        }

        return ret;
    }
    #endregion
}
