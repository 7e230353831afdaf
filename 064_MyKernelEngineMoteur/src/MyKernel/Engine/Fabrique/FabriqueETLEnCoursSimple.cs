using System;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;

namespace MyKernel.Engine.Fabrique
{
    /// <summary>
    /// Fabrique de service pour savoir si un ETL est déjà en cours.
    /// </summary>
    public static class FabriqueETLEnCoursSimple
    {
        /// <summary>
        /// Set once at startup by the host; until Initialiser is called, Creer throws a
        /// NullReferenceException.
        /// </summary>
        private static Func<ConfigurationServeur, IETLEnCoursSimple> _constructeur;

        /// <summary>
        /// Méthode permettant d'initialiser la fabricque.
        /// </summary>
        /// <param name="constructeur">Constructeur d'objet.</param>
        public static void Initialiser(Func<ConfigurationServeur, IETLEnCoursSimple> constructeur)
        {
            _constructeur = constructeur;
        }

        /// <summary>
        /// Each call builds a new service from the registered constructor.
        /// </summary>
        static internal IETLEnCoursSimple Creer(ConfigurationServeur configuration)
        {
            return _constructeur(configuration);
        }
    }
}
