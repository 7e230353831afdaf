using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Textes des étiquettes de calcul.
    /// </summary>
    public static class TexteHelper
    {
        /// <summary>
        /// Le nom entouré de son préfixe et de son suffixe ; un nom vide donne un texte vide.
        /// </summary>
        public static string Vide(string nom, string prefixe, string suffixe) => string.IsNullOrEmpty(nom) ? string.Empty : prefixe + nom + suffixe;
    }

    /// <summary>
    /// Les compléments d'énumération du moteur des sources locales.
    /// </summary>
    public static class MoteurNonSQLHelper
    {
        /// <summary>
        /// L'énumération telle quelle, ou la seule valeur fabriquée si elle est vide.
        /// </summary>
        public static IEnumerable<T> EnumererAvecUneValeur<T>(this IEnumerable<T> enumeration, Func<T> creerValeur)
        {
            var isVide = true;
            foreach (var element in enumeration)
            {
                isVide = false;
                yield return element;
            }

            if (isVide)
            {
                yield return creerValeur();
            }
        }

        /// <summary>
        /// Les enregistrements lus une fois, et les colonnes à conserver : celles de destination quand ils portent des
        /// colonnes d'aide (filtres, sources, formules internes), toutes sinon.
        /// </summary>
        public static RetourAvecErreur<List<Enregistrement>> SupprimerChampInutile(this IReadOnlyPreparationMoteurNonSQL preparation, IEnumerable<Enregistrement> enregistrements, int nbChampTotal, out int[] colonnesAConserver)
        {
            var liste = enregistrements.ToList();
            var nbColonnes = liste.Count == 0 ? 0 : liste[0].Count;
            colonnesAConserver = nbColonnes > nbChampTotal && preparation.IndexChampDestDansRequete.Count >= nbChampTotal
                ? preparation.IndexChampDestDansRequete.Take(nbChampTotal).ToArray()
                : Enumerable.Range(0, nbColonnes).ToArray();
            return RetourAvecErreurHelper.Create(liste);
        }
    }
}

namespace MyKernel.BI.Moteur.Classe
{
    /// <summary>
    /// Un enregistrement réduit à ses colonnes conservées, dans l'ordre donné, avec leurs marques
    /// de doublon et ses détails d'agrégation.
    /// </summary>
    public sealed class OptimEnregNonSql
    {
        private readonly int[] _colonnes;
        private readonly Enregistrement _source;

        public OptimEnregNonSql(int[] colonnes, Enregistrement source)
        {
            _colonnes = colonnes;
            _source = source;
        }

        public static implicit operator Enregistrement(OptimEnregNonSql optim)
        {
            var valeurs = new object[optim._colonnes.Length];
            var isDupliqued = new bool[valeurs.Length];
            var nbDupliqued = new int[valeurs.Length];
            for (var i = 0; i < valeurs.Length; i++)
            {
                valeurs[i] = optim._source[optim._colonnes[i]];
                (isDupliqued[i], nbDupliqued[i]) = optim._source.GetIsDupliqued(optim._colonnes[i]);
            }

            return new Enregistrement(valeurs, isDupliqued, nbDupliqued, optim._source.GetDetailsAgregationPourCopy());
        }
    }
}
