using MyKernel.BI.Persistance.MyEnum;

namespace MyKernel.BI.BI.Classe;

public sealed partial class ConfigurationMySystemLocal
{
    /// <summary>Dossier des tableaux de bord (nom appelé par FilePersistenceService).</summary>
    internal string GetCheminDashboard() => GetCheminDossierDashboard();

    /// <summary>Fichier des utilisateurs (Reporting.xml ou Reporting.bin) selon le stockage.</summary>
    internal string GetCheminFichier(EnumTypeStockageFichier stockage) => GetCheminDossierStockageType(stockage);
}
