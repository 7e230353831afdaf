/*
 * Immutable record of one project load: its state, when it finished, how long it took, and any
 * error message.
 */
using System;

namespace MyServer.Service.Classe
{
    /// <summary>
    /// Tampon de note sur l'état et les caractéristiques du chargement d'un projet au niveau d'un serveur
    /// </summary>
    public sealed record InfoChargementProjetServeur
    {
        public InfoChargementProjetServeur
          (Nullable<MyServer.Service.MyEnum.EnumEtatChargementProjetServeur> etat = null, 
          Nullable<DateTime> dateDernierChargement = null, 
          Nullable<TimeSpan> tempsDernierChargement = null)
        {
            Nullable<MyServer.Service.MyEnum.EnumEtatChargementProjetServeur> valeurEtat = etat;
            // A null etat leaves Etat at the enum's default value, since nothing has set the
            // property yet.
            Etat = valeurEtat.HasValue ? valeurEtat.GetValueOrDefault() : Etat;
            DateDernierChargement = dateDernierChargement;
            TempsDernierChargement = tempsDernierChargement;
        }

        public InfoChargementProjetServeur
          (string messageErreur, Nullable<TimeSpan> tempsDernierChargement = null)
        {
            MessageErreur = messageErreur;
            TempsDernierChargement = tempsDernierChargement;
            // The error constructor always sets the state to EnErreur and stamps the current time;
            // the duration may stay null.
            Etat = MyServer.Service.MyEnum.EnumEtatChargementProjetServeur.EnErreur;
            DateDernierChargement = new Nullable<System.DateTime>(System.DateTime.Now);
        }

        public MyServer.Service.MyEnum.EnumEtatChargementProjetServeur Etat { get; init; }

        public Nullable<DateTime> DateDernierChargement { get; init; }

        public Nullable<TimeSpan> TempsDernierChargement { get; init; }

        public string MessageErreur { get; init; }
    }
}
