namespace GalroVik.FW.MyEnum
{
    /// <summary>
    /// État demandé à une exécution en cours (les trois premières valeurs suivent EnumEtatExecutionProto).
    /// </summary>
    public enum EnumEtatExecution
    {
        Annuler = 0,
        Aucun = 1,
        Pause = 2,
        Reprendre = 3,
        EnAttente = 4,
        Annule = 5,
        Termine = 6,
        AskToContinue = 7,
        Canceled = 8,
        Continue = 9
    }
}
