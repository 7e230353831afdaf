/*
 * Looks up items by name with an ordinal, case-insensitive comparison and generates names not yet
 * in use. Every lookup goes through the selector-based EnumererByNom; the INom overloads pass Nom
 * as the selector, and the other variants differ only in how they finish the filtered sequence:
 * first, first or null, count or any. The NouveauNom overloads probe candidate names with HasByNom
 * until one is free.
 */
using MyKernel.BI.BI.Interface;


namespace MyKernel.BI.BI.Helper
{
    public static class NomHelper
    {
        #region APIS

        //
        // Résumé :
        //     Obtenir le premier par son nom
        public static T? GetByNomOrDefault<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom) where T : class
        {
            // Returns null when no name matches.
            return enumere.EnumererByNom(nomRecherche, getNom).FirstOrDefault();
        }

        //
        // Résumé :
        //     Obtenir le premier par son nom
        public static T GetByNom<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom) where T : class
        {
            // First throws InvalidOperationException when no element has the name.
            return enumere.EnumererByNom(nomRecherche, getNom).First();
        }

        //
        // Résumé :
        //     Obtenir le premier par son nom, null si aucun
        internal static T? GetByNomNullable<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom) where T : struct
        {
            // The loop returns the first match at once; for value types this gives null, not a
            // default struct, when nothing matches.
            foreach (var item in enumere.EnumererByNom(nomRecherche, getNom))
            {
                return item;
            }
            return null;
        }

        //
        // Résumé :
        //     Obtenir le premier par son nom
        public static T? GetByNomOrDefault<T>(this IEnumerable<T> enumere, string nomRecherche) where T : class, INom
        {
            return enumere.GetByNomOrDefault(nomRecherche, (T info) => info.Nom);
        }

        //
        // Résumé :
        //     Obtenir le premier par son nom
        public static T GetByNom<T>(this IEnumerable<T> enumere, string nomRecherche) where T : class, INom
        {
            return enumere.GetByNom(nomRecherche, (T info) => info.Nom);
        }

        //
        // Résumé :
        //     Compter le nbr
        public static int CountByNom<T>(this IEnumerable<T> enumere, string nomRecherche) where T : INom
        {
            // Counts every case-insensitive match, so Table and TABLE both count.
            return enumere.EnumererByNom(nomRecherche).Count();
        }

        //
        // Résumé :
        //     Enumérer les éléments ayant ce nom
        public static IEnumerable<T> EnumererByNom<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom)
        {
            // getNom is called once per element each time the sequence is enumerated.
            return enumere.Where((T a) => string.Equals(getNom(a), nomRecherche, StringComparison.OrdinalIgnoreCase));
        }

        //
        // Résumé :
        //     Enumérer les éléments ayant ce nom
        public static IEnumerable<T> EnumererByNom<T>(this IEnumerable<T> enumere, string nomRecherche) where T : INom
        {
            return enumere.EnumererByNom(nomRecherche, (T a) => a.Nom);
        }

        //
        // Résumé :
        //     Indique s'il existe un élément avec son nom
        public static bool HasByNom<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom)
        {
            return enumere.EnumererByNom(nomRecherche, getNom).Any();
        }
        //
        // Résumé :
        //     Créer un nouveau nom valide
        public static string NouveauNom<T>(this IEnumerable<T> enumere, string nomParDefaut, bool isAfficher1, bool isEspaceAvantChiffre =false, int index = 1) where T : INom
        {
            // The source is materialised once because HasByNom scans it again for every candidate
            // name.
            var enumereToList = enumere as IList<T> ?? enumere.ToList();
            string newNom;
            do
            {
                newNom = nomParDefaut;
                // Any() guards the index so an empty nomParDefaut is never read at position -1. A
                // trailing digit puts the counter in brackets so it does not run into the existing
                // number.
                bool endsWithNumber = newNom.Any() && char.IsDigit(newNom[newNom.Length - 1]);
                // No suffix is added for index 1 unless isAfficher1 is set. Example: existing
                // names Table and table2, isAfficher1 false: Table is taken, Table2 matches table2
                // ignoring case, so Table3 is returned, or Table 3 with isEspaceAvantChiffre. A
                // taken default name Vue1 becomes Vue1(2).
                if (isAfficher1 || index > 1)
                {
                    newNom += $"{(isEspaceAvantChiffre ?" ": string.Empty )}{(endsWithNumber ? "(" + index +")" : index.ToString())}";
                }
                index++;
            }
            while (enumereToList.HasByNom(newNom, (a) => a.Nom));

            return newNom;
        }

        //
        // Résumé :
        //     Créer un nouveau nom valide
        public static string NouveauNom(this IEnumerable<string> enumere, string nomParDefaut, bool isAfficher1, bool isEspaceAvantChiffre = false, int index = 1)
        {
            // Same algorithm as the INom overload, with each string used directly as its own name.
            var enumereToList = enumere as IList<string> ?? enumere.ToList();
            string newNom;
            do
            {
                newNom = nomParDefaut;
                bool endsWithNumber = newNom.Any() && char.IsDigit(newNom[newNom.Length - 1]);
                if (isAfficher1 || index > 1)
                {
                    newNom += $"{(isEspaceAvantChiffre ? " " : string.Empty)}{(endsWithNumber ? "(" + index + ")" : index.ToString())}";
                }
                index++;
            }
            while (enumereToList.HasByNom(newNom, (a) => a));

            return newNom;
        }


        #endregion APIS

    }
}
