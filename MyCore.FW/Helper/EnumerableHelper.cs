namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Extensions sur les séquences et les collections.
    /// </summary>
    public static partial class EnumerableHelper
    {
        #region Valeur commune
        /// <summary>
        ///     La valeur commune à tous les éléments, ou null si elles diffèrent ou si la séquence est vide.
        /// </summary>
        public static U? GetStructUSiTouteValeurIdentique<T, U>(IEnumerable<T> elements, Func<T, U> selecteur) where U : struct
        {
            bool isPremier = true;
            U valeur = default;
            foreach (T element in elements)
            {
                U courante = selecteur(element);
                if (isPremier) { valeur = courante; isPremier = false; }
                else if (!EqualityComparer<U>.Default.Equals(valeur, courante)) return null;
            }
            return isPremier ? null : valeur;
        }

        public static U? GetNullableUSiTouteValeurIdentique<T, U>(IEnumerable<T> elements, Func<T, U?> selecteur) where U : struct
        {
            bool isPremier = true;
            U? valeur = null;
            foreach (T element in elements)
            {
                U? courante = selecteur(element);
                if (isPremier) { valeur = courante; isPremier = false; }
                else if (!Nullable.Equals(valeur, courante)) return null;
            }
            return valeur;
        }

        public static U GetUSiTouteValeurIdentique<T, U>(IEnumerable<T> elements, Func<T, U> selecteur) where U : class
        {
            bool isPremier = true;
            U valeur = null;
            foreach (T element in elements)
            {
                U courante = selecteur(element);
                if (isPremier) { valeur = courante; isPremier = false; }
                else if (!Equals(valeur, courante)) return null;
            }
            return valeur;
        }
        #endregion

        #region Parcours
        public static void ForEach<T>(this IEnumerable<T> elements, Action<T> action)
        {
            foreach (T element in elements)
                action(element);
        }

        public static IEnumerable<T> ToEnumerable<T>(this T element)
        {
            yield return element;
        }

        /// <summary>
        ///     Les éléments sauf ceux donnés.
        /// </summary>
        public static IEnumerable<T> Sauf<T>(this IEnumerable<T> elements, params T[] exclus) => elements.Where(e => !exclus.Contains(e));

        /// <summary>
        ///     Les éléments sauf le dernier.
        /// </summary>
        public static IEnumerable<T> SaufDernier<T>(this IEnumerable<T> elements) => elements.SkipLast(1);

        public static IEnumerable<T> AjouterEnFin<T>(this IEnumerable<T> elements, params T[] fin) => elements.Concat(fin);

        /// <summary>
        ///     Le seul élément de la séquence, ou la valeur par défaut si elle en a zéro ou plusieurs.
        /// </summary>
        public static T GetPremierSiUnique<T>(this IEnumerable<T> elements)
        {
            List<T> deux = elements.Take(2).ToList();
            return deux.Count == 1 ? deux[0] : default;
        }

        public static int MyIndexOf<T>(this IEnumerable<T> elements, T element)
        {
            int index = 0;
            foreach (T courant in elements)
            {
                if (EqualityComparer<T>.Default.Equals(courant, element))
                    return index;
                index++;
            }
            return -1;
        }

        public static int IndexOf<T>(IEnumerable<T> elements, Func<T, bool> predicat)
        {
            int index = 0;
            foreach (T courant in elements)
            {
                if (predicat(courant))
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        ///     Les éléments (convertis en <typeparamref name="T"/>), du dernier au premier si <paramref name="isDecroissant"/>.
        /// </summary>
        public static IEnumerable<T> EnumererDesc<T>(System.Collections.IEnumerable elements, bool isDecroissant)
        {
            List<T> liste = elements.Cast<T>().ToList();
            if (isDecroissant)
                liste.Reverse();
            return liste;
        }

        /// <summary>
        ///     Parcourt deux séquences ensemble, jusqu'à la fin de la plus courte.
        /// </summary>
        public static IEnumerable<Tuple<T1, T2>> EnumererMultiple<T1, T2>(IEnumerable<T1> premiers, IEnumerable<T2> seconds) => premiers.Zip(seconds, Tuple.Create);

        /// <summary>
        ///     Vrai si la séquence est nulle ou vide.
        /// </summary>
        public static bool IsEnumarableEmpty<T>(this IEnumerable<T> elements) => elements == null || !elements.Any();

        /// <summary>
        ///     Les éléments non nuls.
        /// </summary>
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> elements) where T : class => elements.Where(e => e != null);

        public static IReadOnlyList<T> ToReadOnlyList<T>(this IEnumerable<T> elements) => elements as IReadOnlyList<T> ?? elements.ToList();

        public static HashSet<T> ConvertirEnHashSet<T>(IEnumerable<T> elements) => new HashSet<T>(elements);
        #endregion

        #region Concaténation
        public static string Concatener<T>(this IEnumerable<T> elements, string separateur) => string.Join(separateur, elements);
        public static string Concatener<T>(this IEnumerable<T> elements) => Concatener(elements, Environment.NewLine);

        public static string ConcatenerStruct<T>(this IEnumerable<T> elements, string separateur) where T : struct => string.Join(separateur, elements);
        #endregion

        #region Comparaison
        /// <summary>
        ///     Vrai si les entiers (triés) se suivent sans trou.
        /// </summary>
        public static bool IsContinu(IEnumerable<int> valeurs)
        {
            int? precedente = null;
            foreach (int valeur in valeurs)
            {
                if (precedente.HasValue && valeur != precedente.Value + 1)
                    return false;
                precedente = valeur;
            }
            return true;
        }

        public static bool AreAllEquals<T>(IEnumerable<T> elements) => elements.Distinct().Take(2).Count() <= 1;

        /// <summary>
        ///     Mêmes éléments dans le même ordre.
        /// </summary>
        public static bool AreListPareil<T>(this IReadOnlyList<T> liste1, IReadOnlyList<T> liste2, IEqualityComparer<T> comparateur = null)
        {
            comparateur ??= EqualityComparer<T>.Default;
            if (ReferenceEquals(liste1, liste2))
                return true;
            if (liste1 == null || liste2 == null || liste1.Count != liste2.Count)
                return false;
            for (int i = 0; i < liste1.Count; i++)
                if (!comparateur.Equals(liste1[i], liste2[i]))
                    return false;
            return true;
        }
        #endregion

        #region Ajout
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> elements)
        {
            foreach (T element in elements)
                collection.Add(element);
        }

        /// <summary>
        ///     Ajoute l'élément s'il n'est pas déjà présent ; vrai s'il a été ajouté.
        /// </summary>
        public static bool AddIfNotContains<T>(this ICollection<T> collection, T element)
        {
            if (collection.Contains(element))
                return false;
            collection.Add(element);
            return true;
        }

        /// <summary>
        ///     Retire de la collection chacun des éléments donnés.
        /// </summary>
        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> elements)
        {
            foreach (T element in elements.ToList())
                collection.Remove(element);
        }

        public static void AddRangeIfNotContains<T>(this ICollection<T> collection, IEnumerable<T> elements)
        {
            foreach (T element in elements)
                AddIfNotContains(collection, element);
        }

        /// <summary>
        ///     Ajoute les entrées dont la clé n'est pas déjà présente.
        /// </summary>
        public static void AddRangeIfNotContains<TKey, TValue>(this IDictionary<TKey, TValue> dictionnaire, IEnumerable<KeyValuePair<TKey, TValue>> entrees)
        {
            foreach (KeyValuePair<TKey, TValue> entree in entrees)
                dictionnaire.TryAdd(entree.Key, entree.Value);
        }
        #endregion
    }
}
