/*
 * Initialiser keeps a factory delegate in static state, and Create later calls it with a server
 * configuration to build an IUtilisateurLicenceSimple.
 */
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.Service.Interface;

namespace MyKernel.BI.Fabrique
{
    public static class FabriqueUtilisateurLicenceSimple
    {
        static Func<ConfigurationServeur, IUtilisateurLicenceSimple>? _constructeur = null;
        public static void Initialiser(Func<ConfigurationServeur, IUtilisateurLicenceSimple> constructeur)
        {
            // A later call replaces the stored delegate.
            _constructeur = constructeur;
        }

        /// <summary>
        /// Create throws NullReferenceException if Initialiser has not run first.
        /// </summary>
        internal static IUtilisateurLicenceSimple Create(ConfigurationServeur parConfigurationServeur) => _constructeur!(parConfigurationServeur);
    }
}
