using MyKernel.BI.PersistanceConfiguration.Interface;

namespace MyKernel.BI.PersistanceConfiguration.Fabrique
{
    /// <summary>
    /// Static factory for the project-side configuration persistence; Initialiser must be called first.
    /// </summary>
    public static class FabriquePersistanceConfigurationProjet
    {
        private static Func<IPersistanceConfigurationProjet> _constructeur;

        public static void Initialiser(Func<IPersistanceConfigurationProjet> constructeur) => _constructeur = constructeur;

        public static IPersistanceConfigurationProjet Fabriquer()
            => (_constructeur ?? throw new InvalidOperationException("Il faut d'abord initialiser le constructeur."))();
    }

    /// <summary>
    /// Static factory for the server-side configuration persistence; Initialiser must be called first.
    /// </summary>
    public static class FabriquePersistanceConfigurationServer
    {
        private static Func<IPersitanceConfigurationServer> _constructeur;

        public static void Initialiser(Func<IPersitanceConfigurationServer> constructeur) => _constructeur = constructeur;

        public static IPersitanceConfigurationServer Fabriquer()
            => (_constructeur ?? throw new InvalidOperationException("Il faut d'abord initialiser le constructeur."))();
    }
}
