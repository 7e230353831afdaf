using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalroVik.FW.Helper;
using Ionic.Zip;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Streaming;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance;

/// <summary>
/// Les membres de la persistance zip que l'instantané n'a pas, écrits sur le modèle des siens : chaque donnée du projet
/// est une entrée de l'archive (XML ou binaire selon son extension), lue et écrite par les mêmes chemins que ceux de la
/// classe (dossier d'import pour les modèles et connexions, dossier des tableaux de bord, dossier de données temporaires
/// pour les publications, ...). Les réglages du projet (serveurs FTP, identifiants de connexion, OneDrive, OAuth, Center,
/// e-mail d'erreur, palettes, audit, traductions) sont des entrées à la racine, sous les noms de fichier de la base.
/// Ce qu'une archive ne tient pas (journaux d'exécution, analyses d'impact, fichiers du serveur) rend l'erreur
/// rs_OperationIndisponibleArchive0, sauf les lectures de journaux et d'historiques, qui rendent une liste vide.
/// </summary>
public sealed partial class ServicePersistanceMySystemZip
{
    private const string _NOM_FICHIER_EMAIL_ERREUR = "EmailErreur{0}.infx";
    private const string _NOM_FICHIER_PALETTES = "Palettes.infx";
    private const string _NOM_FICHIER_AUDIT = "Audit.infx";
    private const string _NOM_FICHIER_TRADUCTIONS = "Traductions.infx";
    private const string _NOM_FICHIER_SAUVEGARDE_UTILISATEURS = "{0}.sauvegarde{1}";
    private const string _EXTENSION_EXPEDITION_DIFFUSION = ".dtbxsnd";
    private const string _EXTENSION_EXECUTION_PROGRAMMATION = ".scdxsnd";
    private const string _CLE_CHEMIN_CENTER = "CheminCenter";
    private const string _CLE_AUDIT_ACTIF = "IsAuditActived";
    private const string _CLE_AUDIT_DUREE = "AuditDureeConservationEnJours";
    private const string _CLE_PROGRAMME = "Programme";
    private const string _CLE_NOM_PROGRAMME = "NomProgramme";
    // balise d'une liste et attribut de sa clé dans le XML qu'écrit ConvertisseurToXML
    private const string _BALISE_LISTE = "Liste";
    private const string _ATTRIBUT_CLE = "Cle";

    #region entrées de l'archive

