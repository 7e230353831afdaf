using System;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;

namespace MyKernel.Engine.Fabrique
{
    /// <summary>
    /// Fabrique de service ETL simple.
    /// </summary>
    public static class FabriqueETLSimple
    {
        /// <summary>
        /// The host supplies the concrete ETL implementation here, so the engine does not depend on
        /// it.
        /// </summary>
        private static Func<ConfigurationServeur, IServiceETLCallBack, IETLSimple> _constructeur;

        /// <summary>
        /// Méthode permettant d'initialiser la fabricque.
        /// </summary>
        /// <param name="constructeur">Constructeur d'objet.</param>
        public static void Initialiser(Func<ConfigurationServeur, IServiceETLCallBack, IETLSimple> constructeur)
        {
            _constructeur = constructeur;
        }

        /// <summary>
        /// Méthode pour fabriquer ETLSimple.
        /// </summary>
        /// <param name="configurationServeur">Configuration serveur client.</param>
        /// <param name="callBack">CallBack.</param>
        /// <returns>Etl simple.</returns>
        public static IETLSimple Fabriquer(ConfigurationServeur configurationServeur, IServiceETLCallBack callBack)
        {
            return _constructeur(configurationServeur, callBack);
        }
    }
}
