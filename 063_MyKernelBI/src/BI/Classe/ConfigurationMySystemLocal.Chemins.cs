using MyKernel.BI.Persistance.MyEnum;

namespace MyKernel.BI.BI.Classe;

public sealed partial class ConfigurationMySystemLocal
{
    /// <summary>Dossier des tableaux de bord (nom appelé par FilePersistenceService).</summary>
    internal string GetCheminDashboard() => GetCheminDossierDashboard();

    /// <summary>Fichier des utilisateurs (Reporting.xml ou Reporting.bin) selon le stockage.</summary>
    internal string GetCheminFichier(EnumTypeStockageFichier stockage) => GetCheminDossierStockageType(stockage);

    /// <summary>Vrai si le fichier des utilisateurs existe, sous l'un ou l'autre stockage.</summary>
    public bool IsFichierUtilisateurExiste() => MyFile.Data.Helper.FileHelper.IsFichierExiste(GetCheminFichier(EnumTypeStockageFichier.XML))
        || MyFile.Data.Helper.FileHelper.IsFichierExiste(GetCheminFichier(EnumTypeStockageFichier.Binaire));
}
