using System;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Fabrique;

namespace MyKernel.Engine.Moteur.Classe
{
    /// <summary>
    /// Classe qui permet de savoir si un modèle est déjà en cours d'exécution.
    /// </summary>
    public sealed class ServiceETLEnCoursClient : IDisposable
    {
        private readonly IETLEnCoursSimple _etlEnCours;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="configuration">Configuration du serveur.</param>
        public ServiceETLEnCoursClient(ConfigurationServeur configuration)
        {
            _etlEnCours = FabriqueETLEnCoursSimple.Creer(configuration);
        }

        /// <summary>
        /// Méthode permettant de savoir si un modèle est en cours.
        /// </summary>
        /// <param name="modele">Modèle concerné.</param>
        /// <returns>Vrai si le modèle est en cours, faux sinon.</returns>
        public bool IsETLEnCours(Modele modele)
        {
            // A simple load checks only the model itself; a null project sends a null project
            // name.
            if (modele.ChargementETL == MyKernel.BI.BI.MyEnum.EnumChargementETL.AvecETL)
            {
                // RemoteCallback
                return _etlEnCours.IsETLEnCours(modele.GetProjet()?.Nom, modele.Identifiant).Retour;
            }

            // CallBack
            var modelesEnCours = from modeleTmp in modele.ModelesUtilised
                                 where modeleTmp.GetProjet() != null
                                 select (modeleTmp.GetProjet().Nom, modeleTmp.Identifiant);
            // Other loads check each used model that has a project, stopping at the first one
            // running; with none, the result is false.
            return modelesEnCours.Any(IsETLEnCoursCallBack);
        }

        private bool IsETLEnCoursCallBack((string, string) modele)
        {
            return _etlEnCours.IsETLEnCours(modele.Item1, modele.Item2).Retour;
        }

        /// <summary>
        /// Méthode pour disposer l'objet.
        /// </summary>
        public void Dispose()
        {
            // Disposing closes the underlying service, which cannot be used afterwards.
            _etlEnCours.Fermer();
        }
    }
}
