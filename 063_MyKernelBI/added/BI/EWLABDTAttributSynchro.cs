namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des réglages de synchronisation d'un compte.
    /// </summary>
    public static class EWLABDTAttributSynchro
    {
        public const string SYNCHROAUTO = "SYNCHROAUTO";
    }
}
