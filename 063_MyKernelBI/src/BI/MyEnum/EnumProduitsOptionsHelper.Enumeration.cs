/*
 * Relates EnumProduit values to EnumProduitsOptions: one sequence lists six products, another
 * pairs five of them with a same-named option, and a switch expands a single product into all the
 * options it carries. CenterVisualisation has no entry in the pairs, though the switch handles it.
 */
using MyIdentity.BI.MyEditeur.MyEnum;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumProduitsOptionsHelper
    {
        public static IEnumerable<EnumProduit> EnumerateAll()
        {
            yield return EnumProduit.AccesData;
            yield return EnumProduit.BuilderCreation;
            yield return EnumProduit.AccesMessenger;
            yield return EnumProduit.AccesAdministrator;
            yield return EnumProduit.CenterCreation;
            yield return EnumProduit.CenterVisualisation;
        }
        /// <summary>
        /// The order differs from EnumerateAll, starting with CenterCreation; each tuple holds the
        /// product first and the option second.
        /// </summary>
        public static IEnumerable<(EnumProduit, EnumProduitsOptions)> EnumerateByProduit()
        {
            yield return (EnumProduit.CenterCreation, EnumProduitsOptions.CenterCreation);
            yield return (EnumProduit.BuilderCreation, EnumProduitsOptions.BuilderCreation);
            yield return (EnumProduit.AccesMessenger, EnumProduitsOptions.AccesMessenger);
            yield return (EnumProduit.AccesAdministrator, EnumProduitsOptions.AccesAdministrator);
            yield return (EnumProduit.AccesData, EnumProduitsOptions.AccesData);
        }

        /// <summary>
        /// Because this is an iterator, the exception for an unhandled value is thrown on the first
        /// MoveNext, not when the method is called.
        /// </summary>
        public static IEnumerable<EnumProduitsOptions> EnumOptionByProduit(EnumProduit EnumProduit)
        {
            switch(EnumProduit)
            {
                // BuilderCreation yields two options, BuilderVisualisation before BuilderCreation.
                case EnumProduit.BuilderCreation:
                    yield return EnumProduitsOptions.BuilderVisualisation;
                    yield return EnumProduitsOptions.BuilderCreation;
                    break;
                case EnumProduit.AccesMessenger:
                    yield return EnumProduitsOptions.AccesMessenger;
                    break;
                case EnumProduit.AccesAdministrator:
                    yield return EnumProduitsOptions.AccesAdministrator;
                    break;
                case EnumProduit.CenterVisualisation:
                    yield return EnumProduitsOptions.CenterVisualisation;
                    yield return EnumProduitsOptions.ExtensionManager;
                    break;
                // CenterCreation is the largest case, giving three options.
                case EnumProduit.CenterCreation:
                    yield return EnumProduitsOptions.CenterCreation;
                    yield return EnumProduitsOptions.PaletteProjet;
                    yield return EnumProduitsOptions.CenterEmbedded;
                    break;
                case EnumProduit.AccesData:
                    yield return EnumProduitsOptions.AccesData;
                    yield return EnumProduitsOptions.LancementETL;
                    break;
                // Any value outside the six handled products, including an undefined cast integer,
                // ends enumeration with ArgumentOutOfRangeException carrying that value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(EnumProduit), EnumProduit, null);
            }
        }
    }
}
