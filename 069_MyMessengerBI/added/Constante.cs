namespace MyMessenger.BI.BI
{
    /// <summary>
    /// Persistence keys of the messenger's objects (callers: ServeurFTP.Cle).
    /// </summary>
    public static class Constante
    {
        /// <summary>Like the Cle of the kernel's objects (ConteneurCollaboratif, ...), the type's name.</summary>
        public const string CLE_SERVEUR_FTP = "ServeurFTP";
    }
}
