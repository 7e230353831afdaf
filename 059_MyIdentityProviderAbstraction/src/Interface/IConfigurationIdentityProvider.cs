using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentityProvider.Abstraction.Interface
{
    /// <summary>
    /// Base de configuration d'un IdentityProvider
    /// </summary>
    public interface IConfigurationIdentityProvider
    {
        /// <summary>
        /// Type d'Identité Provider configuré
        /// </summary>
        public EnumIdentityProviderType Type { get; }

        /// <summary>
        /// La configuration est elle valide
        /// </summary>
        public bool IsValide();

        /// <summary>
        /// Obtenir les informations de configuration
        /// </summary>
        public string InfoConfiguration();

        /// <summary>
        /// Comparer cette configuration à une autre
        /// </summary>
        /// <param name="configuration">La configuration à comparer</param>
        /// <returns>ture si égales</returns>
        public bool Equals(IConfigurationIdentityProvider configuration);
    }
}
