namespace MyKernel.RUI.Vue.Resources;

/// <summary>
/// The logos, favicons and named icons that FournisseurImages gives the products it lists, as pack
/// URIs of this assembly's image resources (the image files are not in the repository).
/// </summary>
public static class Images
{
    private const string Dossier = "pack://application:,,,/MyKernel.RUI;component/Vue/Resources/Images/";

    public const string LogoHMI = Dossier + nameof(LogoHMI) + ".png";
    public const string LogoIdentity = Dossier + nameof(LogoIdentity) + ".png";
    public const string LogoUpdater = Dossier + nameof(LogoUpdater) + ".png";
    public const string LogoBDD = Dossier + nameof(LogoBDD) + ".png";
    public const string LogoHuTL = Dossier + nameof(LogoHuTL) + ".png";
    public const string LogoPolicy = Dossier + nameof(LogoPolicy) + ".png";
    public const string LogoToolsConsole = Dossier + nameof(LogoToolsConsole) + ".png";
    public const string FaviconHMI = Dossier + nameof(FaviconHMI) + ".ico";
    public const string FaviconIdentity = Dossier + nameof(FaviconIdentity) + ".ico";
    public const string FaviconUpdater = Dossier + nameof(FaviconUpdater) + ".ico";
    public const string FaviconUploader = Dossier + nameof(FaviconUploader) + ".ico";
    public const string FaviconLivraison = Dossier + nameof(FaviconLivraison) + ".ico";
    public const string FaviconEdition = Dossier + nameof(FaviconEdition) + ".ico";
    public const string FaviconConsole = Dossier + nameof(FaviconConsole) + ".ico";
    public const string LogoHMINom = Dossier + nameof(LogoHMINom) + ".png";
    public const string LogoIdentityNom = Dossier + nameof(LogoIdentityNom) + ".png";
    public const string LogoUpdaterNom = Dossier + nameof(LogoUpdaterNom) + ".png";
    public const string LogoUploaderNom = Dossier + nameof(LogoUploaderNom) + ".png";
    public const string LogoTelechargement = Dossier + nameof(LogoTelechargement) + ".png";
    public const string LogoEditionNom = Dossier + nameof(LogoEditionNom) + ".png";
    public const string LogoConsoleNom = Dossier + nameof(LogoConsoleNom) + ".png";
}
