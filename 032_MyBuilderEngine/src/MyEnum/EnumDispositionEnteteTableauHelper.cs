/*
 * Maps each header layout of a table to its translated display label through a switch over the
 * three known layouts.
 */
using System;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

public static class EnumDispositionEnteteTableauHelper
{
    /// <inheritdoc cref="ILibelleEnumHelper.GetLibelle"/>
    public static string GetLibelle(this EnumDispositionEnteteTableau enumDispositionEntete)
    {
        switch (enumDispositionEntete)
        {
            case EnumDispositionEnteteTableau.LibelleSurValeur:
                return Traduction.rs_FiltreSur2Lignes;
            case EnumDispositionEnteteTableau.LibelleGaucheValeur2Cellules:
                return Traduction.rs_FiltreSur2Colonnes;
            case EnumDispositionEnteteTableau.LibelleGaucheValeur1Cellule:
                return Traduction.rs_FiltreSur1Cellule;
            // Any other value, for example an integer cast to the enum, throws
            // ArgumentOutOfRangeException carrying the offending value.
            default:
                throw new ArgumentOutOfRangeException(nameof(enumDispositionEntete), enumDispositionEntete, null);
        }
    }
}
