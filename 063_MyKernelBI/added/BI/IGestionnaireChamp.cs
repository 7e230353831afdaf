namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un propriétaire de champs qui les gère (modèle, report, complément).
    /// </summary>
    public interface IGestionnaireChamp : IChampOwner
    {
    }
}
