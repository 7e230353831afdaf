/*
 * Holds the server's current project together with a record of its last load: state, time,
 * duration and error message. Every update replaces the whole InfoChargementProjetServeur record
 * instead of editing it, so MessageErreur and Etat always come from the record set last.
 * UpdateProjet marks a successful load, the message overload marks a failure, and the single-state
 * overload changes only the state.
 */
using System;

namespace MyServer.Service.Classe
{
    /// <summary>
    /// Cache pour le projet présent au niveau du serveur
    /// </summary>
    public sealed record CacheProjetServeur
    {
        private InfoChargementProjetServeur infoChargement;

        public CacheProjetServeur(ProjetServeur projet)
        {
            Projet = projet;
            // Every value starts null, so Etat holds the enum's default value until an update sets
            // it.
            infoChargement = new InfoChargementProjetServeur(null, null, null);
        }

        public ProjetServeur Projet { get; private set; }

        /// <summary>
        /// Message d'erreur tamponnée(null si pas d'erreur)
        /// </summary>
        public string MessageErreur
        {
            get
            {
                return infoChargement.MessageErreur;
            }
        }

        /// <summary>
        /// Etat du chargement du projet
        /// </summary>
        public MyServer.Service.MyEnum.EnumEtatChargementProjetServeur Etat
        {
            get
            {
                return infoChargement.Etat;
            }
        }

        public void UpdateProjet(ProjetServeur projetServeur, TimeSpan tempsChargement)
        {
            Projet = projetServeur;
            // The three-value constructor leaves MessageErreur null, so a successful load clears
            // any earlier error.
            infoChargement = new InfoChargementProjetServeur(new Nullable<MyServer.Service.MyEnum.EnumEtatChargementProjetServeur>(MyServer.Service.MyEnum.EnumEtatChargementProjetServeur.Charge), new Nullable<DateTime>(System.DateTime.Now), new Nullable<TimeSpan>(tempsChargement));
        }

        /// <summary>
        /// Mise à jour de l'état du projet
        /// </summary>
        /// <param name="etatChargement"></param>
        public void UpdateEtatChargement(MyServer.Service.MyEnum.EnumEtatChargementProjetServeur etatChargement)
        {
            // The with expression keeps the current record's date, duration and error message and
            // changes only Etat.
            infoChargement = infoChargement with { Etat = etatChargement };
        }

        public void UpdateEtatChargement
          (string messageErreur, Nullable<TimeSpan> tempsChargement = default(Nullable<TimeSpan>))
        {
            infoChargement = new InfoChargementProjetServeur(messageErreur, tempsChargement);
        }
    }
}
