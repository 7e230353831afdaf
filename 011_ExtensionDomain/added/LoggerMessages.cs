namespace Extension.Domain.Commun.EmailNotifications
{
    /// <summary>
    /// Log templates of the extension services.
    /// </summary>
    public static class LoggerMessages
    {
        public static class MessageError
        {
            /// <summary>Start of the first programmation failed: programmation, extension, error.</summary>
            public const string message3006 = "Erreur lors du lancement de la programmation {InitProgrammation} de l'extension {IdExtension} : {Erreur}";
        }
    }
}
