using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using System.Globalization;
using System.Reflection;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using static MyTranslation.FW.Traduction;

namespace MyIdentity.BI.MyEditeur;

public static class Editeur
{
    #region Members attributes

    private static readonly string _company;
    private static readonly string _copyright;
    private static readonly Version _version;
    private static readonly string _versionComplete;
    /// <summary>
    /// Segment placed between the product code folder and the file in every path built by
    /// getCheminHomeProduit.
    /// </summary>
    private static readonly string _sousRepetoireProduitEnMemoire;
    /// <summary>
    /// Maps each product to the code used in names and paths. Indexing it with a product that is
    /// not listed, such as Viewer or MessengerRun, throws KeyNotFoundException, which
    /// GetCodeProduit and GetNomProduit pass on.
    /// </summary>
    private static readonly Dictionary<EnumProduit, string> _listeNomProduit;
    /// <summary>
    /// readonly guards only the reference: code elsewhere can still add or change entries, and
    /// GetChemin reads the current contents.
    /// </summary>
    public static readonly Dictionary<EnumProduit, string> CheminProduits;
    #endregion

    #region Constructors

    static Editeur()
    {
        _sousRepetoireProduitEnMemoire = PathHelper.Combiner(@"..", "cs");

        _listeNomProduit = new()
        {
            {EnumProduit.Data, @"Data"},
            {EnumProduit.Cyritia, @"Cyritia"},
            {EnumProduit.Builder, @"Builder"},
            {EnumProduit.Messenger, @"Messenger"},
            {EnumProduit.Server, @"Analytical"},
            {EnumProduit.ServerCenter, @"AnalyticalCenter"},
            {EnumProduit.Administrator, @"Administrator"},
            {EnumProduit.Page, @"Pages"},
            {EnumProduit.Center, @"ProDesigner_Center"},
            // the command line (081), named as its program installs
            {EnumProduit.TelbeZa, @"TelbeZa"},
        };
       
        // Paths relative to the parent of the assembly folder, with '/' replaced by the platform
        // separator in GetChemin. Center, Viewer and MessengerRun are absent, so GetChemin goes
        // straight to their development path (Center has none).
        CheminProduits = new()
        {
            { EnumProduit.Data, @"bin/Windows/x64/release/Data.exe"},
            { EnumProduit.Cyritia, @"bin/Windows/x64/release/Cyritia.exe"},
            { EnumProduit.Builder, @"bin/Windows/x64/release/Builder.exe"},
            { EnumProduit.Messenger, @"Cs/bin/Windows/x64/release/Messenger.exe"},
            { EnumProduit.Server, @"bin/Windows/x64/release/Analytical.exe"},
            { EnumProduit.ServerCenter, @"bin/Windows/x64/release/AnalyticalCenter.exe"},
            { EnumProduit.Administrator, @"Cs/bin/Windows/x64/release/Administrator.exe"},
            { EnumProduit.Page, @"Cs/bin/Windows/x64/release/Pages.exe"},
        };

        var assembly = Assembly.GetExecutingAssembly();
        var array = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
        if (array.Length != 0)
        {
            _company = ((AssemblyCompanyAttribute)array[0]).Company;
        }
        array = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (array.Length != 0)
        {
            _copyright = ((AssemblyCopyrightAttribute)array[0]).Copyright;
        }

        // Construction du numéro de version
        if (TelbeZaShadowGlobalHelper.IsModeShadow)
        {
            _version = TelbeZaShadowGlobalHelper.VersionShadow;
            // Reads back through the Version property, so _version must be assigned before this
            // line.
            _versionComplete = Editeur.Version.ToString();
        }
        else
        {
            var version = assembly.GetName().Version;
            _version = new(version?.Major ?? 0, version?.Minor ?? 0, version?.Build ?? 0);
            _versionComplete = Editeur.Version.ToString();
            var complement = getComplementVersion();
            if (!string.IsNullOrEmpty(complement))
            {
                // A non-empty complement follows a space; for example, 2.5.1 with complement
                // "beta" gives "2.5.1 beta".
                _versionComplete = $"{VersionComplete} {complement}";
            }
        }
    }

    #endregion

    #region Members vue par l'editeur

    public static string Company => _company;

    public static string Copyright => _copyright;

    public static Version Version => _version;

    public static string VersionComplete => _versionComplete;

    /// <summary>
    /// Keeps the first seven characters of the revision text; Substring throws
    /// ArgumentOutOfRangeException if that text is shorter.
    /// </summary>
    public static string GitRevision => getRevisionLocale().Substring(0, 7);

