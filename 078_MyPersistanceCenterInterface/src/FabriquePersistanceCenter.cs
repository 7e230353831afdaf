/*
 * Builds an IPersistanceCenter from a configuration object, using constructor delegates registered
 * beforehand. InitialiserClient stores the delegate for ConfigurationServeur, and
 * InitialiserServeur stores the one for ConfigurationMySystemLocal. Fabriquer chooses a delegate
 * by the runtime type of the configuration it receives. The matching Initialiser call must
 * therefore come before the first Fabriquer call for that kind of configuration, or an
 * InterneException is thrown.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Classe;

namespace MyPersistanceCenter.Interface
{
    public static class FabriquePersistanceCenter
    {
        #region Membres de FabriquePersistanceCenter

        /// <summary>
        /// Process-wide static state; each later Initialiser call replaces the delegate stored
        /// earlier.
        /// </summary>
        private static Func<ConfigurationServeur, string, IPersistanceCenter> _constructeurClient;
        private static Func<ConfigurationMySystemLocal, IPersistanceCenter> _constructeurLocal;

        /// <summary>
        /// Initialise le constructeur.
        /// </summary>
        public static void InitialiserServeur(Func<ConfigurationMySystemLocal, IPersistanceCenter> constructeur)
        {
            _constructeurLocal = constructeur;
        }

        /// <summary>
        /// Initialise le constructeur.
        /// </summary>
        public static void InitialiserClient(Func<ConfigurationServeur, string, IPersistanceCenter> constructeur)
        {
            _constructeurClient = constructeur;
        }

        /// <summary>
        /// nomProjet is passed only to the server delegate; the local delegate receives just the
        /// configuration.
        /// </summary>
        public static IPersistanceCenter Fabriquer(ConfigurationMySystemBase configuration, string nomProjet)
        {
            // A null configuration matches no type pattern and falls to default, so it throws
            // ArgumentOutOfRangeException, as does any configuration type not listed here.
            switch (configuration)
            {
                case ConfigurationServeur configurationServeur:
                    {
                        return _constructeurClient == null
                            ? throw new InterneException("Le constructeur n'est pas initialisé")
                            : _constructeurClient(configurationServeur, nomProjet);
                    }
                case ConfigurationMySystemLocal configurationLocal:
                    {
                        return _constructeurLocal == null
                            ? throw new InterneException("Le constructeur n'est pas initialisé")
                            : _constructeurLocal(configurationLocal);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(configuration), configuration, "Cas inattendu");
            }
        }

        #endregion
    }
}