    /// <summary>
    /// Écrit la donnée sous le nom d'entrée (remplace l'entrée de ce nom) ; le dossier de l'entrée est créé s'il y en a un.
    /// </summary>
    private RetourAvecErreur EcrireEntree(string nomEntree, DonneePersistanteBase donnee, EnumTypeStockageFichier typeStockage)
    {
        try
        {
            return EnregistrerFichier(nomEntree, typeStockage, donnee,
                !string.IsNullOrEmpty(PathHelper.GetNomDossier(SupprimerFinalDoubleSlachSlash(nomEntree))));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// La donnée de l'entrée (binaire si l'extension finit par 'b', XML sinon), de la sorte de sa racine (liste ou groupe),
    /// null quand l'archive ne l'a pas.
    /// </summary>
    private DonneePersistanteBase LireDonnee(string nomEntree)
    {
        nomEntree = SupprimerFinalDoubleSlachSlash(nomEntree);
        if (!_fichierSource.ContainsEntry(nomEntree))
        {
            return null;
        }

        MemoryStream ms = new MemoryStream();
        _fichierSource.Entries.First(e => e.FileName == nomEntree).Extract(ms);
        ms.Seek(0, SeekOrigin.Begin);
        string extension = PathHelper.GetExtension(nomEntree);
        if (!string.IsNullOrEmpty(extension) && extension.Last() == 'b')
        {
            return ChargerBinaire(ms);
        }

        XElement racine = XElement.Load(ms, LoadOptions.PreserveWhitespace);
        if (racine.Name.LocalName != _BALISE_LISTE)
        {
            return ConvertisseurFromXML.GroupeFromXML(racine.CreateReader(), null, false);
        }

        GroupePersistantList liste = new GroupePersistantList((string)racine.Attribute(_ATTRIBUT_CLE));
        ConvertisseurFromXML.RemplirFromXML(liste, racine.CreateReader());
        return liste;
    }

    /// <summary>
    /// Le groupe de l'entrée, null quand l'archive ne l'a pas.
    /// </summary>
    private GroupePersistantDico LireEntree(string nomEntree) => (GroupePersistantDico)LireDonnee(nomEntree);

    /// <summary>
    /// Le groupe de la première entrée présente parmi les noms (le XML avant le binaire), vide si aucune.
    /// </summary>
    private RetourAvecErreur<GroupePersistantBinaire> ChargerEntree(params string[] nomsEntree)
    {
        try
        {
            foreach (string nomEntree in nomsEntree)
            {
                DonneePersistanteBase donnee = LireDonnee(nomEntree);
                if (donnee != null)
                {
                    return RetourAvecErreurHelper.Create(donnee.ToGroupePersistantBinaire());
                }
            }

            return RetourAvecErreurHelper.Create(GroupePersistantBinaire.Empty);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    private static string Dossier(string dossier) => SupprimerFinalDoubleSlachSlash(dossier.InsureSeparatorFinal());

    /// <summary>
    /// Les entrées qui sont dans le dossier (à toute profondeur), le dossier compris.
    /// </summary>
    private List<ZipEntry> GetEntreesDossier(string dossier)
    {
        string prefixe = Dossier(dossier);
        return _fichierSource.Entries.Where(e => e.FileName.StartsWith(prefixe, StringComparison.Ordinal)).ToList();
    }

    /// <summary>
    /// Les fichiers directement dans le dossier dont le nom est nom suivi d'une extension (tous ses niveaux d'héritage).
    /// </summary>
    private List<ZipEntry> GetEntreesFichier(string dossier, string nom)
    {
        string prefixe = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(dossier, nom)) + ".";
        return _fichierSource.Entries.Where(e => !e.IsDirectory && e.FileName.StartsWith(prefixe, StringComparison.Ordinal)
            && e.FileName.IndexOf(PathHelper.BackSlashCorrespondanceModelFile, prefixe.Length, StringComparison.Ordinal) < 0).ToList();
    }

    private RetourAvecErreur Supprimer(IEnumerable<ZipEntry> entrees)
    {
        try
        {
            foreach (ZipEntry entree in entrees.ToList())
            {
                _fichierSource.RemoveEntry(entree);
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
    /// Renomme un item rangé dans son propre dossier (dossierParent/ancien/ancien.ext) : son dossier et les fichiers qui
    /// portent son nom deviennent dossierParent/nouveau/nouveau.ext.
    /// </summary>
    private RetourAvecErreur RenommerItem(string dossierParent, string ancien, string nouveau)
    {
        try
        {
            string ancienDossier = Dossier(PathHelper.Combiner(dossierParent, ancien));
            string nouveauDossier = Dossier(PathHelper.Combiner(dossierParent, nouveau));
            if (_fichierSource.Entries.Any(e => e.FileName.StartsWith(nouveauDossier, StringComparison.Ordinal)))
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, nouveau));
            }

            foreach (ZipEntry entree in GetEntreesDossier(ancienDossier))
            {
                string reste = entree.FileName.Substring(ancienDossier.Length);
                if (reste.StartsWith(ancien + ".", StringComparison.Ordinal))
                {
                    reste = nouveau + reste.Substring(ancien.Length);
                }

                entree.FileName = nouveauDossier + reste;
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
    /// Renomme les fichiers d'un item rangé à plat dans un dossier (dossier/ancien.ext, à tous ses niveaux).
    /// </summary>
    private RetourAvecErreur RenommerFichiers(string dossier, string ancien, string nouveau)
    {
        try
        {
            string prefixe = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(dossier, ancien));
            string nouveauPrefixe = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(dossier, nouveau));
            if (GetEntreesFichier(dossier, nouveau).Any())
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_ImpossibleOuvrirFichier, nouveau));
            }

            foreach (ZipEntry entree in GetEntreesFichier(dossier, ancien))
            {
                entree.FileName = nouveauPrefixe + entree.FileName.Substring(prefixe.Length);
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    private static RetourAvecErreur Indisponible(string operation) =>
        new RetourAvecErreur(false, string.Format(Traduction.rs_OperationIndisponibleArchive0, operation));

    private static RetourAvecErreur<T> Indisponible<T>(string operation) =>
        new RetourAvecErreur<T>(string.Format(Traduction.rs_OperationIndisponibleArchive0, operation), null);

    #endregion

    #region projet

    /// <summary>
    /// Le projet de l'archive : son fichier projet (XML avant binaire), ses publications et, avec isChargerModele, l'arbre
    /// de ses modèles et ses tables de correspondance.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerProjet(EnumProduit produit, bool isChargerModele)
    {
        try
        {
            GroupePersistantDico projet = LireEntree(ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.XML))
                                          ?? LireEntree(ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.Binaire));
            if (projet == null)
            {
                return new RetourAvecErreur<GroupePersistantBinaire>(
                    string.Format(Traduction.rs_FichierNexistePas, ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.XML)), null);
            }

            RetourAvecErreur<GroupePersistantBinaire> publications = ChargerDossiersPublied();
            if (!publications.IsOperationReussie)
            {
                return publications;
            }

            if (!publications.Retour.IsEmpty())
            {
                projet.Add(publications.Retour.ToGroupePersistantList());
            }

            if (isChargerModele)
            {
                RetourAvecErreur retour = ChargerDossierModele(projet);
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                }

                retour = ChargerTablesDeCorrespondance(projet, null);
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<GroupePersistantBinaire>(retour);
                }
            }

            return RetourAvecErreurHelper.Create(projet.ToGroupePersistantBinaire());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex);
        }
    }

    /// <summary>
    /// Une archive est au format courant (Pink) quand elle a son fichier projet ; sans lui, Pink avec l'erreur de chemin.
    /// </summary>
    public override RetourAvecErreur<EnumVersionProjet> GetVersionProjet()
    {
        bool isProjet = _fichierSource.ContainsEntry(ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.XML))
                        || _fichierSource.ContainsEntry(ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.Binaire));
        return isProjet
            ? RetourAvecErreurHelper.Create(EnumVersionProjet.Pink)
            : RetourAvecErreurHelper.CreateAvecErreur(EnumVersionProjet.Pink, Traduction.rs_CheminMySystemInvalide);
    }

    /// <summary>
    /// Les entrées de l'ancien format (Gray) ne sont pas dans une archive : ces chargements rendent un groupe vide.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDossierGray(string pathDossier, string nom) =>
        RetourAvecErreurHelper.Create(GroupePersistantBinaire.Empty);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerDiffusionGray(string cheminDiffusion) =>
        RetourAvecErreurHelper.Create(GroupePersistantBinaire.Empty);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerServeurSMTPGray() =>
        RetourAvecErreurHelper.Create(GroupePersistantBinaire.Empty);

    /// <summary>
    /// Le dictionnaire pathDossier/nom (XML avant binaire) : une liste d'un groupe, vide si l'archive ne l'a pas.
    /// </summary>
    public override RetourAvecErreur<List<GroupePersistantBinaire>> ChargerDictionnaire(string pathDossier, string nom)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerEntree(
            PathHelper.Combiner(pathDossier, nom) + _EXTENSION_DICTIONNAIRE_XML,
            PathHelper.Combiner(pathDossier, nom) + _EXTENSION_DICTIONNAIRE_BIN);
        if (!retour.IsOperationReussie)
        {
            return new RetourAvecErreur<List<GroupePersistantBinaire>>(retour);
        }

        List<GroupePersistantBinaire> dictionnaires = new List<GroupePersistantBinaire>();
        if (!retour.Retour.IsEmpty())
        {
            dictionnaires.Add(retour.Retour);
        }

        return RetourAvecErreurHelper.Create(dictionnaires);
    }

    /// <summary>
    /// Le dictionnaire du projet est l'entrée « Projet » à la racine (ChargerDictionnaire(string.Empty, "Projet") la relit).
    /// </summary>
    public override RetourAvecErreur EnregistrerProjectDictionnaire(GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem) =>
        EcrireEntree(_PROJET + (typeStockageMySystem == EnumTypeStockageFichier.Binaire ? _EXTENSION_DICTIONNAIRE_BIN : _EXTENSION_DICTIONNAIRE_XML),
            groupe.ToGroupePersistantDico(), typeStockageMySystem);

    /// <summary>
    /// Les traductions du projet : un groupe par langue (sa clé est l'identifiant de la langue).
    /// </summary>
    public override RetourAvecErreur EnregistrerProjectInternationalisation(GroupePersistantBinaire groupe) =>
        EcrireEntree(_NOM_FICHIER_TRADUCTIONS, groupe.ToGroupePersistantDico(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionsProjet() => ChargerEntree(_NOM_FICHIER_TRADUCTIONS);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTraductionProjet(string identifiantLangue)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerTraductionsProjet();
        if (!retour.IsOperationReussie || retour.Retour.IsEmpty())
        {
            return retour;
        }

        GroupePersistantDico langue = retour.Retour.ToGroupePersistantDico()[identifiantLangue] as GroupePersistantDico;
        return langue == null
            ? new RetourAvecErreur<GroupePersistantBinaire>(string.Format(Traduction.rs_FichierLangue0Introuvable, identifiantLangue), null)
            : RetourAvecErreurHelper.Create(langue.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Les langues des traductions du projet, par leur identifiant.
    /// </summary>
    public override RetourAvecErreur<Dictionary<string, string>> ChargerLanguesInternationalisation()
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerTraductionsProjet();
        if (!retour.IsOperationReussie)
        {
            return new RetourAvecErreur<Dictionary<string, string>>(retour);
        }

        Dictionary<string, string> langues = new Dictionary<string, string>();
        if (!retour.Retour.IsEmpty())
        {
            foreach (DonneePersistanteBase langue in retour.Retour.ToGroupePersistantDico().Enumerer().OfType<GroupePersistantDico>())
            {
                langues[langue.Cle] = langue.Cle;
            }
        }

        return RetourAvecErreurHelper.Create(langues);
    }

    #endregion

    #region utilisateurs

    private string NomEntreeUtilisateurs(EnumTypeStockageFichier typeStockage) => ConfigurationMySystemLocal.GetNomDossierRacine()
        + (typeStockage == EnumTypeStockageFichier.Binaire ? ConfigurationMySystemLocal.ExtensionFichierProprieteBinaire : ConfigurationMySystemLocal.ExtensionFichierProprieteXML);

    private IEnumerable<GroupePersistantDico> GetEntrees(GroupePersistantDico gestion, string cleListe) =>
        (gestion[cleListe] as GroupePersistantList)?.OfType<GroupePersistantDico>() ?? Enumerable.Empty<GroupePersistantDico>();

    /// <summary>
    /// L'utilisateur retrouvé par son login (isRetrouverViaLogin) ou par son identifiant, sinon (sauf isChargerQueUtilisateur)
    /// le groupe de cet identifiant.
    /// </summary>
    public override RetourAvecErreur<GroupePersistantBinaire> ChargerUtilisateurOuGroupe(string loginOuId, bool isFusionnerFiltre, bool isGray,
        bool isRetrouverViaLogin, bool isChargerQueUtilisateur)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerUtilisateurs(true);
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        GroupePersistantDico gestion = retour.Retour.ToGroupePersistantDico();
        string cle = isRetrouverViaLogin ? Cles.Securite.Utilisateur.Login : GlobalRes.Element_Key;
        GroupePersistantDico trouve = GetEntrees(gestion, GestionUtilisateurs.CleUtilisateurs).FirstOrDefault(u => u.GetPropriete(cle) == loginOuId);
        if (trouve == null && !isChargerQueUtilisateur)
        {
            trouve = GetEntrees(gestion, GestionUtilisateurs.CleGroupes).FirstOrDefault(g => g.GetPropriete(GlobalRes.Element_Key) == loginOuId);
        }

        return trouve == null
            ? new RetourAvecErreur<GroupePersistantBinaire>(string.Format(Traduction.rs_UtilisateurOuGroupe0Introuvable, loginOuId), null)
            : RetourAvecErreurHelper.Create(trouve.ToGroupePersistantBinaire());
    }

    /// <summary>
    /// Les utilisateurs dont l'identifiant est dans idUtilisateurs puis les groupes dont l'identifiant est dans idgroupes.
    /// </summary>
    public override RetourAvecErreur<List<GroupePersistantBinaire>> ChargerGroupes(List<string> idUtilisateurs, List<string> idgroupes, bool isXML)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerUtilisateurs(isXML);
        if (!retour.IsOperationReussie)
        {
            return new RetourAvecErreur<List<GroupePersistantBinaire>>(retour);
        }

        List<GroupePersistantBinaire> trouves = new List<GroupePersistantBinaire>();
        if (retour.Retour.IsEmpty())
        {
            return RetourAvecErreurHelper.Create(trouves);
        }

        GroupePersistantDico gestion = retour.Retour.ToGroupePersistantDico();
        trouves.AddRange(GetEntrees(gestion, GestionUtilisateurs.CleUtilisateurs)
            .Where(u => idUtilisateurs != null && idUtilisateurs.Contains(u.GetPropriete(GlobalRes.Element_Key)))
            .Select(u => u.ToGroupePersistantBinaire()));
        trouves.AddRange(GetEntrees(gestion, GestionUtilisateurs.CleGroupes)
            .Where(g => idgroupes != null && idgroupes.Contains(g.GetPropriete(GlobalRes.Element_Key)))
            .Select(g => g.ToGroupePersistantBinaire()));
        return RetourAvecErreurHelper.Create(trouves);
    }

    /// <summary>
    /// Copie l'entrée des utilisateurs (de chaque forme présente) sous un nom de sauvegarde.
    /// </summary>
    public override RetourAvecErreur BackUpGestionUtilisateurs()
    {
        foreach (EnumTypeStockageFichier typeStockage in new[] { EnumTypeStockageFichier.XML, EnumTypeStockageFichier.Binaire })
        {
            GroupePersistantDico gestion = LireEntree(NomEntreeUtilisateurs(typeStockage));
            if (gestion != null)
            {
                string extension = PathHelper.GetExtension(NomEntreeUtilisateurs(typeStockage));
                RetourAvecErreur retour = EcrireEntree(string.Format(_NOM_FICHIER_SAUVEGARDE_UTILISATEURS, ConfigurationMySystemLocal.GetNomDossierRacine(), extension),
                    gestion, typeStockage);
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// La gestion des utilisateurs d'une archive est au format courant quand elle a l'entrée des utilisateurs.
    /// </summary>
    public override RetourAvecErreur<bool> IsGestionUtilisateurPink() => RetourAvecErreurHelper.Create(
        _fichierSource.ContainsEntry(NomEntreeUtilisateurs(EnumTypeStockageFichier.XML))
        || _fichierSource.ContainsEntry(NomEntreeUtilisateurs(EnumTypeStockageFichier.Binaire)));

    #endregion

    #region réglages du projet

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerServeursFTP() => ChargerEntree(_NOM_FICHIER_FTP);

    public override RetourAvecErreur EnregistrerServeursFTP(GroupePersistantBinaire groupe) =>
        EcrireEntree(_NOM_FICHIER_FTP, groupe.ToDonneePersistante(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerIdentifiantConnexion() => ChargerEntree(_NOM_FICHIER_IDENTIFIANT_CONNEXION);

    public override RetourAvecErreur EnregistrerIdentifiantConnexion(GroupePersistantBinaire groupe) =>
        EcrireEntree(_NOM_FICHIER_IDENTIFIANT_CONNEXION, groupe.ToDonneePersistante(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerProprietesOneDrives() => ChargerEntree(_NOM_FICHIER_ONE_DRIVE);

    public override RetourAvecErreur EnregistrerProprietesOneDrives(GroupePersistantBinaire groupe) =>
        EcrireEntree(_NOM_FICHIER_ONE_DRIVE, groupe.ToDonneePersistante(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerTokensOAuth() => ChargerEntree(_NOM_FICHIER_OAUTH);

    public override RetourAvecErreur EnregistrerTokensOAuth(GroupePersistantBinaire groupe) =>
        EcrireEntree(_NOM_FICHIER_OAUTH, groupe.ToDonneePersistante(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur<GroupePersistantBinaire> ChargerEmailErreurParDefaut(EnumProduit produit) =>
        ChargerEntree(string.Format(_NOM_FICHIER_EMAIL_ERREUR, produit));

    public override RetourAvecErreur EnregistrerEmailErreurParDefaut(GroupePersistantBinaire groupe, EnumProduit produit) =>
        EcrireEntree(string.Format(_NOM_FICHIER_EMAIL_ERREUR, produit), groupe.ToDonneePersistante(), EnumTypeStockageFichier.XML);

    /// <summary>
    /// Le chemin du Center, une valeur de l'entrée Center (vide si l'archive ne l'a pas).
    /// </summary>
    public override RetourAvecErreur<string> ChargerProprietesCenter()
    {
        try
        {
            GroupePersistantDico center = LireEntree(_NOM_FICHIER_CENTER);
            return RetourAvecErreurHelper.Create(center?.GetPropriete(_CLE_CHEMIN_CENTER) ?? string.Empty);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<string>(ex);
        }
    }

    public override RetourAvecErreur EnregistrerProprietesCenter(string cheminCenter)
    {
        GroupePersistantDico center = new GroupePersistantDico(_NOM_FICHIER_CENTER);
        center.AjouterValeur(cheminCenter, _CLE_CHEMIN_CENTER);
        return EcrireEntree(_NOM_FICHIER_CENTER, center, EnumTypeStockageFichier.XML);
    }

    /// <summary>
    /// Les palettes et le thème du projet : deux groupes de l'entrée des palettes (un absent reste null).
    /// </summary>
    public override Task<RetourAvecErreur> EnregistrerPalettesProjet(GroupePersistantBinaire palettesManager, GroupePersistantBinaire themeProjet, Jeton jetonModificateur)
    {
        GroupePersistantDico palettes = new GroupePersistantDico(_NOM_FICHIER_PALETTES);
        if (!palettesManager.IsEmpty())
        {
            palettes.Add(palettesManager.ToGroupePersistantDico());
        }

        if (!themeProjet.IsEmpty())
        {
            palettes.Add(themeProjet.ToGroupePersistantDico());
        }

        RetourAvecErreur retour = EcrireEntree(_NOM_FICHIER_PALETTES, palettes, EnumTypeStockageFichier.XML);
        if (retour.IsOperationReussie)
        {
            // Le thème est aussi la seule entrée des thèmes du projet.
            retour = themeProjet.IsEmpty()
                ? RetourAvecErreur.OperationReussie
                : EcrireEntree(_NOM_FICHIER_THEMES, themeProjet.ToGroupePersistantDico(), EnumTypeStockageFichier.XML);
        }

        return Task.FromResult(retour);
    }

    #endregion

    #region audit

    private GroupePersistantDico LireAudit() => LireEntree(_NOM_FICHIER_AUDIT) ?? new GroupePersistantDico(_NOM_FICHIER_AUDIT);

    private RetourAvecErreur EcrireAudit(bool isActived, int dureeEnJours)
    {
        GroupePersistantDico audit = new GroupePersistantDico(_NOM_FICHIER_AUDIT);
        audit.AjouterValeur(isActived, _CLE_AUDIT_ACTIF);
        audit.AjouterValeur(dureeEnJours, _CLE_AUDIT_DUREE);
        return EcrireEntree(_NOM_FICHIER_AUDIT, audit, EnumTypeStockageFichier.XML);
    }

    public override RetourAvecErreur<bool> GetIsAuditActived() =>
        RetourAvecErreurHelper.Create(LireAudit().GetProprieteAndRemove(_CLE_AUDIT_ACTIF, null, false));

    public override RetourAvecErreur SetIsAuditActived(bool isActived) =>
        EcrireAudit(isActived, GetAuditDureeConservationEnJours().Retour);

    public override RetourAvecErreur<int> GetAuditDureeConservationEnJours() =>
        RetourAvecErreurHelper.Create(LireAudit().GetProprieteAndRemove(_CLE_AUDIT_DUREE, null, 0));

    public override RetourAvecErreur SetAuditDureeConservationEnJours(int auditDureeConservationEnJours) =>
        EcrireAudit(GetIsAuditActived().Retour, auditDureeConservationEnJours);

    public override RetourAvecErreur EnregistrerAuditChamp(List<DetailedFieldLogsDTO> detailedFieldLogsDtos) => Indisponible(nameof(EnregistrerAuditChamp));

    public override RetourAvecErreur EnregistrerAuditDiffusionProgrammation(List<DetailedDistributionLogsDTO> detailedDistributionLogsDtos) =>
        Indisponible(nameof(EnregistrerAuditDiffusionProgrammation));

    public override RetourAvecErreur EnregistrerAuditDashboard(List<DetailedDashboardLogsDTO> detailedDashboardLogsDtos) => Indisponible(nameof(EnregistrerAuditDashboard));

    #endregion

    #region modèles, connexions, dossiers

    /// <summary>
    /// Les informations ETL d'un modèle (la part ETL de sa découpe), à côté de ses fichiers : import/NomDossier/NomItem/NomItem +
    /// ExtensionFichierInfoEtl ; un modèle sans informations ETL n'écrit rien.
    /// </summary>
    public override RetourAvecErreur EnregistrerInfoETLModele(ItemPersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, Jeton jetonModificateur)
    {
        ItemPersistantDico item = DecoupeGroupeItem(groupe, false)[2].Item1;
        if (item.Group == null)
        {
            return RetourAvecErreur.OperationReussie;
        }

        return EcrireEntree(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), item.ItemName, item.ItemId)
                            + ConfigurationMySystemLocal.ExtensionFichierInfoEtl, item.Group, EnumTypeStockageFichier.XML);
    }

    public override RetourAvecErreur RenommerModele(string pathDossier, string ancienNom, string nouveauNom, int niveauHeritage) =>
        RenommerItem(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), pathDossier), ancienNom, nouveauNom);

    public override RetourAvecErreur RenommerConnexion(string pathDossier, string ancienNom, string nouveauNom) =>
        RenommerItem(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), pathDossier), ancienNom, nouveauNom);

    public override RetourAvecErreur RenommerDossier(string pathDossier, string ancienNom, string nouveauNom) =>
        RenommerItem(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), pathDossier), ancienNom, nouveauNom);

    public override RetourAvecErreur SupprimerConnexion(string identifiant, string idParent, string nomDossierParent, string nomConnexion, Jeton jetonModificateur) =>
        Supprimer(GetEntreesDossier(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), nomDossierParent, nomConnexion)));

    public override RetourAvecErreur SupprimerDossier(string identifiant, string idParent, string nomDossierParent, string nomDossier, Jeton jetonModificateur) =>
        Supprimer(GetEntreesDossier(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierImport(), nomDossierParent, nomDossier)));

    /// <summary>
    /// Les fichiers de données du modèle (dossier de configuration des fichiers) copiés sous le nom du nouveau modèle ;
    /// sans dossier de l'ancien, rien n'est copié.
    /// </summary>
    public override RetourAvecErreur CopierFichiersDonneesPourModeleFichier(string nomDossierDataUniqueSource, string nomDossierDataUniqueDest)
    {
        try
        {
            string source = Dossier(PathHelper.Combiner(ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(), nomDossierDataUniqueSource));
            string destination = Dossier(PathHelper.Combiner(ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(), nomDossierDataUniqueDest));
            foreach (ZipEntry entree in GetEntreesDossier(source).Where(e => !e.IsDirectory))
            {
                MemoryStream ms = new MemoryStream();
                entree.Extract(ms);
                string nom = destination + entree.FileName.Substring(source.Length);
                if (_fichierSource.ContainsEntry(nom))
                {
                    _fichierSource.UpdateEntry(nom, ms.ToArray());
                }
                else
                {
                    _fichierSource.AddEntry(nom, ms.ToArray());
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public override RetourAvecErreur RenomerDossierConfigurationSourceModel(string oldIdentifiant, string newIdentifiant) =>
        RenommerItem(ConfigurationMySystemLocal.CheminDonneeConfigurationFichier(), oldIdentifiant, newIdentifiant);

    /// <summary>
    /// Déplace un fichier source de l'archive (dossier de données) vers cheminDestinationMigration ; rend son nouveau nom.
    /// </summary>
    public override RetourAvecErreur<string> DeplacerFichierSource(string nomFichier, string cheminFichierSource, string cheminDestinationMigration)
    {
        try
        {
            string source = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(cheminFichierSource, nomFichier));
            ZipEntry entree = _fichierSource.Entries.FirstOrDefault(e => e.FileName == source);
            if (entree == null)
            {
                return new RetourAvecErreur<string>(null, false, string.Format(Traduction.rs_FichierNexistePas, nomFichier));
            }

            entree.FileName = SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(cheminDestinationMigration, nomFichier));
            return RetourAvecErreurHelper.Create(entree.FileName);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<string>(ex);
        }
    }

    public override RetourAvecErreur SupprimerFichierSource(string nomFichier) =>
        Supprimer(_fichierSource.Entries.Where(e => e.FileName == SupprimerFinalDoubleSlachSlash(nomFichier)));

    #endregion

    #region tables de correspondance

    public override RetourAvecErreur RenommerTableCorrespondance(string ancienNom, string nouveauNom, Jeton jeton) =>
        RenommerFichiers(ConfigurationMySystemLocal.GetNomDossierLogs(), ancienNom, nouveauNom);

    public override RetourAvecErreur SupprimerTableCorrespondance(string tableNom, Jeton jetonModificateur) =>
        Supprimer(GetEntreesFichier(ConfigurationMySystemLocal.GetNomDossierLogs(), tableNom));

    #endregion

    #region publications (diffusions)

    /// <summary>
    /// Les informations d'expédition d'une publication, à côté de son fichier (dossier de données temporaires).
    /// </summary>
    public override RetourAvecErreur EnregistrerInfoExpeditionDiffusion(string nomDiffusion, string nomDossier, GroupePersistantBinaire groupe) =>
        EcrireEntree(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomDossier, nomDiffusion) + _EXTENSION_EXPEDITION_DIFFUSION,
            groupe.ToGroupePersistantDico(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur RenommerDiffusion(string nouveauNomDiffusion, string ancienNomDiffusion, string nomDossier, bool isDossier, string identifiant, Jeton jeton)
    {
        string dossier = PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomDossier);
        return isDossier
            ? RenommerItem(dossier, ancienNomDiffusion, nouveauNomDiffusion)
            : RenommerFichiers(dossier, ancienNomDiffusion, nouveauNomDiffusion);
    }

    public override RetourAvecErreur SupprimerDiffusion(string identifiant, string nomDiffusion, string nomDossier, bool isDossier, string nomDossierDonnees,
        bool isSupprimerDonnees, Jeton jetonModificateur, int numeroHeritageFichier)
    {
        string dossier = PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierDonneeTemporaire(), nomDossier);
        RetourAvecErreur retour = isDossier
            ? Supprimer(GetEntreesDossier(PathHelper.Combiner(dossier, nomDiffusion)))
            : Supprimer(GetEntreesFichier(dossier, nomDiffusion));
        if (retour.IsOperationReussie && isSupprimerDonnees && !string.IsNullOrEmpty(nomDossierDonnees))
        {
            retour = Supprimer(GetEntreesDossier(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDonneeMessenger(), nomDossierDonnees)));
        }

        return retour;
    }

    #endregion

    #region ETL et programmations

    /// <summary>
    /// L'exécution d'un ETL : le fichier que ChargerETL relit à la racine (nom du fichier de l'ETL + extension d'exécution).
    /// </summary>
    public override RetourAvecErreur EnregistrerETLExecution(string nomETL, GroupePersistantBinaire groupe) =>
        EcrireEntree(nomETL + ConfigurationMySystemLocal.ETLPropertyConfigurationFileNameExtension + ConfigurationMySystemLocal.ExtensionFichierExecutionEtlXML,
            groupe.ToGroupePersistantDico(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur RenommerETL(string ancienNom, string nouveauNom, string identifiant) =>
        RenommerFichiers(ConfigurationMySystemLocal.GetNomDossierExecution(), ancienNom, nouveauNom);

    public override RetourAvecErreur SupprimerETL(string nomETL, string identifiant, int niveauHeritage = 0) =>
        Supprimer(GetEntreesFichier(ConfigurationMySystemLocal.GetNomDossierExecution(), nomETL));

    public override RetourAvecErreur EnregistrerProgrammationExecution(string nom, GroupePersistantBinaire groupe) =>
        EcrireEntree(PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierCache(), nom) + _EXTENSION_EXECUTION_PROGRAMMATION,
            groupe.ToGroupePersistantDico(), EnumTypeStockageFichier.XML);

    public override RetourAvecErreur RenommerProgrammation(string ancienNom, string nouveauNom, string identifiant) =>
        RenommerFichiers(ConfigurationMySystemLocal.GetNomDossierCache(), ancienNom, nouveauNom);

    public override RetourAvecErreur SupprimerProgrammation(string nom, string identifiant, Jeton jeton, int niveauHeritage = 0) =>
        Supprimer(GetEntreesFichier(ConfigurationMySystemLocal.GetNomDossierCache(), nom));

    private string NomEntreeProgrammation(string nomProgrammation) => SupprimerFinalDoubleSlachSlash(
        PathHelper.Combiner(ConfigurationMySystemLocal.GetNomDossierCache(), nomProgrammation) + ConfigurationMySystemLocal.ProgrammationPropertyConfigurationFileNameExtension);

    /// <summary>
    /// Ajoute un programme (son identifiant, son nom, sa sorte) à la liste des programmes de la programmation, puis la réécrit.
    /// </summary>
    public override RetourAvecErreur<bool> AjouterProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme, EnumTypeProgramme type, Jeton jeton)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerProgrammation(NomEntreeProgrammation(nomProgrammation), 0);
        if (!retour.IsOperationReussie)
        {
            return new RetourAvecErreur<bool>(retour);
        }

        GroupePersistantDico programmation = retour.Retour.ToGroupePersistantDico();
        GroupePersistantList programmes = programmation.GetGroupeListAndRemove(_CLE_PROGRAMME) ?? new GroupePersistantList(_CLE_PROGRAMME);
        GroupePersistantDico programme = new GroupePersistantDico(_CLE_PROGRAMME);
        programme.AjouterValeur(idProgramme, GlobalRes.Element_Key);
        programme.AjouterValeur(nomProgramme, _CLE_NOM_PROGRAMME);
        programme.AjouterValeur(type, DataPrivateConst.ID_DATA_TYPE);
        programmes.Add(programme);
        programmation.Add(programmes);
        return RetourAvecErreurHelper.Create(EcrireEntree(NomEntreeProgrammation(nomProgrammation), programmation, EnumTypeStockageFichier.XML).IsOperationReussie);
    }

    /// <summary>
    /// Retire de la programmation les programmes de cet identifiant, puis la réécrit.
    /// </summary>
    public override RetourAvecErreur<bool> SupprimerProgrammeToProgrammation(string nomProgrammation, string idProgramme, string nomProgramme, Jeton jeton)
    {
        RetourAvecErreur<GroupePersistantBinaire> retour = ChargerProgrammation(NomEntreeProgrammation(nomProgrammation), 0);
        if (!retour.IsOperationReussie)
        {
            return new RetourAvecErreur<bool>(retour);
        }

        GroupePersistantDico programmation = retour.Retour.ToGroupePersistantDico();
        GroupePersistantList programmes = programmation.GetGroupeListAndRemove(_CLE_PROGRAMME);
        if (programmes != null)
        {
            GroupePersistantList gardes = new GroupePersistantList(_CLE_PROGRAMME);
            gardes.AddRange(programmes.OfType<GroupePersistantDico>().Where(p => p.GetPropriete(GlobalRes.Element_Key) != idProgramme));
            programmation.Add(gardes);
        }

        return RetourAvecErreurHelper.Create(EcrireEntree(NomEntreeProgrammation(nomProgrammation), programmation, EnumTypeStockageFichier.XML).IsOperationReussie);
    }

    #endregion

    #region tableaux de bord

    protected override RetourAvecErreur RenommerDashboard(string nouveauNomDashboard, string ancienNomDashboard, string nomDossier) =>
        RenommerItem(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nomDossier), ancienNomDashboard, nouveauNomDashboard);

    protected override RetourAvecErreur RenommerDashboardDossier(string nouveauNomDashboard, string ancienNomDashboard, string nomDossier) =>
        RenommerItem(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nomDossier), ancienNomDashboard, nouveauNomDashboard);

    public override RetourAvecErreur SupprimerDashboard(string nom, string parent, string identifiant, Jeton jeton, int niveauHeritage = 0) =>
        Supprimer(GetEntreesDossier(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), parent, nom)));

    public override RetourAvecErreur SupprimerDashboardDossier(string nom, string parent, List<string> listIdentifiants, Jeton jeton, string identifiantDashboardDossier) =>
        Supprimer(GetEntreesDossier(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), parent, nom)));

    /// <summary>
    /// Déplace le tableau de bord (son dossier, dashboard/nomDossier) sous nouveauPath.
    /// </summary>
    public override RetourAvecErreur DeplacerDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton) =>
        Deplacer(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nomDossier),
            PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nouveauPath));

    public override RetourAvecErreur DeplacerDossierDashboard(string nomDossier, string nouveauPath, string identifiant, string identifiantNouveauParent, Jeton jeton) =>
        Deplacer(PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nomDossier),
            PathHelper.Combiner(ConfigurationMySystemLocal.NomDossierDashboard(), nouveauPath));

    private RetourAvecErreur Deplacer(string dossier, string nouveauDossier)
    {
        try
        {
            string ancien = Dossier(dossier);
            string nouveau = Dossier(nouveauDossier);
            foreach (ZipEntry entree in GetEntreesDossier(ancien))
            {
                entree.FileName = nouveau + entree.FileName.Substring(ancien.Length);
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
    /// Les fichiers d'un tableau de bord de l'archive portent son nom, non son identifiant : il n'y a rien à renommer.
    /// </summary>
    public override RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard, Jeton jeton) =>
        RetourAvecErreur.OperationReussie;

    #endregion

    #region fichiers

    /// <summary>
    /// Un fichier est présent quand l'archive a l'entrée dossier/cheminFichier.
    /// </summary>
    public override RetourAvecErreur IsFichierExiste(string dossier, string cheminFichier, EnumEmplacementFichier emplacement, GroupePersistantBinaire gpIdentifiantConnexion) =>
        _fichierSource.ContainsEntry(SupprimerFinalDoubleSlachSlash(PathHelper.Combiner(dossier, cheminFichier)))
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, cheminFichier));

    /// <summary>
    /// Un chemin est valide quand une entrée de l'archive est à ce chemin ou dessous.
    /// </summary>
    public override RetourAvecErreur IsCheminValide(string chemin, GroupePersistantBinaire gpIdentifiantConnexion) =>
        _fichierSource.ContainsEntry(SupprimerFinalDoubleSlachSlash(chemin)) || GetEntreesDossier(chemin).Any()
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, string.Format(Traduction.rs_DossierNexistePas, chemin));

    /// <summary>
    /// Un fichier de consolidation est présent quand un fichier du dossier a un nom qui répond au masque (* et ?).
    /// </summary>
    public override RetourAvecErreur IsConsoFichierExiste(string dossier, string masque, GroupePersistantBinaire gpIdentifiantConnexion) =>
        GetEntreesDossier(dossier).Any(e => !e.IsDirectory && System.IO.Enumeration.FileSystemName.MatchesSimpleExpression(masque, PathHelper.GetNomFichier(e.FileName, true)))
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, masque));

    public override RetourAvecErreur<List<GroupePersistantBinaire>> ListerFichiersServeur(string dossierServeur, GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif) =>
        Indisponible<List<GroupePersistantBinaire>>(nameof(ListerFichiersServeur));

    public override RetourAvecErreur<List<GroupePersistantBinaire>> ListerDossiersDashboards(GroupePersistantBinaire gpIdentifiantConnexion, string cheminRelatif) =>
        Indisponible<List<GroupePersistantBinaire>>(nameof(ListerDossiersDashboards));

    #endregion

    #region journaux

    public override RetourAvecErreur EcrireLogExpeditionCSV(LogExpeditionCSV log, bool isAvecBOM) => Indisponible(nameof(EcrireLogExpeditionCSV));

    public override RetourAvecErreur EcrireLogExpeditionErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial) => Indisponible(nameof(EcrireLogExpeditionErrorCSV));

    public override RetourAvecErreur EcrireLogETLCSV(LogETLCSV log, bool isAvecBOM) => Indisponible(nameof(EcrireLogETLCSV));

    public override RetourAvecErreur EcrireLogETLErrorCSV(LogDetailErreur log, bool isAvecBOM, string pathSpecial) => Indisponible(nameof(EcrireLogETLErrorCSV));

    /// <summary>
    /// Une archive ne tient pas de journal : il n'y a rien à vider ni à purger, et aucun historique à lire.
    /// </summary>
    public override RetourAvecErreur ViderJournal(EnumTypeLog typeLog, bool isErreur, bool isAvecBOM) => RetourAvecErreur.OperationReussie;

    public override Task<RetourAvecErreur> PurgeLog() => Task.FromResult(RetourAvecErreur.OperationReussie);

    public override Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GetHistoriqueLancementsFromLogAsync(EnumTypeLog typeLog, string idFilter) =>
        Task.FromResult(GethistoriqueLancementProgrammationFromLog(idFilter));

    public override RetourAvecErreur<List<LogHistoriqueLancement>> GethistoriqueLancementProgrammationFromLog(string idFilter) =>
        RetourAvecErreurHelper.Create(new List<LogHistoriqueLancement>());

    public override Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string idFilter) =>
        Task.FromResult(GethistoriqueLancementProgrammationFromLog(idFilter));

    public override Task<RetourAvecErreur<List<LogDetail>>> GetDetailsFromLogAsync(EnumTypeLog typeLog, string date, string idFilter, bool isProgrammation) =>
        Task.FromResult(RetourAvecErreurHelper.Create(new List<LogDetail>()));

    public override RetourAvecErreur<List<LogDetailErreur>> GetDetailErreursOfObjetFromLog(EnumTypeLog typeLog, string startDateTime, string idFilter, string nomObjet) =>
        RetourAvecErreurHelper.Create(new List<LogDetailErreur>());

    #endregion

    #region impacts et dépendances, cycle de vie du projet sur un serveur

    public override RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string, string)> idChamps) =>
        Indisponible<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactEtDependanceItemsImpacted));

    public override RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles) =>
        Indisponible<Dictionary<string, List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactEtDependanceModeles));

    public override RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres) =>
        Indisponible<ImpactEtDependanceAnalyseDetail>(nameof(GetImpactEtDependanceDetail));

    /// <summary>
    /// Sans analyse d'impact dans une archive, les lecteurs des items impactés restent ceux que l'appelant a.
    /// </summary>
    public override void ChargerImpactsEtDependancesLecteurs(Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>> itemsImpacteds)
    {
    }

    public override RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpacted(IEnumerable<(string idTable, string idChamp)> idChamps) =>
        Indisponible<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactsEtDependancesClasseursImpacted));

    public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>> GetImpactEtDependanceDetailDiffusion(ImpactEtDependanceAnalyseDetailParametres parametres) =>
        Indisponible<IEnumerable<ImpactEtDependanceDetailDiffusion>>(nameof(GetImpactEtDependanceDetailDiffusion));

    public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>> GetImpactEtDependanceDetailTableauDeBord(ImpactEtDependanceAnalyseDetailParametres parametres) =>
        Indisponible<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>(nameof(GetImpactEtDependanceDetailTableauDeBord));

    public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>> GetImpactEtDependanceDetailClasseur(ImpactEtDependanceAnalyseDetailParametres parametres) =>
        Indisponible<IEnumerable<ImpactEtDependanceDetailClasseur>>(nameof(GetImpactEtDependanceDetailClasseur));

    /// <summary>
    /// Une archive n'ouvre pas ses connexions : aucun jeton n'est actualisé.
    /// </summary>
    public override Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet) => Task.FromResult(new List<RetourAvecErreur>());

    public override RetourAvecErreur VerifierObsolescenceElements(string nomProjet) => Indisponible(nameof(VerifierObsolescenceElements));

    public override RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet) => Indisponible(nameof(MiseAJourIdentifiantModele));

    public override RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet) => Indisponible<bool>(nameof(GetModelsToUpdate));

    public override RetourAvecErreur DeclarerFinImportExtension(string nomNomProjet, Jeton jetonModificateur) => Indisponible(nameof(DeclarerFinImportExtension));

    public override RetourAvecErreur DeclarerFinSuppressionExtension(string nomNomProjet, Jeton jetonModificateur) => Indisponible(nameof(DeclarerFinSuppressionExtension));

    #endregion
}
