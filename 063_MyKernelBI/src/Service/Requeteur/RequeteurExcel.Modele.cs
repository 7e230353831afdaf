using System;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class RequeteurExcel
    {
        /// <summary>Le modèle fichier chargé à l'initialisation.</summary>
        private ModeleFichier _modele;

        private readonly DateTime _lancement = DateTime.Now;

        /// <summary>Ce requêteur, dans la liste des opérations en cours du serveur.</summary>
        public TacheEnCours GetTacheEnCours() => new TacheEnCours(null, string.Empty, nameof(RequeteurExcel), _lancement, EnumTypeTache.RequeteExcel, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnCours, 0, string.Empty, string.Empty);
    }
}
