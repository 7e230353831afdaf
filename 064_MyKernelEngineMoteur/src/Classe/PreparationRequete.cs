using System.Collections.Generic;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.Engine.Moteur.Classe
{
    /// <summary>
    /// PreparationRequete.
    /// </summary>
    public sealed class PreparationRequete : IPreparationRequete
    {
        private readonly string _requeteSQL;
        private readonly string _nomRequete;
        private readonly IReadOnlyCollection<Champ> _champs;
        private readonly PreparationMoteurSQL _preparationGener;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="champs">Liste des champs.</param>
        /// <param name="requeteSQL">Requête SQL.</param>
        /// <param name="nomRequete">Nom de la requête.</param>
        /// <param name="preparationGener">Object de preparation du pilote.</param>
        internal PreparationRequete(IReadOnlyCollection<Champ> champs, string requeteSQL, string nomRequete, PreparationMoteurSQL preparationGener)
        {
            _champs = champs;
            _requeteSQL = requeteSQL;
            _nomRequete = nomRequete;
            _preparationGener = preparationGener;
        }

        /// <summary>
        /// Requête SQL.
        /// </summary>
        public string RequeteSQL => _requeteSQL;

        /// <summary>
        /// Nom de la requête générée.
        /// </summary>
        public string NomRequete => _nomRequete;

        /// <summary>
        /// Internal accessors give the engine the fields and the driver preparation without making
        /// them public.
        /// </summary>
        internal IReadOnlyCollection<Champ> TakeChamps()
        {
            return _champs;
        }
        internal PreparationMoteurSQL TakePreparationMoteurSQL()
        {
            return _preparationGener;
        }
    }
}
