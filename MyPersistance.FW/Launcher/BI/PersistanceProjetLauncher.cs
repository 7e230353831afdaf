namespace MyPersistance.FW.Launcher.BI
{
    /// <summary>
    /// Clé du groupe d'un destinataire de projet (069 IdDestinataireProjet.Cle, lue par DiffusionLocal.CreerUserMessenger).
    /// Sa valeur n'est pas dans l'instantané : la clé est son propre nom.
    /// </summary>
    public static class PersistanceProjetLauncher
    {
        public const string CLE_DEFINITION_TYPENOM = nameof(CLE_DEFINITION_TYPENOM);
    }

    /// <summary>
    /// Clé du groupe d'un destinataire de licence (069 IdDestinataireLicence.Cle). Même règle.
    /// </summary>
    public static class PersistanceProjetLauncherLicence
    {
        public const string NOM_DONNEE_BASE_DEFINITION_TYPE_TYPE = nameof(NOM_DONNEE_BASE_DEFINITION_TYPE_TYPE);
    }
}
