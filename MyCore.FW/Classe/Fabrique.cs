using System;
using System.Collections.Concurrent;

namespace MyCore.FW.Classe
{
    /// <summary>
    /// Fabrique par clé (écrite depuis ses appels : chaque programme inscrit par Add la construction de son objet pour
    /// sa clé, par exemple le projet de son produit ; Fabriquer le construit).
    /// </summary>
    public static class Fabrique<TCle, T> where TCle : notnull
    {
        private static readonly ConcurrentDictionary<TCle, Func<TCle, T>> _constructions = new ConcurrentDictionary<TCle, Func<TCle, T>>();

        /// <summary>
        /// Inscrit (ou remplace) la construction de la clé.
        /// </summary>
        public static void Add(TCle cle, Func<TCle, T> construction) => _constructions[cle] = construction;

        /// <summary>
        /// L'objet de la clé ; une clé sans construction inscrite est une erreur interne.
        /// </summary>
        public static T Fabriquer(TCle cle)
        {
            if (!_constructions.TryGetValue(cle, out Func<TCle, T>? construction))
                throw new InterneException($"{typeof(T).Name} : aucune construction inscrite pour {cle}");
            return construction(cle);
        }
    }
}
