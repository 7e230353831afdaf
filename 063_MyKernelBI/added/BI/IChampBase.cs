namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un champ (source, destination ou calculé) d'un gestionnaire de champs : nommé et identifiable.
    /// </summary>
    public interface IChampBase : IIdentifiableModifiable, INom
    {
    }
}
