/*
 * Lists the formula enum values, picks subsets of them by capability flags, and caches formula
 * names per language. The full list is built on the first call and reused, and the flag-based
 * overload filters that list into SQL, internal and Excel subsets. It then combines the subsets
 * the flags select. Names are stored in per-language dictionaries that the static constructor
 * creates, and they are read or filled only under one lock.
 */
using GalroVik.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW.MyEnum;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Execution.Formule.Helper
{
    /// <summary>
    /// Class de gestion des formules
    /// </summary>
    public static partial class FormuleBIHelper
    {
        /// <summary>
        /// Filled on the first call to GetToutesFormules, without locking.
        /// </summary>
        private static List<EnumFormule> allFormules = null;
        /// <summary>
        /// One name cache per language, keyed by formula; only touched inside the lock on syncRoot.
        /// </summary>
        private static readonly Dictionary<EnumLangue, Dictionary<EnumFormule, string>> formuleNamesByLangue = [];
        private static readonly object syncRoot = new object();

        static FormuleBIHelper()
        {
            // Creates an empty cache for each language up front, so GetNomFormule can index by
            // language without checking first; a language not listed here makes that indexer
            // throw.
            foreach (var l in EnumHelper.GetValeurs<EnumLangue>())
            {
                formuleNamesByLangue.TryAdd(l, []);
            }
        }

        /// <summary>
        /// Get toutes les formules
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<EnumFormule> GetToutesFormules()
        {
            // ToList materializes the values once, so later calls return the same stored list.
            return allFormules ?? (allFormules = EnumHelper.GetValeurs<EnumFormule>().ToList());
        }

        /// <summary>
        /// Get les formules
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<EnumFormule> GetToutesFormules(this EnumFormulesAllowed formulesAllowed)
        {
            // The three queries below are deferred and run over this snapshot only when the chosen
            // result is enumerated.
            var toutes = GetToutesFormules().ToList();
            var sql = toutes.Where(f => f.IsCompatibleSQL(false));
            var interne = toutes.Where(IsOutsideReservedRange);
            var excel = toutes.Where(f => f.IsCompatibleExcel());
            
            #region Cas
            // Combinations are tested from widest to narrowest; for example SQL|Excel fails the
            // first two tests and returns the union of the SQL and Excel subsets.
            if ((formulesAllowed & EnumFormulesAllowed.SQL) == EnumFormulesAllowed.SQL && (formulesAllowed & EnumFormulesAllowed.Interne) == EnumFormulesAllowed.Interne && (formulesAllowed & EnumFormulesAllowed.Excel) == EnumFormulesAllowed.Excel)
            {
                return sql.Union(interne).Union(excel).Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.SQL) == EnumFormulesAllowed.SQL && (formulesAllowed & EnumFormulesAllowed.Interne) == EnumFormulesAllowed.Interne)
            {
                return sql.Union(interne).Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.SQL) == EnumFormulesAllowed.SQL && (formulesAllowed & EnumFormulesAllowed.Excel) == EnumFormulesAllowed.Excel)
            {
                return sql.Union(excel).Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.Interne) == EnumFormulesAllowed.Interne && (formulesAllowed & EnumFormulesAllowed.Excel) == EnumFormulesAllowed.Excel)
            {
                return interne.Union(excel).Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.SQL) == EnumFormulesAllowed.SQL)
            {
                return sql.Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.Interne) == EnumFormulesAllowed.Interne)
            {
                return interne.Distinct();
            }
            if ((formulesAllowed & EnumFormulesAllowed.Excel) == EnumFormulesAllowed.Excel)
            {
                return excel.Distinct();
            }
            // With none of the three flags set, such as a zero value, every formula is returned
            // rather than an empty set.
            return toutes;
            #endregion
        }

        /// <summary>
        /// Obtient le nom par rapport à une langue
        /// </summary>
        /// <param name="formule"></param>
        /// <param name="langue"></param>
        /// <returns></returns>
        public static string GetNomFormule(EnumFormule formule, EnumLangue langue)
        {
            lock (syncRoot)
            {
                var l = formuleNamesByLangue[langue];
                if (l.TryGetValue(formule, out var n))
                {
                    return n;
                }
                // Uses the trimmed first text for that language; because it is built and stored
                // under the lock, each formula and language pair is computed only once.
                var name = GetTexteFormule(formule, langue)[0].Trim();
                l.Add(formule, name);
                return name;
            }
        }
    }
}
