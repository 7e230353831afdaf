namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Keys of the builder's managers (ManagerProjetBuilderBase names the group of a
    /// saved model complement), each key its own name.
    /// </summary>
    internal static class ManagerCst
    {
        internal const string ConfigurationTitre = nameof(ConfigurationTitre);
    }
}
