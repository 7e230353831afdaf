/*
 * Keeps a factory delegate in static state: Initialiser stores it, and Create calls it with a
 * server configuration to build an ITokenGraphRecuperationSimple.
 */
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.Service.Interface;

namespace MyKernel.BI.Fabrique
{
    public static class FabriqueTokenGraphRecuperationSimple
    {
        static Func<ConfigurationServeur, ITokenGraphRecuperationSimple>? _constructeur = null;
        public static void Initialiser(Func<ConfigurationServeur, ITokenGraphRecuperationSimple> constructeur)
        {
            // A later call replaces the stored delegate.
            _constructeur = constructeur;
        }

        /// <summary>
        /// The null-forgiving operator only hides the warning; calling Create before Initialiser
        /// throws NullReferenceException.
        /// </summary>
        internal static ITokenGraphRecuperationSimple Create(ConfigurationServeur parConfigurationServeur) => _constructeur!(parConfigurationServeur);
    }
}
