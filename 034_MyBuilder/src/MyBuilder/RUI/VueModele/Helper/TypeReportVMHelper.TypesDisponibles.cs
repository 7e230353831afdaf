/*
 * Lists report super types and, for a single super type, the concrete report types under it, each
 * as a lazily built sequence in a fixed order. ListeSuperTypeDisponibleVm gives twelve super
 * types. Each of them has a case in GetEnumTypeReportVM, so passing any of them there never
 * reaches the throwing default. GetEnumTypeReportVM also handles seven super types that the first
 * list does not offer.
 */
using MyBuilder.RUI.VueModele.MyEnum;
using System;
using System.Collections.Generic;
namespace MyBuilder.RUI.VueModele.Helper
{
    /// <summary>
    /// Classe d'aide pour le type report
    /// </summary>
    public static partial class TypeReportVMHelper
    {
        /// <summary>
        /// Liste des supertypereport en fonction des attentes de la CustomList
        /// </summary>
        public static IEnumerable<EnumSuperTypeReportVM> ListeSuperTypeDisponibleVm(bool isSansLegendeValide)
        {
            // The first two entries are Histogrammes and AiresCourbes whatever the flag.
            yield return isSansLegendeValide ? EnumSuperTypeReportVM.Histogrammes: EnumSuperTypeReportVM.Histogrammes;
            yield return isSansLegendeValide ? EnumSuperTypeReportVM.AiresCourbes: EnumSuperTypeReportVM.AiresCourbes;
            // From here on the flag is not read, so the whole twelve-item sequence is the same
            // whether isSansLegendeValide is true or false.
            yield return EnumSuperTypeReportVM.GraphiquesCombines;
            yield return EnumSuperTypeReportVM.Camemberts;
            yield return EnumSuperTypeReportVM.Listing;
            yield return EnumSuperTypeReportVM.ListingTcd;
            yield return EnumSuperTypeReportVM.TableauCroise;
            yield return EnumSuperTypeReportVM.TableauCroiseTcd;
            yield return EnumSuperTypeReportVM.Cellule;
            yield return EnumSuperTypeReportVM.ListeDeroulante;
            yield return EnumSuperTypeReportVM.Invite;
            // SaisieLibre, Radars, Compartimentes, Pyramides, Carte, Points and KPI are not
            // yielded here, although GetEnumTypeReportVM accepts them.
            yield return EnumSuperTypeReportVM.Waterfall;
        }

        /// <summary>
        /// Enuméreration des types de graph disponibles en fonction du superType du graph
        /// </summary>
        public static IEnumerable<EnumTypeReportVM> GetEnumTypeReportVM(EnumSuperTypeReportVM superType)
        {
            // Each case yields a fixed list and then breaks, which ends the iterator, so a super
            // type with one type gives a one-item sequence.
            switch (superType)
            {
                // Histogrammes gives six types: the three Histogramme forms followed by the three
                // Barre forms, each as plain, Empile and Empile100.
                case EnumSuperTypeReportVM.Histogrammes:
                    yield return EnumTypeReportVM.Histogramme; 
                    yield return EnumTypeReportVM.HistogrammeEmpile;
                    yield return EnumTypeReportVM.HistogrammeEmpile100;
                    yield return EnumTypeReportVM.Barre;
                    yield return EnumTypeReportVM.BarreEmpile;
                    yield return EnumTypeReportVM.BarreEmpile100;
                    break;
                // AiresCourbes follows the same pattern: three Aire forms followed by three Courbe
                // forms, six in all.
                case EnumSuperTypeReportVM.AiresCourbes:
                    yield return EnumTypeReportVM.Aire;
                    yield return EnumTypeReportVM.AireEmpile;
                    yield return EnumTypeReportVM.AireEmpile100;
                    yield return EnumTypeReportVM.Courbe;
                    yield return EnumTypeReportVM.CourbeEmpile;
                    yield return EnumTypeReportVM.CourbeEmpile100;
                    break;
                // GraphiquesCombines gives three types: the plain, Empile and Empile100 forms.
                case EnumSuperTypeReportVM.GraphiquesCombines:
                    yield return EnumTypeReportVM.GraphiqueCombine;
                    yield return EnumTypeReportVM.GraphiqueCombineEmpile;
                    yield return EnumTypeReportVM.GraphiqueCombineEmpile100;
                    break;
                // Camemberts gives two types, Camembert and then Anneau; Points is the only other
                // case with two.
                case EnumSuperTypeReportVM.Camemberts:
                    yield return EnumTypeReportVM.Camembert;
                    yield return EnumTypeReportVM.Anneau;
                    break;
                // From Listing on, most cases map one super type to the single type of the same
                // name. Radars, Compartimentes and Pyramides map to the singular form, and Points
                // breaks the pattern with two types.
                case EnumSuperTypeReportVM.Listing:
                    yield return EnumTypeReportVM.Listing;
                    break;
                case EnumSuperTypeReportVM.ListingTcd:
                    yield return EnumTypeReportVM.ListingTcd;
                    break;
                case EnumSuperTypeReportVM.TableauCroise:
                    yield return EnumTypeReportVM.TableauCroise;
                    break;
                case EnumSuperTypeReportVM.TableauCroiseTcd:
                    yield return EnumTypeReportVM.TableauCroiseTcd;
                    break;
                case EnumSuperTypeReportVM.Cellule:
                    yield return EnumTypeReportVM.Cellule;
                    break;
                case EnumSuperTypeReportVM.ListeDeroulante:
                    yield return EnumTypeReportVM.ListeDeroulante;
                    break;
                case EnumSuperTypeReportVM.Invite:
                    yield return EnumTypeReportVM.Invite;
                    break;
                case EnumSuperTypeReportVM.SaisieLibre:
                    yield return EnumTypeReportVM.SaisieLibre;
                    break;
                case EnumSuperTypeReportVM.Radars:
                    yield return EnumTypeReportVM.Radar;
                    break;
                case EnumSuperTypeReportVM.Compartimentes:
                    yield return EnumTypeReportVM.Compartimente;
                    break;
                case EnumSuperTypeReportVM.Pyramides:
                    yield return EnumTypeReportVM.Pyramide;
                    break;
                case EnumSuperTypeReportVM.Carte:
                    yield return EnumTypeReportVM.Carte;
                    break;
                // Bulle is yielded before Point, so a caller that takes the first item gets Bulle.
                case EnumSuperTypeReportVM.Points:
                    yield return EnumTypeReportVM.Bulle;
                    yield return EnumTypeReportVM.Point;
                    break;
                case EnumSuperTypeReportVM.Waterfall:
                    yield return EnumTypeReportVM.Waterfall;
                    break;
                case EnumSuperTypeReportVM.KPI:
                    yield return EnumTypeReportVM.KPI;
                    break;
                // An unlisted super type throws here, but only once enumeration
                // starts because this is an iterator.
                default:
                    throw new ArgumentOutOfRangeException(nameof(superType), superType, null);
            }
        }
    }
}
