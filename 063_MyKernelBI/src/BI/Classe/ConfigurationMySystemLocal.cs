/*
 * Holds the root folder of a local system and its project name, and derives from that root every
 * file and folder path the system uses. Static methods return fixed relative names, some with a
 * .bin or .xml suffix picked by the storage type. Instance methods prefix those names with
 * CheminMySystem. SetCheminMySystem is the one place that adds the final separator and derives the
 * project name from the folder. Saving writes "MySystemPath" always and "Project" only for TCP/IP
 * execution; Charger reads both back.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized]

public sealed partial class ConfigurationMySystemLocal : ConfigurationMySystemBase, ICopyable, IEnregistrable
{
    /// <summary>
    /// Holds a final separator when set by SetCheminMySystem. Charger and Copy assign it as read,
    /// so GetCheminMySystemNormalise re-adds the separator when needed.
    /// </summary>
    private string _cheminMySystem;
    /// <summary>
    /// Readonly, so only constructors can set it.
    /// </summary>
    private readonly bool _isDisposeDonneeMySystemOnClose;
    private string _nomProjet;
    private EnumStockageMySystem _stockageMySystem;

    /// <summary>
    /// Ce constructeur est utilisée dans l'assemblage pour le log.
    /// </summary>
    public ConfigurationMySystemLocal(EnumProduit produit) : base()
    {
        // True for every product except CyriTiaOne.
        this._isDisposeDonneeMySystemOnClose = produit != EnumProduit.CyriTiaOne;
    }
    /// <summary>
    /// SetCheminMySystem also sets NomProjet from the folder name.
    /// </summary>
    public ConfigurationMySystemLocal(string cheminmysystem, EnumProduit produit) : this(produit)
    {
        this._isDisposeDonneeMySystemOnClose = produit != EnumProduit.CyriTiaOne;

        this.SetCheminMySystem(cheminmysystem);
    }
    /// <summary>
    /// NomProjet is set after the chained constructor, so the given name replaces the one
    /// SetCheminMySystem took from the folder.
    /// </summary>
    public ConfigurationMySystemLocal(string cheminMySystem, string nomProjet, EnumProduit produit) : this(cheminMySystem, produit)
    {
        this.NomProjet = nomProjet;
    }
    /// <summary>
    /// Returns a blank target for Copy: an empty path and the default product.
    /// </summary>
    public override ICopyable CreerInstance()
    {
        return new ConfigurationMySystemLocal(string.Empty, default(EnumProduit));
    }
    #region Propriete
    /// <summary>
    /// Private property used for the "MySystemPath" key; CheminMySystem reads through it.
    /// </summary>
    [ProprieteAutomatized(Cle = "MySystemPath" , ValeurParDefaut = "")]
    private string _MySystemPath
    {
        get => this._cheminMySystem;
        set => this._cheminMySystem = value;
    }

    private bool _IsDisposeDonneeMySystemOnClose()
    {
        return this._isDisposeDonneeMySystemOnClose;
    }

    /// <summary>
    /// Saved only for ExecutionTCPIP, the same rule Enregistrer applies explicitly.
    /// </summary>
    [ProprieteAutomatized(Cle = "Project", ValeurParDefaut = "", ConditionEnregistrer = "args == EnumEnregistrerArgs.ExecutionTCPIP", OrdreEnregistrer = -1)]
    public string NomProjet
    {
        get => this._nomProjet;
        set => this._nomProjet = value;
    }
    public string CheminMySystem =>
        this._MySystemPath;    

    /// <summary>
    /// Not saved. Copy carries it over and Initialiser resets it to Dossier.
    /// </summary>
    [ProprieteAutomatized(ValeurParDefaut = "$EnumStockageMySystem.Dossier$" , IsPersistant = false)]
    public EnumStockageMySystem StockageMySystem
    {
        internal get => _stockageMySystem;
        set => _stockageMySystem = value;
    }
    #endregion
    #region Chemin statique
    private static string _GetNomDossierAlimTraitement()
    {
        return "AlimTraitement";
    }
    /// <summary>
    /// Suffix rule shared by the name helpers below: Binaire gives ".bin" and any other value
    /// ".xml", so Binaire yields "AlimTraitement.bin".
    /// </summary>
    internal static string GetNomFichierStockage(EnumTypeStockageFichier _stockage)
    {
        return "AlimTraitement" + (_stockage == EnumTypeStockageFichier.Binaire ? ".bin" : ".xml");
    }
    private static string _GetNomDossierReporting()
    {
        return "Reporting";
    }
    /// <summary>
    /// Returns the same name as _GetNomDossierReporting; _GetNomSousDossierReporting adds the
    /// storage suffix to it, for example "Reporting.xml".
    /// </summary>
    internal static string GetNomDossierRacine()
    {
        return "Reporting";
    }
    private static string _GetNomSousDossierReporting(EnumTypeStockageFichier _stockage)
    {
        return GetNomDossierRacine() + (_stockage == EnumTypeStockageFichier.Binaire ? ".bin" : ".xml");
    }

    public static string NomFichierCyritiaIniEssential()
    {
        return "Cyritia.ini";
    }

    public static string NomFichierProject(EnumTypeStockageFichier typeStockageMySystem)
    {
        return "Project" + (typeStockageMySystem == EnumTypeStockageFichier.Binaire ? ".bin" : ".xml");
    }

    private static string _GetNomSousDossierSelectionDefaut(EnumTypeStockageFichier stockage)
    {
        return "SelectionDefaut" + (stockage == EnumTypeStockageFichier.Binaire ? ".bin" : ".xml");
    }
    internal static string GetNomFichierDossierTemp(EnumTypeStockageFichier stockage)
    {
        return "ParamDefaut" + (stockage == EnumTypeStockageFichier.Binaire ? ".bin" : ".xml");
    }
    /// <summary>
    /// Folder names end with a separator, so the instance methods can combine them and still return
    /// folder paths.
    /// </summary>
    private static string _GetNomDossierModele()
    {
        return "Modele".InsureSeparatorFinal();
    }
    public static string NomDossierModeleEssential()
    {
        return "ModeleEssential".InsureSeparatorFinal();
    }

    internal static string GetNomDossierImport()
    {
        return "Param".InsureSeparatorFinal();
    }

    internal static string GetNomDossierExecution()
    {
        return "ScriptVersionManager".InsureSeparatorFinal();
    }

    /// <summary>
    /// Two-level relative folder: "ActionScript" inside "ScriptVersionManager".
    /// </summary>
    private static string _GetNomDossierExecutionModele()
    {
        return PathHelper.Combiner(new string[] { "ScriptVersionManager", "ActionScript" }).InsureSeparatorFinal();
    }

    internal static string GetNomDossierCache()
    {
        return "Cache".InsureSeparatorFinal();
    }

    private static string _GetNomDossierCacheModele()
    {
        return PathHelper.Combiner(new string[] { "Cache", "ActionScript" }).InsureSeparatorFinal();
    }

    public static string NomDossierDashboard()
    {
        return PathHelper.Combiner(new string[] { "Dashboard", "Dashboard" }).InsureSeparatorFinal();
    }

    private static string _GetNomDossierRapports()
    {
        return "User".InsureSeparatorFinal();
    }

    internal static string GetNomDossierLogs()
    {
        return "Datamessage".InsureSeparatorFinal();
    }

    private static string _GetNomDossierDiffusionEssential()
    {
        return "DiffusionEssential".InsureSeparatorFinal();
    }

    internal static string GetNomDossierDonneeTemporaire()
    {
        return PathHelper.Combiner(new string[] { "Outil", "Outil" }).InsureSeparatorFinal();
    }

    private static string _GetNomDossierDonneeTemporaireModele()
    {
        return PathHelper.Combiner(new string[] { "Outil", "ActionScript" }).InsureSeparatorFinal();
    }

    private static string _GetNomSousDossierModele()
    {
        return "ActionScript".InsureSeparatorFinal();
    }

    internal static string GetNomDossierArchive()
    {
        return "Archive".InsureSeparatorFinal();
    }

    /// <summary>
    /// Nested under the "Append" data folder rather than directly under the root.
    /// </summary>
    public static string NomDossierDonneeMessenger()
    {
        return PathHelper.Combiner(new string[] { _GetNomDossierDonnee(), "Messenger" }).InsureSeparatorFinal();
    }
    #endregion
    #region Chemin dynamique
    /// <summary>
    /// Each instance method joins CheminMySystem with one of the static names. Folder paths get a
    /// final separator; file paths such as this one do not.
    /// </summary>
    internal string GetCheminFichierMySystem()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierAlimTraitement() });
    }
    internal string GetCheminFichierStockage(EnumTypeStockageFichier _stockage)
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomFichierStockage(_stockage) });
    }
    internal string GetCheminDossierStockage()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierReporting() });
    }
    internal string GetCheminDossierStockageType(EnumTypeStockageFichier _stockage)
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomSousDossierReporting(_stockage) });
    }
    internal string GetCheminFichierCyritiaIni()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, NomFichierCyritiaIniEssential() });
    }
    internal string GetCheminFichierProject(EnumTypeStockageFichier _stockage)
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, NomFichierProject(_stockage) });
    }
    internal string GetCheminFichierType(EnumTypeStockageFichier stockage)
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomSousDossierSelectionDefaut(stockage) });
    }
    /// <summary>
    /// Uses the "Modele" folder, while GetCheminDossierModele below uses "ModeleEssential".
    /// </summary>
    internal string GetCheminDossierTemp()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierModele() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierModele()    
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, NomDossierModeleEssential() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierImport()
    {
        return (PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomDossierImport() }) + PathHelper.GetSeparateurDossier()).InsureSeparatorFinal();
    }
    internal string GetCheminDossierExecution()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomDossierExecution() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierExecutionModele()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierExecutionModele() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierCache()    
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomDossierCache() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierCacheModele()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierCacheModele() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierDashboard()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, NomDossierDashboard() }).InsureSeparatorFinal();    
    }
    internal string GetCheminDossierRapports()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierRapports() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierLogs()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomDossierLogs() }).InsureSeparatorFinal();
    }
    public string CheminDossierDiffusionEssential()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierDiffusionEssential() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierDonneeTemporaire()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, GetNomDossierDonneeTemporaire() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierDonneeTemporaireModele()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierDonneeTemporaireModele() }).InsureSeparatorFinal();
    }
    internal string GetCheminDossierSeparateur()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomSousDossierModele() }).InsureSeparatorFinal();
    }
    private static string _GetNomDossierDonnee()
    {
        return "Append".InsureSeparatorFinal();
    }
    public static string CheminDonneeConfigurationFichier()
    {
        return PathHelper.Combiner(new string[] { _GetNomDossierDonnee(), "Param" }).InsureSeparatorFinal();
    }
    /// <summary>
    /// Three levels: root, then "Append", then "DistributionCenterBe".
    /// </summary>
    public string CheminDossierDistributionCenterBe()
    {
        return PathHelper.Combiner(new string[] { this.CheminDossierDonnee(), "DistributionCenterBe" }).InsureSeparatorFinal();
    }
    public string CheminDossierDonnee()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, _GetNomDossierDonnee() }).InsureSeparatorFinal();
    }
    public string CheminDossierDonneeMessenger()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, NomDossierDonneeMessenger() }).InsureSeparatorFinal();
    }
    /// <summary>
    /// Resolves to root, then "Append", then "Param".
    /// </summary>
    public string CheminDossierDonneeConfigurationFichier()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, CheminDonneeConfigurationFichier() }).InsureSeparatorFinal();
    }
    public string CheminDossierExport()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, "Export" }).InsureSeparatorFinal();
    }
    public string CheminMySystemTemp()
    {
        return PathHelper.Combiner(new string[] { this.CheminMySystem, "Temp" }).InsureSeparatorFinal();
    }
    /// <summary>
    /// An empty path, or one made only of separators, leaves NomProjet empty. Any other path takes
    /// NomProjet from DirectoryHelper.GetNomDossier on the separator-ended path.
    /// </summary>
    public void SetCheminMySystem(string cheminLocal)
    {
        this._cheminMySystem = cheminLocal.InsureSeparatorFinal();

        if (!string.IsNullOrEmpty(this.CheminMySystem.TrimEnd(PathHelper.GetSeparateurDossier())))
        {
            this.NomProjet = DirectoryHelper.GetNomDossier(this.CheminMySystem);
        }
        else
        {
            this.NomProjet = string.Empty;
        }
    }

    /// <summary>
    /// Re-applies the final separator, since Charger and Copy may store the path without one.
    /// </summary>
    internal string GetCheminMySystemNormalise()
    {
        return this._cheminMySystem.InsureSeparatorFinal();    
    }

    #endregion
    #region Abstract
    public override RetourAvecErreur IsValide()
    {
        // Both failure checks return the same translated message, so a caller cannot tell a
        // missing folder from a folder without a project marker.
        if (!DirectoryHelper.IsDossierExiste(this.CheminMySystem))
        {
            return new RetourAvecErreur(false, Traduction.rs_CheminMySystemInvalide);
        }

        // The workspace is valid if at least one of Project.bin, Project.xml or Cyritia.ini exists
        // in the folder.
        if (!FileHelper.IsFichierExiste(this.GetCheminFichierProject(EnumTypeStockageFichier.Binaire)) &&
            !FileHelper.IsFichierExiste(this.GetCheminFichierProject(EnumTypeStockageFichier.XML)) &&
            !FileHelper.IsFichierExiste(this.GetCheminFichierCyritiaIni()))
        {
            return new RetourAvecErreur(false, Traduction.rs_CheminMySystemInvalide);
        }

        return RetourAvecErreur.OperationReussie;
    }
    /// <summary>
    /// The base call runs Initialiser first, so values missing from the group end up empty rather
    /// than keeping earlier ones. Both values are removed from the group as they are read, and
    /// NomProjet is taken as stored, not derived from the path.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args , bool isChargerDepuisGray)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();

        RetourAvecListErreur res = base.Charger(groupe, args, isChargerDepuisGray);
        if (!res.IsOperationReussie)
        {
            return res;
        }
        this._cheminMySystem = groupe.GetProprieteAndRemove("MySystemPath", null, string.Empty);
        this.NomProjet = groupe.GetProprieteAndRemove("Project", null, string.Empty);

        return retour;
    }
    /// <summary>
    /// Outside ExecutionTCPIP no "Project" entry is written, so a later Charger reads an empty
    /// NomProjet.
    /// </summary>
    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        if (args == EnumEnregistrerArgs.ExecutionTCPIP)
        {
            groupe.AjouterValeur(this.NomProjet, "Project", string.Empty);
        }
        base.Enregistrer(groupe, args);
        groupe.AjouterValeur(this._cheminMySystem, "MySystemPath", string.Empty);

    }
    /// <summary>
    /// The base Copy does nothing; the type check throws InterneException for another class. The
    /// path is copied as stored, and NomProjet is copied rather than derived from it.
    /// </summary>
    public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        base.Copy(elementACopier, copyArgs);
        if (!(elementACopier is ConfigurationMySystemLocal configurationLocal))
        {
            throw new InterneException("Impossible de copier un element de type :" + elementACopier.GetType() + " dans un element de type :" + this.GetType());
        }

        this._cheminMySystem = configurationLocal._cheminMySystem;
        this.NomProjet = configurationLocal.NomProjet;
        this.StockageMySystem = configurationLocal.StockageMySystem;
    }
    /// <summary>
    /// Resets the state that Charger and the constructors build on: empty path, empty project and
    /// Dossier storage.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();

        this._cheminMySystem = string.Empty;
        this.NomProjet = string.Empty;
        this.StockageMySystem = EnumStockageMySystem.Dossier;
    }
    #endregion
}
