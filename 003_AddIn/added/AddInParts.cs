/// <summary>Folder, file and title names of the products the add-in starts.</summary>
internal static partial class ProductPaths
{
    internal const string _nomDossierProduitCyritia = "CyriTia";
    internal const string _nomDossierProduitBuilder = "Builder";
    internal const string _nomDossierAppMessenger = "Messenger";
    internal const string _nomDossierProduitCenter = "Center";
    internal const string _nomExeCyritia = "CyriTia.xlsm";
    internal const string _nomExeBuilder = "Builder.xlsm";
    internal const string _nomExeMessenger = "Messenger4.xlsm";
    internal const string _nomDossierAppData = "Complements";
    internal const string _nomDossierCollecte = "Macros";
    internal const string _prefixBuilder = "Builder";
    private const string _prefixeTitre = "Acme";
    private const string _separateurTitre = " ";
    private const string _suffixeProduitInconnu = "_NA";
}

/// <summary>Names of the ribbon images in the add-in's resources.</summary>
internal sealed partial class ResourceImages
{
    private const string NomRessources = "Builder.AddIn.Properties.Resources";
    private const string CleImage01 = "Image01", CleImage02 = "Image02", CleImage03 = "Image03", CleImage04 = "Image04", CleImage05 = "Image05",
        CleImage06 = "Image06", CleImage07 = "Image07", CleImage08 = "Image08", CleImage09 = "Image09", CleImage10 = "Image10",
        CleImage11 = "Image11", CleImage12 = "Image12", CleImage13 = "Image13", CleImage14 = "Image14", CleImage15 = "Image15",
        CleImage16 = "Image16", CleImage17 = "Image17", CleImage18 = "Image18", CleImage19 = "Image19", CleImage20 = "Image20",
        CleImage21 = "Image21", CleImage22 = "Image22", CleImage23 = "Image23", CleImage24 = "Image24", CleImage25 = "Image25",
        CleImage26 = "Image26", CleImage27 = "Image27";
}

/// <summary>Hider of the ribbon's control names: its called signature only.</summary>
internal static class StringCache
{
    internal static string Get(int id) => string.Empty;
}
