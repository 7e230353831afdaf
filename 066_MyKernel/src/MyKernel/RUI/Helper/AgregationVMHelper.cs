/*
 * Builds the aggregation choices shown in the view for a given qualification, field type and
 * flags. AgregationsPossibles asks EnumerateAgregations for the allowed EnumAgregation values on
 * the first request for a key. It wraps them as NommableValeurTraduisibleVM items and keeps the
 * resulting ObservableCollection in a static dictionary, so later calls with the same key return
 * that same instance.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.Helper
{
    public static partial class AgregationVMHelper
    {
        /// <summary>
        /// The tuple leaves out isListing, so the first call for a key fixes the display-name form
        /// that the cached items use.
        /// </summary>
        static readonly Dictionary<Tuple<EnumQualification, EnumChamp, bool, bool, bool>, ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>>> AgregationCache;

        static AgregationVMHelper()
        {
            AgregationCache = new Dictionary<Tuple<EnumQualification, EnumChamp, bool, bool, bool>, ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>>>();
        }

        public static ObservableCollection<NommableValeurTraduisibleVM<EnumAgregation>> AgregationsPossibles(EnumQualification qualification, EnumChamp type, bool isAvecAgregationAucune, bool isDefaut, bool isListing = false, bool isWaterfall = false)
        {
            var key = Tuple.Create(qualification, type, isAvecAgregationAucune, isDefaut, isWaterfall);

            // ToList runs the lazy enumeration once, here, rather than on each read of the cached
            // collection.
            if (!AgregationCache.ContainsKey(key))
                AgregationCache.Add(key, new(EnumerateAgregations(qualification, type, isAvecAgregationAucune, isDefaut, isWaterfall)
                                              .Select(cA => new NommableValeurTraduisibleVM<EnumAgregation>(cA,
                                                  a => isListing ? a.ToString().Remove(a.ToString().Length - 10) : a.ToString()))
                                              .ToList()));

            return AgregationCache[key];
        }

        /// <summary>
        /// Yields the allowed aggregations in display order. Example: a Kpi field with no None, no
        /// waterfall and an ordinary qualification gives the nine Kpi entries from Cumul to
        /// Mediane, then Liste, for ten items.
        /// </summary>
        static IEnumerable<EnumAgregation> EnumerateAgregations(EnumQualification qualification, EnumChamp type, bool isAvecAgregationAucune, bool isDefaut, bool isWaterfall)
        {
            bool isCheckboxCatsHierarchie = qualification == EnumQualification.GrandTotalCategories ||
                                            qualification == EnumQualification.TotalCategories;

            if (type.HasFlag(EnumChamp.Kpi))
            {
                yield return EnumAgregation.Cumul;
                yield return EnumAgregation.Maximum;
                yield return EnumAgregation.Minimal;
                yield return EnumAgregation.Moyenne;
                yield return EnumAgregation.Count;
                yield return EnumAgregation.Variance;
                yield return EnumAgregation.VariationEnPourcentage;
                yield return EnumAgregation.VarianceFormule;
                yield return EnumAgregation.Mediane;
                if (isAvecAgregationAucune)
                    yield return EnumAgregation.None;
            }

            if (type.HasFlag(EnumChamp.MesureAgregeeParListes) && !isAvecAgregationAucune)
            {
                yield return EnumAgregation.CountDistinct;
            }

            // When None is not allowed, the sequence ends in this block. Waterfall charts get only
            // the two waterfall totals, category totals get Hierarchique and all others get Liste.
            if (!isAvecAgregationAucune)
            {
                if (isWaterfall)
                {
                    yield return EnumAgregation.CumulWaterfallGagnant;
                    yield return EnumAgregation.CumulWaterfallPerdant;
                    yield break;
                }

                if (isCheckboxCatsHierarchie) yield return EnumAgregation.Hierarchique;
                else
                {
                    yield return EnumAgregation.Liste;
                }
                yield break;
            }

            // Reached only when isAvecAgregationAucune is true, so category totals get None, then
            // Nevermore.
            if (isCheckboxCatsHierarchie)
            {
                if (isAvecAgregationAucune)
                    yield return EnumAgregation.None;
                else if (!isDefaut)
                    yield return EnumAgregation.Standard;
                yield return EnumAgregation.Nevermore;

                yield break;
            }

            // None allowed with an ordinary qualification adds these six generic aggregations
            // after any Kpi entries.
            yield return EnumAgregation.Standard;
            yield return EnumAgregation.ListeDistinct;
            yield return EnumAgregation.Sequence;
            yield return EnumAgregation.Premier;
            yield return EnumAgregation.Dernier;
            yield return EnumAgregation.Liste;
        }
    }
}
