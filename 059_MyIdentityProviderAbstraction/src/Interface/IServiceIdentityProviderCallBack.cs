using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;

namespace MyIdentityProvider.Abstraction.Interface
{
    /// <summary>
    /// Interface pour gérer les callback d'un chargement du cache des identityProvider
    /// </summary>
    public interface IServiceIdentityProviderCallBack
    {
        /// <summary>
        /// Callback en cas d'erreur
        /// </summary>
        /// <param name="serveur">Adresse du serveur (IP ou nom DNS)</param>
        void OnFaulted(string serveur);

        /// <summary>
        /// Callback au démarrage du chargement du cache
        /// </summary>
        /// <param name="serveur">Adresse du serveur (IP ou nom DNS)</param>
        /// <param name="configurationIdentityProvider">La configuration de l'identity provider associée</param>
        void CallBack_Chargement_Debut(string serveur, IConfigurationIdentityProvider configurationIdentityProvider);

        /// <summary>
        /// Callback pendant le chargement du cache
        /// </summary>
        /// <param name="serveur">Adresse du serveur (IP ou nom DNS)</param>
        /// <param name="configurationIdentityProvider">La configuration de l'identity provider associée</param>
        /// <param name="progression">L'étape de progression en cours</param>
        void CallBack_Chargement_EnCours(string serveur, IConfigurationIdentityProvider configurationIdentityProvider, EnumProgressionChargementCacheIdP progression);

        /// <summary>
        /// Callback à la fin du chargement du cache
        /// </summary>
        /// <param name="serveur">Adresse du serveur (IP ou nom DNS)</param>
        /// <param name="configurationIdentityProvider">La configuration de l'identity provider associée</param>
        /// <param name="infoChargementCacheIdP">Info de chargement du cache</param>
        void CallBack_Chargement_Termine(string serveur, IConfigurationIdentityProvider configurationIdentityProvider, InfoChargementCacheIdentityProvider infoChargementCacheIdP);

        /// <summary>
        /// Callback en cas d'erreur bloquante sur le chargement du cache
        /// </summary>
        /// <param name="serveur">Adresse du serveur (IP ou nom DNS)</param>
        /// <param name="configurationIdentityProvider">La configuration de l'identity provider associée</param>
        /// <param name="message">Message d'erreur</param>
        void CallBack_Chargement_EnErreur(string serveur, IConfigurationIdentityProvider configurationIdentityProvider, string message);
    }
}
