namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Une ligne détaillée de journal (tableaux de bord, diffusions, champs), sérialisée en contrat de données.
    /// </summary>
    public interface IDetailedFields
    {
    }
}