    public static string TelbeZaStandard => @"TelbeZa_Standard";
    public static string TelbeZaDataStandard => @"TelbeZa_Data_Standard";
    public static string TelbeZaMessengerStandard => @"TelbeZa_Messenger_Standard";
    public static string TypeConnexionClientServeur => @"Type connexion client-serveur";

    #endregion

    #region Méthodes

    public static string GetCodeProduit(EnumProduit produit)
    {
        return _listeNomProduit[produit];
    }
    /// <summary>
    /// Extension form of GetCodeProduit; for example, EnumProduit.Server.GetCode() returns
    /// "Analytical".
    /// </summary>
    public static string GetCode(this EnumProduit produit)
    {
        return GetCodeProduit(produit);
    }

    /// <summary>
    /// Builder without the solution name and with the default Court range gives "Builder Court",
    /// since the suffix is the enum member name.
    /// </summary>
    public static string GetNomProduit(EnumProduit produit, bool isAvecNomSolution, EnumGamme libelleGamme = EnumGamme.Court)
    {
        string nomProduit;

        if (isAvecNomSolution)
        {
            // With a Long range and the solution name this gives "TelbeZa Builder Long".
            nomProduit = $"{Solution} {_listeNomProduit[produit]}";
        }
        else
        {
            nomProduit = _listeNomProduit[produit];
        }

        switch (libelleGamme)
        {
            case EnumGamme.Long:
                nomProduit = nomProduit + " " + getGammeLongue();
                break;
            case EnumGamme.Court:
                nomProduit = nomProduit + " " + GammeCourt;
                break;
            // These two ranges leave the name without a suffix.
            case EnumGamme.Aucun:
            case EnumGamme.IndependantOuServeur:
                break;
            case EnumGamme.NomEditeur:
                // Company is null when there is no company attribute, and concatenation turns null
                // into empty text, leaving a trailing space.
                nomProduit = nomProduit + " " + Company;
                break;
            default:
                // Reached for any EnumGamme value not listed above.
                throw new ArgumentOutOfRangeException(nameof(libelleGamme), libelleGamme, null);
        }

        return nomProduit;
    }
    /// <summary>
    /// A non-empty edition goes between the solution and the product code: Server with "Business"
    /// gives "TelbeZa Business Analytical", while a null or empty edition gives "TelbeZa
    /// Analytical".
    /// </summary>
    public static string GetNomProduitPourFenetre(EnumProduit produit, string edition)
    {
        var produitSolution = Solution;

        if (!string.IsNullOrEmpty(edition))
        {
            produitSolution = $"{produitSolution} {edition}";
        }

        var nomProduit = $"{produitSolution} {_listeNomProduit[produit]}";
        return nomProduit;
    }
    public static string GetNomSolutionEtGammeCourte()
    {
        return $"{Solution} {GammeCourt}";
    }
    public static string GetNomSolutionEtGammeLongue()
    {
        return $"{Solution} {getGammeLongue()}";
    }
    /// <summary>
    /// Gives a fallback relative path per product. Viewer sits under the Server code folder and
    /// MessengerRun under a literal folder name. Data and Cyritia point to a Calque file rather
    /// than an executable. Every other product, Server or Page for instance, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static string getCheminHomeProduit(EnumProduit produit)
    {
        switch (produit)
        {
            case EnumProduit.Data:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Data], _sousRepetoireProduitEnMemoire, @"data\Calque.data");
            case EnumProduit.Cyritia:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Cyritia], _sousRepetoireProduitEnMemoire, @"cyritia\Calque.cyritia");
            case EnumProduit.Builder:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Builder], _sousRepetoireProduitEnMemoire, "bin/Windows/x64/release/Builder.exe");
            case EnumProduit.Viewer:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Server], _sousRepetoireProduitEnMemoire, @"bin/Windows/x64/release/Viewer.exe");
            case EnumProduit.Messenger:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Messenger], _sousRepetoireProduitEnMemoire, @"bin/Windows/x64/release/Messenger.exe");
            case EnumProduit.MessengerRun:
                return PathHelper.Combiner(@"MessengerRun", _sousRepetoireProduitEnMemoire, @"Cs/bin/Windows/x64/release/Pageruns.exe");
            case EnumProduit.Administrator:
                return PathHelper.Combiner(_listeNomProduit[EnumProduit.Administrator], _sousRepetoireProduitEnMemoire, @"Cs/bin/Windows/x64/release/Administrator.exe");
            default:
                throw new ArgumentOutOfRangeException(nameof(produit));
        }
    }
    public static string GetChemin(EnumProduit produit)
    {
        // Takes the folder holding this assembly from its CodeBase URI, then moves to its parent,
        // to which CheminProduits entries are relative.
        var cheminRacine = PathHelper.GetNomDossier(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        cheminRacine = DirectoryHelper.GetNomCompletDossierParent(cheminRacine);
        // A product with no entry gets an empty relative path, and the length test below uses that
        // to skip the existence check.
        var cheminDossier = CheminProduits.TryGetValue(produit, out var cheminInstalle) ? cheminInstalle : string.Empty;
        var cheminAppli = PathHelper.Combiner(cheminRacine ?? string.Empty, cheminDossier).Replace(@"/", PathHelper.GetSeparateurDossier().ToString());
        if (cheminDossier.Length != 0 && FileHelper.IsFichierExiste(cheminAppli))
        {
            return cheminAppli;
        }
        // Two more parents put the fallback root three levels above the assembly folder: an
        // assembly in /a/b/c/d checks /a/b/c first and falls back under /a.
        cheminRacine = DirectoryHelper.GetNomCompletDossierParent(cheminRacine);
        cheminRacine = DirectoryHelper.GetNomCompletDossierParent(cheminRacine);
        // Throws for products getCheminHomeProduit does not handle, even when they have a
        // CheminProduits entry, such as Server whose installed file is missing. The fallback path
        // is returned without checking that it exists.
        cheminDossier = getCheminHomeProduit(produit);
        return PathHelper.Combiner(cheminRacine ?? string.Empty, cheminDossier).Replace(@"/", PathHelper.GetSeparateurDossier().ToString());
    }
    public static string GetCheminService()
    {
        // Relative to the assembly folder itself, not to its parent as in GetChemin.
        var cheminRacine = PathHelper.GetNomDossier(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
        return PathHelper.Combiner(cheminRacine, getNomAppliServeur()).Replace(@"/", PathHelper.GetSeparateurDossier().ToString());
    }
    public static string GetDateCompilation()
    {
        // When CompileDateTime begins with "??", the date is the entry assembly file's last write
        // time. Otherwise the text is parsed with the invariant full date/time pattern "F", and
        // ParseExact throws FormatException on a mismatch.
        if (CompileDateTime.Substring(0,2).Equals(@"??", StringComparison.Ordinal))
        {
            return TransformerDateEnTexte(GetDateCompilationCodeEnCours());
        }

        return TransformerDateEnTexte(DateTime.ParseExact(CompileDateTime, "F", CultureInfo.InvariantCulture));
    }
    private static DateTime GetDateCompilationCodeEnCours()
    {
        return new FileInfo(Assembly.GetEntryAssembly().Location).LastWriteTime;
    }
    private static string TransformerDateEnTexte(DateTime date)
    {
        // Short date and short time in the current culture, joined by a space.
        return date.ToShortDateString() + @" " + date.ToShortTimeString();
    }
    public static string GetLibelle(this EnumProduit produit)
    {
        try
        {
            // Any exception, such as a product missing from _listeNomProduit, yields the enum name
            // plus an underscore, for example "Viewer_".
            return GetNomProduit(produit, true, EnumGamme.Court);
        }
        catch
        {
            return produit + @"_";
        }
    }
    public static string GetCheminDossierBasesServeur()
    {
        return AppDataHelper.GetCheminTelbeZaApp();
    }

    public static bool IsEditeurFreemium => false;

    #endregion

    #region Méthode privées

    private static string getComplementVersion()
    {
        return @"";
    }

    #endregion

    #region Mot clé CVS

    public static string CompileDateTime => @"??";

    private static string getRevisionLocale()
    {
        return @"$WCRANGE$";
    }

    /// <summary>
    /// The enum member name, so every solution-prefixed name built here starts with "TelbeZa".
    /// </summary>
    public static string Solution => EnumSolution.TelbeZa.ToString();

    public static string NomServiceServer => @"TelbeZa_Analytical_Service";

    private static string getNomAppliServeur()
    {
        return @"Cs/bin/Windows/x64/release/ServiceServer.exe";
    }

    private static string getGammeLongue()
    {
        return EnumGamme.Long.ToString();
    }

    public static string GammeCourt => EnumGamme.Court.ToString();

    #endregion
}
