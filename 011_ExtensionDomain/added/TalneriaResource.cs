namespace Extension.Domain.ExtensionTalneria
{
    /// <summary>
    /// Log texts of the Talneria service.
    /// </summary>
    public static class TalneriaResource
    {
        /// <summary>Restart of the first programmation failed: programmation, extension, error.</summary>
        public const string Talneria_RelanceWatchDog_Erreur = "Erreur lors de la relance de la programmation {InitProgrammation} de l'extension {IdExtension} : {Erreur}";
    }
}
